using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;

namespace Brirario
{
    /// <summary>
    /// A level manager that spawns a playable character and positions it at the spawn point.
    /// </summary>
	[AddComponentMenu("Brirario/Utils/Brirario Level Manager")]
	public class BrirarioLevelManager : LevelManager 
	{
		/// the selected update mode that will determine at which tick this parallax element will run
		public LevelTypes LevelType = LevelTypes.Trick;
		/// Name that will be presented to user for this level
		public string DisplayName;

		/// Player Character Prefab
		public BrirarioCharacter[] BrirarioPlayerPrefabs;
		/// Enemies Prefab
		public GameObject EnemyCarrier;
		[MMReadOnlyAttribute]
		/// the spawned Brirario character
		public BrirarioCharacter BrirarioCharacter;
		/// Element to enable once level countdown complete
		public GameObject TextHud;

		/// The screen that shows the countdown
		public GameObject PreStartScreen;
		/// <summary>
		/// Set in Awake only for non level-select levels; the countdown coroutines read it, so
		/// PreStartScreen must carry a LevelStartCountdown there.
		/// </summary>
		private LevelStartCountdown _levelStartCountdown;
		/// Time to countdown before starting level
		public float LevelStartCountdownTime = 3;
		/// Time to wait before starting Level Start Countdown
		public float LevelStartDelayTime = 1f;
		/// Feedbacks to play when level starts
		public MMFeedbacks StartLevelFeedbacks;

		/// the ambiance sound whose pitch follows the time scale and stops while paused
		public AudioSource AmbianceAudioSource;
		/// the music whose pitch follows the time scale
		public AudioSource MusicAudioSource;

		/// Game Objects containing platforms, checkpoints, spawners, and snow particle effects
		public SpawnablePlatform[] _spawnablePlatforms;
		
		/// Multiplier to apply to pickup rewards in level, increased when a trick is done
		public float CurrentPickupMultiplier => _scoreEventManager.PickupMultiplier;
		/// Flag to allow saving high score
		private bool _isScoreSaved;

		// Level Manager Instance
		public static BrirarioLevelManager Instance
		{
			get 
			{
				// Lookup order: the object named "LevelManager", then any BrirarioLevelManager in
				// the scene, and last a new empty one. The getter never returns null, but each
				// call searches again, so cache the result in hot paths.
				BrirarioLevelManager brirarioLevelManager = null;
				GameObject foundManager = GameObject.Find("LevelManager");
				if (foundManager)
				{
					brirarioLevelManager = foundManager.GetComponent<BrirarioLevelManager>();
				}

				// last resort :
				// in some cases (the singleton hasn't initialized yet and you're trying to reach it)
				// we can't find the instance, that's a workaround
				if (brirarioLevelManager == null)
				{
					brirarioLevelManager = (BrirarioLevelManager)FindObjectOfType(typeof(BrirarioLevelManager));
				}

				// last chance we create a new Level Manager
				if (brirarioLevelManager == null)
				{
					// The created manager has no prefabs, bounds or audio sources set, so its own
					// Awake and Start see empty inspector fields.
					brirarioLevelManager = new GameObject().AddComponent<BrirarioLevelManager>();
				}

				return brirarioLevelManager;
			}
		}

		private ScoreEventManager _scoreEventManager;
		private PrecipitationManager _precipitationManager;
		private PlatformSpawnManager _platformSpawnManager;
		private BossManager _bossManager;
		private bool _levelCompleteStarted;
		private CheckpointTrigger[] _checkpointTriggers;
		public bool DebugMode;

