using MoreMountains.CorgiEngine;
using UnityEngine;

namespace Brirario 
{
	/// <summary>
	/// Add this AI Action to an AI Brain to have your character move along with the player's velocity.
    /// 
    /// Animator parameters : none
    /// 
	/// </summary>
	[AddComponentMenu("Brirario/Enemies/AI/Actions/Brirario AI Action Sync Movement with Target")]
	[RequireComponent(typeof(CharacterFly))]
	public class BrirarioAIActionSyncMovementWithTarget : BrirarioAIActionFlyTowardsTarget 
	{
		private BrirarioController _brirarioController;

		/// <summary>
		/// On enter state we apply our new movement settings
		/// </summary>
		public override  void OnEnterState()
		{
			// The base OnEnterState is not called here, so no helper target is made, the brain's
			// target is not replaced and no feedbacks play.
			_characterFly.FlySpeed = 1;

			// Requires a scene object named exactly "Player" that has a BrirarioController.
			_brirarioController = GameObject.Find("Player").GetComponent<BrirarioController>();
			
			// Get the predicted trajectory of the player that we want to fly towards
			SetTrajectory();
			
			// Set and start performing the action
			ActionInProgress = true;
		}

		protected override void Fly()
		{
			if (!ActionInProgress)
				return;

			// Re-syncs to the player's velocity every call, with no frame throttling.
			SetTrajectory();
		}
        
		// In this case, we're just setting the character's fly speed to the velocity of the player
		protected override void SetTrajectory()
		{
			_characterFly.SetHorizontalMove(_brirarioController.Velocity.x);
			_characterFly.SetVerticalMove(_brirarioController.Velocity.y);
		}
	}
}
