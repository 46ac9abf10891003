/*
 * Pulls a boss melee object back to its owner. On entry it records where AttackObject is and plays
 * the return feedbacks. Each frame it then eases the object toward this transform over ReturnTime.
 * When time is up it hides the glove line and sends the brain to "Idle".
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Enemies/AI/Actions/AI Action Boss Melee Return")]
    public class AIActionBossMeleeReturn : AIAction
    {
        public GameObject AttackObject;
        [Tooltip("Time it takes for melee object to hit player")]
        public float ReturnTime = 1f;

        float _timerElapsed;
        Vector3 _startPosition;

        public MMFeedbacks ReturnFeedbacks;

        public override void OnEnterState()
        {
            _timerElapsed = 0;
            _startPosition = AttackObject.transform.position;
            ReturnFeedbacks.PlayFeedbacks();
            ActionInProgress = true;
        }

        public override void PerformAction()
        {
            _timerElapsed += Time.deltaTime;

            // Because the test uses >=, a ReturnTime of zero or less ends on the first frame,
            // before the division below can run.
            if (_timerElapsed >= ReturnTime)
            {
                AttackObject.GetComponent<BossBoxingGlove>().DisableLine();
                _brain.TransitionToState("Idle");
            }
            else
            {
                float lerpFactor = _timerElapsed / ReturnTime;

                lerpFactor = 1 - Mathf.Cos((lerpFactor * Mathf.PI) * 0.5f);

                AttackObject.transform.position = Vector3.Lerp(_startPosition, this.transform.position, lerpFactor);

                // The up axis points from this object to AttackObject, so the object faces away
                // from home as it comes back.
                AttackObject.transform.rotation = Quaternion.LookRotation(Vector3.forward, AttackObject.transform.position - this.transform.position);
            }
        }
    }
}