		/// <summary>
		/// On awake, grabs the managers and sets up the level according to its type
		/// </summary>
		protected override void Awake()
		{
			// The base Awake has to run first; the bounds copied below and the later camera setup
			// depend on what it prepares.
			base.Awake();

			_scoreEventManager = GetComponent<ScoreEventManager>();
			_precipitationManager = GetComponent<PrecipitationManager>();
			// Kept so SoloModeRestart can return the bounds to their start state after
			// UpdateLevelBounds has moved them.
			_originalBounds = LevelBounds;
			_isScoreSaved = false;

			if (string.IsNullOrEmpty(DisplayName))
			{
				DisplayName = SceneManager.GetActiveScene().name;
			}

			// Add events for all levels except Level Select
			if (LevelType != LevelTypes.LevelSelect)
			{
				// Must run before ConfigureScoreEventManager, which reads the BrirarioBoost on the
				// spawned character.
				InstantiatePlayableCharacters();
				ConfigureScoreEventManager();
				ConfigureCheckpoints();
				_levelStartCountdown = PreStartScreen.GetComponent<LevelStartCountdown>();
				_levelStartCountdown.countdownTime = LevelStartCountdownTime;

				// add events for all scenes except Level Select
				gameObject.AddComponent(typeof(GUIEventManager));
			}

			// Add events for battle type level
			if (LevelType == LevelTypes.Battle)
			{
				// add event and components for battle type level
				gameObject.AddComponent(typeof(EnemyEventManager));
				// Only battle levels turn the enemy carrier on; the other types leave it as it was
				// placed in the scene.
				if (this.EnemyCarrier)
				{
					this.EnemyCarrier.SetActive(true);
				}

			}

			// Add events for boss fight
			if (LevelType == LevelTypes.Boss)
			{
				gameObject.AddComponent(typeof(EnemyEventManager));
				
				// get necessary managers
				_platformSpawnManager = GetComponent<PlatformSpawnManager>();
				// The spawn and boss managers are only fetched for boss levels, so
				// PlaceNextPlatform and SpawnBoss only work there.
				_bossManager = GetComponent<BossManager>();
			}
		}

		/// <summary>
		/// instantiate playable Brirario character specified in LevelManager's inspector at the first points of entry
		/// </summary>
		protected override void InstantiatePlayableCharacters()
		{
			// Each prefab is instantiated, but the field keeps only the last one; with several
			// prefabs, only the last is spawned, followed and unfrozen.
			foreach (BrirarioCharacter brirarioPlayerPrefab in BrirarioPlayerPrefabs)
			{
				// Created at the origin; RegularSpawnSingleCharacter moves it to the entry point
				// or checkpoint later.
				BrirarioCharacter = Instantiate(brirarioPlayerPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
				BrirarioCharacter.name = brirarioPlayerPrefab.name;
				if (brirarioPlayerPrefab.CharacterType != Character.CharacterTypes.Player)
				{
					Debug.LogWarning("LevelManager : The Character you've set in the LevelManager isn't a Player, which means it's probably not going to move. You can change that in the Character component of your prefab.");
				}
			}
		}

		private void ConfigureScoreEventManager()
		{
			var scoreEventManager = GetComponent<ScoreEventManager>();
			scoreEventManager.SetBrirarioBoost(BrirarioCharacter.gameObject.GetComponent<BrirarioBoost>());
		}


		private void ConfigureCheckpoints()
		{
			_checkpointTriggers = FindObjectsOfType<CheckpointTrigger>();
		}

		public override void Start()
		{
			// With no spawned character (empty prefab array or level select) none of Start runs:
			// no level start event, load event or camera setup.
			if (!this.BrirarioCharacter)
			{
				return;
			}
			
			Initialization();

			// spawn a character
			if (LevelType != LevelTypes.LevelSelect)
			{
				// The order matters: place the character first, so the fade below is centred on
				// where it ends up.
				SpawnSingleCharacter();
				LevelGUIStart();
				CheckpointAssignment();
			}
			
			// we send a level start event
			CorgiEngineEvent.Trigger(CorgiEngineEventTypes.LevelStart);
			
			// we trigger a load event
			MMGameEvent.Trigger("Load");


			// we send a camera resize event, set on the first (and usually only) boundaries defined on the collider
			MMCameraEvent.Trigger(MMCameraEventTypes.SetConfiner, null, BoundsCollider);
			// we send a set target, using our level manager's cameraTarget.
			MMCameraEvent.Trigger(MMCameraEventTypes.SetTargetCharacter, BrirarioCharacter);
			// we start following the target
			MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing);
		}

		/// <summary>
		/// On level start, fade out, disable character's pause, change boundaries and trigger hud elements.
		/// </summary>
		protected override void LevelGUIStart()
		{
			LevelNameEvent.Trigger(DisplayName);
			
			if (this.BrirarioCharacter)
			{
				// we trigger a level start screen event
				MMFadeOutEvent.Trigger(IntroFadeDuration, FadeTween, FaderID, false, this.BrirarioCharacter.transform.position);
				
				// In debug mode the delay and countdown are skipped and control is given right
				// away.
				if (DebugMode)
				{
					// Set the text hud to be visible by default
					TextHud.SetActive(true);

					// enable Brirario
					this.BrirarioCharacter.UnFreeze();
				}
				else
				{
					// Started by name, so StopCoroutine("DelayStartCountdown") can cancel it and
					// renaming the method breaks the call silently.
					StartCoroutine("DelayStartCountdown");
				}
			}      
			else
			{
				MMFadeOutEvent.Trigger(IntroFadeDuration, FadeTween, FaderID, false, Vector3.zero);
			}
		}
		
