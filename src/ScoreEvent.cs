/*
 * Carries one scoring request to ScoreEventManager. The type picks the action, and trick events
 * add a name, points and whether to count the trick in the combo.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace Brirario
{
    /// <summary>
    /// Score events
    /// </summary>
    public struct ScoreEvent
    {
        public enum ScoreEventTypes
        {
            WriteScore,
            EraseCurrentComboScore,
            AddTrickScore,
            UpdatePickupMultiplier
        }

        public string TrickName;
        public float Points;
        public bool IsFirstInstance;

        public ScoreEventTypes EventType;

        public ScoreEvent(ScoreEventTypes eventType)
        {
            TrickName = "";
            EventType = eventType;
            Points = 0.0f;
            // Defaults to true; ScoreEventManager adds the trick to the combo's count only when
            // this is true.
            IsFirstInstance = true;
        }

        public ScoreEvent(ScoreEventTypes eventType, float points)
        {
            TrickName = "";
            EventType = eventType;
            Points = points;
            IsFirstInstance = true;
        }

        public ScoreEvent(ScoreEventTypes eventType, string trickName, float points, bool isFirstInstance)
        {
            TrickName = trickName;
            EventType = eventType;
            Points = points;
            IsFirstInstance = isFirstInstance;
        }
    }
}
