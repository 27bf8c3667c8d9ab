/*
 * Cycles the SpriteRenderer through sprites, showing the next frame once more than seconds have
 * passed since the last swap and wrapping to the first frame after the last; nothing happens while
 * sprites is null or empty.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
namespace Assets.Textures.Props.Zombie_Race.miniScripts
{
    [RequireComponent(typeof(SpriteRenderer))]
    class AnimateSprites : MonoBehaviour, IMB_Update, IMB_Awake
    {
        public Sprite[] sprites = null;
        public float seconds = 0.2f;
        float savedTime = 0;
        int ind = 0;

        SpriteRenderer sr;
        public void Awake()
        {
            sr = gameObject.GetComponent<SpriteRenderer>();
        }

        public void Update()
        {
            if (sprites == null || sprites.Length == 0)
                return;

            if (savedTime + seconds < Time.time)
            {
                // The wrap check runs before indexing, so after the last frame ind equals
                // sprites.Length and is reset at the next swap.
                if (ind == sprites.Length)
                    ind = 0;
                savedTime = Time.time;
                sr.sprite = sprites[ind];
                ind++;
            }
        }
    }
}
