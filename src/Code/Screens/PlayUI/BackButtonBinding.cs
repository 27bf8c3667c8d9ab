/*
 * Wraps a serialized back-button reference that can be shown by activating its game object, plus
 * an optional-value wrapper for serialization.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.unity_serialization;

namespace Assets.Code.Screens.PlayUI
{
  [Serializable]
  public class BackButtonBinding
  {
    [NotNull] public BackButton backButton;

    /// <summary>
    /// This only activates the object, and this class offers no way to hide it again.
    /// </summary>
    public void enable() => backButton.gameObject.SetActive(true);
  }

  [Serializable] public class BackButtonBindingOption : UnityOption<BackButtonBinding> {}
}
