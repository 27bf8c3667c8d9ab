/*
 * Code event that starts the assigned continuous sound player when invoked, passing the optional
 * volume when it holds a value and otherwise calling plain play.
 */
using Assets.modules.code_events_fkr.Triggers;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
namespace Assets.modules.code_events_fkr.events
{
    /// <summary>
    /// An empty menu path keeps this class out of the Add Component menu.
    /// </summary>
    [AddComponentMenu("")]
    public class CodeEventStartContinuousSound : code_events.Events.CodeEvent
    {
        [SerializeField, NotNull] private ContinuousSoundPlayer player = default;
        [SerializeField, NotNull] private UnityOptionFloat volume = default;
        public override void onEvent() {
            if (volume.isSome)
                player.playWithVolume(volume.value.__unsafeGetValue);
            else
                player.play();
        }
    }
}
