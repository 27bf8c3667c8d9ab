namespace Assets.Code.Utils 
{
    using UnityEngine;

    /// <summary>
    /// Chooses a random sprite from a list and assigns it to the sprite renderer.
    /// </summary>
    [RequireComponent(typeof (SpriteRenderer))]
    public class RandomSprite : RandomOnAwake<Sprite>
    {
        protected override void setChoice(Sprite a) => GetComponent<SpriteRenderer>().sprite = a;
    }
}
