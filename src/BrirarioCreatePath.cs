/*
 * Every FrameInterval frames, adds the controller's current world position to PathTraceManager. In
 * boss levels the component disables itself at setup.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Create Path")]
	public class BrirarioCreatePath : BrirarioAbility
	{
		[Tooltip("number of frames to wait before printing a new dot (This dramatically slows down if editor is open)")]
		public int FrameInterval = 20;

		protected override void Initialization()
		{
			base.Initialization();

			if(BrirarioLevelManager.Instance.LevelType == BrirarioLevelManager.LevelTypes.Boss){
				base.enabled = false;
			}
		}

		protected void Update()
		{
			// A point is recorded on frames whose count is a multiple of FrameInterval; with 20,
			// that is frames 20, 40, 60 and so on.
			if(Time.frameCount % FrameInterval == 0){
				PathTraceManager.Instance.AddPoint(_brirarioController.CurrentPosition.TransformPoint(Vector3.zero));
			}
		}
	}
}
