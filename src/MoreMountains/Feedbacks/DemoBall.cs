using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
	/// <summary>
	/// This class sole role is to show a device and pool usage example
	/// </summary>
	public class DemoBall : MonoBehaviour
	{
		public float LifeSpan = 2f;
		public MMFeedbacks DeathFeedback;

		protected WaitForSeconds _demoBallLifespan;
		
		/// <summary>
		/// On start, we initialize our wait for seconds
		/// </summary>
		protected virtual void Start()
		{
			// Built once in Start, so changing LifeSpan later has no effect on this ball.
			_demoBallLifespan = new WaitForSeconds(LifeSpan);
			StartCoroutine(ProgrammedDeath());
		}

		/// <summary>
		/// Triggers the death animation after LifeSpan seconds has passed
		/// </summary>
		protected virtual IEnumerator ProgrammedDeath()
		{
			yield return _demoBallLifespan;
			// The feedback is optional; the ball is only deactivated, not destroyed, so it can be
			// reused.
			DeathFeedback?.PlayFeedbacks();
			gameObject.SetActive(false);
		}
	}
}
