/*
 * Runs the serialized UnityEvent when onEvent is called, but only while the play screen has a car
 * with health, at most once per cooldown window on the chosen time scale, and never while the
 * car's current health equals a value listed in notOnHp.
 */
using Assets.Code;
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.MiniScripts {
    [AddComponentMenu(""), UsedImplicitly]
    public class UnityEventWithCooldownAndHp : CodeEvent {
        [SerializeField]
        private int[] notOnHp;

        [SerializeField, NotNull]
        private UnityEvent evt;

        [SerializeField]
        private float cooldownSeconds = 1.5f;

        [SerializeField]
        private TimeScale timeScale = TimeScale.Time;

        private float _savedTime;

        public override void onEvent() {
            var hpOpt = PlayScreen.carInstance
                .flatMap(car => car.healthOpt
                    .map(a => a.currentHealth.value)
                );

            foreach (var hp in hpOpt) {
                // The timestamp is saved before the health check, so a blocked call still starts a
                // new window; with 1.5 seconds, a call at 10.0 suppresses every call until 11.5.
                if (timeScale.now() >= _savedTime + cooldownSeconds) {
                    _savedTime = timeScale.now();

                    var blocked = false;
                    foreach (var notOnHpValue in notOnHp)
                        if (hp == notOnHpValue)
                            blocked = true;

                    if (!blocked)
                        evt.Invoke();
                }
            }
        }
        
    }
}
