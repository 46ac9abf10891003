/*
 * Basic jump. On the frame the jump button goes down, it jumps if fully grounded or grounded
 * within the last JumpAfterGroundedTimeout seconds. It does not jump while lunging or within
 * jumpTimeout of the last jump. Jump applies an impulse along the controller's 90° direction.
 * HandlePostJumpState then closes the grounded grace window and restarts the jump timer.
 * Subclasses override both methods.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using UnityEngine.Assertions;
using Cinemachine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Jump")]
	public class BrirarioJump : BrirarioAbility
	{
		[Tooltip("Force with which to push player upwards on jump. (Good to set at 4x total mass of player)")]
		public float jumpForce = 32f;


		protected Vector2 jumpVector;
		public float JumpAfterGroundedTimeout = 0.1f;

		protected float jumpTimeout;
		protected float elapsedTimeSinceJump;

		protected override void Initialization()
		{
			base.Initialization();
			// Twice the grace window: 0.1 gives 0.2 s between jumps, so the grace period can't
			// allow a second jump right after the first.
			jumpTimeout = JumpAfterGroundedTimeout * 2f;
		}

		public virtual void Update()
		{
			elapsedTimeSinceJump += Time.deltaTime;
		}

		protected override void HandleInput()
		{
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused){
				return;
			}

			if(_inputManager.JumpButton.State.CurrentState == MMInput.ButtonStates.ButtonDown){
				if(_brirarioController.IsLunging){
					return;
				}
				if(elapsedTimeSinceJump < jumpTimeout){
					return;
				}

                if(_brirarioController.IsFullyGrounded || _brirarioController.TimeSinceFullyGrounded < JumpAfterGroundedTimeout){
					Jump();
				}
			}
		}

		protected virtual void Jump(){
			PlayAbilityStartFeedbacks();
			jumpVector = (Vector2)(_brirarioController.NormalizedDirectionOf(90f) * jumpForce);
			_brirarioController.ApplyImpulseForce(jumpVector);
			HandlePostJumpState();
		}

		protected virtual void HandlePostJumpState(){
			// Expiring the grounded time closes the grace window, so it can't trigger another
			// jump.
			_brirarioController.ExpireTimeSinceFullyGrounded();
			elapsedTimeSinceJump = 0f;
		}
	}
}
