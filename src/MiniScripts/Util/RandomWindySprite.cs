/*
 * On Awake, gives the WindySprite on this object a random sprite from the list and has it
 * regenerate with that sprite; the list must not be empty.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(WindySprite))]
    class RandomWindySprite : MonoBehaviour, IMB_Awake
    {
        [SerializeField] Sprite[] sprites;

        public void Awake() {
            WindySprite wS = gameObject.GetComponent<WindySprite>();
            wS.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
            wS.regenerate(false);

        }
    }
}
