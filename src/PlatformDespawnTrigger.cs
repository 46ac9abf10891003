/*
 * When the player enters this trigger, it moves its parent platform back to the position that
 * parent had at Start. It marks the parent's SpawnablePlatform inactive, so PlatformSpawnManager
 * can place it again, and it re-arms the linked spawn trigger by clearing HasBeenTriggered.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Environments/Platform Despawn Trigger")]
	[RequireComponent(typeof(BoxCollider2D))]
	public class PlatformDespawnTrigger : MonoBehaviour
	{
		[Tooltip("The spawn trigger responsible for activating this platform")]
		public PlatformSpawnTrigger CorrespondingSpawnTrigger;
		
		private Vector3 _hideLocation;
		private BoxCollider2D _collider2D;
		private GameObject _parentGameObject;
		private SpawnablePlatform _spawnablePlatform;
		
		public void Start()
		{
			_parentGameObject = transform.parent.gameObject;
			// The hide location is captured once, from wherever the parent sits at Start.
			_hideLocation = _parentGameObject.transform.position;
			_spawnablePlatform = _parentGameObject.GetComponent<SpawnablePlatform>();
		}
		
		public void OnTriggerEnter2D(Collider2D collider2D)
		{
			if (collider2D.gameObject.tag == "Player")
			{
				DespawnPlatform();
			}
		}
		
		private void DespawnPlatform()
		{
			_parentGameObject.transform.position = _hideLocation;
			_spawnablePlatform.IsActive = false;
			CorrespondingSpawnTrigger.HasBeenTriggered = false;
		}
		
		public void OnDrawGizmos()
		{
			if (!_collider2D ) {
				_collider2D = gameObject.GetComponent<BoxCollider2D>();
			}
			
			// manually draw the bounds...
			Vector3 extents = _collider2D.bounds.extents;
			Gizmos.color = new Color(MMColors.Black.r, MMColors.Black.g, MMColors.Black.b, 0.33f);
			Gizmos.DrawCube(transform.position, new Vector3(extents.x * 2, extents.y * 2, 1)); // not showing proper depth right now... Bug.
		}
	}
}
