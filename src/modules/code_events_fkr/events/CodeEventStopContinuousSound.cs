/*
 * Code event that stops the assigned continuous sound player when invoked; like the start event,
 * it is kept out of the Add Component menu.
 */
using Assets.modules.code_events_fkr.Triggers;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using UnityEngine;
namespace Assets.modules.code_events_fkr.events
{
    [AddComponentMenu("")]
    public class CodeEventStopContinuousSound : code_events.Events.CodeEvent
    {
        [SerializeField, NotNull] private ContinuousSoundPlayer player = default;
        public override void onEvent() {
            player.stop();
        }
    }
}
