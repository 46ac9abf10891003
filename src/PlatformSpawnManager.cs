/*
 * Moves the first inactive pooled platform, in array order, to the given position and marks it
 * active. If every platform is active, the call does nothing.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Environments/Platform Spawn Manager")]
	public class PlatformSpawnManager : MonoBehaviour
	{
		[Tooltip("Game Objects containing platforms, checkpoints, spawners, and snow particle effects")]
		public SpawnablePlatform[] _spawnablePlatforms;

		public void PlaceNextPlatform(Vector3 spawnPosition)
		{
			for (int i = 0; i < _spawnablePlatforms.Length; i++)
			{
				if (!_spawnablePlatforms[i].IsActive)
				{
					_spawnablePlatforms[i].transform.position = spawnPosition;
					_spawnablePlatforms[i].IsActive = true;
					break;
				}
			}
		}
	}
}
