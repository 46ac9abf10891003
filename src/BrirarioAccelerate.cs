/*
 * Drives ground acceleration for the board each physics step. While on a platform and not lunging,
 * grinding, tumbling or paused, horizontal input toward the facing direction adds force and sets a
 * drag, and any other input restores the default drag. Facing is tracked locally by toggling on
 * each Flip.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

// Add to player character
namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Abilities/Brirario Accelerate")]
    public class BrirarioAccelerate : BrirarioAbility
    {
        [Tooltip("snowboard rb2d drag when player is pressing forward")]
        public float accelDrag;
        
        [Tooltip("snowboard rb2d drag when player is pressing no horizontal input")]
        public float defaultDrag = 0.2f;

        [Tooltip("The max speed where the player can add force")]
        public float MaxSpeedForAccel = 10f;

        [Tooltip("The amount of force to add to the player while accelerating")]
        public float AccelForce = 20f;

        /// <summary>
        /// Starts false, so forward means positive horizontal input until the first Flip.
        /// </summary>
        bool flipped;


        public override void Flip()
        {
            flipped = !flipped;
        }

        protected override void HandleInput()
        {
        }

        public void FixedUpdate()
        {
            // On an early return, drag is left at whatever value was last set.
            if (!_brirarioController.IsCollidingWithPlatform
                || _brirarioController.IsLunging
                || _brirarioController.IsGrinding
                || _brirarioController.IsTumbling
                || _condition.CurrentState == CharacterStates.CharacterConditions.Paused)
            {
                return;
            }

            // With a deadzone of 0.2, input 0.5 accelerates when not flipped and input -0.5
            // accelerates when flipped; input 0.1 falls through to the default drag.
            if (!flipped)
            {
                if (this._horizontalInput > _brirarioController.MovementDeadzone)
                {
                    Accelerate();
                    return;
                }
            }
            else
            {
                if (this._horizontalInput < -_brirarioController.MovementDeadzone)
                {
                    Accelerate();
                    return;
                }
            }

            TrySetDrag(defaultDrag);
        }

        private void Accelerate()
        {
            // Speed is compared by magnitude, so at or above MaxSpeedForAccel (10 by default) no
            // force is added and drag returns to the default.
            if (_brirarioController.Velocity.magnitude < MaxSpeedForAccel)
            {
                TrySetDrag(accelDrag);
                _brirarioController.ApplyAccelForce(AccelForce);
            }
            else
            {
                TrySetDrag(defaultDrag);
            }
        }
        private void TrySetDrag(float drag)
        {
            _brirarioController.SetDrag(drag);
        }
    }
}