		/// <summary>
		/// Set Countdown timer to wait for LevelStartDelayTime, then enable EnablePlayWithCountdown
		/// </summary>
		/// <returns></returns>
		private IEnumerator DelayStartCountdown()
		{
			// Scaled time: with a time scale of 0 the countdown never starts. Total wait before
			// control is delay plus countdown, e.g. 1 + 3 = 4 seconds by default.
			yield return new WaitForSeconds(LevelStartDelayTime);
			StartCoroutine("EnablePlayWithCountdown");
		}
		
		/// <summary>
		/// Show Countdown timer, enable feedbacks and HUD countdown, and unpause CharacterBrirario
		/// </summary>
		/// <returns></returns>
		private IEnumerator EnablePlayWithCountdown()
		{
			_levelStartCountdown.IsActive = true;
			_levelStartCountdown.ShowInitialStatusMessage();
			yield return new WaitForSeconds(LevelStartCountdownTime);
			StartLevelFeedbacks.PlayFeedbacks();
			
			// Set the text hud to be visible after countdown
			TextHud.SetActive(true);
			
			// enable Brirario
			this.BrirarioCharacter.UnFreeze();
		}

		/// <summary>
		/// Spawns the player character
		/// </summary>
		protected override void SpawnSingleCharacter()
		{
			RegularSpawnSingleCharacter();
		}

		protected override void RegularSpawnSingleCharacter()
		{
			// A saved entry point for this scene takes precedence over the checkpoint; the index
			// is used only if PointsOfEntry has that many entries.
			PointsOfEntryStorage point = GameManager.Instance.GetPointsOfEntry(SceneManager.GetActiveScene().name);

			if (point != null && PointsOfEntry.Length >= point.PointOfEntryIndex + 1)
			{
				// puts the character back at the last entry point, with the last orientation
				BrirarioCharacter.RespawnAt(PointsOfEntry[point.PointOfEntryIndex], point.FacingDirection);
				return;
			}

			if (CurrentCheckPoint != null)
			{
				// otherwise respawns the character to the current checkpoint
				CurrentCheckPoint.SpawnPlayer(BrirarioCharacter);
			}
		}

		/// <summary>
		/// Handles whether or not ambient sound plays at during pause
		/// </summary>
		public override void Update()
		{
			base.Update();

			// Level select scenes skip the pitch handling, so they don't need audio sources
			// assigned.
			if (LevelType == LevelTypes.LevelSelect)
			{
				return;
			}

			// when the game is paused
			if (BrirarioGameManager.Instance.Paused)
			{
				// While paused the ambiance is frozen at pitch 0, but the music keeps playing at
				// normal pitch.
				AmbianceAudioSource.pitch = 0;
				MusicAudioSource.pitch = 1f;
			}
			else
			{
				AmbianceAudioSource.pitch = Time.timeScale;
				// The music follows only half of the slowdown: a time scale of 0.5 gives pitch
				// 0.75, and 0 would give 0.5.
				MusicAudioSource.pitch = (1f + Time.timeScale) / 2f;
			}
		}

		/// <summary>
		/// Triggers fade-out, save and level change events, then coroutine to load level
		/// </summary>
		/// <param name="levelName">Name of level to go to</param>
		public void GotoLevel(string levelName)
		{
			CorgiEngineEvent.Trigger(CorgiEngineEventTypes.LevelEnd);
			MMGameEvent.Trigger("Save");
			
			// fade the screen
			if (this.BrirarioCharacter)
			{
				MMFadeInEvent.Trigger(OutroFadeDuration, FadeTween, FaderID, true, this.BrirarioCharacter.transform.position);
			}
			else
			{
				MMFadeInEvent.Trigger(OutroFadeDuration, FadeTween, FaderID, true, Vector3.zero);
			}

			// Load next level
			StartCoroutine(GotoLevelCo(levelName));
		}

