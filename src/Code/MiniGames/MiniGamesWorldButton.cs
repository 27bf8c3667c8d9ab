/*
 * Component on the world-select mini-games button prefab, exposing its click forwarder and inner
 * element transform to code that uses the prefab.
 */
using com.beltelor.LORVARELLib.Components;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
    public class MiniGamesWorldButton : MonoBehaviour 
    {
        [SerializeField, NotNull] private UIClickForwarder _clickForwarder;
        public UIClickForwarder clickForwarder => _clickForwarder;

        [SerializeField, NotNull] private Transform _innerElement;
        public Transform innerElement => _innerElement;
    }
}
