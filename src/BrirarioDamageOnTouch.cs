/*
 * Applies contact damage on top of Corgi's DamageOnTouch. The base class filters each collision by
 * enabled state, ignore list and target layers, then sorts it by where a Health component is found
 * into an enemy, player or non-damageable case and passes it to a virtual hook. The melee and
 * projectile subclasses differ only in how they override those hooks. The projectile damages
 * itself through SelfDamage when it hits something without health, and DestroyProjectile does the
 * same.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
    [AddComponentMenu("Brirario/Utils/Brirario Melee Damage On Touch")]
    public class BrirarioMeleeDamageOnTouch : BrirarioDamageOnTouch
    {
        public MoreMountains.Feedbacks.MMFeedbacks EnemyDeathFeedbacks;
        public MoreMountains.Feedbacks.MMFeedbacks PlayerDamageFeedbacks;

        protected override void OnCollideWithDamageableEnemy(Health health, Collider2D collider)
        {
        }
        
        protected override void OnCollideWithDamageablePlayer(Health health, Collider2D collider)
        {
        }
    }
    
    [AddComponentMenu("Brirario/Utils/Brirario Projectile Damage On Touch")]
    public class BrirarioProjectileDamageOnTouch : BrirarioDamageOnTouch
    {
        [Tooltip("Feedbacks to play on deflection by player")]
        public MoreMountains.Feedbacks.MMFeedbacks DeflectionFeedbacks;
        
        private HomingProjectile Projectile;
        private Vector3 targetLocation = Vector3.zero;
        private Vector3 vectorToTarget;

        private AIDecisionTimeInState AIDecisionTimeInState;
        
        /// <summary>
        /// base.Awake has to run first so the Corgi setup is in place before the homing projectile
        /// is looked up.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Projectile = gameObject.GetComponent<HomingProjectile>();
        }
        
        public void DestroyProjectile()
        {
            // The projectile damages itself by its DamageTakenEveryTime amount, the same path as
            // hitting a non-damageable object.
            SelfDamage(DamageTakenEveryTime);
        }

        public void DeactivateProjectile()
        {
            // The HomingProjectile is found on this same GameObject, so this turns off the whole
            // projectile, this component included.
            Projectile.gameObject.SetActive(false);
        }

        protected override void OnCollideWithNonDamageable()
        {
            SelfDamage(DamageTakenEveryTime);
        }

    }
    
    public class BrirarioDamageOnTouch : DamageOnTouch
    {
        [Tooltip("Amount of torque to apply to the player on successful hit")]
        public float KnockbackTorque;

        protected BrirarioController _colliderBrirarioController;

        protected AIBrain AIBrain;

        [Tooltip("Object to apply damage to, leave null if this object itself should take damage")]
        public GameObject DamageOwner;
        
        protected override void Awake()
        {
            base.Awake();
            AIBrain = gameObject.GetComponent<AIBrain>();
            // A DamageOwner assigned in the inspector is used only when Owner has not already been
            // set.
            if(!Owner)
            {
                Owner = DamageOwner;
            }
        }

        protected override void Colliding(Collider2D collider)
        {
            // The checks go from cheapest to most specific, and any one of them ends the collision
            // with no effect.
            if (!this.isActiveAndEnabled)
            {
                return;
            }
            
            if (_ignoredGameObjects.Contains(collider.gameObject))
            {
                return;
            }

            if (!MMLayers.LayerInLayerMask(collider.gameObject.layer, TargetLayerMask))
            {
                return;
            }
            
            // Damage Enemies
            Transform colliderParent = collider.gameObject.transform.parent;
            // A Health on the collider's parent counts as the player; a Health only on the
            // collider itself counts as an enemy. When both exist, the parent's wins and the
            // player branch runs.
            _colliderHealth = colliderParent ? colliderParent.gameObject.MMGetComponentNoAlloc<Health>() : null;
            if (_colliderHealth == null && collider.gameObject.MMGetComponentNoAlloc<Health>() != null)
            {
                _colliderHealth = collider.gameObject.MMGetComponentNoAlloc<Health>();
                OnCollideWithDamageableEnemy(_colliderHealth, collider);
            }
            // Damage Player
            else if (_colliderHealth != null)
            {
                // Players already at zero health are skipped, and this does not fall through to
                // the non-damageable case.
                if (_colliderHealth.CurrentHealth > 0)
                {
                    OnCollideWithDamageablePlayer(_colliderHealth, collider);
                }
            }
            // Hit something non-damageable 
            else
            {
                OnCollideWithNonDamageable();
            }
        }

        protected virtual void OnCollideWithDamageableEnemy(Health health, Collider2D collider)
        {
            Debug.Log("Override this function in children classes");
        }
        
        protected virtual void OnCollideWithDamageablePlayer(Health health, Collider2D collider)
        {
            Debug.Log("Override this function in children classes");
        }
    }
} // Namespace Brirario
