using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brirario
{
    /// <summary>
    /// A persistent GameManager class.
    /// Stores global values like the total number of points collected in the world, the current life count, etc
    /// 
    /// Brirario class overrides much of MM Corgi Engine's GameManager to implement time scale trigger when game is paused.  
    /// This has to be done somewhere, so it's in the GameManager.  PauseMethods was used to implement this.
    /// </summary>
    [AddComponentMenu("Brirario/Scripts/Utils/Brirario Game Manager")]
    public class BrirarioGameManager : GameManager
    {
        [MMReadOnly] public SaveSerial DataRepo;
        
        public float FinesseTimescale = 0.66f;
        
        [MMReadOnly]
        public bool IsActivatingFinesseTime = false;
        [MMReadOnly]
        public bool IsDectivatingFinesseTime = false;
        [MMReadOnly]
        public bool IsFinesseTimeActive = false;
        [MMReadOnly] 
        public bool IsNormalTime = true; // difficult to say if the mechanic will be snappy or not, this state is just a catch for other is statements

        
        /// <summary>
        /// Each read searches the scene again: first the "GameManagers" object, then any instance,
        /// and as a last resort it creates a new bare object.
        /// </summary>
        public static BrirarioGameManager Instance
        {
            get
            {
                BrirarioGameManager instance = null;
                var managers = GameObject.Find("GameManagers");
                if (managers)
                {
                    instance = managers.GetComponent<BrirarioGameManager>();
                }
                
                if (instance == null)
                {
                    instance = FindObjectOfType<BrirarioGameManager>();
                    if (instance == null)
                    {
                        instance = new GameObject().AddComponent<BrirarioGameManager>();
                    }
                }
                return instance;
            }
        }
        
        protected override void Awake()
        {
            // DataRepo must be set before base.Awake, and every save and load method below depends
            // on it.
            DataRepo = gameObject.GetComponent<SaveSerial>();
            
            base.Awake();
        }
        
        public void Update()
        {
            // Do not update if paused
            if (Instance.Paused)
                return;

            // Both flags are cleared each frame. A timescale between FinesseTimescale and 1 leaves
            // all four flags as they were, apart from these two.
            IsNormalTime = false;
            IsFinesseTimeActive = false;

            // Revert to normal time if set beyond normal
            if (Time.timeScale >= 1.0f)
            {
                IsNormalTime = true;
                IsFinesseTimeActive = false;
                IsActivatingFinesseTime = false;
                IsDectivatingFinesseTime = false;
                return;
            }
            
            // With the default of 0.66, a timescale of 0.5 counts as finesse time and 0.8 counts
            // as neither state.
            if (Time.timeScale <= FinesseTimescale)
            {
                IsNormalTime = false;
                IsFinesseTimeActive = true;
                IsActivatingFinesseTime = false;
                IsDectivatingFinesseTime = false;
                
            }
        }

        private void OnApplicationQuit()
        {
            // Saves the path under the current level's name.
            if (PathTraceManager.Instance)
            {
                PathTraceManager.Instance.SavePath(BrirarioLevelManager.Instance.DisplayName);
            }
        }

        /// <summary>
        /// Pass pausemethod of pause menu if origniating 
        /// from Pause Item button instead of UI button
        ///
        /// Brirario Modfication: Added Time.timeScale feedback
        /// </summary>
        /// <param name="pauseMethod"></param>
        public override void Pause(PauseMethods pauseMethod = PauseMethods.PauseMenu)
        {
            // if we're trying to pause the game with the pause menu, but its inventory is opened, we do nothing
            if ((pauseMethod == PauseMethods.PauseMenu) && (_inventoryOpen))
            {
                // While the inventory is open, a menu pause returns before ToggleCharacterPause,
                // so the character pause state is left unchanged.
                return;
            }
            
            // A zero timescale is read as already paused, so this same call unpauses.
            if (Time.timeScale > 0.0f)
            {
                MMTimeScaleEvent.Trigger(MMTimeScaleMethods.For,0f,0,false,0,true);
                Instance.Paused = true;
                MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.Pause));
                _pauseMenuOpen = true;
            }
            else
            {
                // UnPause already unpauses the character. ToggleCharacterPause below sets the
                // character from Paused, so it unpauses it again and the rider stays unpaused.
                UnPause(pauseMethod);
            }
            

            // Runs for both the pause and the unpause branch.
            BrirarioLevelManager.Instance.ToggleCharacterPause();
        }

        /// <summary>
        /// Pass pausemethod of pause menu if origniating 
        /// from Pause Item button instead of UI button.
        /// 
        /// Brirario Modification: Removed Time.timeScale drop level
        /// Changed pause destination
        /// </summary>
        /// <param name="pauseMethod"></param>
        public override void UnPause(PauseMethods pauseMethod = PauseMethods.PauseMenu)
        {
            // Unfreeze restores the timescale, so any slow-motion in effect before the pause is
            // not kept.
            MMTimeScaleEvent.Trigger(MMTimeScaleMethods.Unfreeze,1f,0f,false,0,false);
            Instance.Paused = false;
            MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.Unpause));
            _pauseMenuOpen = false;
            SetActiveInventoryInputManager(true);

            BrirarioLevelManager.Instance.ToggleCharacterPause();
        }
        
        /// <summary>
        /// Race level is finished; calulate saved time
        /// </summary>
        public void CompleteRaceLevel()
        {
            // Check level time against saved time
            // Save current level time as new saved time if lower than previous
            // Send GUIEvent to trigger GUI Manager
            var currentTime = GameObject.Find("Clock")
                .GetComponent<Clock>().TotalLevelPlaytime;
            
            var savedTime = GetSavedBestTime();
            // An unset saved time of 0 means no best time yet, so any run time is lower.
            if(savedTime.Equals(0f)) 
                savedTime = 100000000000;

            if (currentTime < savedTime)
            {
                SaveBestTime(currentTime);
            }
            
            
            MMEventManager.TriggerEvent(
                new GUIEvent(GUIEvent.GUIEventTypes.FinishRaceLevel, currentTime, savedTime));
            
            // Freezes time and the character after the result event is sent.
            ShutdownLevel();
        }
        
        /// <summary>
        /// Trick level is finished; calculate saved hi-score
        /// </summary>
        public void CompleteTrickLevel()
        {
            // Handle the save data comparison
            // Save current level time as new saved time if lower than previous
            // Send GUIEvent to trigger GUI Manager
            var savedScore = GetSavedHiScore();
            // An int never equals null, so the saved score is used as stored.
            if(savedScore.Equals(null)) 
                savedScore = 0;
            
            
            var scoreEventManager = BrirarioLevelManager.Instance.GetComponent<ScoreEventManager>();
            var committedScore = scoreEventManager.CommittedScore;

            // Only a strictly higher score is saved. A tie keeps the old record.
            if (committedScore > savedScore)
            {
                SaveHiScore(committedScore);
            }
            
            MMEventManager.TriggerEvent(
                new GUIEvent(GUIEvent.GUIEventTypes.FinishTrickLevel, committedScore, savedScore));
            
            ShutdownLevel();
        }

        /// <summary>
        /// Battle level is finished; calculate saved hi-kills
        /// </summary>
        public void CompleteBattleLevel()
        {
            var savedScore = GetTotalKillsForLevel(BrirarioLevelManager.Instance.DisplayName);
            if(savedScore.Equals(null)) 
                savedScore = 0;
            
            var enemyEventManager = BrirarioLevelManager.Instance
                .GetComponent<EnemyEventManager>();

            // Only melee and projectile kills are counted together.
            var totalKills = enemyEventManager.MeleeKills + enemyEventManager.ProjectileKills;
            if (totalKills > savedScore)
            {
                SaveTotalKills(totalKills);
            }
            
            MMEventManager.TriggerEvent(
                new GUIEvent(GUIEvent.GUIEventTypes.FinishBattleLevel, totalKills, savedScore));
            
            ShutdownLevel();
        }
        
        /// <summary>
        /// Boss level is finished; calculate time score + some side bonus
        /// </summary>
        public void CompleteBossLevel()
        {
            Debug.Log("Implement me!");
            ShutdownLevel();
        }
        
        /// <summary>
        /// Shutdown level tools
        /// </summary>
        private void ShutdownLevel()
        {
            // Uses the same freeze as Pause but does not open the pause menu.
            MMTimeScaleEvent.Trigger(MMTimeScaleMethods.For,0f,0,false,0,true);
            Instance.Paused = true;
            BrirarioLevelManager.Instance.ToggleCharacterPause();
        }

        /// <summary>
        /// Get saved time for the given level
        /// </summary>
        public float GetSavedBestTimeForLevel(string levelName)
        {
            // FindByName must return an entry for the name given, or the field access throws.
            return DataRepo.FindByName(levelName).savedTime;
        }
        
        /// <summary>
        /// Get saved time for the current level
        /// </summary>
        public float GetSavedBestTime()
        {
            return DataRepo.FindByName(BrirarioLevelManager.Instance.DisplayName).savedTime;
        }
        
        /// <summary>
        /// Save best time by level
        /// </summary>
        /// <param name="time"></param>
        public void SaveBestTime(float time)
        {
            DataRepo.FindByName(BrirarioLevelManager.Instance.DisplayName).savedTime = time;
            DataRepo.SaveGame();
        }

        public int GetSavedHiScore()
        {
            return DataRepo.FindByName(BrirarioLevelManager.Instance.DisplayName).savedScore;
        }

        public int GetSavedHiScoreForLevel(string levelName)
        {
            return DataRepo.FindByName(levelName).savedScore;
        }

        public void SaveHiScore(int score)
        {
            DataRepo.FindByName(BrirarioLevelManager.Instance.DisplayName).savedScore = score;
            DataRepo.SaveGame();
        }

        public void SaveTotalKills(int kills)
        {
            DataRepo.FindByName(BrirarioLevelManager.Instance.DisplayName).savedKillCount = kills;
            DataRepo.SaveGame();
        }
        
        public int GetTotalKillsForLevel(string levelName)
        {
            return DataRepo.FindByName(levelName).savedKillCount;
        }
        
        /// <summary>
        /// Use Saved Data to Return Movement Deadzone
        /// </summary>
        /// <returns></returns>
        public float GetMovementDeadzone()
        {
            // Reloads the save data on every call before reading the deadzone.
            DataRepo.LoadGame();
            var deadzone = DataRepo.movementDeadzone;
            // A float is never null, so this always returns the stored value, and the 0.25
            // fallback is not reached.
            if (!deadzone.Equals(null))
            {
                return deadzone;
            }
            return 0.25f; // default Raw
        }
    }
}
