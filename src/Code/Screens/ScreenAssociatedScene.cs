/*
 * Hides and restores a scene tied to a screen by deactivating its active root objects and
 * remembering exactly which ones were switched off. unhide re-enables only those objects, so roots
 * that were already inactive stay inactive. A repeated hide only warns, and unhide with nothing
 * stored does nothing.
 */
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Screens {
  public class ScreenAssociatedScene : IScreenAssociatedScene {
    public RuntimeSceneRef sceneRef { get; }

    public ScreenAssociatedScene(RuntimeSceneRef sceneRef) {
      this.sceneRef = sceneRef;
    }

    /// <summary>
    /// None means the scene is not hidden. Some holds the roots this class deactivated.
    /// </summary>
    Option<GameObject[]> disabledRootObjects = Option<GameObject[]>.None;

    public void hide(ILog log) {
      if (log.isDebug()) log.debug($"Hiding {this}");
      if (disabledRootObjects.isNone) {
        // Only roots active at hide time are recorded, so unhide does not wake objects that were
        // off beforehand.
        var rootObjects = (
          from obj in SceneManager.GetSceneByPath(sceneRef.scenePath).GetRootGameObjects()
          where obj.activeSelf
          select obj
        ).ToArray();

        foreach (var obj in rootObjects) obj.SetActive(false);

        disabledRootObjects = rootObjects.some();
        if (log.isDebug()) log.debug($"Hidden {this}");
      }
      else {
        if (log.isWarn()) log.warn($"Trying to hide already hidden scene ({sceneRef.sceneName})");
      }
    }

    public void unhide(ILog log) {
      if (log.isDebug()) log.debug($"Unhiding {this}");
      if (disabledRootObjects.isSome) {
        var objs = disabledRootObjects.__unsafeGetValue;
        foreach (var obj in objs) {
          // Zombie screen could have destroyed it's objects while it was hidden.
          if (obj) obj.SetActive(true);
        }

        // Clearing the stored roots lets the next hide capture a fresh set.
        disabledRootObjects = disabledRootObjects.none;
        if (log.isDebug()) log.debug($"Unhidden {this}");
      }
    }
    public override string ToString() => $"{nameof(ScreenAssociatedScene)}[{sceneRef}, {nameof(disabledRootObjects)}: {disabledRootObjects.map(a => a.mkStringEnum())}]";
  }
}