		/// <summary>
		/// Waits for fade-out to complete, disables player character, and loads next level
		/// </summary>
		/// <param name="levelName">Name of level to go to</param>
		protected override IEnumerator GotoLevelCo(string levelName)
		{
			// disable character
			if (this.BrirarioCharacter)
			{
				this.BrirarioCharacter.Disable();
			}

			// wait for the specified transition duration
			if (Time.timeScale > 0.0f)
			{
				// When the game is frozen, scaled waits never finish, so real time is used
				// instead.
				yield return new WaitForSeconds(OutroFadeDuration);
			}
			else
			{
				yield return new WaitForSecondsRealtime(OutroFadeDuration);
			}

			// Unpause before loading, so the next scene does not start with the pause still on.
			CorgiEngineEvent.Trigger(CorgiEngineEventTypes.UnPause);

			// An empty or null name means the start screen.
			if (string.IsNullOrEmpty(levelName))
			{
				LoadingSceneManager.LoadScene("StartScreen");
			}
			else
			{
				LoadingSceneManager.LoadScene(levelName);
			}
		}

		/// <summary>
		/// Called by some cameras when they require a target when starting, returns the default player's rigidbody2D
		/// </summary>
		/// <returns>The default camera target's rigidbody.</returns>
		public Rigidbody2D DefaultCameraTarget()
		{
			return this.BrirarioCharacter.DefaultCameraTarget();
		}

		/// <summary>
		/// Returns the transform of the default player
		/// </summary>
		/// <returns>The default player transform object.</returns>
		public Transform DefaultPlayerTransformObject()
		{
			return this.BrirarioCharacter.DefaultContainer.transform;
		}

		/// <summary>
		/// Returns the default player's gameobject
		/// </summary>
		/// <returns>The default player container.</returns>
		public GameObject DefaultPlayerContainer()
		{
			return this.BrirarioCharacter.DefaultContainer;
		}

		/// <summary>
		/// A character without Health is ignored: no death event and no restart.
		/// </summary>
		public void KillPlayer(BrirarioCharacter brirarioCharacter)
		{
			// we "kill" the current playable character
			Health characterHealth = brirarioCharacter.GetComponent<Health>();

			if (characterHealth == null)
			{
				return;
			}
			
			characterHealth.Kill();
			CorgiEngineEvent.Trigger(CorgiEngineEventTypes.PlayerDeath);
			StartCoroutine(SoloModeRestart());
		}

		/// <summary>
		/// On death of player character, waits for respawn delay before respawning, test if the
		/// game is over and resetting the points.
		/// </summary>
		/// <returns>the scene to load if you want the game to be over.</returns>
		protected override IEnumerator SoloModeRestart()
		{
			// if no player prefab is set, we stop here
			if (BrirarioPlayerPrefabs.Length == 0)
			{
				yield break;
			}

			// we substract a life
			if (GameManager.Instance.MaximumLives > 0)
			{
				// Lives are only counted when MaximumLives is above 0; with 0 the player has
				// unlimited respawns.
				GameManager.Instance.LoseLife();
				// if we don't have any lives left, it's a game over
				if (GameManager.Instance.CurrentLives <= 0)
				{
					CorgiEngineEvent.Trigger(CorgiEngineEventTypes.GameOver);
					if ((GameManager.Instance.GameOverScene != null) && (GameManager.Instance.GameOverScene != ""))
					{
						// The game-over scene starts loading, but the coroutine keeps going and
						// still respawns the character in this scene.
						LoadingSceneManager.LoadScene(GameManager.Instance.GameOverScene);
					}
				}
			}

			// we handle the camera 
			MMCameraEvent.Trigger(MMCameraEventTypes.StopFollowing); 

			// continue to remove the character while camera continues to follow for a bit
			yield return new WaitForSeconds(RespawnDelay);
			MMCameraEvent.Trigger(MMCameraEventTypes.StartFollowing); 

			// we respawn the character at the respawn point
			if (CurrentCheckPoint != null)
			{
				// respawns the character to the current checkpoint
				CurrentCheckPoint.SpawnPlayer(BrirarioCharacter);
			}

			// Resets the level timer on every respawn, so a race time only counts from the last
			// death.
			_started = System.DateTime.UtcNow;

			// we send an points event with the new points set at 0
			CorgiEnginePointsEvent.Trigger(PointsMethods.Set, 0);   

			// we reset the level bounds.
			ResetLevelBoundsToOriginalBounds ();

			// we trigger a respawn event
			CorgiEngineEvent.Trigger(CorgiEngineEventTypes.Respawn);    
		}

