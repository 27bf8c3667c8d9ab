/*
 * Runs a looping hand tutorial on the puzzle screen. Building Init clones the given puzzle piece,
 * shows the hand and plays a DOTween loop: the hand moves onto the piece, hand and clone are
 * dragged to the end point, then both fade out. The MonoBehaviour only holds scene references,
 * while Init reads them and owns the clone and the sequence. finishTutorial must be called to
 * destroy the clone, its material and the tween, and to hide the hand.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.modules.puzzle
{
    public class PuzzleSolveScreenTutorial : MonoBehaviour
    {
        [SerializeField, NotNull] private Transform handTransform;
        [SerializeField, NotNull] private Transform animationStartPoint;
        [SerializeField, NotNull] private Transform animationEndPoint;
        [SerializeField, NotNull] private Image handImage;
        /// <summary>
        /// Added to both hand targets, so the hand sits offset from the piece and from the end
        /// point rather than on them.
        /// </summary>
        [SerializeField] private Vector3 handOffsetFromPuzzle;

        public class Init
        {
            private readonly PuzzleSolveScreenTutorial backing;
            private readonly Sequence animationSequence;
            private readonly DraggablePuzzlePart clone;

            private const float HAND_TO_PUZZLE_TIME = 1f;
            private const float FADE_TIME = 0.5f;
            private const float DRAG_TIME = 1f;

            public Init(PuzzleSolveScreenTutorial backing, DraggablePuzzlePart puzzlePiece)
            {
                this.backing = backing;
                clone = clonePuzzlePiece(puzzlePiece);

                // The hand starts invisible at the start point, so each pass fades it in while it
                // travels.
                backing.handImage.applyAlpha(0f);
                backing.handTransform.position = backing.animationStartPoint.position;
                backing.handTransform.gameObject.SetActive(true);

                var handToPuzzle = DOTween.Sequence()
                    .Append(
                        backing.handTransform.DOMove(puzzlePiece.transform.position + backing.handOffsetFromPuzzle,
                            HAND_TO_PUZZLE_TIME)
                    )
                    .Join(backing.handImage.DOFade(1f, FADE_TIME))
                    .SetEase(Ease.InSine)
                    .Pause();

                var dragPiece = DOTween.Sequence()
                    .Append(
                        backing.handTransform.DOMove(backing.animationEndPoint.position + backing.handOffsetFromPuzzle,
                            DRAG_TIME)
                    )
                    .Join(clone.transform.DOMove(backing.animationEndPoint.position, DRAG_TIME))
                    .SetEase(Ease.Linear)
                    .Pause();

                var hideSequence = DOTween.Sequence()
                    .Append(backing.handImage.DOFade(0f, FADE_TIME))
                    .Join(clone.renderer.material.DOFade(0, FADE_TIME))
                    .Pause();

                // The three phases run back to back, and SetLoops(-1) repeats them until
                // finishTutorial kills the sequence.
                animationSequence = DOTween.Sequence()
                    .Append(handToPuzzle)
                    .Append(dragPiece)
                    .Append(hideSequence)
                    .SetLoops(-1);
                animationSequence.Play();
            }

            public void finishTutorial()
            {
                // Reading renderer.material creates a per-renderer copy, which destroying the
                // GameObject does not free, so it is destroyed explicitly.
                UnityEngine.Object.Destroy(clone.renderer.material);
                UnityEngine.Object.Destroy(clone.gameObject);
                backing.handTransform.gameObject.SetActive(false);
                animationSequence.Kill();
            }

            private static void applyAlpha(Renderer renderer, float alpha)
            {
                var color = renderer.material.color.withAlpha(alpha);
                renderer.material.color = color;
            }

            private DraggablePuzzlePart clonePuzzlePiece(DraggablePuzzlePart puzzlePiece)
            {
                DraggablePuzzlePart clone = UnityEngine.Object.Instantiate(puzzlePiece);
                // The clone is for display only: its glow is hidden and any click receiver stops
                // taking raycasts, so it cannot catch input meant for the real piece.
                clone.glowCanvas.gameObject.SetActive(false);

                foreach (var receiver in F.opt(clone.gameObject.GetComponent<InvisibleUIClickEventsReceiver>()))
                    receiver.raycastTarget = false;

                // The clone is parented beside the hand without keeping its world position, then
                // placed over the original piece at half opacity.
                clone.transform.SetParent(backing.handTransform.transform.parent, false);
                clone.transform.position = puzzlePiece.transform.position;
                applyAlpha(clone.renderer, 0.5f);

                return clone;
            }
        }
    }
}
