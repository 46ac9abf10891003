/*
 * Asks the tutorial listener to show its next message; the type is the only payload.
 */
using MoreMountains.Tools;

namespace Brirario
{
    public struct TutorialEvent
    {
        public enum TutorialEventTypes
        {
            NextMessage
        }

        public TutorialEventTypes EventType;

        public TutorialEvent(TutorialEventTypes eventType)
        {
            EventType = eventType;
        }
    }

}
