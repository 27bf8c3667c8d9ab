/*
 * A serializable snapshot of a Car's six speed and force settings. The constructor copies them
 * from a car and apply writes them back, so the values can be stored and later restored onto the
 * same car or another one.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars
{
    [Serializable]
    public class CarSpeedParameters {
        [SerializeField] float maxSpeed;
        [SerializeField] float wheelSpeed;
        [SerializeField] float wheelForce;
        [SerializeField] float forceRight;
        [SerializeField] float rotationForce;
        [SerializeField] Vector2 relativeForce;

        public CarSpeedParameters([NotNull] Car car) {
            maxSpeed = car.maxSpeed;
            wheelSpeed = car.wheelSpeed;
            wheelForce = car.wheelForce;
            forceRight = car.forceRight;
            rotationForce = car.rotationForce;
            relativeForce = car.relativeForce;
        }

        /// <summary>
        /// Overwrites exactly these six values and no other car state.
        /// </summary>
        public void apply([NotNull] Car car) {
            car.maxSpeed = maxSpeed;
            car.wheelSpeed = wheelSpeed;
            car.wheelForce = wheelForce;
            car.forceRight = forceRight;
            car.rotationForce = rotationForce;
            car.relativeForce = relativeForce;
        }
    }
}
