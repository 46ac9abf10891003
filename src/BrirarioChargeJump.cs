/*
 * Replaces the base press-to-jump with a charged jump read in FixedUpdate. While the jump button
 * is held, charge time builds up and a downward force presses on the body. On release, if the
 * charge exceeds minChargeTime, it jumps when grounded, grinding or still inside the grace
 * timeout. Jump force grows linearly with charge up to maxChargeTime. Update scales ChargeSprite
 * to show the charge before running the base jump timer.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using UnityEngine.Assertions;
using Cinemachine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Charge Jump")]
	public class BrirarioChargeJump : BrirarioJump
	{
		[Tooltip("Time in seconds that the button must be held down in order to jump")]
		public float minChargeTime = 0.25f;
		[Tooltip("Time in seconds that the button can be held for maximum jump force")]
		public float maxChargeTime = 0.5f;
		[Tooltip("Force applied to downards movement on jump charge. The code normalizes the direction of the player and then multiplies the vector by this factor to get total force applied")]
		public float downwardForceChargeFactor = 10f;
		[Tooltip("The object we apply force to when charging jump")]
		public Rigidbody2D brirarioBodyRb2d;
		public float upwardForceChargeFactor = 30f;

		/// <summary>
		/// Force per second of charge, chosen so that a full charge reproduces the configured
		/// jumpForce.
		/// </summary>
		private float jumpToTimeChargeScale;
		private float maxJumpForce;
		private float chargeTimeElapsed = 0f;

		public GameObject ChargeSprite;
		private float maxFeedbackSpriteScale = 1f;

		protected override void Initialization()
		{
			base.Initialization();
			maxJumpForce = jumpForce;
			// The value is captured once here because Jump overwrites jumpForce with the charged
			// value. For example, jumpForce 32 with maxChargeTime 0.5 gives 64 per second, so 0.25
			// s of charge yields 16.
			jumpToTimeChargeScale = maxJumpForce / maxChargeTime;
		}

		public override void Update()
		{
			IllustrateCharge();

			base.Update();
		}

		private void IllustrateCharge()
		{
			// The scale is the charge fraction, capped at maxFeedbackSpriteScale. For example,
			// 0.25 s of a 0.5 s maximum gives 0.5, and any longer charge stays at 1.
			float scale = Mathf.Min((chargeTimeElapsed * 1f / maxChargeTime) * maxFeedbackSpriteScale, maxFeedbackSpriteScale);

			ChargeSprite.transform.localScale = new Vector3(scale, scale, 1f);
		}

		/// <summary>
		/// Left empty so the base press-to-jump input never runs; all jump input is read in
		/// FixedUpdate.
		/// </summary>
		protected override void HandleInput(){}

		public void FixedUpdate()
		{
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused || _brirarioController.IsTumbling){
				return;
			}

			// Lunging or an active trick throws away any charge built so far.
			if(_brirarioController.IsLunging || _brirarioController.ActiveTrickCount > 0){
				chargeTimeElapsed = 0f;
				return;
			}

			if(_inputManager.JumpButton.State.CurrentState == MMInput.ButtonStates.ButtonPressed){
				chargeTimeElapsed += Time.fixedDeltaTime;

				if(!_brirarioController.IsGrinding){
					ApplyDownardForce();
				}
				return;
			}else{
				// A tap of minChargeTime or less, or a release when no jump is allowed, only
				// clears the charge.
				if(chargeTimeElapsed > minChargeTime && !_brirarioController.IsLunging){
					if(_brirarioController.CanJump || _brirarioController.IsGrinding || _brirarioController.TimeSinceFullyGrounded < JumpAfterGroundedTimeout || _brirarioController.TimeSinceGrinding < JumpAfterGroundedTimeout){
						Jump();
						return;
					}
				}
				chargeTimeElapsed = 0f;
				return;
			}
		}

		protected override void Jump()
		{
			if(_brirarioController.IsGrinding){
				_brirarioController.EndGrind(true);
			}

			PlayAbilityStartFeedbacks();

			Vector3 jumpDirection = _brirarioController.NormalizedDirectionOf(90f);

			jumpForce = Mathf.Min(chargeTimeElapsed, maxChargeTime) * jumpToTimeChargeScale;

			jumpVector = (Vector2)(jumpDirection * jumpForce);
			// The body rigidbody gets a fixed upward impulse that does not depend on charge, while
			// the controller gets the charge-scaled impulse.
			brirarioBodyRb2d.AddForce((Vector2)(jumpDirection * upwardForceChargeFactor), ForceMode2D.Impulse);
			_brirarioController.ApplyImpulseForce(jumpVector);
			
			chargeTimeElapsed = 0f;

			HandlePostJumpState();
		}

		private void ApplyDownardForce()
		{
			brirarioBodyRb2d.AddForce((Vector2)(_brirarioController.NormalizedDirectionOf(270f) * downwardForceChargeFactor));
			// Each physics step pushes the body along the 270° direction and the controller along
			// 90°, both scaled by the same factor.
			_brirarioController.ApplyForce((Vector2)(_brirarioController.NormalizedDirectionOf(90f) * downwardForceChargeFactor));
		}
	}
}
