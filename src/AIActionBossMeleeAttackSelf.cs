/*
 * Runs a boss AI state that pulls the attack object back to the boss over TravelTime seconds, then
 * damages the boss's own weapon health and returns the brain to Idle. OnEnterState resets the
 * timer, records where the object starts and plays the deflect feedback. PerformAction then
 * advances the timer each frame.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario 
{
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Boss Melee Attack Self")]
	public class AIActionBossMeleeAttackSelf : AIAction 
	{
		[Tooltip("Time it takes for melee object to hit player")]
		public float TravelTime = 1.0f;
		
		[Tooltip("Damage to apply to boss on successful deflection by player")]
		public int DamageAmount = 1;
		
		public GameObject AttackObject;
		private Vector3 _startPosition;

		public MMFeedbacks DeflectFeedbacks;
		private float _timerElapsed;
		
		public override void OnEnterState()
		{
			_timerElapsed = 0.0f;
			_startPosition = AttackObject.transform.position;
			DeflectFeedbacks.PlayFeedbacks();
			ActionInProgress = true;
		}

		public override void PerformAction()
		{
			_timerElapsed += Time.deltaTime;

			// When time runs out, the line is hidden, the damage is applied and the brain switches
			// to Idle, which ends this state.
			if (_timerElapsed >= TravelTime)
			{
				AttackObject.GetComponent<BossBoxingGlove>().DisableLine();
				GetComponent<BrirarioBossWeaponHealth>().Damage(DamageAmount, gameObject, 0,0);;
				_brain.TransitionToState("Idle");
			}
			else
			{
				float scaledTimerElapsed = _timerElapsed / TravelTime;
				// Sine easing starts fast and slows on arrival. Halfway through, sin(π/4) ≈ 0.71,
				// so 71% of the distance is covered. The end point is the boss's current position,
				// so the object follows a boss that moves.
				scaledTimerElapsed = Mathf.Sin(scaledTimerElapsed * Mathf.PI * 0.5f);
				AttackObject.transform.position = Vector3.Lerp(_startPosition, transform.position, scaledTimerElapsed);	
				AttackObject.transform.rotation =
					Quaternion.LookRotation(Vector3.forward, transform.position - AttackObject.transform.position);
			}

		}
	}
}
