namespace Assets.Code.Utils 
{
    using AdvancedInspector;
    using Assets.modules.module_sounds;
    using UnityEngine;

    /// <summary>
    /// Holds the sound to play when the car collides with this object.
    /// The object should have a Rigidbody2D attached.
    /// </summary>
    [AdvancedInspector(true)]
    public class SoundOnCarCollision : MonoBehaviour {
        [Help("help")] public SoundInfo sound;

        HelpItem help()
        {
            if (!GetComponent<Rigidbody2D>())
            {
                return new HelpItem(HelpType.Error, "Should contain Rigidbody2D");
            }
            return null;
        }
    }
}
