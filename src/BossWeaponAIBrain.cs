/*
 * Weapon brain that reads the player transform from its boss brain's Target.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/AI/Boss Weapon AI Brain")]
	public class BossWeaponAIBrain : AIBrain
	{
		public BossAIBrain BossAIBrain;
		public Transform PlayerTransform => BossAIBrain.Target;
	}
}
