using UnityEngine;
using MoreMountains.Tools;

namespace Brirario
{
	/// <summary>
	/// When player passes through, 
	/// 		Spawns Enemy
	/// 		sends it to EnemyCarrier's first open spot and hands it to the EnemyAttackPoint
	/// 		Disables spawn trigger
	/// </summary>
	[AddComponentMenu("Brirario/Enemies/Utils/Enemy Spawn Trigger")]
	[RequireComponent(typeof(BoxCollider2D))]
	public class EnemySpawnTrigger : MonoBehaviour
	{
		[Tooltip("Prefab to instantiate")]
		public GameObject enemyPrefab;

		[Tooltip("Place where Enemy will be spawned")]
		public Transform enemySpawnPoint;

		[Tooltip("Object enemy will attach to while awaiting attack")]
		public EnemyCarrier EnemyCarrier;

		[Tooltip("Object whose collision with player will invoke enemy attack")]
		public EnemyAttackPoint EnemyAttackPoint;

		private BoxCollider2D _collider2D;

		/// <summary>
		/// Each player entry takes the carrier's first free slot, spawns one enemy there and hands
		/// its brain to the attack point, replacing any earlier brain. With no free slot nothing is
		/// spawned and this trigger is destroyed. It then deactivates this trigger, so it fires
		/// once until it is re-enabled.
		/// </summary>
		public void OnTriggerEnter2D(Collider2D collider2D)
		{
			if (collider2D.gameObject.tag == "Player")
			{
				GameObject slot = EnemyCarrier.FirstAvailableSlot();

				if (slot) {
					GameObject spawnedEnemy = Instantiate(enemyPrefab, enemySpawnPoint.position, Quaternion.identity);
					AIBrain enemyBrain = spawnedEnemy.GetComponent<AIBrain>();
					EnemyAttackPoint.enemyBrain = enemyBrain;

					enemyBrain.Target = slot.transform;
				}
				else {
					
					Debug.Log("Too many enemies for this segment");
					Destroy(gameObject);
				}

				gameObject.SetActive(false);			
			}
		}
		
		public void OnDrawGizmos()
		{
			if (!_collider2D ) {
				_collider2D = gameObject.GetComponent<BoxCollider2D>();
			}
			
			Gizmos.color = new Color(MMColors.Orange.r, MMColors.Orange.g, MMColors.Orange.b, 0.33f);
			Gizmos.DrawSphere(enemySpawnPoint.position, 3f);
			Debug.DrawLine(transform.position, enemySpawnPoint.position, MMColors.Pink);

			// manually draw the bounds...
			Vector3 extents = _collider2D.bounds.extents;
			Gizmos.color = MMColors.Salmon;
			Gizmos.DrawCube(transform.position, new Vector3(extents.x * 2, extents.y * 2, 2)); // not showing proper depth right now... Bug.

			// more debug lines
			Debug.DrawLine(transform.position, enemySpawnPoint.position, MMColors.Pink);
			Debug.DrawLine(transform.position, EnemyAttackPoint.transform.position, MMColors.Pink);
			Debug.DrawLine(enemySpawnPoint.position, EnemyAttackPoint.transform.position, MMColors.Pink);
		}
	}
}
