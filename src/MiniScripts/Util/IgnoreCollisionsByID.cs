/*
 * On enable, tells physics to ignore collisions between this collider and the collider of every
 * active instance that shares the same ID string.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using AdvancedInspector;

namespace Assets.MiniScripts.Util
{
    class IgnoreCollisionsByID : MonoBehaviour, IMB_OnEnable
    {
        [SerializeField]
        public string ID;
        [SerializeField]
        public Collider2D coll;
        public void OnEnable() {
            // Only instances active in the scene are found, so a pair is set up by whichever of
            // the two enables later.
            IgnoreCollisionsByID[] find =FindObjectsOfType<IgnoreCollisionsByID>();
            foreach (IgnoreCollisionsByID itm in find) {
                if(itm.ID == ID)
                    Physics2D.IgnoreCollision(itm.coll, coll, true);
            }
        }
    }
}
