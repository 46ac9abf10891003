/*
 * Reports the board's ground and rail contacts to BrirarioController and shapes the board's
 * physics. A counter of Grounded collisions sets the controller's platform flag, and overlapping a
 * rail sets its grindable flag and grind start point. Each physics step places the centre of mass
 * according to jump, contact and crash state. The board's position a given time ahead can also be
 * predicted by stepping gravity and drag.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Snowboard")]
    public class Snowboard : MonoBehaviour
    {
        Rigidbody2D rb2d;
        private Vector2 center = new Vector2(0.0f, 0.0f);
        private Vector2 lowCenter = new Vector2(0.00f, -1.00f);

        [MMReadOnly]
        public BrirarioController BrirarioController;
        
        [MMReadOnly]
        public int collisionCount;
        
        [Tooltip("Point for which to check for collision with boost pad")]
        public Vector2 boostPadRaycastOrigin;
        [Tooltip("Platform Mask of Player and Boost Pad")]
        public LayerMask boostMask;

        public void Start()
        {
            rb2d       = gameObject.GetComponent<Rigidbody2D>();
            rb2d.centerOfMass = center;
            // The parent object must hold the BrirarioController.
            BrirarioController = transform.parent.gameObject.GetComponent<BrirarioController>();
        }

        public void OnCollisionEnter2D(Collision2D collision2D)
        {
            if ( collision2D.gameObject.tag == "Grounded")
            {
                // The counter tracks overlapping ground colliders so the flag clears only when the
                // last one is left. For example, touching two and leaving one keeps the count at 1
                // and the flag true.
                collisionCount++;

                if(collisionCount > 0)
                {
                    BrirarioController.IsCollidingWithPlatform = true;
                }
            }
        }
        
        public void OnCollisionExit2D(Collision2D collision2D)
        {
            if ( collision2D.gameObject.tag == "Grounded")
            {
                collisionCount--;

                if(collisionCount == 0)
                {
                    BrirarioController.IsCollidingWithPlatform = false;
                }
            }
        }

        public void OnTriggerStay2D(Collider2D collider2D)
        {
            if ( collider2D.gameObject.tag == "Rail" )
            {
                // The start point is refreshed every physics step while the board is on the rail,
                // so it follows the board.
                BrirarioController.StartGrindPoint = collider2D.ClosestPoint(transform.position);
                BrirarioController.IsCollidingWithGrindable = true;
            }
        }

        public void OnTriggerExit2D(Collider2D collider2D)
        {
            if ( collider2D.gameObject.tag == "Rail" )
            {
                BrirarioController.IsCollidingWithGrindable = false;
            }
        }

        public void FixedUpdate()
        {
            // The centre stays normal when a jump is available, or when the board is off platforms
            // and has not crashed. Otherwise the centre drops one unit and its x is mirrored for
            // facing.
            if(BrirarioController.CanJump || (!BrirarioController.IsCollidingWithPlatform && !BrirarioController.HasCrashed))
            {
                rb2d.centerOfMass = center;
            }
            else
            {
                if(BrirarioController.IsFacingRight)
                {
                    rb2d.centerOfMass = lowCenter;
                }
                else
                {
                    rb2d.centerOfMass = new Vector2(-lowCenter.x, lowCenter.y);
                }
            }
        }

        public Vector2 futurePositionInSeconds(float seconds)
        {
            // Each substep is a physics step divided by the velocity iterations; for example 0.02
            // / 8 = 0.0025, so 0.5 seconds gives 200 substeps. seconds must yield at least one
            // substep so the array has a last element.
            float perSimulationTime = (Time.fixedDeltaTime / Physics2D.velocityIterations);
            int simulationCount = (int)(seconds / perSimulationTime);
            Vector2 simulatedPosition = rb2d.position;
            Vector2 simulatedVelocity = rb2d.velocity;

            Vector2[] predictedTrajectory = new Vector2[simulationCount];

            // Gravity is pre-multiplied by the substep squared because it is added to a
            // per-substep displacement, not to a velocity.
            Vector2 factoredGravity = Physics2D.gravity * rb2d.gravityScale * perSimulationTime * perSimulationTime;
            float dragValue = 1.0f - (perSimulationTime * GetComponent<Rigidbody2D>().drag);
            Vector2 simulatedVelocityPerTimeFrame = simulatedVelocity * perSimulationTime;

            for (int i = 0; i < simulationCount; i++)
            {
                // Gravity is skipped while the board touches a platform. The flag is read on each
                // pass but does not change during the loop.
                if(!BrirarioController.IsCollidingWithPlatform)
                {
                    simulatedVelocityPerTimeFrame += factoredGravity;
                }
                simulatedVelocityPerTimeFrame *= dragValue;
                simulatedPosition += simulatedVelocityPerTimeFrame;

                predictedTrajectory[i] = simulatedPosition;
            }

            // Only the final predicted point is returned.
            return predictedTrajectory[simulationCount - 1];
        }

        private void OnDrawGizmos()
        {
        }
    }
}
