/*
 * Aims a water cannon at fires and damages the current one while it sprays. init subscribes to
 * trigger enter and exit events on the given body's object and keeps only fire-tagged colliders in
 * a list, from which refreshColliders picks the target. FixedUpdate replaces lost targets, turns
 * towards the target and deals damage. enableCannon switches particles, sound and damage together.
 * Nothing happens until init has set the body.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Assets.modules.module_sounds;

namespace Assets.Code.Firefighters
{
    class FirefighterCannon : MonoBehaviour, IMB_Start, IMB_FixedUpdate {
        public ParticleSystem waterParticles;
        public ContinuousSoundPlayer sound;
        Rigidbody2D body;

        bool hasTarget { get; set; }
        public Collider2D activeTarget { get; private set; }

        bool cannonEnabled { get; set; }

        /// <summary>
        /// Fires inside the trigger, in the order they entered; the first one becomes the target.
        /// </summary>
        List<Collider2D> activeColliders;
        ParticleSystem.EmissionModule emission;
        bool rotateToTarget;

        public void Start() {
            if (!sound) sound = GetComponent<ContinuousSoundPlayer>();
        }

        public void init(Rigidbody2D body, bool rotateToTarget = true) {
            this.rotateToTarget = rotateToTarget;
            this.body = body;
            if (waterParticles) emission = waterParticles.emission;

            activeColliders = new List<Collider2D>();

            // Entering fires are appended and may become the target; an exit for a collider that
            // is not in the list is ignored.
            body.gameObject.EnsureComponent<TriggerEnter2D>().triggerEnter
                .filter(filter).subscribe(
                    gameObject, c => {
                        activeColliders.Add(c);
                        refreshColliders();
                    });

            body.gameObject.EnsureComponent<TriggerExit2D>().triggerExit
                .filter(filter).subscribe(
                    gameObject, c => {
                        if (activeColliders.Contains(c)) {
                            activeColliders.Remove(c);
                            refreshColliders();
                        }
                    });

            // Starts switched off, so particles and sound stop and no damage is dealt until
            // enableCannon(true) is called.
            enableCannon(false);
        }

        /// <summary>
        /// Keeps the current target while it is still in the list; otherwise it takes the
        /// earliest-entered fire, or clears hasTarget when none is left.
        /// </summary>
        void refreshColliders() {
            if (activeTarget == null || !activeColliders.Contains(activeTarget)) {
                if (activeColliders.Contains(activeTarget))
                    activeColliders.Remove(activeTarget);
                activeTarget = null;
                hasTarget = false;
                if (activeColliders.Count > 0) {
                    activeTarget = activeColliders.First();
                    hasTarget = true;
                }
            }
        }

        bool filter(Collider2D collider)
        {
            return collider.CompareTag(unity_setting_handles.Tags.fire);
        }

        public void enableCannon(bool enable) {
            if (waterParticles) emission.enabled = enable;
            cannonEnabled = enable;
            if (sound)
            {
                if (enable) sound.play();
                else sound.stop();
            }
        }

        public void FixedUpdate()
        {
            if (!body) return;
            // Without a target, the cannon aims at the body's rotation plus 10 degrees.
            var angle = body.transform.rotation.eulerAngles.z + 10f;
            if (hasTarget) {
                // A destroyed or disabled target is dropped, and the next fire is chosen in the
                // same step.
                if (!activeTarget || !activeTarget.enabled) {
                    if (activeColliders.Contains(activeTarget))
                        activeColliders.Remove(activeTarget);
                    activeTarget = null;
                    hasTarget = false;
                    refreshColliders();
                }

                if (activeTarget) {
                    var dir = activeTarget.transform.position - transform.position;
                    // Aims above the fire by 20% of the distance: a dir of (10, 0) becomes (10,
                    // 2), about 11.3 degrees.
                    dir.y += dir.magnitude * 0.2f;
                    angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

                    if (cannonEnabled) {
                        foreach (var fire in F.opt(activeTarget.GetComponent<FirefighterFire>())) {
                            // Damage equals seconds of spraying, because each physics step adds
                            // one step's duration.
                            fire.takeDamage(Time.fixedDeltaTime);
                        }
                    }
                }
            }

            // Turns a fixed fraction of the remaining angle each step; with a 0.02 s step, that
            // fraction is 0.2.
            if (rotateToTarget) transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, angle), Time.fixedDeltaTime * 10f);
        }
    }
}
