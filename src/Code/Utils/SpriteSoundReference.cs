namespace Assets.Code.Utils 
{
    using AdvancedInspector;
    using Assets.modules.module_sounds;
    using UnityEngine;

    /// <summary>
    /// Stores a reference to a sprite on an object with a Rigidbody2D or Collider2D.
    /// </summary>
    [AdvancedInspector(true)]
    public class SpriteSoundReference : MonoBehaviour {
        [Help("help")] public Sprite sprite;

        HelpItem help()
        {
            if (!GetComponent<Rigidbody2D>() && !GetComponent<Collider2D>())
            {
                return new HelpItem(HelpType.Error, "Should contain Rigidbody2D or Collider2D");
            }
            return null;
        }
    }
}
