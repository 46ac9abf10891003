// Replacement for the Corgi Engine types that the game's scripts derive from, call and listen to:
// characters and their abilities, the controller, the game, level and GUI managers, checkpoints,
// health and damage, the AI actions and weapons, the camera controller, input and the engine's events.
// Written from the game's callers; only what they use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace MoreMountains.CorgiEngine
{
    // ----- events -----

    public enum CorgiEngineEventTypes { LevelStart, LevelEnd, PlayerDeath, Respawn, GameOver, TogglePause, UnPause }

    public struct CorgiEngineEvent
    {
        public CorgiEngineEventTypes EventType;
        public CorgiEngineEvent(CorgiEngineEventTypes eventType) { EventType = eventType; }
        public static void Trigger(CorgiEngineEventTypes eventType) => MMEventManager.TriggerEvent(new CorgiEngineEvent(eventType));
    }

    public enum MMCameraEventTypes { SetTargetCharacter, SetConfiner, StartFollowing, StopFollowing }

    public struct MMCameraEvent
    {
        public MMCameraEventTypes EventType;
        public Character TargetCharacter;
        /// <summary>
        /// This stub drops the bounds argument. The engine's MMCameraEvent carries it as its
        /// Bounds, for SetConfiner.
        /// </summary>
        public static void Trigger(MMCameraEventTypes eventType, Character targetCharacter = null, Collider bounds = null) =>
            MMEventManager.TriggerEvent(new MMCameraEvent { EventType = eventType, TargetCharacter = targetCharacter });
    }

    public struct LevelNameEvent
    {
        /// <summary>
        /// This stub discards the name. The engine's LevelNameEvent carries it in a LevelName
        /// field.
        /// </summary>
        public static void Trigger(string levelName) => MMEventManager.TriggerEvent(new LevelNameEvent());
    }

    public enum PointsMethods { Add, Set }

    public struct CorgiEnginePointsEvent
    {
        public PointsMethods PointsMethod;
        public int Points;
        public static void Trigger(PointsMethods pointsMethod, int points) =>
            MMEventManager.TriggerEvent(new CorgiEnginePointsEvent { PointsMethod = pointsMethod, Points = points });
    }

    // ----- input -----

    /// <summary>Reads the Input device every frame into button states, the shoot axes and the primary movement.</summary>
    public class InputManager : MonoBehaviour
    {
        public MMInput.IMButton JumpButton { get; } = new MMInput.IMButton("Jump");
        public MMInput.IMButton GlideButton { get; } = new MMInput.IMButton("Glide");
        public MMInput.IMButton InteractButton { get; } = new MMInput.IMButton("Interact");
        public MMInput.IMButton SwimButton { get; } = new MMInput.IMButton("Swim");
        public MMInput.IMButton PauseButton { get; } = new MMInput.IMButton("Pause");
        public MMInput.ButtonStates ShootAxis { get; protected set; }
        public MMInput.ButtonStates SecondaryShootAxis { get; protected set; }
        public Vector2 PrimaryMovement { get; protected set; }

        protected virtual void Update()
        {
            foreach (var button in new[] { JumpButton, GlideButton, InteractButton, SwimButton, PauseButton })
                button.State.ChangeState(Next(button.State.CurrentState, Input.GetButton(button.ButtonID)));
            ShootAxis = Next(ShootAxis, Mathf.Abs(Input.GetAxis("ShootAxis")) >= 0.5f);
            SecondaryShootAxis = Next(SecondaryShootAxis, Mathf.Abs(Input.GetAxis("SecondaryShootAxis")) >= 0.5f);
            PrimaryMovement = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        }

        static MMInput.ButtonStates Next(MMInput.ButtonStates state, bool held)
        {
            bool wasHeld = state == MMInput.ButtonStates.ButtonDown || state == MMInput.ButtonStates.ButtonPressed;
            if (held) return wasHeld ? MMInput.ButtonStates.ButtonPressed : MMInput.ButtonStates.ButtonDown;
            return wasHeld ? MMInput.ButtonStates.ButtonUp : MMInput.ButtonStates.Off;
        }
    }

    // ----- characters -----

    public class CharacterStates
    {
        public enum CharacterConditions { Normal, Frozen, Paused, Dead }
        public enum MovementStates { Idle }
    }

    public class CameraController : MonoBehaviour { }

    public class Character : MonoBehaviour
    {
        public enum FacingDirections { West, East }
        public enum CharacterTypes { Player, AI }

        public CharacterTypes CharacterType = CharacterTypes.Player;
        public FacingDirections InitialFacingDirection = FacingDirections.East;
        public GameObject CameraTarget;
        public bool SendStateChangeEvents = true;
        public bool UseDefaultMecanim = true;
        public MMStateMachine<CharacterStates.MovementStates> MovementState;
        public MMStateMachine<CharacterStates.CharacterConditions> ConditionState;
        public CharacterStates CharacterState { get; protected set; }
        public bool IsFacingRight { get; set; }
        public bool CanFlip { get; set; }
        public InputManager LinkedInputManager { get; protected set; }
        public CameraController SceneCamera { get; protected set; }
        public List<int> _animatorParameters { get; set; }

        protected internal Animator _animator;
        protected SpriteRenderer _spriteRenderer;
        protected CharacterAbility[] _characterAbilities = new CharacterAbility[0];
        protected AIBrain _aiBrain;
        protected Health _health;
        protected DamageOnTouch _damageOnTouch;
        protected Vector3 _cameraTargetInitialPosition;
        protected float _originalGravity;
        protected int _groundedAnimationParameter, _xSpeedSpeedAnimationParameter, _ySpeedSpeedAnimationParameter;

        protected virtual void Awake() => Initialization();

        protected virtual void Initialization()
        {
            MovementState = new MMStateMachine<CharacterStates.MovementStates>(gameObject, SendStateChangeEvents);
            ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>(gameObject, SendStateChangeEvents);
            IsFacingRight = InitialFacingDirection == FacingDirections.East;
            SetInputManager();
            _characterAbilities = GetComponents<CharacterAbility>();
            _health = GetComponent<Health>();
            AssignAnimator();
        }

        public void SetInputManager() => LinkedInputManager = FindObjectOfType<InputManager>();

        public void AssignAnimator()
        {
            _animator = GetComponent<Animator>();
            _animatorParameters = new List<int>();
            InitializeAnimatorParameters();
        }

        protected virtual void InitializeAnimatorParameters() { }

        protected void ForceSpawnDirection() => Face(InitialFacingDirection);

        /// <summary>
        /// This stub runs only the early ability pass. The engine's Character also runs each
        /// ability's ProcessAbility and LateProcessAbility every frame.
        /// </summary>
        protected virtual void Update()
        {
            HandleCharacterStatus();
            EarlyProcessAbilities();
            UpdateAnimators();
        }

        protected virtual void HandleCharacterStatus() { }

        protected virtual void EarlyProcessAbilities()
        {
            foreach (var ability in _characterAbilities)
                if (ability.enabled && ability.AbilityInitialized) ability.EarlyProcessAbility();
        }

        protected virtual void UpdateAnimators() { }

        /// <summary>
        /// Here this only toggles the facing flag and tells the abilities, ignoring CanFlip and the
        /// argument. The engine's Flip returns early when CanFlip is false, and it also flips the
        /// model.
        /// </summary>
        public virtual void Flip(bool IgnoreFlipOnDirectionChange = false)
        {
            IsFacingRight = !IsFacingRight;
            foreach (var ability in _characterAbilities) ability.Flip();
        }

        public virtual void Face(FacingDirections facingDirection)
        {
            if ((facingDirection == FacingDirections.East) != IsFacingRight) Flip();
        }

        public virtual void Freeze() => ConditionState.ChangeState(CharacterStates.CharacterConditions.Frozen);
        public virtual void UnFreeze() => ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
        public virtual void RecalculateRays() { }
        public virtual void Disable() => enabled = false;

        public virtual void RespawnAt(Transform spawnPoint, FacingDirections facingDirection)
        {
            transform.position = spawnPoint.position;
            Face(facingDirection);
            ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
        }
    }

    public class CharacterAbility : MonoBehaviour
    {
        public MMFeedbacks AbilityStartFeedbacks;
        public MMFeedbacks AbilityStopFeedbacks;
        public bool AbilityInitialized { get; protected set; }

        protected Character _character;
        protected CorgiController _controller;
        protected InputManager _inputManager;
        protected MMStateMachine<CharacterStates.CharacterConditions> _condition;
        protected Animator _animator;
        protected float _horizontalInput;

        protected virtual void Start() => Initialization();

        protected virtual void Initialization()
        {
            _character = GetComponent<Character>();
            _controller = GetComponent<CorgiController>();
            if (_character)
            {
                _inputManager = _character.LinkedInputManager;
                _condition = _character.ConditionState;
                _animator = _character._animator;
            }
            InitializeAnimatorParameters();
            AbilityInitialized = true;
        }

        internal void EarlyProcessAbility()
        {
            if (_inputManager) _horizontalInput = _inputManager.PrimaryMovement.x;
            HandleInput();
        }

        protected virtual void HandleInput() { }
        public virtual void Flip() { }
        public virtual void UpdateAnimator() { }
        protected virtual void InitializeAnimatorParameters() { }

        protected virtual void RegisterAnimatorParameter(string parameterName, AnimatorControllerParameterType parameterType, out int parameter)
        {
            parameter = Animator.StringToHash(parameterName);
            if (_animator == null) return;
            _animator.AddAnimatorParameterIfExists(parameterName, out parameter, parameterType, _character._animatorParameters);
        }

        protected virtual void PlayAbilityStartFeedbacks()
        {
            if (AbilityStartFeedbacks) AbilityStartFeedbacks.PlayFeedbacks();
        }
    }

    /// <summary>The pause button going down raises TogglePause.</summary>
    public class CharacterPause : CharacterAbility
    {
        protected override void HandleInput()
        {
            if (_inputManager && _inputManager.PauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
                CorgiEngineEvent.Trigger(CorgiEngineEventTypes.TogglePause);
        }

        public virtual void PauseCharacter() => _condition.ChangeState(CharacterStates.CharacterConditions.Paused);
        public virtual void UnPauseCharacter() => _condition.RestorePreviousState();
    }

    /// <summary>Moves its object by the speeds set, times FlySpeed, every frame.</summary>
    public class CharacterFly : CharacterAbility
    {
        public float FlySpeed = 1f;
        protected Vector2 _flyMove;

        public void SetHorizontalMove(float value) => _flyMove.x = value;
        public void SetVerticalMove(float value) => _flyMove.y = value;

        /// <summary>
        /// This stub moves the transform directly. The engine's CharacterFly sets horizontal and
        /// vertical forces on the CorgiController.
        /// </summary>
        protected virtual void Update() => transform.position += (Vector3)(_flyMove * FlySpeed * Time.deltaTime);
    }

    public class CharacterHandleWeapon : CharacterAbility
    {
        public Weapon CurrentWeapon;
        public virtual void ShootStart()
        {
            if (CurrentWeapon) CurrentWeapon.WeaponUse();
        }
    }

    public class Weapon : MonoBehaviour
    {
        public virtual void WeaponUse() { }
    }

    /// <summary>Spawns a copy of its projectile prefab, aimed along its WeaponAim.</summary>
    public class ProjectileWeapon : Weapon
    {
        public GameObject ProjectilePrefab;

        public override void WeaponUse()
        {
            var aim = GetComponent<WeaponAim>();
            var projectile = Instantiate(ProjectilePrefab, transform.position, Quaternion.identity).GetComponent<Projectile>();
            projectile.Direction = aim ? aim.CurrentAim.normalized : new Vector3(1, 0, 0);
            projectile.speedManuallySet = false;
        }
    }

    public class WeaponAim : MonoBehaviour
    {
        public Vector3 CurrentAim;
        public virtual void SetCurrentAim(Vector3 newAim) => CurrentAim = newAim;
    }

    /// <summary>
    /// Moves along its direction at its speed, in tenths of a unit a second: the game's shooter
    /// sets ten times the distance for a shot that lands in one second.
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        public float Speed = 10f;
        public Vector3 Direction = new Vector3(1, 0, 0);
        public bool speedManuallySet;
        public GameObject shooterObject;

        protected virtual void Update() => transform.position += Direction * (Speed / 10) * Time.deltaTime;
    }

    // ----- controller -----

    [Serializable]
    public class CorgiControllerParameters
    {
        public float Gravity = -30f;
    }

    public class MovingPlatform : MonoBehaviour
    {
        public Vector3 CurrentSpeed;
    }

    public class CorgiController : MonoBehaviour
    {
        public CorgiControllerParameters Parameters;
        protected float _movementDirection = 1f, _storedMovementDirection = 1f;
        protected MovingPlatform _movingPlatform;
        protected Vector2 _speed;

        protected virtual void Awake() => Initialization();
        protected virtual void Initialization() { }
        protected virtual void Update() => EveryFrame();
        protected virtual void EveryFrame() => DetermineMovementDirection();

        protected virtual void DetermineMovementDirection()
        {
            if (_speed.x != 0) _movementDirection = Mathf.Sign(_speed.x);
        }

        public virtual void SetForce(Vector2 force) => _speed = force;
    }

    // ----- managers -----

    public enum PauseMethods { PauseMenu, NoPauseMenu }

    [Serializable]
    public class PointsOfEntryStorage
    {
        public string LevelName;
        public int PointOfEntryIndex;
        public Character.FacingDirections FacingDirection;
    }

    /// <summary>Keeps lives and the pause state; answers TogglePause with Pause or UnPause.</summary>
    public class GameManager : MonoBehaviour, MMEventListener<CorgiEngineEvent>
    {
        public int MaximumLives;
        public int CurrentLives;
        public string GameOverScene;
        public List<PointsOfEntryStorage> PointsOfEntry;
        public bool Paused { get; set; }
        protected bool _inventoryOpen, _pauseMenuOpen;
        static GameManager _instance;

        public static GameManager Instance
        {
            get
            {
                if (!_instance) _instance = FindObjectOfType<GameManager>();
                if (!_instance) _instance = new GameObject("GameManager").AddComponent<GameManager>();
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _instance = this;
            CurrentLives = MaximumLives;
        }

        protected virtual void OnEnable() => this.MMEventStartListening<CorgiEngineEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<CorgiEngineEvent>();

        /// <summary>
        /// Here Pause and UnPause only set the flag. The engine's versions also set the time scale,
        /// to zero on pause, and show or hide the pause screen through the GUIManager.
        /// </summary>
        public virtual void Pause(PauseMethods pauseMethod = PauseMethods.PauseMenu) => Paused = true;
        public virtual void UnPause(PauseMethods pauseMethod = PauseMethods.PauseMenu) => Paused = false;
        public virtual void LoseLife() => CurrentLives--;

        public virtual PointsOfEntryStorage GetPointsOfEntry(string levelName) =>
            PointsOfEntry.FirstOrDefault(point => point.LevelName == levelName);

        /// <summary>This game has no inventory, whose input the engine would switch here.</summary>
        public virtual void SetActiveInventoryInputManager(bool status) => _inventoryOpen = !status;

        public virtual void OnMMEvent(CorgiEngineEvent engineEvent)
        {
            if (engineEvent.EventType == CorgiEngineEventTypes.TogglePause)
            {
                if (Paused) UnPause(); else Pause();
            }
            else if (engineEvent.EventType == CorgiEngineEventTypes.UnPause && Paused)
            {
                UnPause();
            }
        }
    }

    public class CheckPoint : MonoBehaviour
    {
        public Character.FacingDirections FacingDirection = Character.FacingDirections.East;
        public virtual void SpawnPlayer(Character player) => player.RespawnAt(transform, FacingDirection);
    }

    public class LevelManager : MonoBehaviour
    {
        public Bounds LevelBounds = new Bounds(Vector3.zero, new Vector3(100, 100, 0));
        public Transform[] PointsOfEntry;
        public float RespawnDelay = 2f;
        public float IntroFadeDuration = 1f, OutroFadeDuration = 1f;
        public int FaderID;
        public MMTweenType FadeTween;
        public CheckPoint CurrentCheckPoint { get; set; }
        public List<CheckPoint> Checkpoints { get; protected set; }
        public Collider BoundsCollider => _collider;
        protected Bounds _originalBounds;
        protected BoxCollider _collider;
        protected DateTime _started;

        protected virtual void Awake()
        {
            _collider = gameObject.AddComponent<BoxCollider>();
            _collider.center = LevelBounds.center - transform.position;
            _collider.size = LevelBounds.size;
        }

        public virtual void Start() { }

        protected virtual void Initialization()
        {
            Checkpoints = FindObjectsOfType<CheckPoint>().ToList();
            CurrentCheckPoint = Checkpoints.FirstOrDefault();
            _started = DateTime.UtcNow;
        }

        public virtual void Update() { }
        protected virtual void InstantiatePlayableCharacters() { }
        protected virtual void SpawnSingleCharacter() { }
        protected virtual void RegularSpawnSingleCharacter() { }
        protected virtual void LevelGUIStart() { }

        /// <summary>Nothing in this game's scenes is assigned to checkpoints.</summary>
        protected virtual void CheckpointAssignment() { }

        /// <summary>
        /// This stub loads the scene at once. The engine's version first raises LevelEnd and fades
        /// out.
        /// </summary>
        protected virtual IEnumerator GotoLevelCo(string levelName)
        {
            LoadingSceneManager.LoadScene(levelName);
            yield break;
        }

        protected virtual IEnumerator SoloModeRestart() { yield break; }
        public virtual void UnFreezeCharacters() { }
        public virtual void ToggleCharacterPause() { }

        public virtual void ResetLevelBoundsToOriginalBounds()
        {
            LevelBounds = _originalBounds;
            if (!_collider) return;
            _collider.center = LevelBounds.center - transform.position;
            _collider.size = LevelBounds.size;
        }
    }

    /// <summary>Shows or hides the pause screen.</summary>
    public class GUIManager : MonoBehaviour
    {
        public GameObject PauseScreen;
        protected virtual void Awake() { }
        public virtual void SetPause(bool state)
        {
            if (PauseScreen) PauseScreen.SetActive(state);
        }
    }

    public class LevelSelector : MonoBehaviour
    {
        public string LevelName;
        public virtual void GoToLevel() => LoadingSceneManager.LoadScene(LevelName);
        public virtual void RestartLevel() => LoadingSceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    // ----- health and damage -----

    public class Health : MonoBehaviour
    {
        public float InitialHealth = 10f, MaximumHealth = 10f;
        public float CurrentHealth;

        protected virtual void Awake() => CurrentHealth = InitialHealth;

        /// <summary>
        /// This stub ignores the flicker and invincibility durations and plays no damage feedback.
        /// The engine's Damage uses them and also respects invulnerability.
        /// </summary>
        public virtual void Damage(float damage, GameObject instigator, float flickerDuration, float invincibilityDuration)
        {
            if (CurrentHealth <= 0) return;
            CurrentHealth -= damage;
            if (CurrentHealth <= 0) Kill();
        }

        /// <summary>Sets the health to zero, disables the object's AIBrain and marks a character dead.</summary>
        public virtual void Kill()
        {
            CurrentHealth = 0;
            var brain = GetComponent<AIBrain>();
            if (brain) brain.enabled = false;
            var character = GetComponent<Character>();
            if (character) character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Dead);
        }

        public virtual void Revive()
        {
            if (CurrentHealth <= 0) CurrentHealth = InitialHealth;
            var character = GetComponent<Character>();
            if (character) character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Normal);
        }

        public virtual void ResetHealthToMaxHealth() => CurrentHealth = MaximumHealth;
    }

    /// <summary>Damages what its trigger touches on the target layers.</summary>
    public class DamageOnTouch : MonoBehaviour
    {
        public GameObject Owner;
        public LayerMask TargetLayerMask;
        public int DamageCaused = 10;
        public Vector2 DamageCausedKnockbackForce = new Vector2(10, 2);
        public float DamageTakenEveryTime;
        public MMFeedbacks HitDamageableFeedback;
        protected List<GameObject> _ignoredGameObjects = new List<GameObject>();
        protected Health _colliderHealth;
        protected Health _health;

        protected virtual void Awake() => _health = GetComponent<Health>();
        protected virtual void OnTriggerEnter2D(Collider2D collider) => Colliding(collider);
        protected virtual void OnTriggerStay2D(Collider2D collider) => Colliding(collider);

        /// <summary>
        /// This stub applies no knockback and plays no HitDamageableFeedback. The engine's
        /// DamageOnTouch does both on a hit.
        /// </summary>
        protected virtual void Colliding(Collider2D collider)
        {
            if (!isActiveAndEnabled || _ignoredGameObjects.Contains(collider.gameObject)
                || !MMLayers.LayerInLayerMask(collider.gameObject.layer, TargetLayerMask))
                return;
            _colliderHealth = collider.gameObject.GetComponent<Health>();
            if (_colliderHealth && _colliderHealth.CurrentHealth > 0)
            {
                _colliderHealth.Damage(DamageCaused, gameObject, 0f, 0f);
                SelfDamage(DamageTakenEveryTime);
            }
            else
            {
                OnCollideWithNonDamageable();
            }
        }

        protected virtual void OnCollideWithNonDamageable() { }

        protected virtual void SelfDamage(float damage)
        {
            if (_health) _health.Damage(damage, gameObject, 0f, 0f);
        }
    }

    public class SurfaceModifier : MonoBehaviour
    {
        public enum ForceApplicationModes { Additive, Impulse }
        public ForceApplicationModes ForceApplicationMode = ForceApplicationModes.Additive;
        public Vector2 AddedForce;
        public Vector2 ForceApplicationCooldownDuration;
        public bool ResetForcesOnExit;

        protected virtual void Awake() { }
        public virtual void OnTriggerStay2D(Collider2D collider) { }
        protected virtual void OnTriggerExit2D(Collider2D collider) { }
        protected virtual void Update() { }
    }

    // ----- AI actions -----

    /// <summary>True once the brain has been in its state for a time drawn between the two bounds.</summary>
    public class AIDecisionTimeInState : AIDecision
    {
        public float AfterTimeMin = 2f, AfterTimeMax = 2f;
        float _randomTime;
        public override bool Decide() => _brain.TimeInThisState >= _randomTime;
        public override void OnEnterState() => _randomTime = UnityEngine.Random.Range(AfterTimeMin, AfterTimeMax);
    }

    public class AIActionFlyTowardsTarget : AIAction
    {
        protected CharacterFly _characterFly;

        protected override void Initialization() => _characterFly = GetComponent<CharacterFly>();
        public override void PerformAction() => Fly();

        protected virtual void Fly()
        {
            if (!_brain.Target) return;
            Vector3 direction = (_brain.Target.position - transform.position).normalized;
            _characterFly.SetHorizontalMove(direction.x);
            _characterFly.SetVerticalMove(direction.y);
        }

        public override void OnExitState()
        {
            base.OnExitState();
            _characterFly.SetHorizontalMove(0);
            _characterFly.SetVerticalMove(0);
        }
    }

    /// <summary>Faces and aims at the brain's target; Shoot fires the current weapon.</summary>
    public class AIActionShoot : AIAction
    {
        protected Character _character;
        protected CharacterHandleWeapon _characterHandleWeapon;
        protected WeaponAim _weaponAim;
        protected ProjectileWeapon _projectileWeapon;
        protected Vector3 _weaponAimDirection;

        protected override void Initialization()
        {
            _character = GetComponent<Character>();
            _characterHandleWeapon = GetComponent<CharacterHandleWeapon>();
        }

        /// <summary>
        /// This stub never fires, and the aim direction it works out is never passed to the
        /// WeaponAim. The engine's action also aims the weapon and shoots.
        /// </summary>
        public override void PerformAction()
        {
            TestFaceTarget();
            TestAimAtTarget();
        }

        protected virtual void TestFaceTarget()
        {
            if (_character && _brain.Target)
                _character.Face(_brain.Target.position.x < transform.position.x ? Character.FacingDirections.West : Character.FacingDirections.East);
        }

        protected virtual void TestAimAtTarget()
        {
            if (_brain.Target) _weaponAimDirection = _brain.Target.position - _characterHandleWeapon.CurrentWeapon.transform.position;
        }

        protected virtual void Shoot() => _characterHandleWeapon.ShootStart();
    }

    // ----- camera -----

    /// <summary>Follows the character the camera events name, and zooms every frame while following.</summary>
    public class CinemachineCameraController : MonoBehaviour, MMEventListener<MMCameraEvent>
    {
        public bool FollowsPlayer;
        public bool UseOrthographicZoom;
        public Vector2 OrthographicZoom = new Vector2(5f, 9f);
        public Vector2 CharacterSpeed = new Vector2(0f, 16f);
        public float OrthographicZoomSpeed = 0.4f;
        public Character TargetCharacter { get; set; }
        protected CinemachineVirtualCamera _virtualCamera;
        protected float _currentZoom;

        protected virtual void Awake() => _virtualCamera = GetComponent<CinemachineVirtualCamera>();
        protected virtual void Start() => _currentZoom = _virtualCamera.m_Lens.OrthographicSize;
        protected virtual void OnEnable() => this.MMEventStartListening<MMCameraEvent>();
        protected virtual void OnDisable() => this.MMEventStopListening<MMCameraEvent>();

        public virtual void SetTarget(Character character) => TargetCharacter = character;

        public virtual void StartFollowing()
        {
            FollowsPlayer = true;
            if (TargetCharacter && TargetCharacter.CameraTarget) _virtualCamera.Follow = TargetCharacter.CameraTarget.transform;
        }

        public virtual void StopFollowing()
        {
            FollowsPlayer = false;
            _virtualCamera.Follow = null;
        }

        protected virtual void LateUpdate()
        {
            if (FollowsPlayer) PerformOrthographicZoom();
        }

        /// <summary>
        /// This is empty here, so the lens size never changes. The engine's version moves the size
        /// between the OrthographicZoom bounds according to the character's speed, within
        /// CharacterSpeed.
        /// </summary>
        protected virtual void PerformOrthographicZoom() { }
        /// <summary>
        /// This is empty here. The engine's version moves the camera straight to its target.
        /// </summary>
        public virtual void TeleportCameraToTarget() { }

        /// <summary>
        /// This stub ignores SetConfiner. The engine's controller sets the confiner from the
        /// event's bounds.
        /// </summary>
        public virtual void OnMMEvent(MMCameraEvent cameraEvent)
        {
            switch (cameraEvent.EventType)
            {
                case MMCameraEventTypes.SetTargetCharacter: SetTarget(cameraEvent.TargetCharacter); break;
                case MMCameraEventTypes.StartFollowing: StartFollowing(); break;
                case MMCameraEventTypes.StopFollowing: StopFollowing(); break;
            }
        }
    }
}
