using UnityEngine;
using MoreMountains.Tools;

namespace Brirario
{
	/// <summary>
	/// Object entity should enter to invoke enemy wave attack
	/// </summary>
	[AddComponentMenu("Brirario/Enemies/Utils/Enemy Attack Point")]
	[RequireComponent(typeof(BoxCollider2D))]
	public class EnemyAttackPoint : MonoBehaviour
	{

		/// <summary>
		/// enemyBrain is assigned by EnemySpawnTrigger. The point fires once, then deactivates
		/// itself.
		/// </summary>
		public void OnTriggerEnter2D(Collider2D collider2D)
		{
			if (collider2D.gameObject.tag == "Player")
			{
				enemyBrain.TransitionToState("PreAttack");
				gameObject.SetActive(false);			
			}
		}

		[MMReadOnly]
		public AIBrain enemyBrain;

		private BoxCollider2D _collider2D;

		public void OnDrawGizmos()
		{
			if (!_collider2D ) {
				_collider2D = gameObject.GetComponent<BoxCollider2D>();
			}
			// manually draw the bounds...
			Vector3 extents = _collider2D.bounds.extents;
			Gizmos.color = new Color(MMColors.Red.r, MMColors.Red.g, MMColors.Red.b, 0.33f);
			Gizmos.DrawCube(transform.position, new Vector3(extents.x * 2, extents.y * 2, 1)); // not showing proper depth right now... Bug.
		}
	}
}
