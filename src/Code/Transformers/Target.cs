/*
 * Counts down a target's hit points and raises code events: onHit on every hit and onDestroy when
 * the count reaches exactly zero.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Transformers {
  public class Target : MonoBehaviour {
    [SerializeField] int hitPoints = 1;

    [
      SerializeField, NotNull, CreateDerived] 
      CodeEvent[] onHit = CodeEvent.empty;
    
    [
      SerializeField, NotNull, CreateDerived] 
      CodeEvent[] onDestroy = CodeEvent.empty;

    public void hit() {
      hitPoints--;

      onHit.invoke();
      // Only the hit that lands on zero fires onDestroy; later hits push the count negative and
      // fire onHit alone.
      if (hitPoints == 0) onDestroy.invoke();
    }
  }
}
