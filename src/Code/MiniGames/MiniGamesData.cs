/*
 * Asset, creatable from the Game menu, that bundles the prefabs for the mini-games screen and its
 * three entry buttons: small and large start-screen buttons and a world-select button.
 */
using System;
using UnityEngine;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;

namespace Assets.Code.MiniGames {
    [CreateAssetMenu(menuName = "Game/Mini Games Data")]
    public class MiniGamesData : ScriptableObject {
        [SerializeField, NotNull] private MiniGamesScreen _screenPrefab;
        public MiniGamesScreen screenPrefab => _screenPrefab;

        [SerializeField, NotNull] private UIClickForwarder _buttonPrefabSmall;
        public UIClickForwarder buttonPrefabSmall => _buttonPrefabSmall;

        [SerializeField, NotNull] private UIClickForwarder _buttonPrefabLarge;
        public UIClickForwarder buttonPrefabLarge => _buttonPrefabLarge;

        [SerializeField, NotNull] private MiniGamesWorldButton _buttonPrefabWorld;
        public MiniGamesWorldButton buttonPrefabWorld => _buttonPrefabWorld;
    }
    
    /// <summary>
    /// Concrete non-generic subclass of the generic optional wrapper, giving Unity's serializer a
    /// closed type to store.
    /// </summary>
    [Serializable]
    public class UnityOptionMiniGames : UnityOption<MiniGamesData> {}
}
