namespace Assets.Code.Utils
{
    using UnityEngine;

    /// <summary>
    /// Base class for all objects that need to be cleaned of generation and
    /// respawn.
    /// </summary>
    public class ReenableOnChange : MonoBehaviour
    {
        protected static void destroySafe(Object obj)
        {
            Destroy(obj);
        }
    }
}
