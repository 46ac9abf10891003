using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;

namespace Brirario
{
    /// <summary>
    /// Score Event Manager registers all score events for unity
    /// </summary>
    [AddComponentMenu("Brirario/Events/Score Event Manager")]
    public class ScoreEventManager : MonoBehaviour, MMEventListener<ScoreEvent>
    {
        /// <summary>
        /// Applied to each trick's points while finesse time is active; the default of 2 doubles
        /// them.
        /// </summary>
        [Tooltip("Number to multiply a given trick score for when player is in finesse time")]
        // Multiple used for score during finesse time
        public float FinesseMultiplier = 2.0f;
        /// <summary>
        /// set to true to enable debugging route checker
        /// </summary>
        public bool DebugMode;
        /// <summary>
        /// Set through SetBrirarioBoost; it must be assigned before any WriteScore event, or charging
        /// the boost fails.
        /// </summary>
        private BrirarioBoost _brirarioBoost;

        // the feedback to play when committing score
        [Tooltip("the MMFeedbacks to play when writing current combo score to permanent score")]
        public MMFeedbacks ScoreFeedbacks;
        [MMReadOnly]
        // the completed tricks in the current combo
        public Dictionary<string, float> CurrentComboCompletedTrick;
        [MMReadOnly]
        // the score for the current combo
        public float CurrentComboScore;
        // the raw score for the current combo
        private float _currentRawComboScore;
        [MMReadOnly]
        // final score committed
        public int CommittedScore;
        [MMReadOnly]
        // multiplier number for current combo
        public int CurrentMultiplier;
        // multiplier from collectables
        public float PickupMultiplier = 1.0f;

        /// <summary>
        /// Override OnEnable method to capture events based on registration
        /// </summary>
        void OnEnable()
        {
            // A new dictionary is made on every enable, so a combo in progress is dropped when
            // this object is disabled and enabled again.
            CurrentComboCompletedTrick = new Dictionary<string, float>();
            EventRegister.MMEventStartListening<ScoreEvent>(this);

            if (!DebugMode)
            {
                Debug.Log("Debug Mode off for Score Event Manager");
            }
        }

        /// <summary>
        /// Override OnDisable method to contain events when done
        /// </summary>
        void OnDisable()
        {
            EventRegister.MMEventStopListening<ScoreEvent>(this);
        }

        

        /// <summary>
        /// Method to access all score events and forward them to respective handling function
        /// </summary>
        /// <param name="scoreEvent"></param>
        public virtual void OnMMEvent(ScoreEvent scoreEvent)
        {
            // Because handling runs in a coroutine, the erase raised by WriteScore runs after the
            // commit has finished.
            StartCoroutine(AddScoreFor(scoreEvent));
        }

        /// <summary>
        /// Main Score function. Adds score based on different events.
        /// </summary>
        /// <param name="scoreEvent"></param>
        /// <returns></returns>
        IEnumerator AddScoreFor(ScoreEvent scoreEvent)
        {
            switch (scoreEvent.EventType)
            {
                case ScoreEvent.ScoreEventTypes.WriteScore:
                    if (DebugMode)
                        Debug.Log("ScoreEventManager: Writing Combo Score to Total Score");
                    // The boost charges from the raw combo score, before the combo and pickup
                    // multipliers are applied.
                    UpdatePlayerBoost(_currentRawComboScore);
                    CommitScore();
                    // Raising an erase event reuses that case's reset and display update rather
                    // than repeating them here.
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.EraseCurrentComboScore));
                    break;
                case ScoreEvent.ScoreEventTypes.EraseCurrentComboScore:
                    if (DebugMode)
                        Debug.Log("ScoreEventManager: Erasing Current Combo Score");
                    CurrentComboCompletedTrick.Clear();
                    _currentRawComboScore = 0.0f;
                    CurrentComboScore = 0.0f;
                    CurrentMultiplier = 0;
                    // Pickup multipliers only last for one combo, being reset on every commit or
                    // crash.
                    PickupMultiplier = 1.0f;
                    UpdateCurrentScoreDisplays();
                    break;
                case ScoreEvent.ScoreEventTypes.AddTrickScore:
                    if (DebugMode)
                    {
                        Debug.Log("ScoreEventManager: " + scoreEvent.TrickName + " registered");
                    }
                    // The trick count must be updated before points, because points are divided by
                    // that count.
                    ApplyTrickEventToActiveCombo(scoreEvent.TrickName, scoreEvent.IsFirstInstance);
                    ApplyCurrentComboPoints(scoreEvent.TrickName, scoreEvent.Points);
                    UpdateCurrentScoreDisplays();
                    break;
                default:
                    if (DebugMode)
                        Debug.Log("ScoreEventManager: We don't know how to handle this event");
                    break;
            }

