/*
 * Holds a public IsActive flag, and Deactivate clears it.
 */
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Environments/GeneratedPlatformContainer")]
	public class GeneratedPlatformContainer : MonoBehaviour
	{		
		public bool IsActive;
		
		public void Deactivate()
		{
			IsActive = false;
		}
	}
}
