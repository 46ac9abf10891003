/*
 * Sends a flying enemy away along RetreatVector at a fly speed of 1 when it enters the state. A
 * coroutine then destroys the whole GameObject two seconds later.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections;
using UnityEngine;

namespace Brirario
{
	[RequireComponent(typeof(CharacterFly))]
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Retreat")]
	public class AIActionRetreat : AIAction
	{
		[Tooltip("Vector in which player should move upon retreat")]
		public Vector2 RetreatVector = new Vector2(0, 100);

		protected CharacterFly _characterFly;

		/// <summary>
		/// Caches CharacterFly; the RequireComponent attribute ensures the component is on the
		/// object.
		/// </summary>
		protected override void Initialization()
		{
			_characterFly = gameObject.GetComponent<CharacterFly>();
		}

		public override void OnEnterState()
		{
			_characterFly.FlySpeed = 1f;
			_characterFly.SetHorizontalMove(RetreatVector.x);
			_characterFly.SetVerticalMove(RetreatVector.y);

			StartCoroutine("DisableSelf");
		}

		public override void PerformAction()
		{
		}

		IEnumerator DisableSelf()
		{
			yield return new WaitForSeconds(2f);
			
			Destroy(this.gameObject);
		}
	}
}