		public override void UnFreezeCharacters()
		{
			this.BrirarioCharacter.UnFreeze();
		}

		public override void ToggleCharacterPause()
		{
			if (LevelType == LevelTypes.LevelSelect)
			{
				return;
			}
			
			BrirarioPause pauseCharacter = this.BrirarioCharacter.GetComponent<BrirarioPause>();
			if (pauseCharacter == null)
			{
				return;
			}

			if (GameManager.Instance.Paused)
			{
				pauseCharacter.PauseCharacter();
			}
			else
			{
				pauseCharacter.UnPauseCharacter();
			}
		}

		/// <summary>
		/// Only the first call made while the character is fully grounded completes the level;
		/// calls while airborne do nothing and can be retried.
		/// </summary>
		public void TryCompleteLevel()
		{
			if (_levelCompleteStarted)
			{
				return;
			}

			if (!this.BrirarioCharacter.IsFullyGrounded)
			{
				return;
			}
			
			_levelCompleteStarted = true;
			// Pause is disabled before the result screen so that the pause button cannot interrupt
			// it.
			this.BrirarioCharacter.DisablePause();
			if (LevelType == LevelTypes.Trick)
			{
				BrirarioGameManager.Instance.CompleteTrickLevel();
			}
			else if (LevelType == LevelTypes.Race)
			{
				BrirarioGameManager.Instance.CompleteRaceLevel();
			}
			else if (LevelType == LevelTypes.Battle)
			{
				BrirarioGameManager.Instance.CompleteBattleLevel();
			}
			else if (LevelType == LevelTypes.Boss)
			{
				BrirarioGameManager.Instance.CompleteBossLevel();
			}
		}

		/// <summary>
		/// Used when a new checkpoint is reached, so that at most one trigger stays active for
		/// SpawnPosition.
		/// </summary>
		public void DeactivatePreviousCheckpoints()
		{
			for (int i = 0; i < _checkpointTriggers.Length; i++)
			{
				_checkpointTriggers[i].IsActive = false;
			}
		}

		public Vector3 SpawnPosition()
		{
			for (int i = 0; i < _checkpointTriggers.Length; i++)
			{
				if (_checkpointTriggers[i].IsActive)
				{
					// Returns the first active trigger in FindObjectsOfType order, which is not
					// tied to level layout.
					return _checkpointTriggers[i].PlayerSpawnPoint.transform.position;
				}
			}
			
			// With no active checkpoint the fallback is the world origin.
			return new Vector3(0, 0, 0);
		}
		
		/// <summary>
		/// Moves the level bounds to the given center and rebuilds the boundaries collider
		/// </summary>
		public void UpdateLevelBounds(Transform center)
		{
			transform.position = center.position;
			
			// First we delete the existing collider if there's one
			if (gameObject.GetComponent<BoxCollider>() != null)
			{
				// Destroy takes effect at the end of the frame, so for that frame the old and new
				// colliders both exist.
				Destroy(gameObject.GetComponent<BoxCollider>());
			}

			// Next we create a new BoxCollider into which we'll place our level's boundaries
			_collider = gameObject.AddComponent<BoxCollider>();
			// Only the size follows LevelBounds; the centre comes from the transform moved above.
			_collider.size = LevelBounds.extents * 2f;
			// Keeps the bounds collider on a layer that doesn't collide with gameplay objects.
			gameObject.layer = LayerMask.NameToLayer("NoCollision");
		}

		public SnowParticleContainer GetAvailableSnowParticleContainer()
		{
			return _precipitationManager.GetAvailableSnowParticleContainer();
		}

		public void PlaceNextPlatform(Vector3 spawnPosition)
		{
			_platformSpawnManager.PlaceNextPlatform(spawnPosition);
		}

		public void SpawnBoss(Vector3 spawnPosition)
		{
			_bossManager.SpawnBoss(spawnPosition);
		}

		/// The possible kinds of level
		public enum LevelTypes
		{
			/// <summary>
			/// The numbers are what Unity serializes; renumbering changes the type of levels
			/// already saved in scenes.
			/// </summary>
			Battle = 0,
			Boss = 1,
			Race = 2,
			Trick = 3,
			LevelSelect = 4
		}
	}
}
