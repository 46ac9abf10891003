using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	/// <summary>
	/// This class is a parent class for attacking actions that requires a behavior where the enemy moves from outside
	/// the camera view to directly in front of the player before attacking. It performs the following duties:
	/// <list type="number">
	/// <item>
	/// <description>Disables the enemy's sprite renderer while performing this action.</description>
	/// </item>
	/// <item>
	/// <description>Creates a clone of the prefab being used in a movable state manually.</description>
	/// </item>
	/// <item>
	/// <description>Parents the clone to the target's parent so it moves along with the player.</description>
	/// </item>
	/// <item>
	/// <description>Resets the enemy position and rotation to match the clone's position and position rotation we moved.</description>
	/// </item>
	/// </list>
	/// </summary>
	public class BrirarioAIActionMoveToAttackPoint : AIAction
	{
		[Tooltip("Position relative to target that the enemy should move to before attacking")]
		public Vector3 FinalAttackPosition;
		
		[Tooltip("Prefab we use as a stand-in when manually manipulating the enemy")]
		public GameObject shellPrefab;

		protected GameObject moveableShell;
		public SpriteRenderer SpriteRenderer;
		protected Vector2 diffInPosition;
		
		protected float timeInState;

		protected Vector3 startingPosition = Vector3.zero;
		
		[Tooltip("Used to get the amount of time we need for transition to attack point")]
		public AIDecisionTimeInState AIDecisionTimeInState;
		
		protected float timestep;
		protected override void Initialization()
		{   
			// Note here, we're assuming that the target is vertically and horizontally located in such a way that
			// it will not change at all during the execution of the action.
			timeInState = AIDecisionTimeInState.AfterTimeMin;
			// The physics step split across the 2D velocity iterations. For example, 0.02 / 8 =
			// 0.0025.
			timestep =  Time.fixedDeltaTime / Physics2D.velocityIterations;
		}

		public override void OnEnterState()
		{
			// We want the enemy to move in an elegant way outside of the bounds of the main camera
			// view and then move just as the player comes into view and be ready to take a swipe at the player.
			
			// At the start of performing this action, we want to disable the enemy's sprite renderer. 
			// Since the action is a movement action and the enemy is assumed to be flying around, this
			// won't affect gameplay as it won't be just sitting there in the sky somewhere... it'll be far, far away.
			SpriteRenderer.enabled = false;
			
			// We also want to create a duplicate "shell" of the enemy we need to manually manipulate for the action to work.
			moveableShell = Instantiate(shellPrefab, transform.position, transform.rotation);
			moveableShell.name = "Enemy Shell";
			
			// Parent the shell to the target's parent so it moves relative to the player
			moveableShell.transform.SetParent(_brain.Target.parent);

			// Track the position the enemy moved from in the instance of this script
			startingPosition = moveableShell.transform.localPosition;
			// A local-space offset. It relies on the parent's frame not rotating or scaling during
			// the action.
			diffInPosition = FinalAttackPosition - moveableShell.transform.localPosition;
		}

		public override void PerformAction()
		{
			Debug.Log("You must overwrite this function in a child class");
		}
		
		public override void OnExitState()
		{
			// Detach the enemy from its parent
			gameObject.transform.SetParent(null);
			// set the enemy's position to be ready to attack
			this.transform.position = moveableShell.transform.position;
			this.transform.rotation = moveableShell.transform.rotation;
			// Enable the  renderer so the enemy can be seen now
			SpriteRenderer.enabled = true;
			
			// Destroy the shell
			Destroy(moveableShell);
		}
	}
}
