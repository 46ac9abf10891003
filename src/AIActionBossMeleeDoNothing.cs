/*
 * Extends the do-nothing action by setting AttackObject's rotation to 90 degrees about Z before
 * the base entry logic runs.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Boss Melee Do Nothing")]
	public class AIActionBossMeleeDoNothing : AIActionDoNothing
	{
		public GameObject AttackObject;

		public override void OnEnterState()
		{
			AttackObject.transform.eulerAngles = new Vector3(0, 0, 90);
			base.OnEnterState();
		}
	}
}
