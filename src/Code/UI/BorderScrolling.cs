/*
 * Turns hovering over two edge zones into a stream of scroll directions. Init wraps each
 * serialized zone in a hover binding driven by the canvas camera and the mouse position. It then
 * combines a Backward signal from one zone and a Forward signal from the other into a single
 * direction observable.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine.EventSystems;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class BorderScrolling : MonoBehaviour {
        [SerializeField] PointerHoverZoneBinding backwardsHoverZone;
        [SerializeField] PointerHoverZoneBinding forwardsHoverZone;

        public enum Direction : byte {
            Backward, Forward
        }

        public class Init {
            public readonly IObservable<Direction> direction;

            readonly PointerHoverZoneBinding.Init backward;
            readonly PointerHoverZoneBinding.Init forward;

            public Init(BorderScrolling backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse) {
                backward = new PointerHoverZoneBinding.Init(backing.backwardsHoverZone, canvasCamera, mouse);
                forward = new PointerHoverZoneBinding.Init(backing.forwardsHoverZone, canvasCamera, mouse);

                // Each zone emits its own direction on every frame it is hovered, and join
                // combines the two streams. If both zones report a nonzero percentage in the same
                // frame, both directions can appear.
                direction = map(backward.percentageInZone, Direction.Backward).join(map(forward.percentageInZone, Direction.Forward));
            }

            /// <summary>
            /// Returns one subscription that covers the alpha updates of both zones, with both
            /// registered on the same tracker.
            /// </summary>
            public ISubscription changeBordersAlpha(IDisposableTracker tracker) =>
                backward.changeImageAlpha(tracker).join(forward.changeImageAlpha(tracker));
            
            /// <summary>
            /// Polls the zone every frame instead of reacting to changes, so a steady hover keeps
            /// producing the direction for as long as the percentage is not approximately zero.
            /// </summary>
            static IObservable<Direction> map(
                IRxVal<float> percentage, Direction direction
            ) => Observable.everyFrame
                .filter(_ => !Mathf.Approximately(percentage.value, 0))
                .map(_ => direction);
        }
    }
}
