/*
 * Places a Cinemachine framing transposer's horizontal screen anchor on the side opposite the
 * player's travel, and zooms the orthographic lens with the player's speed. FixedUpdate reads the
 * followed Rigidbody2D's horizontal velocity. When the player passes DirectionSwitchThreshold
 * toward the side the anchor sits on, SwapDirection restarts a cooldown and starts a coroutine
 * that slides ScreenX to its mirror value (1 - x) over half a second. No further check runs until
 * FlipTimeout has elapsed again. Start must cache the Body stage component before FixedUpdate or
 * the coroutine read it.
 */
using Cinemachine;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
    /// <summary>
    /// This class handle the camera movements and behavior in the game. You camera rig should host this component
    /// 
    /// Uses Cinemachine for all the framing and noising
    /// </summary>
    [AddComponentMenu("Brirario/Camera/Brirario Camera Controller")]
    public class BrirarioCameraController : CinemachineCameraController
    {
        [Tooltip("Rb2d that the camera will follow, unlike default Corgi Engine, we are using a dynamic body for our player")]
        public Rigidbody2D TargetRb2d;
        [Tooltip("Amount of time to wait before swapping camera target area when player changes direction")]
        public float FlipTimeout = 1f;
        /// <summary>
        /// Minimum horizontal speed, in either direction, that counts as a direction change; speeds
        /// between -4 and 4 never trigger a swap.
        /// </summary>
        public float DirectionSwitchThreshold = 4f;
        
        /// <summary>
        /// Body stage of the virtual camera, cast to CinemachineFramingTransposer wherever ScreenX
        /// is read or written.
        /// </summary>
        private Cinemachine.CinemachineComponentBase CinemachineComponentBase;
        
        /// <summary>
        /// ScreenX as read at the last check; SwapDirectionCo mirrors this value to get its end
        /// point.
        /// </summary>
        private float currentX;
        /// <summary>
        /// Fixed-time seconds since the last swap. It starts at 0, so no swap can happen in the
        /// first FlipTimeout seconds.
        /// </summary>
        private float _flipTimeoutElapsed;

        protected override void Start()
        {
            CinemachineComponentBase = _virtualCamera.GetCinemachineComponent(CinemachineCore.Stage.Body);
            base.Start();
        }

        public void FixedUpdate()
        {
            // While the cooldown runs, only the timer advances and velocity is ignored.
            if (_flipTimeoutElapsed < FlipTimeout)
            {
                _flipTimeoutElapsed += Time.fixedDeltaTime;
                return;
            }
            if (!TargetRb2d)
            {
                return;
            }
            if (TargetRb2d.velocity.x == 0)
            {
                return;
            }

            currentX = (CinemachineComponentBase as CinemachineFramingTransposer).m_ScreenX;
            // For example, moving left at -5 with ScreenX 0.3 swaps the anchor to 0.7, which
            // leaves more of the screen to the left of the player.
            if (TargetRb2d.velocity.x < -DirectionSwitchThreshold && currentX < .5f)
            {
                SwapDirection();
                return;
            }

            if (TargetRb2d.velocity.x > DirectionSwitchThreshold && currentX > .5f)
            {
                SwapDirection();
                return;
            }
        }

        /// <summary>
        /// The camera follows the body returned by the level manager's character, not the character
        /// passed in.
        /// </summary>
        public override void SetTarget(Character character)
        {
            TargetCharacter = character;
            // overriding default, rather than getting transform of root character, getting direct reference to player rigidBody2d
            TargetRb2d = BrirarioLevelManager.Instance.BrirarioCharacter.DefaultCameraTarget();
        }

        private void SwapDirection()
        { 
            _flipTimeoutElapsed = 0;
            StartCoroutine("SwapDirectionCo");
        }

        // Moving the screen pivot to the opposite side over a short duration
        private IEnumerator SwapDirectionCo()
        { 
            float start_x =  (CinemachineComponentBase as CinemachineFramingTransposer).m_ScreenX;
            float end_x = 1-currentX;            
            float moveDurationElapsed = 0f;
            float moveDuration = .5f;
            // Interpolates linearly over 0.5 seconds of frame time.
            while (moveDurationElapsed < moveDuration)
            {
                float t = moveDurationElapsed / moveDuration;
                float screenX = Mathf.Lerp(start_x, end_x, t);
                t = Mathf.Sin (t * Mathf.PI * 0.5f);
                
                (CinemachineComponentBase as CinemachineFramingTransposer).m_ScreenX = screenX;

                moveDurationElapsed += Time.deltaTime;
                yield return null;
            }
            (CinemachineComponentBase as CinemachineFramingTransposer).m_ScreenX = end_x;
            yield return null;
        }

        /// <summary>
        /// Sets the orthographic size based on the target's velocity
        /// </summary>
        protected override void PerformOrthographicZoom()
        {
            if (!UseOrthographicZoom || TargetRb2d == null)
            {
                return;
            }
            
            // Mathf.Max raises speeds below CharacterSpeed.x up to it, so a slow or still target
            // gets the OrthographicZoom.x size. Faster speeds are remapped from the CharacterSpeed
            // range onto the OrthographicZoom range.
            float zoom = MMMaths.Remap  (Mathf.Max(Mathf.Abs(TargetRb2d.velocity.magnitude), CharacterSpeed.x), CharacterSpeed.x, CharacterSpeed.y, OrthographicZoom.x, OrthographicZoom.y); 
            // Moves a fraction of the remaining gap each frame, so the lens size eases toward the
            // target size instead of jumping.
            _currentZoom = Mathf.Lerp(_currentZoom, zoom, Time.deltaTime * OrthographicZoomSpeed);
            
            _virtualCamera.m_Lens.OrthographicSize = _currentZoom;
        }
        
        /// <summary>
        /// Brute force camera movement directly to preferred target (player sided)
        /// </summary>
        public override void TeleportCameraToTarget()
        {
            // Copies the whole position, z included, from the body's transform onto this rig.
            transform.position = TargetRb2d.gameObject.transform.position;
        }
    }
}
