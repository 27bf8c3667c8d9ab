/*
 * In Start, gives several SpriteRenderers their sprites from one shared random index, so that
 * matching sprites are picked together.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class RandomSpriteMultiple : MonoBehaviour, IMB_Start
    {
        [NotNull, NonEmpty, SerializeField]
        SpritePack[] spritePacks;

        [System.Serializable]
        public struct SpritePack { 
            [SerializeField, NotNull]
            public SpriteRenderer spriteRenderer;
            [SerializeField, NotNull, NonEmpty]
            public Sprite[] spriteToAssign;
        }

        public void Start() {
            // The index is drawn from the first pack's length, so every other pack needs at least
            // as many sprites. With an index of 2, every renderer gets its third sprite.
            int rand = UnityEngine.Random.Range(0, spritePacks[0].spriteToAssign.Length);
            foreach (SpritePack pack in spritePacks) {
                var assignSprite = pack.spriteToAssign[rand];
                // A null entry at the drawn index leaves that renderer's sprite unchanged.
                if(assignSprite == null)
                    continue;
                pack.spriteRenderer.sprite = assignSprite;
            }

        }
    }
}
