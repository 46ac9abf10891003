/*
 * Reports a ground contact by the player (a crash, a landing or a platform touch), with an
 * optional velocity.
 */
using UnityEngine;

namespace Brirario
{
    public struct GroundContactEvent
    {
        public enum GroundContactEventTypes
        {
            Crash,
            Land,
            CollideWithPlatform
        }

        public Vector3 Velocity;
        public GroundContactEventTypes EventType;

        public GroundContactEvent(GroundContactEventTypes eventType)
        {
            EventType = eventType;
            // Without a velocity argument, the velocity is zero.
            Velocity = new Vector3();
        }

        public GroundContactEvent(GroundContactEventTypes eventType, Vector3 velocity)
        {
            EventType = eventType;
            Velocity = velocity;
        }
    }
}
