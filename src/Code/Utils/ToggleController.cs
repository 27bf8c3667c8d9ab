/*
 * Recolors a Text label to match a Toggle: once Start subscribes to the toggle's value changes,
 * each change picks the on or off color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Utils
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleController : MonoBehaviour
    {
        [SerializeField] private Color textColorOn;
        [SerializeField] private Color textColorOff;
        [SerializeField] private Text text;
        [SerializeField] private Toggle toggle;

        void Start()
        {
            toggle.onValueChanged.AddListener(setToggleTextColor);
        }

        private void setToggleTextColor(bool isOn)
        {
            text.color = isOn ? textColorOn : textColorOff;
        }
    }
}
