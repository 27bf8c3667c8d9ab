/*
 * On level load, gives each FirefighterFire in the scene the shared extinguished sound, unless
 * that fire already has a sound assigned.
 */
using Assets.modules.module_sounds;
using UnityEngine;

namespace Assets.Code.Firefighters {
  public class FirefightersOnLoad : MonoBehaviour, Models.IOnLevelLoad {

    public SoundInfo extinguishedSound;

    public void run() {
      var fires = FindObjectsOfType<FirefighterFire>();
      foreach (var fire in fires) {
        if ( !fire.extinguishedSound ) {
          fire.extinguishedSound = extinguishedSound;
        }
      }
    }

  }
}
