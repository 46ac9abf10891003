/*
 * When an object tagged "Player" enters the box trigger, DeactivatePreviousCheckpoints is called
 * on the level manager and this checkpoint sets IsActive one physics step later through a
 * coroutine. PlayerSpawnPoint is the position this checkpoint holds, and the editor gizmos link it
 * to the trigger box.
 */
using System.Collections;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Environments/Checkpoint Trigger")]
    [RequireComponent(typeof(BoxCollider2D))]
    public class CheckpointTrigger : MonoBehaviour
    {
        [Tooltip("Place where player will spawn if crashing after hitting this checkpoint.")]
        public Transform PlayerSpawnPoint;

        [MMReadOnly]
        public bool IsActive;
        
        private BoxCollider2D _collider2D;

        
        public void OnTriggerEnter2D(Collider2D collider2D)
        {
            if (collider2D.gameObject.tag == "Player")
            {
                BrirarioLevelManager.Instance.DeactivatePreviousCheckpoints();
                // The coroutine is started by its name as a string, so renaming DelayedActivate
                // without changing this string stops activation.
                StartCoroutine("DelayedActivate");
            }
        }

        /// <summary>
        /// Setting checkpoint to active with delay to aviod interaction clash with reset button 
        /// </summary>
        /// <returns></returns>
        private IEnumerator DelayedActivate()
        {
            // IsActive stays false for the rest of this physics step and turns true only after the
            // next fixed update.
            yield return new WaitForFixedUpdate();
            IsActive = true;
        }
        
        public void Start()
        {
            // Start overwrites any IsActive value set in the Inspector, so every checkpoint begins
            // inactive.
            IsActive = false;
        }
        
        /// <summary>
        /// Until debugger is made, draw collider bounds for platform extent
        /// </summary>
        public void OnDrawGizmos()
        {
            // Get the bounds of the pivot gronud collider
            if (!_collider2D)
            {
                // The collider is fetched lazily here because gizmos also draw in edit mode, and
                // Start does not set it.
                _collider2D = gameObject.GetComponent<BoxCollider2D>();
            }
            Vector3 extents = _collider2D.bounds.extents;

            // Draw collider bounds
            Gizmos.color = new Color(MMColors.LimeGreen.r, 
                                    MMColors.LimeGreen.g, 
                                    MMColors.LimeGreen.b, 
                                    .33f);
            
            // Bounds extents are half-sizes, so they are doubled: extents of (5, 2) draw a 10 by 4
            // box.
            Gizmos.DrawCube(transform.position, 
                            new Vector3(extents.x * 2f,
                                                        extents.y * 2f, 
                                                        1f));
            
            // Draw connecting line
            Debug.DrawLine(transform.position, PlayerSpawnPoint.position, MMColors.Aqua);
            
            Gizmos.color = MMColors.Aqua;
            // The spawn marker is a fixed 3 by 3 cube, whatever the object's scale.
            Gizmos.DrawCube(PlayerSpawnPoint.position, new Vector3(3, 3, 1));
        }
    }
}
