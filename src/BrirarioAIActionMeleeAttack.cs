using UnityEngine;
using MoreMountains.CorgiEngine;

namespace Brirario
{
    /// <summary>
    /// Add this AI Action to an AI Brain to have your character aim at and fly towards the target.
    /// 
    /// Animator parameters : none
    /// 
    /// </summary>
    [AddComponentMenu("Brirario/Enemies/AI/Actions/Brirario AI Action Melee Attack")]
    [RequireComponent(typeof(CharacterFly))]
    public class BrirarioAIActionMeleeAttack : BrirarioAIActionFlyTowardsTarget
    {
        [Tooltip("The amount of time it should take the projectile to hit the target")]
        public float attackDuration;
        
        public BrirarioDamageOnTouch BrirarioDamageOnTouch;

        public override void OnEnterState()
        {
            // movementDuration must be set before base.OnEnterState, because the base calls
            // SetTrajectory, which reads it.
            movementDuration = attackDuration;
            BrirarioDamageOnTouch.enabled = true;
            // Change this enemy's tag so it's recognizable
            this.tag = "AttackingMeleeEnemies";
            
            base.OnEnterState();
        }

        // Pick a position in front of the player for the enemy to aim at 
        protected override void SetTrajectory()
        {
            // Aims at where the rider will be when the remaining time runs out, so the lead
            // shrinks as the attack goes on.
            predictedMoveToLocation = Snowboard.futurePositionInSeconds(movementDuration - elapsedTime);
            base.SetTrajectory();
        }
    }    
}
