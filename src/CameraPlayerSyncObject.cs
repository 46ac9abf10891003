/*
 * Keeps an object placed relative to the camera each frame. It eases the object toward a point
 * near the right edge of the orthographic view and bobs it up and down on a sine wave. OnEnable
 * takes the object's width from the model container's x scale unless an override is set. SetCamera
 * must run before the first Update, because Update moves the object against that camera and uses
 * the orthographic size that SetCamera caches.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Uitls/Camera Player Sync Object")]
    public class CameraPlayerSyncObject : MonoBehaviour
    {
        [Tooltip("Main Game Camera")]
        public Camera Camera;
        
        [Tooltip("Distance to oscillate while matching movement of player")]
        public float VerticalOscillationAmplitude = 0.5f;
        public float VerticalOscillationPeriod = 1f;
        [Tooltip("Animation and Sprite container")]
        public Transform ModelContainer;
        /// <summary>
        /// Kept in a field so OnDrawGizmos can draw a line to the most recent target.
        /// </summary>
        protected Vector3 targetPosition;
        [Tooltip("Width of Total game object if it is not composed of 1 sprite")]
        public float SpriteScaleOverride;

        [Tooltip("Distance from Vertical Center of camera to place object, positive numbers move it up, negative move it down. Extend this class and Move method for full control of positioning.")]
        public float YOffset;

        protected float _minZoom;
        protected float _maxZoom;
        protected float _spriteWidth;
        protected float _orthographicSize;
        
        /// <summary>
        /// Remembered so the next frame can subtract last frame's bob before easing, which keeps
        /// the oscillation from building up in the base position.
        /// </summary>
        private float _verticalDistanceLastFrame = 0;

        public virtual void OnEnable()
        {
            _spriteWidth = ModelContainer.localScale.x;
            // A zero override counts as not set, so only a nonzero value replaces the width taken
            // from the scale.
            if(SpriteScaleOverride != 0) 
                _spriteWidth = SpriteScaleOverride;
        }

        public void SetZoom(float minZoom, float maxZoom)
        {
            _minZoom = minZoom;
            _maxZoom = maxZoom;
        }

        public void SetCamera(Camera camera)
        {
            Camera= camera;
            // The size is read only here, so later changes to the camera's orthographic size go
            // unseen until SetCamera is called again.
            _orthographicSize = camera.orthographicSize;
        }


        public void Update()
        {
            if (!isActiveAndEnabled) return;
            Move();
        }

        protected virtual void Move()
        {
            // Orthographic size times the aspect ratio is half the visible width, so this puts the
            // object at the right edge less its width; with size 5, a 1920 by 1080 screen and
            // width 2, deltaX is about 8.89 - 2 = 6.89.
            float deltaX = _orthographicSize * Screen.width / Screen.height - _spriteWidth;
            float deltaY = YOffset;
            PerformTransform(deltaX, deltaY);
        }

        protected void PerformTransform(float deltaX, float deltaY)
        {
            targetPosition = Camera.transform.position + new Vector3(deltaX, deltaY, 1);

            // The step grows with squared distance and reaches 1 at 10 units, so a far object
            // snaps in one frame while a near one eases; at 5 units the ratio is 25 / 100 = 0.25.
            var interpolationRatio =
                Mathf.Clamp01((transform.position - targetPosition).sqrMagnitude / 100);
            // One full sine cycle takes two periods, for example 2 seconds with the default period
            // of 1, and follows time since level load.
            var elapsedTime = Time.timeSinceLevelLoad / VerticalOscillationPeriod;
            var verticalOscillation = VerticalOscillationAmplitude * Mathf.Sin(elapsedTime * Mathf.PI);
            var vectorOscillation = new Vector3(0,verticalOscillation, 0);

            transform.position = Vector3.Lerp(transform.position - new Vector3(0, _verticalDistanceLastFrame, 0), targetPosition, interpolationRatio) + vectorOscillation;
            _verticalDistanceLastFrame = verticalOscillation;

        }

        public void OnDrawGizmos()
        {
            Debug.DrawLine(transform.position, targetPosition, MMColors.Pink);
        }
    }
}
