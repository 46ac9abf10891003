/*
 * Drives a spark particle system while the linked controller grinds. The emitter is mirrored to
 * the character's facing side, and the emission rate, start speed and shape arc scale with the
 * board's speed. When not grinding, the rate is set to zero, so spawning stops.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Particles/Grind Sparks")]
    public class GrindSparks : MonoBehaviour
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

        private ParticleSystem GrindSparksSystem;

        private ParticleSystem.MainModule main;
        private ParticleSystem.EmissionModule emission;
        private ParticleSystem.ShapeModule shape;
        private float localStartingX;

        public void Start()
        {
            GrindSparksSystem = gameObject.GetComponent<ParticleSystem>();
            // The starting local x is taken as the facing-right offset; facing left uses its
            // negative.
            localStartingX = gameObject.transform.localPosition.x;
        }

        private void Update()
        {
            // Module structs are fetched again each frame; setting their properties writes to the
            // particle system.
            emission = GrindSparksSystem.emission;

            if (!_brirarioController.IsGrinding)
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

            // Below 0.1 units per second of horizontal speed, the rate, speed and arc keep their
            // last values.
            if (Mathf.Abs(_brirarioController.Velocity.x) > .1f)
            {
                SetEmission();
                SetStartSpeed();
                SetArc();
            }
        }

        private void SetEmission()
        {
            // At speed 5 with the default base of 10, this emits 50 particles per second.
            emission.rateOverTime = baseRateOverTime * Mathf.Abs(_brirarioController.Velocity.magnitude);
        }

        private void SetStartSpeed()
        {
            main = GrindSparksSystem.main;

            // The int cast truncates: speed 5.9 with the defaults gives 1 × 5.9 × 1.5 = 8.85,
            // which is set as 8.
            main.startSpeed = (int) (baseStartSpeed * Mathf.Abs(_brirarioController.Velocity.magnitude) * speedFactor);
        }

        private void SetArc()
        {
            shape = GrindSparksSystem.shape;
            // With the default factor of -15, speed 4 sets the arc to -60.
            shape.arc = _brirarioController.Velocity.magnitude * launchArcFactor;
        }
    }
}
