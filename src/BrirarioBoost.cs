/*
 * Runs a meter-limited boost each physics step. Holding the secondary shoot button while grounded
 * or grinding pushes the board and plays sound and particles. Leaving the surface keeps the
 * effects running for a grace delay before turning them off, and releasing the button or emptying
 * the meter turns them off at once. The meter drains while boosting, is refilled from score by
 * ChargeBoost or fully by RefillBoost, and its level is sent to the GUI every step.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Serialization;

// Add to player character
namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Abilities/Brirario Boost")]
    public class BrirarioBoost : BrirarioAbility
    {
        [Tooltip("the force applied by boost")]
        public float BoostForce = 10f;

        [Tooltip("Maximum Speed that Brirario is allowed to boost until reaching (this value is squared for comparison)")]
        public float MaxSpeed = 500f;

        [Tooltip("amount of time to allow boost after player leaves surface")]
        public float StopBoostDelayTime = 0.75f;

        [Header("Boost Meter")]
        [Tooltip("the maximum duration (in seconds) of the Boost")]
        public float BoostMeterDuration = 5f;

        [Tooltip("Multiply incoming score by this value to calculate how much time to add to boost meter")]
        public float ScoreChargeFactor = 0.001f;

        public float BoostMeterDurationLeft { get; protected set; }
        
        [Header("Boost Feedbacks")]
        [Tooltip("the sound to play while boosting")]
        public AudioSource BoostActiveSound;

        [Tooltip("the partilce system to play while boosting")]
        public ParticleSystem ParticleEmitter;
        
        [Tooltip("The feedbacks to play when the Boost meter is full")]
        public MMFeedbacks BoostFilledFeebacks;

        private ParticleSystem.ShapeModule _shape;
        private GameObject ParticleSystem;
        
        protected bool _boosting = true;

        [Tooltip("Transform used to align boost force")]
        public Transform RotationReferenceObject;

        /// <summary>
        /// True while a delayed deactivation is waiting, so staying airborne does not start another
        /// one each step.
        /// </summary>
        bool stopping;

        [InspectorButton("RefillBoost")]
        public bool refillBoost;

        protected override void Initialization()
        {
            base.Initialization();
            _shape = ParticleEmitter.shape;
            ParticleSystem = ParticleEmitter.gameObject;
            BoostMeterDurationLeft = BoostMeterDuration;

            // Squaring once lets Boost compare against Velocity.sqrMagnitude without a square
            // root; the default 500 becomes 250000.
            MaxSpeed *= MaxSpeed;
        }

        protected override void HandleInput()
        {
        }

        public void FixedUpdate()
        {
            // Because && binds tighter than ||, this reads as (CanFlip and not grinding) or
            // tumbling or paused.
            if (_brirarioController.CanFlip && !_brirarioController.IsGrinding || _brirarioController.IsTumbling ||
                _condition.CurrentState == CharacterStates.CharacterConditions.Paused)
            {
                StopCoroutine("DelayedDeactivateBoost");
                DeactivateBoost();
                return;
            }

            if (_inputManager.SecondaryShootAxis == MMInput.ButtonStates.ButtonPressed
                && BoostMeterDurationLeft > 0)
            {
                // When airborne and not grinding, no force is applied here, but the effects and
                // the meter drain carry on until the delay ends.
                if ((!_brirarioController.IsFullyGrounded || !_brirarioController.IsCollidingWithPlatform)
                    && !_brirarioController.IsGrinding)
                {
                    if (_boosting && !stopping)
                    {
                        StartCoroutine(DelayedDeactivateBoost(StopBoostDelayTime));
                    }
                }
                else
                {
                    StopCoroutine("DelayedDeactivateBoost");
                    Boost();
                }
            }
            else
            {
                DeactivateBoost();
            }

            if (_boosting)
            {
                // Drains one physics step at a time and is not clamped, so the meter can end
                // slightly below zero, which then fails the greater-than-zero check above.
                BoostMeterDurationLeft -= Time.fixedDeltaTime;
            }

            MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.UpdateBoostBar, BoostMeterDurationLeft, 0,
                BoostMeterDuration));
        }

        public void ChargeBoost(float score)
        {
            // With the default factor 0.001, a score of 2000 adds 2 seconds; from 4 seconds left
            // that gives 6, which is clamped to 5.
            var scoreMeterAdd = score * ScoreChargeFactor;
            var wasFull = BoostMeterDurationLeft >= BoostMeterDuration;
            BoostMeterDurationLeft += scoreMeterAdd;

            if (BoostMeterDurationLeft > BoostMeterDuration)
            {
                BoostMeterDurationLeft = BoostMeterDuration;
            }
            // Feedbacks play only on the change from not full to full, not when charging a meter
            // that is already full.
            if (!wasFull && BoostMeterDurationLeft >= BoostMeterDuration)
            {
                BoostFilledFeebacks.PlayFeedbacks();
            }
        }

        protected virtual void Boost()
        {
            // Effects start only on the change into boosting; force is then applied on every call
            // while under the speed cap.
            if (!_boosting)
            {
                ActivateBoost();
            }
            
            if (_brirarioController.Velocity.sqrMagnitude < MaxSpeed)
            {
                _brirarioController.Boost(BoostForce);
            }
        }

        private void ActivateBoost()
        {
            // The two offsets are 180 degrees apart, so the particles point to opposite sides for
            // each facing.
            if (_character.IsFacingRight)
            {
                ParticleSystem.transform.eulerAngles = RotationReferenceObject.eulerAngles +
                                                       new Vector3(0f, 0f, 90f);
            }
            else
            {
                ParticleSystem.transform.eulerAngles = RotationReferenceObject.eulerAngles +
                                                       new Vector3(0f, 0f, 270f);
            }

            BoostActiveSound.Play();
            ParticleEmitter.Play();
            _boosting = true;
        }

        IEnumerator DelayedDeactivateBoost(float duration)
        {
            stopping = true;
            yield return new WaitForSeconds(duration);
            stopping = false;
            DeactivateBoost();
        }

        private void DeactivateBoost()
        {
            BoostActiveSound.Stop();
            ParticleEmitter.Stop();
            _boosting = false;
        }

        public void RefillBoost()
        {
            BoostMeterDurationLeft = BoostMeterDuration;
        }
    }
}
