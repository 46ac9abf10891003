/*
 * A pooled snow container with an IsActive flag that Deactivate clears; Start records its initial
 * position.
 */
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Backgrounds/Snow Particle Container")]
	public class SnowParticleContainer : MonoBehaviour
	{		
		public bool IsActive;
		private Vector3 _startingPosition;

		public void Start()
		{
			_startingPosition = transform.position;
		}

		public void Deactivate()
		{
			IsActive = false;
		}
	}
}
