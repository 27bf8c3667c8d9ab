/*
 * Switches one assigned GameObject on or off when an object on the Body or Wheel layer enters this
 * 2D trigger, and the component removes itself at start if no target is set.
 */
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.modules.code_events.Triggers
{
    public class DisableEnableGOOnTrigger : MonoBehaviour
    {
        public GameObject go;
        /// <summary>
        /// Target active state, separate from the component's own enabled flag that is checked on
        /// each trigger.
        /// </summary>
        public bool enable = false;

        void Start()
        {
            if (go == null)
            {
                if (Log.d.isInfo()) Log.d.info("GameObject not assigned: " + name);
                Destroy(this);
            }
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (!enabled) return;
            if (collision.gameObject == null) return;
            if (collision.gameObject.layer == (int) unity_setting_handles.Layers.Body
                || collision.gameObject.layer == (int) unity_setting_handles.Layers.Wheel)
            {
                if (go != null) go.SetActive(enable);
            }
        }
    }
}
