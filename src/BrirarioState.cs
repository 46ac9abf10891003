/*
 * Holds the rider's gameplay flags and timers in one object that BrirarioController reads and
 * writes, and that its ResetBrirarioState restores through Reset.
 */
namespace Brirario
{
    /// <summary>
    /// Plain flag bag for the rider. BrirarioController exposes each flag through a matching
    /// property.
    /// </summary>
    public class BrirarioState
    {
        public bool IsCollidingWithPlatform { get; set; }
        public bool IsFullyGrounded { get; set; }
        public bool CollidedWithPlatformThisFrame { get; set; }
        public bool SafelyLandedThisFrame { get; set; }
        public bool HasCrashed { get; set; }
        public bool GroundedLastFrame { get; set; }
        private bool _IsLunging { get; set; }
        public bool IsLunging { get; set; }
        public bool IsStopping { get; set; }
        public bool CanFlip { get; set; }
        public bool HasTakenDamage { get; set; }
        public bool CanJump { get; set; }
        public bool CanLunge { get; set; }
        public bool IsCollidingWithGrindable { get; set; }
        public bool CanGrind { get; set; }
        public bool IsGrinding { get; set; }
        public float TimeSinceFullyGrounded { get; set; }
        public float TimeSinceGrinding { get; set; }
        public float TimeGrounded { get; set; }
        public bool IsTumbling { get; set; }

        public void Reset()
        {
            // Reset leaves HasCrashed, GroundedLastFrame, IsLunging, HasTakenDamage, CanJump and
            // CollidedWithPlatformThisFrame as they were. Platform contact and a safe landing
            // start as true.
            IsCollidingWithPlatform = true;
            IsFullyGrounded = false;
            SafelyLandedThisFrame = true;
            IsStopping = false;
            CanFlip = false;
            CanLunge = true;
            IsCollidingWithGrindable = false;
            CanGrind = false;
            IsGrinding = false;
            // Both "time since" timers start at 10 seconds rather than zero, so checks for a
            // recent grounding or grind read as long past.
            TimeSinceFullyGrounded = 10;
            TimeGrounded = 0;
            TimeSinceGrinding = 10;
            IsTumbling = false;
        }

        public override string ToString()
        {
            // The output leaves out CollidedWithPlatformThisFrame, TimeSinceFullyGrounded and
            // TimeGrounded, so PrintState does not show those values.
            return $"" +
                $"(BrirarioState: " +
                $"IsCollidingWithPlatform:{IsCollidingWithPlatform} " +
                $"IsFullyGrounded:{IsFullyGrounded} " +
                $"SafelyLandedThisFrame:{SafelyLandedThisFrame} " +
                $"HasCrashed:{HasCrashed} " +
                $"GroundedLastFrame:{GroundedLastFrame} " +
                $"IsLunging: {IsLunging} " +
                $"IsStopping: {IsStopping} " +
                $"CanFlip: {CanFlip} " +
                $"HasTakenDamage: {HasTakenDamage} " +
                $"CanJump {CanJump} " +
                $"CanLunge {CanLunge} " +
                $"IsCollidingWithGrindable {IsCollidingWithGrindable} " +
                $"CanGrind {CanGrind} " +
                $"IsGrinding {IsGrinding} " +
                $"TimeSinceGrinding {TimeSinceGrinding} " +
                $"IsTumbling {IsTumbling}";
        }

    }
}
