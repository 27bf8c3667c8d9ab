/*
 * Inspector-set settings for a car's weapon: projectile prefab, forces, cooldown and rate, count,
 * muzzle point, particles, optional sound and events fired on a shot. It holds data only.
 */
using System;
using JetBrains.Annotations;
using AdvancedInspector;
using Assets.Code;
using Assets.Code.GameType;
using Assets.modules.code_events.Events;
using Spine.Unity;
using UnityEngine;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.unity_serialization;

namespace Assets.Code {
	public class CarProjectileBinding : MonoBehaviour
	{
		[NotNull]
		public ProjectileMovement projectilePrefab;
		public float pushBackForce = 10;
		public float fireForce = 30.0F;
		public float fireCooldown = 1.0F;
		public float projectileShootingRate = 0.4f;
		public int projectileCount = 1;
		[NotNull]
		public Transform shotPosition;
		[NotNull]
		public ParticleSystem particles;
		public bool inheritCarVelocity;

		[Serializable]
		public class ShootingSound : UnityOption<SoundInfo> {}
		[NotNull]
		public ShootingSound shootingSound;

		[NotNull]
	    [CreateDerived]
	    [SerializeField]
	    public CodeEvent[] onShootCodeEvent = CodeEvent.empty;
	}
}
