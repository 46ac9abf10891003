/*
 * Starts a boss attack with a tell. On entry it resets its timer, plays feedbacks and shows the
 * tell emitter. Each frame it adds frame time, and once TimeInState has passed it hides the
 * emitter and sends the brain to the "Attack" state.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Boss Initiate Attack")]
    public class AIActionBossInitiateAttack : AIAction
    {
        [Tooltip("The amount of time it should take the projectile to hit the target")]
        public float TimeInState = 0.2f;

        protected float _durationElapsed;

        public MMFeedbacks InitateAttackFeedbacks;
        [Tooltip("GameObject to enable for tell")]
        public GameObject TellEmitter;

        public override void OnEnterState()
        {
            _durationElapsed = 0f;
            InitateAttackFeedbacks.PlayFeedbacks();
            TellEmitter.SetActive(true);
        }

        public override void PerformAction()
        {
            _durationElapsed += Time.deltaTime;

            // The test is strictly greater, so with TimeInState at 0.2 a frame that ends at
            // exactly 0.2 s still waits one more frame.
            if(_durationElapsed > TimeInState)
            {
                TellEmitter.SetActive(false);
                _brain.TransitionToState("Attack");
            }
        }
    }
}
