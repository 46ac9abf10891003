/*
 * On entering the death state, it deals 1 damage to the enemy's own health, turns off flight and
 * detaches from any parent, then runs the base entry logic.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Melee Enemy Die")]
	public class AIActionMeleeEnemyDie : AIAction
	{
		public override void OnEnterState()
		{
			GetComponent<BrirarioMeleeEnemyHealth>().Damage(1, gameObject, 0f, 0f);

			GetComponent<CharacterFly>().enabled = false;

			transform.parent = null;

			base.OnEnterState();
		}

		public override void PerformAction()
		{
		}
	}
}
