/*
 * Fires a boss-attack enemy event on a boss level when a Grounded-tagged collider leaves this
 * circle trigger and the circle no longer overlaps anything on PlatformMask.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [RequireComponent(typeof(CircleCollider2D))]
    [AddComponentMenu("Brirario/Character/Brirario/Boss Attack Trigger Sensor")]
    public class BossAttackTriggerSensor : MonoBehaviour
    {
        public LayerMask PlatformMask;

        private CircleCollider2D _circleCollider2D;
        private bool _isBossLevel;

        public void Start()
        {
            _circleCollider2D = GetComponent<CircleCollider2D>();
            // The level type is read once at start, so whether the sensor is active stays fixed
            // for the scene.
            _isBossLevel      = BrirarioLevelManager.Instance.LevelType == BrirarioLevelManager.LevelTypes.Boss;
        }

        public void OnTriggerExit2D(Collider2D collider2D)
        {
            if ( !_isBossLevel ) return;
            
            bool isGrounded      = collider2D.gameObject.tag == "Grounded";
            // This is checked after the exit, so leaving one grounded collider while still
            // touching another platform does not fire the event.
            bool stillTouchPlats = _circleCollider2D.IsTouchingLayers(PlatformMask);

            if ( isGrounded && !stillTouchPlats )
            {
                MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.TriggerBossAttack));
            }
        }
    }
}
