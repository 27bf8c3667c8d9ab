/*
 * Lets testers hold S or D to activate time scale multipliers of 5 and 2; init creates the host
 * object only in the editor, debug builds or the Windows player.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Utilities;

namespace Assets.Code.Utils
{
    public class TestingShortcuts : MonoBehaviour, IMB_Update
    {
        public static void init()
        {
            if (enabled)
            {
                var go = new GameObject("Testing Shortcuts");
                // Survives scene loads so the shortcuts work in every scene.
                DontDestroyOnLoad(go);
                go.AddComponent<TestingShortcuts>();
            }
        }

        public static bool enabled
        {
            get { return Application.isEditor || Debug.isDebugBuild || Application.platform == RuntimePlatform.WindowsPlayer; }
        }

        readonly TimeScaleMultiplier
            five = TimeScaleMultiplier.a(5f),
            two = TimeScaleMultiplier.a(2f);

        public void Update()
        {
            // Each flag follows its key every frame, so releasing the key deactivates the
            // multiplier.
            five.active = Input.GetKey(KeyCode.S);
            two.active = Input.GetKey(KeyCode.D);
        }
    }
}
