using com.beltelor.TLPLib.Logger;

namespace Assets.Code.Utils
{
    using System.Linq;
    using com.beltelor.TLPLib.Components.Interfaces;
    using UnityEngine;
    using com.beltelor.TLPLib.Extensions;

    /// <summary>
    /// Chooses a random value from a list and passes it to setChoice.
    /// </summary>
    public abstract class RandomOnAwake<A> : MonoBehaviour, IMB_Awake
    {
        [SerializeField]
        private A[] choices;

        protected abstract void setChoice(A a);

        public virtual void Awake()
        {
            var chosen = choices.random();
            if (chosen.isSome) setChoice(chosen.get);
            else if (Log.d.isWarn()) Log.d.warn($"No choices for {typeof(A)} for object {name}!");
        }
    }
}
