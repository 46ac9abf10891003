/*
 * Slows game time while the rider is not grounded, cannot jump, and holds the stick partway. The
 * stick must sit between 0.25 and MaxActivateFinesseStickDistanceFromCenter for longer than
 * FinesseActivateTime. Entering and leaving use MMTimeScaleEvent lerps, to the game manager's
 * FinesseTimescale or back to 1. The manager's state flags keep either transition from starting
 * twice. Pushing past the cutoff, releasing the stick, or any grounded, grinding, damaged, crashed
 * or tumbling state resets the timer and returns time to normal.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Finesse Time")]
	public class BrirarioFinesseTime : BrirarioAbility
	{
		[Tooltip("Time that the player's stick must be in the position range in order to activate finesse time")]
		public float FinesseActivateTime = 0.66f; // Determines how long you need to hold x input at a distance from the center to activate fine control.

		[Tooltip("Time to transition from normal time to finesse time. It takes x seconds to go from full speed to finesse speed")]
		public float FinesseLerpTime = 0.66f;

		[Tooltip("Cutoff distance for not allowing Finesse Time")]
		public float MaxActivateFinesseStickDistanceFromCenter = 0.9f;

		private float _stickInFinessePositionElapsed = 0f;

		protected override void Initialization()
		{
			base.Initialization();

			try{
				// Setup resets time scale to 1 with no lerp. The catch only logs, so the manager
				// flags below are set even if the reset fails.
				MMTimeScaleEvent.Trigger(MMTimeScaleMethods.Reset, 1.0f, 1000000f, false, 0.0f, true); //Sometimes this breaks, idk why.
			}catch{
				Debug.Log("Not ready yet");
			}

			BrirarioGameManager.Instance.IsNormalTime = true;
			BrirarioGameManager.Instance.IsActivatingFinesseTime = false;
			BrirarioGameManager.Instance.IsFinesseTimeActive = false;
			BrirarioGameManager.Instance.IsDectivatingFinesseTime = false;
		}

		protected override void HandleInput(){}

		public void FixedUpdate()
		{
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused){
				return;
			}

			// The 0.25 lower bound is a dead zone: a resting stick resets finesse every step.
			if(!_brirarioController.CanFlip
				|| _brirarioController.HasTakenDamage
				|| _brirarioController.IsGrinding
				|| _brirarioController.IsTumbling
				|| _brirarioController.CanJump
				|| _brirarioController.IsFullyGrounded
				|| _brirarioController.HasCrashed
				|| Mathf.Abs(_horizontalInput) < 0.25f){
					ResetFinesse();
				return;
			}

			// Once finesse is active, only pushing past the cutoff ends it; anywhere between 0.25
			// and the cutoff keeps it.
			if(BrirarioGameManager.Instance.IsFinesseTimeActive){
				if(Mathf.Abs(_horizontalInput) > MaxActivateFinesseStickDistanceFromCenter){
					ResetFinesse();
					return;
				}
			}else{
				if(Mathf.Abs(_horizontalInput) < MaxActivateFinesseStickDistanceFromCenter){
					// With 0.02 s physics steps and the default 0.66 s, activation comes after
					// about 33 steps in range.
					_stickInFinessePositionElapsed += Time.fixedDeltaTime;

					if(_stickInFinessePositionElapsed > FinesseActivateTime){
						EnterFinesseTime();
						return;
					}
				}else{
					ResetFinesse();
				}
			}
		}

		private void EnterFinesseTime()
		{
			if(BrirarioGameManager.Instance.IsActivatingFinesseTime || BrirarioGameManager.Instance.IsFinesseTimeActive){
				return;
			}
			
			AbilityStartFeedbacks.PlayFeedbacks();
			AbilityStopFeedbacks.StopFeedbacks();

			BrirarioGameManager.Instance.IsActivatingFinesseTime = true;
			BrirarioGameManager.Instance.IsDectivatingFinesseTime = false;
			
			// Time scale moves to the manager's FinesseTimescale over FinesseLerpTime seconds.
			MMTimeScaleEvent.Trigger(MMTimeScaleMethods.Reset, BrirarioGameManager.Instance.FinesseTimescale, 1000000f, true, FinesseLerpTime, true);
		}

		private void ResetFinesse()
		{
			_stickInFinessePositionElapsed = 0f;

			// There is nothing to undo if time is already returning or normal, but the timer above
			// is still cleared.
			if(BrirarioGameManager.Instance.IsDectivatingFinesseTime || BrirarioGameManager.Instance.IsNormalTime){
				return;
			}

			AbilityStartFeedbacks.StopFeedbacks();
			AbilityStopFeedbacks.PlayFeedbacks();
			BrirarioGameManager.Instance.IsActivatingFinesseTime = false;
			BrirarioGameManager.Instance.IsDectivatingFinesseTime = true;
			// The return to full speed lerps over a fixed 0.2 s rather than FinesseLerpTime.
			MMTimeScaleEvent.Trigger(MMTimeScaleMethods.Reset, 1.0f, 1000000f, true, 0.2f, true);
		}
	}
}
