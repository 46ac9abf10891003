using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Brirario 
{
	/// <summary>
	/// Accelerates a shell toward the attack point over timeInState, using a = 2(d - v·t)/t².
	/// </summary>
	[AddComponentMenu("Brirario/Enemies/AI/Actions/Brirario AI Constant Accel to Attack Point")]
	public class BrirarioAIActionConstantAccelToAttackPoint : BrirarioAIActionMoveToAttackPoint
	{
		private Rigidbody2D rigidbody2D;
		private Rigidbody2D snowboardRb2D;
		private Vector3 snowboardVLastFrame = Vector3.zero;
		private Vector3 accelRate;
		
		public MMFeedbacks AccelToPointFeedbacks;
		
		public override void OnEnterState()
		{
			// The base call must run first, because it creates moveableShell and computes
			// diffInPosition.
			base.OnEnterState();
			
			// Get the Rigid Body of the snowboard player so we can get the relative acceleration between frames
			snowboardRb2D = _brain.Target.parent.GetComponent<Rigidbody2D>();
			rigidbody2D = moveableShell.GetComponent<Rigidbody2D>();
			
			// Relative to the player, we start without any extra velocity
			Vector2 lastKnownPlayerVelocity = Vector2.zero;
			
			// To calculate our acceleration rate, we use the same physics formula there is for position
			// Once this is calculated, it's split between x and y while factoring in timestep 
			var accel = 2 * (diffInPosition - lastKnownPlayerVelocity * timeInState) / (Mathf.Pow(timeInState,2));
			// Scales by timestep, which is fixedDeltaTime divided by the velocity iteration count.
			accelRate.x = accel.x * timeInState * timestep;
			accelRate.y = accel.y * timeInState * timestep;

			// Set the initial starting velocity of the moveable shell as equivalent to the player's
			snowboardVLastFrame = snowboardRb2D.velocity;
			// Matching the player's velocity means only the extra acceleration needs adding.
			rigidbody2D.velocity = snowboardRb2D.velocity;
			
			// Set the physics drag so when we go too fast we slow down at an appropriate rate
			rigidbody2D.drag = snowboardRb2D.drag;
			
			AccelToPointFeedbacks.PlayFeedbacks();
		}

		/// <summary>
		/// On Update
		/// </summary>
		public override void PerformAction()
		{
			MoveToAttackPoint();
		}

		private void MoveToAttackPoint()
		{
			// Now that we start with the right velocity, factor in the additional acceleration required
			// To get where we're going, and composite that with the player's velocity from the last frame
			var relativeAccel = snowboardRb2D.mass * ((Vector3)snowboardRb2D.velocity - snowboardVLastFrame);
			// Runs from PerformAction once a frame, so it is scaled by the frame's time and the
			// force gathered before each physics step does not depend on the frame rate.
			rigidbody2D.AddForce( 2 * (accelRate + relativeAccel * rigidbody2D.mass) *
			                      Time.deltaTime / timeInState);
			
			// Cache the value for next frame so we can use it in calculations
			snowboardVLastFrame = snowboardRb2D.velocity;
		}
	}
}
