/*
 * Listens for EnemyEvents while enabled and reacts by type. Kills and player damage are counted
 * per enemy kind, boss attack events go to the BossManager singleton, and boss weapon kills are
 * logged. The counters are shown read-only in the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

namespace Brirario {
	/// <summary>
	/// Listens to EnemyEvents, counts enemy kills and damage taken by the player,
	/// and triggers boss attacks.
	/// </summary>
	[AddComponentMenu("Brirario/Events/Enemy Event Manager")]
	public class EnemyEventManager : MonoBehaviour, MMEventListener<EnemyEvent> 
	{
		public bool DebugMode;
        
		[MMReadOnly]
		public int MeleeKills;
        
		[MMReadOnly]
		public int ProjectileKills;
        
		[MMReadOnly]
		public int MeleePlayerTookDamage;
        
		[MMReadOnly]
		public int ProjectilePlayerTookDamage;

        
		/// <summary>
		/// Starts listening for events
		/// </summary>
		protected virtual void OnEnable()
		{
			// Paired with the matching removal in OnDisable.
			EventRegister.MMEventStartListening<EnemyEvent>(this);
			
			if (!DebugMode)
			{
				Debug.Log("Debug Mode off for Enemy Event Manager");
			}
		}

		/// <summary>
		/// Stops listening for events
		/// </summary>
		protected virtual void OnDisable()
		{
			EventRegister.MMEventStopListening<EnemyEvent>(this);
		}

		/// <summary>
		/// When an EnemyEvent gets caught, we do various things based on its type
		/// </summary>
		/// <param name="enemyEvent">EnemyEvent event.</param>
		public virtual void OnMMEvent(EnemyEvent enemyEvent)
		{
			// The coroutine runs at once up to its only yield, which comes after the switch, so
			// the counters change before OnMMEvent returns.
			StartCoroutine(Process(enemyEvent));
		}

		IEnumerator Process(EnemyEvent enemyEvent)
		{
			switch (enemyEvent.EventType)
			{
				case EnemyEvent.EnemyEventTypes.KillEnemy:
					if (DebugMode)
					{
						Debug.Log("EnemyEventManager: Kill Enemy Event registered");
					}
					
					// Any type other than Melee, Boss included, counts as a projectile kill.
					if (enemyEvent.EnemyType == EnemyEvent.EnemyTypes.Melee)
					{
						MeleeKills++;
						// Unlike the DebugMode messages, these logs are written whatever DebugMode
						// is set to.
						Debug.Log("Killed melee enemy");
					}
					else
					{
						ProjectileKills++;
						Debug.Log("Killed projectile enemy");
					}

					break;
				case EnemyEvent.EnemyEventTypes.DamageBrirario:
					if (DebugMode)
					{
						Debug.Log("EnemyEventManager: Damage Brirario Event registered");
					}
					
					// Same split as for kills: any type other than Melee counts toward
					// ProjectilePlayerTookDamage.
					if (enemyEvent.EnemyType == EnemyEvent.EnemyTypes.Melee)
					{
						MeleePlayerTookDamage++;
						Debug.Log("Brirario took damage from melee enemy");
					}
					else
					{
						ProjectilePlayerTookDamage++;
						Debug.Log("Brirario took damage from projectile enemy");
					}	
					break;
				case EnemyEvent.EnemyEventTypes.TriggerBossAttack:
					if (DebugMode)
					{
						Debug.Log("EnemyEventManager: Trigger Boss Attack Event registered");
					}

					// A boss must already be spawned, because BossManager.SpawnBoss sets the brain
					// that this call uses.
					BossManager.Instance.TriggerAttack();
					break;
				case EnemyEvent.EnemyEventTypes.KillBossWeapon:
					if (DebugMode)
					{
						Debug.Log("EnemyEventManager: Kill Boss Weapon Event registered");
					}

					Debug.Log("Boss Weapon Destroyed.");
					break;
				default:
					if (DebugMode)
					{
						Debug.Log("EnemyEventManager: We don't know how to handle this event");
					}
					break;
			}
			yield return null;
		}
	}
}
