using MoreMountains.CorgiEngine;
using UnityEngine;

namespace Brirario 
{
	/// <summary>
	/// Reaches the offset point at a constant rate by the time the decision's minimum time in state
	/// runs out.
	/// </summary>
	[AddComponentMenu("Brirario/Enemies/AI/Actions/Brirario AI Constant Speed to Attack Point")]
	public class BrirarioAIActionConstantSpeedToAttackPoint : BrirarioAIActionFlyTowardsTarget
	{
		[Tooltip("Position relative to target that the enemy should move to before attacking")]
		public Vector2 DestinationPosition;
		
		[Tooltip("The AI Decision Time In State used to determine duration of movement to endpoint")]
		public AIDecisionTimeInState AIDecisionTimeInState;
		
		public override void OnEnterState()
		{
			// The AI Decision TimeInState determines the amount of time we should spend here before attack so we cache that for reference later
			movementDuration = AIDecisionTimeInState.AfterTimeMin;
			base.OnEnterState();
		}

		// Get the position of the player after movementDuration seconds have passed from the moment the enemy enters the state
		// The target for the enemy will be, for example, this future position + a preset offset hard coded in the AI Brain component of the enemy
		protected override void SetTrajectory()
		{
			predictedMoveToLocation =
				Snowboard.futurePositionInSeconds(movementDuration - elapsedTime) + DestinationPosition;
			base.SetTrajectory();
		}
	}
}
