namespace Assets.Code.Utils
{
    using UnityEngine;

    /// <summary>
    /// Chooses a random material from a list and assign it to the material.
    /// </summary>
    [RequireComponent(typeof (Renderer))]
    public class RandomMaterial : RandomOnAwake<Material>
    {
        protected override void setChoice(Material a) => GetComponent<Renderer>().sharedMaterial = a;
    }
}
