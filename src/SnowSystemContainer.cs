using UnityEngine;

namespace Brirario
{
	/// <summary>
	/// These objects are pre-positioned with snow particle systems parented that are disabled by default
	/// Doing this pooling avoids error spam on particle system resimulation (not sure why it happens with toggling)
	/// 
	/// </summary>
	[AddComponentMenu("Brirario/Backgrounds/Snow System Container")]
	public class SnowSystemContainer : MonoBehaviour
	{
		[Tooltip("Distance above center postion to place snow particle container")]
		public Vector3 _snowParticleContainerOffset = new Vector3(0, 45, 0);

		private SnowParticleContainer _snowParticleContainer;

		/// <summary>
		/// Returns early if a container is already held, so repeated calls don't take a second one
		/// from the pool.
		/// </summary>
		public void EnableByCollision()
		{
			// A hack -- don't know why sometimes this is enabled more than once...
			if (_snowParticleContainer) 
			{ 
				return; 
			}

			_snowParticleContainer = BrirarioLevelManager.Instance.GetAvailableSnowParticleContainer();

			// Parented so the container moves with this object.
			_snowParticleContainer.transform.parent = transform;

			_snowParticleContainer.transform.position = this.transform.position + _snowParticleContainerOffset;

			_snowParticleContainer.IsActive = true;

		}

		/// <summary>
		/// Expects EnableByCollision to have run first, since it uses the held container.
		/// </summary>
		public void DisableByCollision()
		{
			_snowParticleContainer.Deactivate();
			_snowParticleContainer = null;
		}

		public void OnDrawGizmos()
		{
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.1f);
			Gizmos.DrawCube(transform.position, new Vector3(100, 100, 1));
		}
	}
}
