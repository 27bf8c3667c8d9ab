using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Utils
{
    using System.Linq;
    using com.beltelor.LORVARELLib.Components.Interfaces;
    using UnityEngine;
    using com.beltelor.LORVARELLib.Extensions;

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
