/*
 * Shows a line from the airborne board toward the nearest platform along its direction of travel,
 * stretched to the hit distance and coloured by closeness through a gradient. The line is hidden
 * on a platform, when the board can jump, or when the hit is closer than LineVisibleMin.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Distance Indicator Line")]
    public class DistanceIndicatorLine : MonoBehaviour
    {
        public float LineVisibleMin = 5f;
        public float DistanceCheckLength = 100f;
        public float DangerDistance = 20f;

        Transform _referenceContainer;
        SpriteRenderer _spriteRenderer;
        
        public BrirarioController BrirarioController;

        [Tooltip("Layers on which to check for collision")]
        public LayerMask BoardPlatformMask;

        private float _collisionDistance;

        public Gradient SafeToDangerColor;

        public void Start()
        {
            // The parent is both the origin of the ray and the object rotated to aim the line.
            _referenceContainer = this.transform.parent;
            _spriteRenderer = this.GetComponent<SpriteRenderer>();
        }
        
        public void Update()
        {
            if (this.BrirarioController.IsCollidingWithPlatform || this.BrirarioController.CanJump)
            {
                _spriteRenderer.enabled = false;
            }
            else
            {
                var hit = Physics2D.Raycast(_referenceContainer.position, BrirarioController.Velocity.normalized, DistanceCheckLength, BoardPlatformMask);

                if (hit.Equals(null) || hit.distance < LineVisibleMin)
                {
                    _spriteRenderer.enabled = false;
                }
                else
                {
                    _collisionDistance = hit.distance;
                    SetColor(hit.distance);
                    _spriteRenderer.enabled = true;
                    // Height is set to the distance and the y offset to half of it, so the line
                    // stretches along local y and is centred halfway to the hit.
                    this.transform.localScale = new Vector3(this.transform.localScale.x, hit.distance, this.transform.localScale.z);
                    this.transform.localPosition = new Vector3(this.transform.localPosition.x, hit.distance/2, this.transform.localPosition.z);

                    // Turns the parent so its local up follows the velocity, keeping the line
                    // along the ray.
                    _referenceContainer.rotation = Quaternion.LookRotation(Vector3.forward, BrirarioController.Velocity);
                }
            }
        }

        private void SetColor(float distance)
        {
            var range = DistanceCheckLength - DangerDistance;

            // With the defaults of 100 and 20, the range is 80, so a hit at 40 evaluates the
            // gradient at 0.5, a hit at 10 at 0.875, and a hit at 80 at 0.
            var colorLerp = 1 - (distance / range);

            _spriteRenderer.color = SafeToDangerColor.Evaluate(colorLerp);
        }
    }
}
