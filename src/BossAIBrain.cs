/*
 * Runs the boss. While more than one weapon brain remains, it updates the base brain and, after a
 * random interval, picks a weapon brain and marks an attack as queued. A separate caller fires the
 * queued attack through TriggerAttack, which sends that weapon to "InitiateAttack" and rolls the
 * next interval. When at most one weapon is left and it is missing or disabled, the boss kills
 * itself after DeathDelayTime.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/AI/Boss AI Brain")]
	public class BossAIBrain : AIBrain
	{
		public float MinTimeBetweenAttacks = 5;
		public float MaxTimeBetweenAttacks = 10;
		[Tooltip("Amount of time to wait to kill boss after all of boss' children AI have been killed")]
		public float DeathDelayTime;

		[MMReadOnly]
		public bool IsAttackQueued;
		private AttackTypes _queuedAttackType;

		enum AttackTypes
		{
			Projectile,
			Melee,
		}

		[Header("AI Components")]
		public List<BossWeaponAIBrain> WeaponBrains;
		private BossWeaponAIBrain _queuedBrainForAttack;
		private float _intervalToNextAttack;
		/// <summary>
		/// Counts seconds since the last interval roll. The interval and this counter both start at
		/// zero, so the first attack is queued on the first counted frame.
		/// </summary>
		private float _intervalToNextAttackExpired;
		private int _killedWeaponCount;

		private Health _bossHealth;
		private bool _isDying;

		protected override void Start()
		{
			base.Start();
            Target = BrirarioLevelManager.Instance.DefaultPlayerTransformObject();
		}

		protected override void Update()
		{
			if (WeaponBrains.Count <= 1)
			{
				if (WeaponBrains.Count == 0 || !WeaponBrains[0].enabled)
				{
					// DelayedKillSelf sets _isDying as its first step, which stops later frames
					// from starting the coroutine again.
					if (_isDying == false)
					{
						Debug.Log("die");
						StartCoroutine("DelayedKillSelf");
					}
				}

				return;
			}

			base.Update();

			if (IsAttackQueued)
			{
				return;
			}

			_intervalToNextAttackExpired += Time.deltaTime;

			if (_intervalToNextAttackExpired >= _intervalToNextAttack)
			{
				QueueRandomAttack();
			}
		}

		IEnumerator DelayedKillSelf()
		{
			_isDying = true;

			yield return new WaitForSeconds(DeathDelayTime);
			this.GetComponent<Health>().Damage(1000000, this.gameObject, 0f, 0f);
			
		}

		public void QueueRandomAttack()
		{
			if (WeaponBrains.Count == 0)
			{
				return;
			}

			//Pick random brain to do attack
			int index = UnityEngine.Random.Range(0, WeaponBrains.Count);

			Debug.Log(index);

			_queuedBrainForAttack = WeaponBrains[index];

			if (_queuedBrainForAttack.enabled)
			{
                
				IsAttackQueued = true;

			}
			else
			{
				// A disabled brain is removed and the pick is repeated. The recursion ends when an
				// enabled brain is found or the list is empty.
				WeaponBrains.RemoveAt(index);
				QueueRandomAttack();
			}
		}

		public void TriggerAttack()
		{
			if (!IsAttackQueued)
			{
				return;
			}

			//Make random brain do attack - requires boss interrupt any itterruptable actions

			_queuedBrainForAttack.TransitionToState("InitiateAttack");

			PrepareEnqueNextAttack();

			Debug.Log("Attack triggered");
		}

		public void PrepareEnqueNextAttack()
		{
			IsAttackQueued = false;
			_intervalToNextAttack = UnityEngine.Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks);
			_intervalToNextAttackExpired = 0f;
		}
	}
}
