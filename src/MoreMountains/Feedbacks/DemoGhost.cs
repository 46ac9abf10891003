/*
 * Hides its game object when an animation reports its end.
 */
using UnityEngine;

namespace MoreMountains.Feedbacks
{
	public class DemoGhost : MonoBehaviour 
	{
		public virtual void OnAnimationEnd()
		{
			gameObject.SetActive(false);
		}
	}
}
