/*
 * Moves one offerwall button between two anchor transforms, one for the play screen and one for
 * everywhere else, by reparenting it.
 */
using UnityEngine;

namespace Assets.Code
{
    public class OfferwallButtonPositions : MonoBehaviour
    {
        [SerializeField] private RectTransform _normalPosition;
        [SerializeField] private RectTransform _playScreenPosition;
        [SerializeField] private OfferwallButton _button;

        public RectTransform normalPosition { get { return _normalPosition; } }
        public RectTransform playScreenPosition { get { return _playScreenPosition; } }
        public OfferwallButton button { get { return _button; } }

        public void setPosition(bool inPlayScreen)
        {
            // With worldPositionStays set to false, the button keeps its local layout and sits
            // relative to the new anchor.
            button.transform.SetParent(inPlayScreen ? playScreenPosition : normalPosition, false);
        }
    }
}
