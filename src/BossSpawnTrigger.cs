/*
 * When an object tagged Player enters this 2D trigger, asks the level manager to spawn the boss at
 * the spawn point. It also draws the trigger area and the spawn point in the editor.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Characters/Enemies/Boss/Boss Spawn Trigger")]
    [RequireComponent(typeof(BoxCollider2D))]
    public class BossSpawnTrigger : MonoBehaviour
    {
        public Transform bossSpawnPoint;

        private BoxCollider2D _collider2D;

        public void OnTriggerEnter2D(Collider2D collider2D)
        {
            // Each entry by a Player-tagged collider makes its own SpawnBoss call.
            if (collider2D.gameObject.tag == "Player")
            {
                BrirarioLevelManager.Instance.SpawnBoss(bossSpawnPoint.transform.position);
            }
        }
        
        public void OnDrawGizmos()
        {
            // The collider is fetched on first draw, as no other method sets it.
            if (!_collider2D)
                _collider2D = gameObject.GetComponent<BoxCollider2D>();

            var extents = _collider2D.bounds.extents;

            Gizmos.color = new Color(MMColors.Red.r, MMColors.Red.g, MMColors.Red.b, 0.33f);

            // Extents are half sizes, so doubling them gives the full box, drawn with depth 1 at
            // the transform's position.
            Gizmos.DrawCube(transform.position, new Vector3(extents.x*2,extents.y*2,1));
            Debug.DrawLine(transform.position, bossSpawnPoint.position, MMColors.Red);
            Gizmos.color = MMColors.Red;
            Gizmos.DrawSphere(bossSpawnPoint.position, 5f);
        }
    }
}
