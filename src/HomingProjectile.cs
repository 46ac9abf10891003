/*
 * Moves an object from its spawn point onto the player's transform object over TimeToTarget
 * seconds, easing in, and keeps it facing the player. Start reparents it and records its world
 * start position.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Enemies/Projectiles/Homing Projectile")]
    [RequireComponent(typeof(BoxCollider2D))]
    public class HomingProjectile : MonoBehaviour
    {
        public float TimeToTarget;
        private float _timeToTargetElapsed;
        private Vector3 _startPosition;

        public void Start()
        {
            transform.parent = BrirarioLevelManager.Instance.DefaultPlayerTransformObject();
            _startPosition = transform.position;
        }

        public void Update()
        {
            _timeToTargetElapsed += Time.deltaTime;
            // The clamp holds the object on the target once the time runs out.
            if (_timeToTargetElapsed > TimeToTarget)
                _timeToTargetElapsed = TimeToTarget;

            var scaledTimerElapsed = _timeToTargetElapsed / TimeToTarget;
            // 1 - cos eases in. Halfway through, 1 - cos(π/4) ≈ 0.29, so 29% of the way is
            // covered.
            scaledTimerElapsed = 1-Mathf.Cos(scaledTimerElapsed*Mathf.PI*0.5f);

            transform.position = Vector3.Lerp(_startPosition, transform.parent.position, scaledTimerElapsed);

            transform.rotation = Quaternion.LookRotation(Vector3.forward, transform.parent.position - transform.position);
        }
    }
}