            yield return null;
        }

        public void SetBrirarioBoost(BrirarioBoost brirarioBoost)
        {
            _brirarioBoost = brirarioBoost;
        }

        void UpdatePlayerBoost(float score)
        {
            _brirarioBoost.ChargeBoost(score);
        }

        /// <summary>
        /// Checks if the current trick is already in the dictionary.
        /// Adds it if not.
        /// Updates the trick count if so.
        /// </summary>
        /// <param name="trickName"></param>
        /// <param name="isFirstInstance"></param>
        void ApplyTrickEventToActiveCombo(string trickName, bool isFirstInstance)
        {
            // Repeat events for a trick already being performed do not raise its count, but their
            // points are still added.
            if (!isFirstInstance)
                return;

            if (CurrentComboCompletedTrick.ContainsKey(trickName))
            {
                CurrentComboCompletedTrick[trickName] += 1;
            } else
            {
                CurrentComboCompletedTrick[trickName] = 1;
            }
        }

        /// <summary>
        /// Take points for given trick score and apply it to the current combo.
        /// </summary>
        /// <param name="trickName"></param>
        /// <param name="points"></param>
        void ApplyCurrentComboPoints(string trickName, float points)
        {
            if (BrirarioGameManager.Instance.IsFinesseTimeActive)
            {
                points = FinesseMultiplier * points;
            }
            // Flips and grinding score in full every time; other tricks score points divided by
            // how many times they have been done, so three repeats give 1, 1/2 and 1/3.
            if (trickName == "grind" || trickName == "frontflip" || trickName == "backflip")
                _currentRawComboScore += points;
            else
                _currentRawComboScore += points / CurrentComboCompletedTrick[trickName];

            // The multiplier is the number of distinct tricks in the combo, not the number of
            // tricks done.
            CurrentMultiplier = CurrentComboCompletedTrick.Count;
            CurrentComboScore = _currentRawComboScore;
        }

        /// <summary>
        /// Writes current combo score to permanent score.
        /// </summary>
        void CommitScore()
        {
            // An empty or zero combo commits nothing and plays no feedback.
            if (CurrentComboScore <= 0)
                return;

            ScoreFeedbacks.PlayFeedbacks();

            // The result is rounded up, so 150 points with 2 tricks and a pickup multiplier of 1.5
            // commits 450, and 10.1 with a multiplier of 1 commits 11.
            int scoreForCombo = Mathf.CeilToInt((CurrentComboScore * CurrentMultiplier) * PickupMultiplier);
            CommittedScore += scoreForCombo;
            MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.CommitScore, (int)CurrentComboScore, scoreForCombo, CommittedScore));
        }

        /// <summary>
        /// Updates any in game displays when the current score needs updating.
        /// </summary>
        void UpdateCurrentScoreDisplays()
        {
            MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.UpdateCurrentComboDisplay, CurrentMultiplier, (int)CurrentComboScore, CurrentComboCompletedTrick));
            MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.UpdatePickupMultiplier));
        }

        /// <summary>
        /// Pickup multiplier is applied to total score based on what boosters player picks up.
        /// </summary>
        /// <param name="multiplier"></param>
        public void AddPickupMultiplier(float multiplier)
        {
            // Only a higher pickup multiplier replaces the current one; multipliers never add up.
            if (multiplier > PickupMultiplier)
            {
                PickupMultiplier = multiplier;
                MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.UpdatePickupMultiplier));
            }
        }
    }
}
