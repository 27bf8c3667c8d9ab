/*
 * Holds the UI prefabs a game mode needs and hands out the pause and revive prefabs wrapped by
 * TagPrefab.a, the revive one only when it is set in the inspector.
 */
using System;
using JetBrains.Annotations;
using Assets.Code.Screens.Bindings;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using UnityEngine.Serialization;
using com.beltelor.LORVARELLib.Data;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.GameType {
  public class GamePrefabs : MonoBehaviour {
    [NotNull] public RectTransform backButton;
    [NotNull] public DialogBinding dialogPrefab;
    [SerializeField, NotNull, FormerlySerializedAs("pausePrefab")] 
    private PausePanelBinding _pausePrefab;
    public TagPrefab<PausePanelBinding> pausePrefab => TagPrefab.a(_pausePrefab);

    /// <summary>
    /// A concrete non-generic subclass, so that Unity can serialize the optional field below.
    /// </summary>
    [Serializable]
    class UnityOptionRevivePopupBinding : UnityOption<RevivePopupBinding> {}

    [SerializeField, NotNull] private UnityOptionRevivePopupBinding _revivePopupPrefab;
    public Option<TagPrefab<RevivePopupBinding>> revivePopupPrefab =>
      _revivePopupPrefab.value.map(TagPrefab.a);
  }
}
