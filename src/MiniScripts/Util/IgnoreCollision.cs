/*
 * On every enable, applies a list of collider pairs to Physics2D.IgnoreCollision, turning
 * collisions between each pair off or back on.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class IgnoreCollision : MonoBehaviour, IMB_OnEnable
    {
        [CreateDerived, SerializeField, NotNull]
        Colliders[] colliders;

        [System.Serializable]
        struct Colliders {
            [SerializeField, NotNull]
            public Collider2D collider1;
            [SerializeField, NotNull]
            public Collider2D collider2;
            /// <summary>
            /// When false, the call turns collisions between the pair back on.
            /// </summary>
            [SerializeField]
            public bool ignore;
        }
        public void OnEnable()
        {
            // Disabling the component undoes nothing; the settings stay until another call changes
            // them.
            foreach (var c in colliders) {
                Physics2D.IgnoreCollision(c.collider1, c.collider2, c.ignore);
            }
        }
    }
}
