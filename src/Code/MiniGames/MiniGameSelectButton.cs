/*
 * Serialized parts of a mini-game button: the click forwarder and locked image of one button, plus
 * a generic pair that joins such a button to a scene reference of a chosen type.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;

namespace Assets.Code.MiniGames {
    public class MiniGameSelectButton : MonoBehaviour
    {
        [SerializeField, NotNull] private UIClickForwarder _button;
        public IObservable<Unit> onClick => _button.onClick;

        [SerializeField, NotNull] private GameObject _lockedImage;
        public GameObject lockedImage => _lockedImage;
    }

    /// <summary>
    /// Abstract and generic, so concrete serializable subclasses fix the scene reference type.
    /// </summary>
    [System.Serializable]
    public abstract class MiniGameButtonWithRuntimeSceneRef<A> where A : RuntimeSceneRef {
        [SerializeField, NotNull] private MiniGameSelectButton _button;
        public MiniGameSelectButton button => _button;

        [SerializeField, NotNull] private A _sceneRef;
        public A sceneRef => _sceneRef;
    }
}
