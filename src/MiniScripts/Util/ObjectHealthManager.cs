/*
 * Tracks an object's hit points and fires CodeEvent lists as they change. AddHealth is the single
 * entry point: it skips calls inside a cooldown, applies the change, fires threshold, hit and
 * death events, then scales the health bar. Start fills hit points to maxHp, so calls should come
 * after Start.
 */
using System;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using AdvancedInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.MiniScripts.Util
{
    public class ObjectHealthManager : MonoBehaviour, IMB_Start
    {
        [SerializeField] private int maxHp;
        [SerializeField] private float delayBetweenHits;
        [SerializeField] UnityOptionTransform healthBar;
        [SerializeField] private AtHealth[] atHealthEvents;
        int curHp;

        [NotNull, CreateDerived,SerializeField]
        CodeEvent[] onHit = CodeEvent.empty;

        [SerializeField, NotNull, CreateDerived]
        CodeEvent[] onDeath = CodeEvent.empty;

        float savedTime;


        public void Start() {
            curHp = maxHp;
        }

        public void AddHealth(int hpToAdd) {
            // Within the cooldown the whole call is dropped, healing as well as damage. savedTime
            // starts at 0, so calls in the first delayBetweenHits seconds of play are dropped too.
            if (hitTimer()) return;
            savedTime = Time.time;
            curHp += hpToAdd; 
            foreach (var atEvent in atHealthEvents) {
                // AtHealth is a class, so setting invoked inside this loop persists between calls.
                if (atEvent.onlyOnce && atEvent.invoked) continue;
                // Fires when hit points are at or below the threshold; without onlyOnce it fires
                // again on every accepted call while there.
                if (!(curHp > atEvent.atHealth)) {
                    atEvent.invoked = true;
                    atEvent.evt?.invoke();
                }
            }

            // A hit event needs damage that leaves the object alive; a killing blow fires only the
            // death event.
            if (hpToAdd < 0 && curHp > 0)
                onHit?.invoke();
            
            // Fires on every accepted call at or below zero, not just the first.
            if (curHp <= 0)
                onDeath?.invoke();

            // Full health gives an x scale of 1 and zero health gives 0. Every transform the
            // option yields is scaled, and an empty option scales nothing.
            foreach (var scaleHelth in healthBar.value) {
                scaleHelth.localScale = scaleHelth.localScale
                .withX(MathUtils.remap(curHp, 0, maxHp, 0, 1));
            }
            
        }

        /// <summary>
        /// True while still in the cooldown. With a 0.5 delay and the last accepted call at 10.0, a
        /// call at 10.3 gives 10.5 &gt; 10.3 and is ignored.
        /// </summary>
        bool hitTimer() {
            return savedTime + delayBetweenHits > Time.time;
        }

        /// <summary>
        /// A threshold event. invoked records that it has fired, so onlyOnce entries are skipped
        /// afterwards.
        /// </summary>
        [Serializable]
        class AtHealth{
            public int atHealth;
            public bool onlyOnce;
            [HideInInspector]
            public bool invoked;
            [SerializeField, NotNull, CreateDerived]
            public CodeEvent[] evt = CodeEvent.empty;
        }
    }
}
