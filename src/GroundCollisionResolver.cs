/*
 * Each physics step, unless the game is paused or the rider is grinding, raycasts around the rider
 * and under the snowboard to set crash, grounding, landing, flip and jump flags on the
 * BrirarioController. It then fires ground contact events, fades or restores the gliding audio,
 * and calls the controller's grounded or airborne tick. The steps run in a fixed order, because
 * later ones read flags written earlier in the same step. State carried between steps (the landing
 * edge, last velocity and event-played flags) lives in this component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;
using System.Linq;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Utils/Ground Collision Resolver")]
	public class GroundCollisionResolver : MonoBehaviour
	{
		/// <summary>
		/// These angles, and the fixed 90 used for the head ray, are passed to the controller's
		/// NormalizedDirectionOf to aim the five crash rays.
		/// </summary>
		[Tooltip("Degrees to turn up-right diaganol raycast")]
		[MMReadOnly]
		public float upRightAngleOffset = 60;

		[Tooltip("Degrees to turn DOWN-RIGHT diaganol raycast")]
		[MMReadOnly]
		public float downRightAngleOffset = 1;

		[Tooltip("Degrees to turn DOWN-LEFT diaganol raycast")]
		[MMReadOnly]
		public float downLeftAngleOffset = 179;

		[Tooltip("Degrees to turn UP-LEFT diaganol raycast")]
		[MMReadOnly]
		public float upLeftAngleOffset = 120;

		[Tooltip("Length to draw UP raycast")]
		public float HeadCrashRayDistance = 1.6f;

		[Tooltip("Length to draw UPWARD DIAGANOL raycast")]
		public float ShoulderCrashRayDistance = 1f;

		[Tooltip("Length to draw DOWNWARD DIAGANOL raycast")]
		public float BottomCrashRayDistance = 1.1f;

		/// <summary>
		/// Grounded rays are cast long, but a point only counts as grounded when its hit distance
		/// is at most GroundedDistanceThreshold.
		/// </summary>
		float GroundedRaycastDistance = 200f;
		float GroundedDistanceThreshold = 0.6f;
		float JumpRaycastDistance = 1.75f;
		float PlayGlideSoundRaycastDistance = 0.15f;
		float FlippableThreshold = 0.50f;

		/// <summary>
		/// CanJump stays true for this many seconds after the jump ray last hit something.
		/// </summary>
		public float jumpAfterCollisionTimeout = 0.2f;
		private float jumpAfterCollisionTimeoutElapsed = 0;

		[Tooltip("Layers on which to check for collision")]
		public LayerMask boardPlatformMask;

		public bool DebugMode;

		[Tooltip("Location from which Center Raycasts are drawn")]
		public Transform CenterRayOrigin;

		[MMReadOnly]
		public Transform CrashRayOrigin;

		[MMReadOnly]
		public Transform JumpRayOrigin;

		[Tooltip("Point from which to draw Front Raycast")]
		public Transform frontGroundedRayPoint;

		[Tooltip("Point from which to draw Reat Raycast")]
		public Transform rearGroundedRayPoint;

		public GameObject snowboard;

		public AudioSource GlidingSnowboardAudioSource;
		Snowboard Snowboard;

		Vector3 down;
		float groundedPointRatio;
		int groundedPointCount;

		/// <summary>
		/// These flags stop the touch and land events from repeating until CheckFeedbackResets
		/// clears them.
		/// </summary>
		bool touchEventPlayedSinceLanding;
		bool landEventPlayedSinceLanding;

		BrirarioController _brirarioController;

		/// <summary>
		/// This holds the previous step's landing flag, so SafelyLandedThisFrame is true only on
		/// the first fully grounded step.
		/// </summary>
		bool safelyLandedLastFrame;
		bool _isFadingGlideSound;

		Vector3 _velocityLastFrame;

		//===============================================
		// Public behavior
		//===============================================
		
		public void Start()
		{
			_brirarioController = GetComponent<BrirarioController>();
			this.Snowboard = snowboard.GetComponent<Snowboard>();

			// set variables
			CrashRayOrigin = CenterRayOrigin;
			JumpRayOrigin = CenterRayOrigin;
		}
		
		public void Update()
		{
			// The grace timer grows per rendered frame and is reset to zero in
			// SetCanJumpAndManageAudio whenever the jump ray hits.
			jumpAfterCollisionTimeoutElapsed += Time.deltaTime;
		}

		public void FixedUpdate()
		{
			if (BrirarioGameManager.Instance.Paused)
			{
				// While paused, the audio is muted and no flags or ticks are updated.
				GlidingSnowboardAudioSource.volume = 0;
				return;
			}

			if (_brirarioController.IsGrinding) { return; }			// this happens in the grind triggers...

			// This order is required: the crash and grounded results feed landing, and
			// SetHasCrashedLateUpdate and the events read all of them.
			SetHasCrashedFromFlip();
			SetGroundedPointRatioAndFlippable();
			SetFullyGrounded();
			SetSafelyLandedThisFrame();
			SetCanJumpAndManageAudio();
			SetHasCrashedLateUpdate();
			ManageGroundContactEvents();
			BufferDataForNextFrame();
			CheckFeedbackResets();

			if (_brirarioController.HasCrashed || _brirarioController.IsFullyGrounded)
			{
				_brirarioController.TickFullyGrounded();
			}
			else
			{
				_brirarioController.TickNotFullyGrounded();
			}
		}

		public void SetHasCrashedFromFlip()
		{
			// HasCrashed is cleared every step, so it reflects only this step's rays and the later
			// late check.
			_brirarioController.HasCrashed = false;

			if (
				IsColliding(90, HeadCrashRayDistance) ||
				IsColliding(upRightAngleOffset, ShoulderCrashRayDistance) ||
				IsColliding(downRightAngleOffset, BottomCrashRayDistance) ||
				IsColliding(downLeftAngleOffset, BottomCrashRayDistance) ||
				IsColliding(upLeftAngleOffset, ShoulderCrashRayDistance)
			)
			{
				_brirarioController.HasCrashed = true;
			}
		}

		private bool IsColliding(float angle, float distance)
		{
			// The RaycastHit2D result converts to true only when a collider was hit within the
			// distance.
			return Physics2D.Raycast(CrashRayOrigin.position, _brirarioController.NormalizedDirectionOf(angle), distance, boardPlatformMask);
		}

		private void SetGroundedPointRatioAndFlippable()
		{
			groundedPointCount = 0;
			groundedPointRatio = 0;
			down = snowboard.transform.TransformDirection(Vector3.down);
			RaycastHit2D rearHit = Physics2D.Raycast(rearGroundedRayPoint.position, down, GroundedRaycastDistance, boardPlatformMask);
			RaycastHit2D frontHit = Physics2D.Raycast(frontGroundedRayPoint.position, down, GroundedRaycastDistance, boardPlatformMask);
			if (rearHit.distance <= GroundedDistanceThreshold)
			{
				groundedPointCount++;
			}
			if (frontHit.distance <= GroundedDistanceThreshold)
			{
				groundedPointCount++;
			}
			// This ratio is 0, 0.5 or 1 for zero, one or two grounded points.
			groundedPointRatio = (float)groundedPointCount / 2;
			// Flipping is blocked only when both rays hit and at least one is within 0.5; for
			// example, front 0.4 and rear 3 gives CanFlip false.
			if ((frontHit.distance <= FlippableThreshold || rearHit.distance <= FlippableThreshold) && (frontHit.collider != null && rearHit.collider != null) )
			{
				_brirarioController.CanFlip = false;
			}
			else 
			{
				_brirarioController.CanFlip = true;
			}
		}
		
		private void SetFullyGrounded()
		{
			// A ratio above 0.5 means both board points are within 0.6, and platform contact is
			// also required.
			_brirarioController.IsFullyGrounded = ((groundedPointRatio > 0.5f) && _brirarioController.IsCollidingWithPlatform);
		}

		private void SetSafelyLandedThisFrame()
		{
			_brirarioController.SafelyLandedThisFrame = _brirarioController.IsFullyGrounded && !safelyLandedLastFrame;
		}

		private void SetCanJumpAndManageAudio()
		{
			// set raycast
			RaycastHit2D jumpHit = Physics2D.Raycast(JumpRayOrigin.position, down, JumpRaycastDistance, boardPlatformMask);

			// set variables
			if (jumpHit.collider)
			{
				// A hit restarts the grace window.
				jumpAfterCollisionTimeoutElapsed = 0;
				_brirarioController.CanJump = true;
			}
			else if ( jumpAfterCollisionTimeoutElapsed > jumpAfterCollisionTimeout)
			{
				_brirarioController.CanJump = false;
			}
			else
			{
				_brirarioController.CanJump = true;
			}

			// audio
			if (!jumpHit || !_brirarioController.IsCollidingWithPlatform || _brirarioController.Velocity.sqrMagnitude < 2*2)
			{
				// The glide sound fades when the jump ray misses, there is no platform contact, or
				// the speed is below 2 (the squared speed is compared against 4). Starting the
				// coroutine every step is harmless because FadeGlideSound exits while a fade is
				// running.
				StartCoroutine("FadeGlideSound");
			}
			else
			{
				// Either condition restores volume 0.1 and cancels any running fade.
				if(jumpHit.distance < PlayGlideSoundRaycastDistance)
				{
					GlidingSnowboardAudioSource.volume = 0.1f;
					StopCoroutine("FadeGlideSound");
					_isFadingGlideSound = false;
				}

				if (_brirarioController.IsCollidingWithPlatform)
				{
					GlidingSnowboardAudioSource.volume = 0.1f;
					StopCoroutine("FadeGlideSound");
					_isFadingGlideSound = false;
				}
			}
		}

		private IEnumerator FadeGlideSound()
		{
			if (_isFadingGlideSound)
			{
				yield break;
			}
			
			_isFadingGlideSound = true;
			
			float targetVolume = 0;
			float startingVolume = 0.1f;
			float timeExpired = 0;
			float timeToFade = 0.4f;
			
			// Each resume adds Time.fixedDeltaTime to the elapsed time; with 0.02, after 10
			// resumes t is 0.5 and the volume is 0.05, and after 20 it is 0, which ends the loop.
			while (GlidingSnowboardAudioSource.volume > targetVolume)
			{
				timeExpired += Time.fixedDeltaTime;
				
				float vol = Mathf.Lerp(startingVolume, targetVolume, timeExpired / timeToFade);
				GlidingSnowboardAudioSource.volume = vol;
				yield return null;
			}

			// Clearing the flag lets a later call start a new fade.
			_isFadingGlideSound = false;

			yield return null;
		}

		/// <summary>
		/// Should be run late in FixedUpdate because it relies on SafelyLandedThisFrame and IsFullyGrounded sets earlier in the frame
		/// </summary>
		private void SetHasCrashedLateUpdate()
		{
			// Touching a platform while the controller reports it is not safe to land counts as a
			// crash.
			if (!_brirarioController.IsSafeToLandForTricks && _brirarioController.IsCollidingWithPlatform)
			{
				_brirarioController.HasCrashed = true;
			}

			// After damage, a crash is counted only if a platform lies within radius 2 of the
			// center origin.
			if (_brirarioController.HasTakenDamage)
			{
				// tiny check directly in front of player to make attacking not ALWAYS result in crash.
				if (Physics2D.OverlapCircle(CenterRayOrigin.position, 2f, boardPlatformMask, -1000f, 10000f))
				{
					_brirarioController.HasCrashed = true;
				}
			}
		}

		private void ManageGroundContactEvents()
		{
			if (_brirarioController.HasCrashed)
			{
				// A crash fires both events and marks both as played, so no touch or land event
				// follows until the rider leaves the platform.
				groundedPointRatio = 0;
				_brirarioController.ResetBrirarioState();
				MMEventManager.TriggerEvent(new GroundContactEvent(GroundContactEvent.GroundContactEventTypes.CollideWithPlatform));
				MMEventManager.TriggerEvent(new GroundContactEvent(GroundContactEvent.GroundContactEventTypes.Crash));
				touchEventPlayedSinceLanding = true;
				landEventPlayedSinceLanding = true;
			}
			else
			{
				if (_brirarioController.IsCollidingWithPlatform && !touchEventPlayedSinceLanding)
				{
					MMEventManager.TriggerEvent(new GroundContactEvent(GroundContactEvent.GroundContactEventTypes.CollideWithPlatform));
					touchEventPlayedSinceLanding = true;
				}
				// The land event carries the velocity buffered on the previous step, not the
				// current one.
				if (!_brirarioController.HasCrashed && _brirarioController.SafelyLandedThisFrame)
				{
					if (DebugMode) { Debug.Log("LandingStateTracker: Landed Successfully."); }
					if (!landEventPlayedSinceLanding)
					{
						MMEventManager.TriggerEvent(new GroundContactEvent(GroundContactEvent.GroundContactEventTypes.Land, _velocityLastFrame));
						landEventPlayedSinceLanding = true;
					}
				}
			}
		}

		private void BufferDataForNextFrame()
		{
			// GroundedLastFrame is set on the landing step or on a crash step.
			_brirarioController.GroundedLastFrame = _brirarioController.SafelyLandedThisFrame || _brirarioController.HasCrashed;
			safelyLandedLastFrame = _brirarioController.SafelyLandedThisFrame;
			_velocityLastFrame = _brirarioController.Velocity;
		}

		private void CheckFeedbackResets()
		{
			// if touching, launch, falling, re-launch next time touch
			if (!Physics2D.OverlapCircle( CenterRayOrigin.position, 2f, boardPlatformMask, -1000f, 10000f))
			{
				// With no platform within radius 2, both events are re-armed for the next contact.
				touchEventPlayedSinceLanding = false;
				landEventPlayedSinceLanding = false;
			}
		}

		private void OnDrawGizmos()
		{
			// The controller is assigned in Start, so nothing is drawn before play begins.
			if (!_brirarioController) return;
			DrawDebugFor(90, HeadCrashRayDistance);
			DrawDebugFor(upRightAngleOffset, ShoulderCrashRayDistance);
			DrawDebugFor(downRightAngleOffset, BottomCrashRayDistance);
			DrawDebugFor(downLeftAngleOffset, BottomCrashRayDistance);
			DrawDebugFor(upLeftAngleOffset, ShoulderCrashRayDistance);

			down = snowboard.transform.TransformDirection(Vector3.down);

			Debug.DrawRay(rearGroundedRayPoint.position, down * GroundedRaycastDistance, Color.blue);
			Debug.DrawRay(frontGroundedRayPoint.position, down * GroundedRaycastDistance, Color.blue);

			Debug.DrawRay(JumpRayOrigin.position, down * JumpRaycastDistance, MMColors.Orange);
		}

		private void DrawDebugFor(float angle, float distance)
		{
			Debug.DrawRay(CenterRayOrigin.position, _brirarioController.NormalizedDirectionOf(angle) * distance, Color.red);
		}
	}
}
