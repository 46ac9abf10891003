using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	/// <summary>
	/// Waits timeInState seconds, then goes to TransitionToState. Elapsed time is never reset, so
	/// it only delays once per instance.
	/// </summary>
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Pre Attack Movement")]
	public class AIActionPreAttackMovement : AIAction
	{
		[Tooltip("Amount of time to wait before transitioning to next state")]
		public float timeInState = 1;
		[Tooltip("State to transition to")]
		public string TransitionToState = "Attack";

		private float timeInStateElapsed;

		public override void OnEnterState()
		{
			StartMovement();

			base.OnEnterState();
		}

		protected void StartMovement()
		{
			Debug.Log("Start Movement");
		}

		public override void PerformAction()
		{
			timeInStateElapsed += Time.deltaTime;

			if (timeInStateElapsed > timeInState)
			{
                _brain.TransitionToState(TransitionToState);
			}
		}
	}
}
