/*
 * Runs the shared toggle loop only while this component is enabled, keeping the running coroutine
 * so it can be stopped on disable.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Utils
{
  public class ToggleRepeatedlyWhileEnabled : ToggleRepeatedlyBase, IMB_OnEnable, IMB_OnDisable
  {
    Option<Coroutine> coroutine;

    public void OnEnable()
    {
      if (coroutine.isNone)
        coroutine = F.opt(StartCoroutine(run()));
    }

    /// <summary>
    /// Clearing the option lets the next OnEnable start a fresh cycle from the first interval.
    /// </summary>
    public void OnDisable()
    {
      foreach (var c in coroutine) StopCoroutine(c);
      coroutine = Option<Coroutine>.None;
    }
  }
}
