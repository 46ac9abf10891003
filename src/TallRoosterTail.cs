/*
 * Drives a spray particle system while the linked controller touches a platform. The emitter is
 * mirrored to the facing side, and the emission rate, start speed and shape arc follow the board's
 * speed. Off the platform, the rate is set to zero, so spawning stops.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Particles/Tall Rooster Tail")]
    public class TallRoosterTail : MonoBehaviour
    {
        public BrirarioController _brirarioController;

        [Tooltip("The rate to release particles as a factor of player's units per second speed")]
        public float baseRateOverTime = 10f;

        [Tooltip("The base speed at which particles leave the particle gu")]
        public float baseStartSpeed = 1f;

        [Tooltip(
            "This increases the speed at a rate respective to the player's change in speed. If the player goes x u/s faster, the launch speed of particles will increase at x * this value u/s.")]
        public float speedFactor = 1.5f;

        [Tooltip("The angle that particles will launch from if the player is not moving")]
        public float baseLaunchAngle = 90;

        [Tooltip(
            "The amount to change the angle based on speed. If player is going 1 u/s, then the particle launch angle will be baseLaunchAngle - 1 * launchArcFactor")]
        public float launchArcFactor = -15f;

        private ParticleSystem TallRoosterTailSystem;

        private ParticleSystem.MainModule main;
        private ParticleSystem.EmissionModule emission;
        private ParticleSystem.ShapeModule shape;
        private float localStartingX;

        public void Start()
        {
            TallRoosterTailSystem = gameObject.GetComponent<ParticleSystem>();
            // This starting local x is used as the facing-right position; facing left mirrors it
            // to its negative.
            localStartingX = gameObject.transform.localPosition.x;
        }

        private void Update()
        {
            // The emission module is fetched each frame so that the zero rate, or the new rate
            // below, is written to the system.
            emission = TallRoosterTailSystem.emission;

            if (!_brirarioController.IsCollidingWithPlatform)
            {
                emission.rateOverTime = 0f;
                return;
            }


            Vector2 newPos = new Vector2();
            newPos.y = gameObject.transform.localPosition.y;

            if (_brirarioController.IsFacingRight)
            {
                newPos.x = localStartingX;
            }
            else
            {
                newPos.x = -localStartingX;
            }

            gameObject.transform.localPosition = newPos;

            // Under 0.1 units per second of horizontal speed, the rate, start speed and arc stay
            // at their last values, even on a platform.
            if (Mathf.Abs(_brirarioController.Velocity.x) > .1f)
            {
                SetEmission();
                SetStartSpeed();
                SetArc();
            }
        }

        private void SetEmission()
        {
            // The rate is the base times the speed: 10 × 3 gives 30 particles per second.
            emission.rateOverTime = baseRateOverTime * Mathf.Abs(_brirarioController.Velocity.magnitude);
        }

        private void SetStartSpeed()
        {
            main = TallRoosterTailSystem.main;

            // The int cast drops the fraction: speed 3 with the defaults gives 4.5, which is set
            // as 4.
            main.startSpeed = (int) (baseStartSpeed * Mathf.Abs(_brirarioController.Velocity.magnitude) * speedFactor);
        }

        private void SetArc()
        {
            shape = TallRoosterTailSystem.shape;
            // The arc is the speed times the factor: speed 2 with -15 gives -30.
            shape.arc = _brirarioController.Velocity.magnitude * launchArcFactor;
        }
    }
}
