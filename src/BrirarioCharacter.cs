/*
 * Adapts the engine's Character to a physics-driven snowboarder. Setup is rebuilt around
 * BrirarioController instead of the engine controller, and the animator gets its grounding, speed
 * and time-grounded values from that controller. Freezing locks the snowboard and unfreezing
 * unlocks it. Respawning resets position and health and then freezes the character unless
 * DebugMode is on, so play waits for an UnFreeze call. Each flip also mirrors a grind sprite, and
 * the feedback state of every BrirarioAirTrick on the object can be reset.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/BrirarioCharacter")]
    public class BrirarioCharacter : Character
    {
        [Tooltip("Enable to allow the player to immediately Unfreeze on spawn")]
        public bool DebugMode = true;
        [Tooltip("Main container for character physics object")]
        public GameObject DefaultContainer;
        [Tooltip("Sprite to flip for grinds")]
        public SpriteRenderer GrindModelRenderer;
        
        private BrirarioController _brirarioController;

        private BrirarioAirTrick[] _brirarioAirTricks;

        /// <summary>
        /// This is a read-only pass-through to the controller and is usable only after
        /// Initialization has found it.
        /// </summary>
        public bool IsFullyGrounded
        {
            get
            {
                return _brirarioController.IsFullyGrounded;
            }
        }

        #region TimeGroundedParameter
        /// <summary>
        /// InitializeAnimatorParameters fills the matching hash, and UpdateAnimators writes the
        /// controller's TimeGrounded to it.
        /// </summary>
        protected const string _timeGroundedParameterName = "TimeGrounded";
        protected int _timeGroundedParameter;

        #endregion


        protected override void Awake()
        {
            // Calls Initialization directly instead of the base Awake, so all setup happens in the
            // override below.
            Initialization();
        }
        
        /// <summary>
        /// Rebuilds Character setup with BrirarioController in place of the engine's CorgiController;
        /// the state machines are created before anything that may change state.
        /// </summary>
        protected override void Initialization()
        {
            _brirarioController = gameObject.GetComponent<BrirarioController>();
			MovementState = new MMStateMachine<CharacterStates.MovementStates>(gameObject,SendStateChangeEvents);
			ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>(gameObject,SendStateChangeEvents);

			// Any initial facing other than West starts the character facing right.
			if (InitialFacingDirection == FacingDirections.West)
			{ 
				IsFacingRight = false; 
			}
			else
			{ 
				IsFacingRight = true; 
			}

			// CameraTarget must be assigned, because its local position is read here.
			_cameraTargetInitialPosition = CameraTarget.transform.localPosition;
			
			SetInputManager();
			
			// If there is no main camera, SceneCamera is left unset.
			if (Camera.main != null)
			{
				SceneCamera=Camera.main.GetComponent<CameraController>();
			}
			// we initialize our character's state		
			CharacterState = new CharacterStates();

			_spriteRenderer = GetComponent<SpriteRenderer>();
			_brirarioController = GetComponent<BrirarioController>();
			// Both arrays are gathered once. UpdateAnimators and ResetAirTrickAbilityStates never
			// see abilities added later.
			_characterAbilities = GetComponents<CharacterAbility>();
			_brirarioAirTricks = GetComponents<BrirarioAirTrick>();
			
			_aiBrain = GetComponent<AIBrain>();
			_health = GetComponent<Health>();
			_damageOnTouch = GetComponent<DamageOnTouch>();
			CanFlip=true;
			AssignAnimator();

			// Original gravity is read from the BrirarioController parameters, so that controller
			// must already be on this object.
			_originalGravity = _brirarioController.Parameters.Gravity;
			
			ForceSpawnDirection();
        }

        protected override void InitializeAnimatorParameters()
        {
            if (_animator == null) { return; }
            
            _animatorParameters = new List<int>();
            
            // Each parameter is registered only if the animator defines it, and the collected list
            // is passed to every update call in UpdateAnimators.
            _animator.AddAnimatorParameterIfExists("Grounded", out _groundedAnimationParameter, AnimatorControllerParameterType.Bool, _animatorParameters);
            _animator.AddAnimatorParameterIfExists("xSpeed", out _xSpeedSpeedAnimationParameter, AnimatorControllerParameterType.Float, _animatorParameters);
            _animator.AddAnimatorParameterIfExists("ySpeed", out _ySpeedSpeedAnimationParameter, AnimatorControllerParameterType.Float, _animatorParameters);
            
            _animator.AddAnimatorParameterIfExists(_timeGroundedParameterName, out _timeGroundedParameter, AnimatorControllerParameterType.Float, _animatorParameters);
        }
        
        protected override void UpdateAnimators()
        {
            if ( UseDefaultMecanim && _animator != null )
            {
                // Grounded follows the snowboard's platform-contact flag, not IsFullyGrounded.
                _animator.UpdateAnimatorBool(_groundedAnimationParameter, _brirarioController.IsCollidingWithPlatform, _animatorParameters);
                
                // xSpeed uses the absolute value so the same animation plays in both directions.
                // ySpeed keeps its sign, so rising and falling differ, for example -3 while
                // falling.
                _animator.UpdateAnimatorFloat(_xSpeedSpeedAnimationParameter, Mathf.Abs(_brirarioController.Velocity.x),
                    _animatorParameters);
                
                _animator.UpdateAnimatorFloat(_ySpeedSpeedAnimationParameter, _brirarioController.Velocity.y,
                    _animatorParameters);
                
                _animator.UpdateAnimatorFloat(_timeGroundedParameter, _brirarioController.TimeGrounded,
                    _animatorParameters);
                
                foreach (CharacterAbility ability in _characterAbilities)
                {
                    // Abilities that are disabled or not yet initialized are skipped.
                    if ((ability.enabled) && (ability.AbilityInitialized))
                    {
                        ability.UpdateAnimator();
                    }
                }
            }
        }
        
        public override void Flip(bool IgnoreFlipOnDirectionChange = false)
        {
            base.Flip(IgnoreFlipOnDirectionChange);
            // The flag is toggled rather than set. The grind sprite stays correct only if it
            // starts out matching the initial facing and every direction change goes through this
            // override.
            GrindModelRenderer.flipX = !GrindModelRenderer.flipX;
        }
        
        /// <summary>
        /// Every frame, we perform the early process character abilities
        /// </summary>
        protected override void EarlyProcessAbilities()
        {
            base.EarlyProcessAbilities();
        }

        protected override void HandleCharacterStatus()
        {
            // Only death is handled, and only with a log message. Other conditions do nothing
            // here.
            if (ConditionState.CurrentState==CharacterStates.CharacterConditions.Dead)
            {
                Debug.Log("character died, implement some code here");
            }
        }
        
        public Rigidbody2D DefaultCameraTarget()
        {
            // Returns null if DefaultContainer has no Rigidbody2D.
            return DefaultContainer.GetComponent<Rigidbody2D>();
        }
        
        public override void Freeze()
        {
            // The snowboard lock changes together with the Frozen/Normal condition, which keeps
            // the two in step.
            _brirarioController.LockSnowboard();
            ConditionState.ChangeState(CharacterStates.CharacterConditions.Frozen);
        }

        public override void UnFreeze()
        {
            _brirarioController.UnlockSnowboard();
            ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
        }
        
        /// <summary>
        /// The override is empty, so the base ray recalculation never runs for this character.
        /// </summary>
        public override void RecalculateRays()
        {
        }

        /// <summary>
        /// This only logs. The base disabling behaviour is not invoked.
        /// </summary>
        public override void Disable()
        {
            Debug.Log("character disabled, implement some code here");
        }
        
        public void DisablePause()
        {
            // Requires a BrirarioPause component on this object.
            this.GetComponent<BrirarioPause>().enabled = false;

        }
        
        public override void RespawnAt(Transform spawnPoint, FacingDirections facingDirection)
        {
            // An inactive character is not respawned at all.
            if (!gameObject.activeInHierarchy) { return; }
            
            Face(facingDirection);

            ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
            this.GetComponent<Collider2D>().enabled=true;

            // we position the character at the specified spawn point position
            transform.position = spawnPoint.position;

            // we reset our health
            if (_health != null)
            {
                _health.ResetHealthToMaxHealth();
                _health.Revive();
            }
            
            // Freeze runs last, so a non-debug respawn replaces the Normal condition set above,
            // and the character waits frozen with a locked board.
            if (!DebugMode)
                Freeze();
        }

        public void ResetAirTrickAbilityStates()
        {
            // Covers every air trick gathered during Initialization.
            foreach(var airTrickAbility in _brirarioAirTricks)
            {
                airTrickAbility.ResetFeedbackState();
            }

        }
    }

}
