using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;

namespace Brirario
{
    /// <summary>
    /// Base class for flying actions that steer toward a predicted point. Subclasses set
    /// movementDuration and predictedMoveToLocation before SetTrajectory runs.
    /// </summary>
    public class BrirarioAIActionFlyTowardsTarget : AIActionFlyTowardsTarget
    {
        public MMFeedbacks Feedbacks;
        protected Snowboard Snowboard;
        protected float elapsedTime = 0;
        protected Vector3 speed;
        protected GameObject predictedTarget;
        protected Vector3 predictedMoveToLocation;
        protected float movementDuration;

        public override void OnEnterState()
        {
            _characterFly.FlySpeed = 1;
            elapsedTime = 0;

            // A helper object stands in as the brain's target. The random name only keeps
            // instances apart and carries no meaning.
            predictedTarget = new GameObject(Random.Range(-1000f,1000f).ToString());
            
            // Cache Snowboard reference so we don't need to get it every time
            Snowboard = BrirarioLevelManager.Instance.DefaultPlayerTransformObject().GetComponent<Snowboard>();
            
            // Override the brain's target so we can use it to set our vertical and horizontal speeds 
            _brain.Target = predictedTarget.transform;
            
            // Get the predicted trajectory of the player that we want to fly towards
            SetTrajectory();
            
            Feedbacks.PlayFeedbacks();
            // The base call comes last, after the brain's target has been swapped and the speeds
            // set.
            base.OnEnterState();
        }
        
        protected override void Fly()
        {
            if (!ActionInProgress)
                return;
            
            elapsedTime += Time.deltaTime;

            // Once movementDuration has passed, the last speeds stay in force and are no longer
            // recomputed.
            if (elapsedTime < movementDuration)
            {
                // only perform periodic checks as it is expensive and not required
                if (Time.frameCount % 20 == 0)
                {
                    SetTrajectory();
                }
            }
        }

        public override void OnExitState()
        {
            // We want to make sure the helper object we create in this action is deleted
            // because it persists in the scene outside of the life of the enemy
            // which could cause issues...
            Destroy(predictedTarget);
            
            base.OnExitState();
        }
        
        // Pick a position in front of the player for the enemy to aim at 
        protected virtual void SetTrajectory()
        {
            predictedTarget.transform.position = predictedMoveToLocation;
            // The target has to be placed before the speed is computed, because CalculateSpeed
            // reads its position.
            CalculateSpeed(movementDuration);
            
            _characterFly.SetHorizontalMove(speed.x);
            _characterFly.SetVerticalMove(speed.y);
        }
        
        // Calculate the speed needed as a ratio to the distance from player to projectile shot location
        protected virtual void CalculateSpeed(float duration)
        {
            // Distance times duration divided by the time remaining. For example, with duration 2
            // and elapsed 1, the distance is scaled by 2. The lower bound of 0.000001 stops a
            // divide by zero when elapsed reaches duration. A duration of zero gives NaN.
            speed = (predictedTarget.transform.position - this.transform.position) *
                    (1 / (Mathf.Max((duration - elapsedTime),0.000001f) / duration));
        }
    }
}
