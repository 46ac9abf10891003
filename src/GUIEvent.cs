/*
 * Carries one GUI update through MMEventManager. EventType tells the receiver what to do, and each
 * constructor fills only the fields that type reads, leaving the rest at zero and the trick
 * dictionary empty. The overload chosen therefore decides which values travel. GUIEventManager
 * reads a fixed set of fields per type, so an event built with the wrong overload shows zeros
 * rather than failing.
 */
using MoreMountains.Tools;
using System.Collections.Generic;

namespace Brirario
{
    public struct GUIEvent
    {
        public enum GUIEventTypes
        {
            IllustrateTumble,
            UpdateBoostBar,
            CommitScore,
            UpdateCurrentComboDisplay,
            UpdatePickupMultiplier,
            Pause,
            Unpause,
            FinishRaceLevel,
            FinishTrickLevel,
            FinishBattleLevel
        }

        public float TumbleTime;
        public float FuelRemaining;
        public float MinFuel;
        public float MaxFuel;
        public int StartScore;
        public int MultipliedScore;
        public int NewTotalScore;
        public int CurrentMultiplier;
        public int CurrentComboScore;
        /// <summary>
        /// Maps trick name to completion count. Only the combo-display constructor fills it; every
        /// other constructor gives a fresh empty dictionary, so readers meet null only on a
        /// default-constructed struct.
        /// </summary>
        public Dictionary<string, float> CurrentComboCompletedTrick;
        public float CurrentTime, BestTime;
        public int CurrentScore, BestScore;
        public GUIEventTypes EventType;

        /// <summary>
        /// Suits events with no payload, such as Pause, Unpause and UpdatePickupMultiplier, whose
        /// handler reads the multiplier from BrirarioLevelManager instead.
        /// </summary>
        public GUIEvent(GUIEventTypes eventType)
        {
            EventType = eventType;
            TumbleTime = 0.0f;
            FuelRemaining = 0.0f;
            MinFuel = 0.0f;
            MaxFuel = 0.0f;
            StartScore = 0;
            MultipliedScore = 0;
            NewTotalScore = 0;
            CurrentMultiplier = 0;
            CurrentComboScore = 0;
            CurrentComboCompletedTrick = new Dictionary<string, float>();
            CurrentTime = 0.0f;
            BestTime = 0.0f;
            CurrentScore = 0;
            BestScore = 0;
        }

        /// <summary>
        /// Payload for IllustrateTumble; an int argument also binds here, converted to float.
        /// </summary>
        public GUIEvent(GUIEventTypes eventType, float tumbleTime)
        {
            EventType = eventType;
            TumbleTime = tumbleTime;
            FuelRemaining = 0.0f;
            MinFuel = 0.0f;
            MaxFuel = 0.0f;
            StartScore = 0;
            MultipliedScore = 0;
            NewTotalScore = 0;
            CurrentMultiplier = 0;
            CurrentComboScore = 0;
            CurrentComboCompletedTrick = new Dictionary<string, float>();
            CurrentTime = 0.0f;
            BestTime = 0.0f;
            CurrentScore = 0;
            BestScore = 0;
        }

        /// <summary>
        /// Payload for UpdateBoostBar; the handler passes the three fuel values on unchanged, so
        /// their scale is whatever the sender uses.
        /// </summary>
        public GUIEvent(GUIEventTypes eventType, float fuelRemaining, float minFuel, float maxFuel)
        {
            EventType = eventType;
            TumbleTime = 0.0f;
            FuelRemaining = fuelRemaining;
            MinFuel = minFuel;
            MaxFuel = maxFuel;
            StartScore = 0;
            MultipliedScore = 0;
            NewTotalScore = 0;
            CurrentMultiplier = 0;
            CurrentComboScore = 0;
            CurrentComboCompletedTrick = new Dictionary<string, float>();
            CurrentTime = 0.0f;
            BestTime = 0.0f;
            CurrentScore = 0;
            BestScore = 0;
        }

        /// <summary>
        /// Payload for CommitScore. ScoreEventManager passes the combo score before multipliers,
        /// the multiplied score and the new running total: for example 150, then 300 with a combo
        /// multiplier of 2 and pickup multiplier of 1, then 1300 after a total of 1000.
        /// </summary>
        public GUIEvent(GUIEventTypes eventType, int startScore, int multipliedScore, int newTotalScore)
        {
            EventType = eventType;
            TumbleTime = 0.0f;
            FuelRemaining = 0.0f;
            MinFuel = 0.0f;
            MaxFuel = 0.0f;
            StartScore = startScore;
            MultipliedScore = multipliedScore;
            NewTotalScore = newTotalScore;
            CurrentMultiplier = 0;
            CurrentComboScore = 0;
            CurrentComboCompletedTrick = new Dictionary<string, float>();
            CurrentTime = 0.0f;
            BestTime = 0.0f;
            CurrentScore = 0;
            BestScore = 0;
        }

        /// <summary>
        /// Payload for UpdateCurrentComboDisplay. The dictionary is stored by reference, not
        /// copied, so a later Clear by ScoreEventManager also empties the one this event holds.
        /// </summary>
        public GUIEvent(GUIEventTypes eventType, int currentMultiplier, int currentComboScore, Dictionary<string, float> currentComboCompletedTrick)
        {
            EventType = eventType;
            TumbleTime = 0.0f;
            FuelRemaining = 0.0f;
            MinFuel = 0.0f;
            MaxFuel = 0.0f;
            StartScore = 0;
            MultipliedScore = 0;
            NewTotalScore = 0;
            CurrentMultiplier = currentMultiplier;
            CurrentComboScore = currentComboScore;
            CurrentComboCompletedTrick = currentComboCompletedTrick;
            CurrentTime = 0.0f;
            BestTime = 0.0f;
            CurrentScore = 0;
            BestScore = 0;
        }

        /// <summary>
        /// Payload for FinishTrickLevel and FinishBattleLevel. With two int arguments this overload
        /// wins over the float one, so whole-number times passed as ints would land in CurrentScore
        /// and BestScore and leave the time fields at zero.
        /// </summary>
        public GUIEvent(GUIEventTypes eventType, int currentScore, int bestScore)
        {
            EventType = eventType;
            TumbleTime = 0.0f;
            FuelRemaining = 0.0f;
            MinFuel = 0.0f;
            MaxFuel = 0.0f;
            StartScore = 0;
            MultipliedScore = 0;
            NewTotalScore = 0;
            CurrentMultiplier = 0;
            CurrentComboScore = 0;
            CurrentComboCompletedTrick = new Dictionary<string, float>();
            CurrentTime = 0.0f;
            BestTime = 0.0f;
            CurrentScore = currentScore;
            BestScore = bestScore;
        }

        /// <summary>
        /// Payload for FinishRaceLevel; any float among the two arguments selects this overload.
        /// </summary>
        public GUIEvent(GUIEventTypes eventType, float currentTime, float bestTime)
        {
            EventType = eventType;
            TumbleTime = 0.0f;
            FuelRemaining = 0.0f;
            MinFuel = 0.0f;
            MaxFuel = 0.0f;
            StartScore = 0;
            MultipliedScore = 0;
            NewTotalScore = 0;
            CurrentMultiplier = 0;
            CurrentComboScore = 0;
            CurrentComboCompletedTrick = new Dictionary<string, float>();
            CurrentTime = currentTime;
            BestTime = bestTime;
            CurrentScore = 0;
            BestScore = 0;
        }
    }

}
