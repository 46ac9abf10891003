using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    /// <summary>
    /// Spawns the next platform once, the first time the player enters this trigger, and widens the
    /// level bounds to this trigger's transform.
    /// </summary>
    [AddComponentMenu("Brirario/Environments/Platform Spawn Trigger")]
    [RequireComponent(typeof(BoxCollider2D))]
    public class PlatformSpawnTrigger : MonoBehaviour
    {
        public Transform platformSpawnPoint;
        
        private BoxCollider2D _collider2D;
        
        public bool HasBeenTriggered = false;
        
        public void OnTriggerEnter2D(Collider2D collider2D)
        {
            if (collider2D.gameObject.tag == "Player")
            {
                SpawnPlatform();
            }
        }

        /// <summary>
        /// Spawn platform if sensor has not been triggered yet
        /// </summary>
        private void SpawnPlatform()
        {
            // HasBeenTriggered makes the spawn one-shot, so re-entering after a bounce or respawn
            // places no second platform.
            if (HasBeenTriggered)
                return;

            BrirarioLevelManager.Instance.PlaceNextPlatform(platformSpawnPoint.transform.position);
            // Bounds are updated after the platform is placed, using this trigger's transform
            // rather than the new platform's.
            BrirarioLevelManager.Instance.UpdateLevelBounds(gameObject.transform);
            HasBeenTriggered = true;
        }
        
        
        /// <summary>
        /// Until a debugger is made, draw collider bounds for platform extent
        /// </summary>
        public void OnDrawGizmos()
        {
            // Get the bounds of the pivot gronud collider
            if (!_collider2D)
            {
                _collider2D = gameObject.GetComponent<BoxCollider2D>();
            }
            
            Vector3 extents = _collider2D.bounds.extents;

            // Draw collider bounds
            Gizmos.color = new Color(MMColors.Orange.r, MMColors.Orange.g, MMColors.Orange.b, .33f);
            // Extents are half sizes, so doubling gives the full box: extents of (50, 10) draw a
            // 100 by 20 cube.
            Gizmos.DrawCube(transform.position, new Vector3(extents.x * 2f, extents.y * 2f, 1f));
            
            // Draw connecting line
            Debug.DrawLine(transform.position, platformSpawnPoint.position, MMColors.Orange);
            
            Gizmos.color = MMColors.SaddleBrown;
            Gizmos.DrawSphere(platformSpawnPoint.position, 20);
            
        }
    }
}
