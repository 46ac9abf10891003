/*
 * Drives a snowboarding player through Corgi's controller hooks, but all of its physics goes
 * through the Rigidbody2D on the character's default container rather than Corgi's own movement.
 * Play switches between three rigs that are toggled active: the default board and body, a grinding
 * rig attached to a rail, and a crashing rig that tumbles. StartGrind and EndGrind, and
 * HandleCrash followed by the TumbleRecover coroutine, move the shared camera target, feedbacks,
 * charge sprite and particle effects between rigs and carry velocity across each switch. Gameplay
 * flags live in a BrirarioState instance, reached through pass-through properties, and
 * Initialization must run before any of them are read.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Brirario Controller")]
    public class BrirarioController : MoreMountains.CorgiEngine.CorgiController
    {
        public RespawnHelper RespawnHelper;
        public GameObject cameraTarget;

        public GameObject bodyFeedbacks;

        private GameObject defaultContainer;

        [Tooltip("GameObject containing containing body physics objects and sprites")]
        public GameObject body;

        private Snowboard Snowboard;

        [Tooltip("GameObject containing player objects for Grinding")]
        public GameObject GrindingContainer;

        [Tooltip("GameObject that locks on to grind rail")]
        public GameObject railConnector;

        [Tooltip("GameObject responsible for tracking 'balance' of grinding player")]
        public GameObject railBalancer;

        private Rigidbody2D snowboardRb2d;
        private Rigidbody2D GrindingContainerRb2d;
        
        [Tooltip("GameObject used to show tumbling player after crashing")]
        public GameObject CrashingContainer;

        [Tooltip("Force to apply to player when tumbling after crash")]
        public Vector2 TumbleForce = new Vector2(0, 50);
        
        [Tooltip("Torque to apply to player when tumbling after crash (direction is calculated automatically")]
        public float TumbleTorque = 20;

        public float TumbleTime = 2f;
        
        /// <summary>
        /// Chooses by whether the Snowboard component is active, so after DeactivateDefaultControl
        /// this reads the rail rigidbody instead; read it before switching rigs if the board's
        /// speed is wanted.
        /// </summary>
        public Vector2 Velocity => Snowboard.isActiveAndEnabled ? snowboardRb2d.velocity : GrindingContainerRb2d.velocity;
        public float AngularVelocity
        {
            get => snowboardRb2d.angularVelocity;
            set => snowboardRb2d.angularVelocity = value;
        }
        /// <summary>
        /// Follows the same switch as Velocity: the board's transform while it is active, otherwise
        /// the rail connector's.
        /// </summary>
        public Transform CurrentPosition => Snowboard.isActiveAndEnabled
            ? snowboardRb2d.gameObject.transform
            : GrindingContainerRb2d.gameObject.transform;
        public float EulerRotation => snowboardRb2d.transform.eulerAngles.z;

        public float GrindingBoardEulerRotation => railConnector.transform.eulerAngles.z;
        [MMReadOnly] public TrickState TrickState;
        public Vector3 SnowboardPosition => defaultContainer.transform.position;
        private BrirarioState BrirarioState;
        /// <summary>
        /// Edge-detection state for moveControllerFromDeadzone.
        /// </summary>
        private bool horizontalStickPressedLastFrame;
        private bool NewDirectionStickPress;

        [Tooltip("Object Containing Particle Effects that need to be managed between player containers")]
        public GameObject GroundParticleEffects;

        private BrirarioCharacter _brirarioCharacter;

        [Tooltip("Object Containing Sprites and Animators for Player")]
        public GameObject modelContainer;

        [Tooltip("Object Illustrating player's jump charge")]
        public GameObject jumpChargeSprite;

        private BrirarioGrind BrirarioGrind;

        /// <summary>
        /// World point that StartGrind places the grinding rig above; it has to be set before
        /// StartGrind is called.
        /// </summary>
        public Vector2 StartGrindPoint;

        /// <summary>
        /// Each property from here down to TimeGrounded reads and writes the BrirarioState created
        /// in Initialization, so using one earlier throws a NullReferenceException.
        /// </summary>
        public bool IsCollidingWithPlatform
        {
            get => BrirarioState.IsCollidingWithPlatform;
            set => BrirarioState.IsCollidingWithPlatform = value;
        }

        public bool IsFullyGrounded
        {
            get => BrirarioState.IsFullyGrounded;
            set => BrirarioState.IsFullyGrounded = value;
        }

        public bool CollidedWithPlatformThisFrame
        {
            get => BrirarioState.CollidedWithPlatformThisFrame;
            set => BrirarioState.CollidedWithPlatformThisFrame = value;
        }

        public bool SafelyLandedThisFrame
        {
            get => BrirarioState.SafelyLandedThisFrame;
            set => BrirarioState.SafelyLandedThisFrame = value;
        }

        public bool HasCrashed
        {
            get => BrirarioState.HasCrashed;
            set => BrirarioState.HasCrashed = value;
        } 
        public bool IsTumbling
        {
            get => BrirarioState.IsTumbling;
            set => BrirarioState.IsTumbling = value;
        }
        
        
        public bool GroundedLastFrame
        {
            get => BrirarioState.GroundedLastFrame;
            set => BrirarioState.GroundedLastFrame = value;
        }

        public bool IsLunging
        {
            get => BrirarioState.IsLunging;
            set => BrirarioState.IsLunging = value;
        }

        public bool IsStopping
        {
            get => BrirarioState.IsStopping;
            set => BrirarioState.IsStopping = value;
        }

        public bool CanFlip
        {
            get => BrirarioState.CanFlip;
            set => BrirarioState.CanFlip = value;
        }

        public bool HasTakenDamage
        {
            get => BrirarioState.HasTakenDamage;
            set => BrirarioState.HasTakenDamage = value;
        }

        public bool CanJump
        {
            get => BrirarioState.CanJump;
            set => BrirarioState.CanJump = value;
        }
        
        public bool CanLunge
        {
            get => BrirarioState.CanLunge;
            set => BrirarioState.CanLunge = value;
        }

        public bool IsCollidingWithGrindable
        {
            get => BrirarioState.IsCollidingWithGrindable;
            set => BrirarioState.IsCollidingWithGrindable = value;
        }

        public bool CanGrind
        {
            get => BrirarioState.CanGrind;
            set => BrirarioState.CanGrind = value;
        }

        public bool IsGrinding
        {
            get => BrirarioState.IsGrinding;
            set => BrirarioState.IsGrinding = value;
        }

        public float TimeSinceFullyGrounded
        {
            get => BrirarioState.TimeSinceFullyGrounded;
            set => BrirarioState.TimeSinceFullyGrounded = value;
        }
        
        public float TimeSinceGrinding
        {
            get => BrirarioState.TimeSinceGrinding;
            set => BrirarioState.TimeSinceGrinding = value;
        }
        
        public float TimeGrounded
        {
            get => BrirarioState.TimeGrounded;
            set => BrirarioState.TimeGrounded = value;
        }

        private float _movementDeadzone;
        private bool _movementDeadzoneLoaded;
        /// <summary>
        /// Asks the game manager on the first read only and caches the result, so later changes to
        /// the manager's value are not seen by this controller.
        /// </summary>
        public float MovementDeadzone{
            get
            {
                if (_movementDeadzoneLoaded)
                {
                    return _movementDeadzone;
                }

                _movementDeadzone = BrirarioGameManager.Instance.GetMovementDeadzone();
                _movementDeadzoneLoaded = true;
                return _movementDeadzone;
            }
        }

        public int ActiveTrickCount => TrickState.ActiveTrickCount();

        /// <summary>
        /// True only when TrickState reports zero active tricks.
        /// </summary>
        public bool IsSafeToLandForTricks => ActiveTrickCount == 0;

        public bool WillDefeatMelee => TrickState.isMeleeTrickActive();

        public bool WillDefeatProjectile => TrickState.isProjectileTrickActive();
        
        public bool IsFacingRight => _brirarioCharacter.IsFacingRight;

        private GroundCollisionResolver _groundCollisionResolver;

        /// <summary>
        /// Looks up the sibling components and disables the grinding and crashing containers, so
        /// play starts on the default snowboard. The BrirarioState is created but not Reset here,
        /// so its flags start at the C# defaults (false and zero).
        /// </summary>
        protected override void Initialization()
        {
            // Every later method depends on these lookups, and the board rigidbody, Snowboard and
            // RespawnHelper all come from the character's DefaultContainer, not from this
            // GameObject.
            _brirarioCharacter = gameObject.GetComponent<BrirarioCharacter>();
            defaultContainer = _brirarioCharacter.DefaultContainer;
            snowboardRb2d = defaultContainer.GetComponent<Rigidbody2D>();
            Snowboard = defaultContainer.GetComponent<Snowboard>();
            RespawnHelper = defaultContainer.GetComponent<RespawnHelper>();
            GrindingContainerRb2d = railConnector.GetComponent<Rigidbody2D>();
            GrindingContainer.SetActive(false);
            CrashingContainer.SetActive(false);
            TrickState = new TrickState();
            TrickState.Reset();
            BrirarioState = new BrirarioState();
            BrirarioGrind = GetComponent<BrirarioGrind>();
            _groundCollisionResolver = GetComponent<GroundCollisionResolver>();
        }
        protected override void EveryFrame()
        {
            // Resetting this here lets EndGrind run again in a new frame.
            stoppedGrindingThisFrame = false;
            DetermineMovementDirection();
        }
        
        protected override void DetermineMovementDirection()
        {
            // Starts from last frame's direction so a nearly stopped board keeps facing the same
            // way; only a speed beyond ±0.0001 changes it.
            _movementDirection = _storedMovementDirection;
            if(Velocity.x < -0.0001f)
            {
                _movementDirection = -1;
            }
            else if(Velocity.x > 0.0001f)
            {
                _movementDirection = 1;
            }

            // When a moving platform's horizontal speed is larger in magnitude than the
            // controller's own _speed, the platform's sign wins.
            if(_movingPlatform != null)
            {
                // this is temp hack. overridden because it fought with stick input on platform
                if(Mathf.Abs(_movingPlatform.CurrentSpeed.x) > Mathf.Abs(_speed.x))
                {
                    _movementDirection = Mathf.Sign(_movingPlatform.CurrentSpeed.x);    
                }
            }
            
            // A change of direction flips the character once, and storing the result afterward
            // keeps the flip from repeating on the next frame.
            if (_storedMovementDirection != _movementDirection)
            {
                _brirarioCharacter.Flip(false);
            }
            _storedMovementDirection = _movementDirection;
        }

        /// <summary>
        /// Pushes the board with an impulse and a spin, clears any active trick, raises a Crash
        /// ground-contact event and marks the damage; HasTakenDamage stays set until TumbleRecover
        /// clears it.
        /// </summary>
        public void ApplyDamage(Vector2 force, float torque)
        {
            ApplyImpulseForce(force);
            ApplyImpulseTorque(torque);
            ResetTrickState();
            MMEventManager.TriggerEvent(new GroundContactEvent(GroundContactEvent.GroundContactEventTypes.Crash));
            HasTakenDamage = true;
        }

        public void LockSnowboard()
        {
            // Freezes position and rotation; UnlockSnowboard, which TumbleRecover also calls,
            // removes every constraint.
            snowboardRb2d.constraints = RigidbodyConstraints2D.FreezeAll;
        }

        public void UnlockSnowboard()
        {
            snowboardRb2d.constraints = RigidbodyConstraints2D.None;
        }

        public void ApplyImpulseForce(Vector2 force)
        {
            snowboardRb2d.AddForce(force, ForceMode2D.Impulse);
        }

        public void ApplyForce(Vector2 force)
        {
            snowboardRb2d.AddForce(force);
        }

        public void ApplyBrakeForce()
        {
            // A continuous force equal to minus momentum, for example mass 2 and velocity (3,0)
            // gives (-6,0) each physics step, so its effect grows with speed.
            ApplyForce(-snowboardRb2d.velocity * snowboardRb2d.mass);
        }

        public void ApplyAccelForce(float force)
        {
            // Pushes along the current direction of travel; a board at rest has a zero normalized
            // velocity and gets no push.
            ApplyForce(snowboardRb2d.velocity.normalized * force);
        }

        public void PredefinedDirectionalBoost(bool forward, float force)
        {
            float angle = 0;
            float downAngle = 270;
            if (!forward)
            {
                angle = 180;
            }

            // Angles are relative to the board: 0 is along its local right, 180 is behind it and
            // 270 is a unit-strength push toward its underside, the same as Boost applies.
            ApplyForce(NormalizedDirectionOf(angle) * force);
            
            ApplyForce(NormalizedDirectionOf(downAngle));
        }

        public void Boost(float force)
        {
            float angle = 0;
            float downAngle = 270;
            if (!_brirarioCharacter.IsFacingRight)
            {
                angle = 180;
            }

            // On the ground the board gets the full force plus the downward push; on a rail the
            // force goes to the grinding rigidbody along the rail connector's angle at a quarter
            // of its strength.
            if (!IsGrinding)
            {
                ApplyForce(NormalizedDirectionOf(angle) * force);
                ApplyForce(NormalizedDirectionOf(downAngle));
            }
            else
            {
                GrindingContainerRb2d.AddForce(NormalizedDirectionOfTransform(GrindingBoardEulerRotation, angle) * force * .25f);
            }
        }

        public void ApplyImpulseTorque(float torque)
        {
            snowboardRb2d.AddTorque(torque, ForceMode2D.Impulse);
        }

        // angle is in degrees
        public Vector3 NormalizedDirectionOf(float angle)
        {
            return NormalizedDirectionOfTransform(EulerRotation, angle);
        }
        
        /// <summary>
        /// Adds the angle to the rotation and turns the sum into a unit vector, for example
        /// rotation 30 and angle 0 gives (0.87, 0.5); an angle of 180 gives the opposite direction.
        /// </summary>
        private Vector3 NormalizedDirectionOfTransform(float rotation, float angle)
        {
            float degrees = rotation + angle;
            float radians = degrees * Mathf.Deg2Rad;
            return new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0);
        }

        /// <summary>
        /// .2 is the drag that the rest of the board movement counts as normal.
        /// </summary>
        public void SetDefaultDrag()
        {
            SetDrag(.2f);
        }
        
        public void SetDrag(float drag)
        {
            snowboardRb2d.drag = drag;
        }
        
        public void AddZTorqueToSnowboard(float torque)
        {
            snowboardRb2d.AddTorque(torque);
        }

        /// <summary>
        /// The two tick methods are exclusive: each zeroes the other's counter and adds this
        /// frame's deltaTime to its own.
        /// </summary>
        public void TickNotFullyGrounded()
        {
            TimeSinceFullyGrounded += Time.deltaTime;
            TimeGrounded = 0;
        }
        
        public void TickFullyGrounded()
        {
            TimeSinceFullyGrounded = 0;
            TimeGrounded += Time.deltaTime;
        }

        public void ExpireTimeSinceFullyGrounded()
        {
            // A very large value, so any check for a recent grounding reads as long past.
            TimeSinceFullyGrounded = 1000000;
        }

        public bool isTrickStateActive(string trickName)
        {
            return TrickState.IsTrickActive(trickName);
        }
        
        /// <summary>
        /// Reset clears any other trick first, so at most one trick is enabled through this method.
        /// </summary>
        public void enableTrickState(string trickName)
        {
            TrickState.Reset();
            TrickState.EnableTrickState(trickName);
        }
        
        // this changes state to default state.
        public void disableTrickState(string trickName)
        {
            TrickState.Reset();
        }

        public void moveControllerFromDeadzone(float horizontalInputValue)
        {
            // When the stick passes the deadzone, NewDirectionStickPress is set on the first frame
            // and cleared on the next frame that is still past it; going back inside the deadzone
            // only clears the held flag. For example, with deadzone 0.2 an input of 0.5 after 0.1
            // sets it.
            if(Mathf.Abs(horizontalInputValue) > MovementDeadzone)
            {
                if (!horizontalStickPressedLastFrame)
                {
                    NewDirectionStickPress = true;
                    horizontalStickPressedLastFrame = true;
                }
                else
                {
                    NewDirectionStickPress = false;                
                }
            }
            else
            {
                horizontalStickPressedLastFrame = false;
            }
        }

        public void ResetTrickState()
        {
            TrickState.Reset();
        }

        public void ResetBrirarioState()
        {
            BrirarioState.Reset();
        }

        public void StartGrind()
        {
            // cancel grind action if already grinding.
            if (IsGrinding)
            {
                return;
            }
            
            TimeSinceGrinding = 0;
            // The rig is lifted above the start point by its own vertical scale, and the rail
            // connector is snapped to it before the rig becomes active.
            GrindingContainer.transform.position = StartGrindPoint + new Vector2(0, GrindingContainer.transform.localScale.y);
            railConnector.transform.position = GrindingContainer.transform.position;
            // The feedbacks, charge sprite and camera target are parented to the balancer so they
            // follow the grind; EndGrind parents them back to body.
            bodyFeedbacks.transform.parent = railBalancer.transform;
            bodyFeedbacks.transform.localPosition = Vector3.zero;
            jumpChargeSprite.transform.parent = railBalancer.transform;
            jumpChargeSprite.transform.localPosition = Vector3.zero;
            cameraTarget.transform.parent = railBalancer.transform;
            cameraTarget.transform.localPosition = Vector3.zero;
            GrindingContainer.SetActive(true);
            Vector2 vel = snowboardRb2d.velocity;
            // Horizontal speed is kept and half of the vertical speed's size is added, scaled by
            // the model's x scale, while vertical speed is dropped. For example, (4,-6) with scale
            // 1 gives (7,0), and with scale -1 gives (1,0).
            GrindingContainerRb2d.velocity = new Vector2(vel.x + (Mathf.Abs(vel.y)*modelContainer.transform.localScale.x*.5f), 0);
            // This must come after the board velocity has been read above, because it deactivates
            // the board rig.
            DeactivateDefaultControl();
            IsGrinding = true;
        }

        /// <summary>
        /// Cleared by EveryFrame at the start of each frame.
        /// </summary>
        bool stoppedGrindingThisFrame = false;
        /// <summary>
        /// Set wasVoluntary to false to notify BrirarioGrind of a forced exit. Repeated calls in
        /// the same frame are ignored.
        /// </summary>
        public void EndGrind(bool wasVoluntary)
        {
            if (!IsGrinding || stoppedGrindingThisFrame)
            {
                return;
            }

            stoppedGrindingThisFrame = true;
            
            // The board is placed at the connector and given the balancer's tilt before being
            // reactivated, so it resumes where the grind left off.
            SetBoardAndBodyPosition(railConnector.transform.position);
            defaultContainer.transform.rotation = railBalancer.transform.rotation;
            bodyFeedbacks.transform.parent = body.transform;
            bodyFeedbacks.transform.localPosition = Vector3.zero;
            jumpChargeSprite.transform.parent = body.transform;
            jumpChargeSprite.transform.localPosition = Vector3.zero;
            cameraTarget.transform.parent = body.transform;
            cameraTarget.transform.localPosition = Vector3.zero;
            
            defaultContainer.SetActive(true);
            body.SetActive(true);
            
            // The rail connector's rigidbody is GrindingContainerRb2d, so the board leaves the
            // rail at the speed it had on the rail.
            snowboardRb2d.velocity = railConnector.GetComponent<Rigidbody2D>().velocity;
            ReattachBoardEffects();
            GrindingContainer.SetActive(false);
            if (!wasVoluntary)
            {
                BrirarioGrind.NotifyInvoluntaryEndGrind();
            }

            // This is cleared last so that Velocity and the guard above still see the grinding
            // state during the handover.
            IsGrinding = false;
        }

        public void HandleCrash()
        {
            ResetAirTricks();
            // Ground handling stays off for the whole tumble, and TumbleRecover turns it back on.
            _groundCollisionResolver.enabled = false;
            IsTumbling = true;
            MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.IllustrateTumble, TumbleTime));
            CrashingContainer.transform.position = body.transform.position;
            // Velocity is captured before the board rig is deactivated; read afterward, Velocity
            // would switch to the rail rigidbody.
            Vector2 vel = Velocity;
            body.SetActive(false);
            defaultContainer.SetActive(false);
            CrashingContainer.SetActive(true);
            CrashingContainer.GetComponent<Rigidbody2D>().velocity = vel;
            // The coroutine is started by name, so renaming TumbleRecover needs this string
            // changed too.
            StartCoroutine("TumbleRecover");

        }

        IEnumerator TumbleRecover()
        {
            // WaitForSeconds uses scaled time, so a change to Time.timeScale stretches or shortens
            // the tumble.
            yield return new WaitForSeconds(TumbleTime);
            body.SetActive(true);
            defaultContainer.SetActive(true);
            CrashingContainer.SetActive(false);
            UnlockSnowboard();
            IsTumbling = false;
            // Recovery always respawns at the level manager's spawn point, not where the crash
            // happened, and WarpTo handles the reactivation.
            Vector3 spawnPosition = BrirarioLevelManager.Instance.SpawnPosition();
            WarpTo(spawnPosition);
            _groundCollisionResolver.enabled = true;
            HasTakenDamage = false;
        }

        public void WarpTo(Vector3 position)
        {
            // factor rotational position
            DeactivateDefaultControl();
            // Cancels the container's z tilt before moving it, and the identity rotation set below
            // makes the result upright.
            defaultContainer.transform.Rotate(0,0,-defaultContainer.transform.rotation.eulerAngles.z);
            
            SetBoardAndBodyPosition(position);
            // The respawn is lowered by the helper's distance less one, for example
            // ClosestDistance 3 and spawn y 10 gives y 8.
            float distance = RespawnHelper.ClosestDistance() - 1;
            gameObject.transform.position = new Vector3(position.x,position.y-distance, position.z);
            defaultContainer.transform.position = new Vector3(position.x,position.y-distance, position.z);
            defaultContainer.transform.rotation = Quaternion.identity;
            IsCollidingWithPlatform = false;
            // The camera stops following during the warp, and ActivateSnowboard starts it again.
            MoreMountains.CorgiEngine.MMCameraEvent.Trigger(MoreMountains.CorgiEngine.MMCameraEventTypes.StopFollowing, null);
            StartCoroutine("ActivateSnowboard");
        }
        
        private void DeactivateDefaultControl()
        {
            // Unparented so the particle effects stay active while the board rig is off;
            // ReattachBoardEffects puts them back.
            GroundParticleEffects.transform.parent = null;
            defaultContainer.SetActive(false);
            body.SetActive(false);
        }
        
        private void SetBoardAndBodyPosition(Vector3 position)
        {
            gameObject.transform.position = position;
            defaultContainer.transform.position = position;
            body.transform.position = position;
        }

        IEnumerator ActivateSnowboard()
        {
            
            // Reactivation waits for the next physics step, so the rigs stay inactive at their new
            // position until then.
            yield return new WaitForFixedUpdate();
            defaultContainer.SetActive(true);
            body.SetActive(true);
            ReattachBoardEffects();
            MoreMountains.CorgiEngine.CorgiEngineEvent.Trigger(MoreMountains.CorgiEngine.CorgiEngineEventTypes.PlayerDeath);
            MoreMountains.CorgiEngine.MMCameraEvent.Trigger(MoreMountains.CorgiEngine.MMCameraEventTypes.StartFollowing,null);
        }

        private void ReattachBoardEffects()
        {
            GroundParticleEffects.transform.parent = defaultContainer.transform;
            GroundParticleEffects.transform.position = defaultContainer.transform.position;
            GroundParticleEffects.transform.rotation = defaultContainer.transform.rotation;
        }

        // player's distance covered in seconds
        public Vector3 futureDistanceCoveredInSeconds(float seconds)
        {
            // Gives the offset from where the board is now to where Snowboard predicts it will be,
            // not an absolute position.
            return (Vector3)Snowboard.futurePositionInSeconds(seconds) - defaultContainer.transform.position;
        }

        public void ResetAirTricks()
        { 
            _brirarioCharacter.ResetAirTrickAbilityStates();
        }

        [ContextMenu("Print State")]
        public void PrintState()
        {
            Debug.Log(BrirarioState.ToString());
        }
    }
}
