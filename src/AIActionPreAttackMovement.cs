using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	/// <summary>
	/// Waits timeInState seconds, then goes to TransitionToState. Elapsed time is reset on each
	/// entry, so every visit waits the full time.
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
			timeInStateElapsed = 0f;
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
