/*
 * Makes a flying melee enemy lunge at the player. On entry it rotates the model, turns on its
 * damage component, reparents itself under the player transform and records its start position.
 * Each frame it eases toward the parent's position over TimeInState and turns to face it. Once the
 * time is used up it requests "Retreat".
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[RequireComponent(typeof(CharacterFly))]
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Melee Attack")]
	public class AIActionMeleeAttack : AIAction
	{
		[Tooltip("The amount of time it should take the projectile to hit the target")]
		public float TimeInState;
		public GameObject ModelContainer;

		protected float _attackDurationElapsed;
		protected Vector3 _startPosition;
		public MMFeedbacks AttackFeedbacks;

		public override void OnEnterState()
		{
			ModelContainer.transform.eulerAngles = new Vector3(0, 0, -90);

			GetComponent<BrirarioDamageOnTouch>().enabled = true;
			// With the player as parent, the lunge target moves with the player.
			// DeflectionManager's failed-defeat path clears this parent again before the retreat.
			transform.parent = BrirarioLevelManager.Instance.DefaultPlayerTransformObject();

			_startPosition = transform.position;

			AttackFeedbacks.PlayFeedbacks();
			base.OnEnterState();
		}

		public override void PerformAction()
		{
			_attackDurationElapsed += Time.deltaTime;

			if (_attackDurationElapsed > TimeInState)
			{
				_attackDurationElapsed = TimeInState;
				_brain.TransitionToState("Retreat");
			}

			float lerpFactor = _attackDurationElapsed / TimeInState;

			lerpFactor = 1 - Mathf.Cos((lerpFactor * Mathf.PI) * 0.5f);

			transform.position = Vector3.Lerp(_startPosition, transform.parent.position, lerpFactor);

			transform.rotation = Quaternion.LookRotation(Vector3.forward, transform.parent.position - transform.position);
		}
	}
}
