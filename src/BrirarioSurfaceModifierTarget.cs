using System;
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace Brirario
{
	/// <summary>
	/// Data class the tracks the state of the surface modifier on a specific character
	/// </summary>
	[Serializable]
	public struct BrirarioSurfaceModifierTarget
	{
		/// <summary>
		/// The targeted controller to apply the modifier
		/// </summary>
		public BrirarioController TargetController;
		/// <summary>
		/// The targeted character to apply the modifier
		/// </summary>
		public BrirarioCharacter TargetCharacter;
		/// <summary>
		/// The last position at which a force was applied, to avoid applying the same force twice on the same spot.
		/// </summary>
		public Vector2 LastForceAppliedAt;
	}
}
