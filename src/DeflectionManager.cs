/*
 * Resolves the player's collisions with enemy projectiles and melee strikes, asking
 * BrirarioController whether each hit is defeated. A deflected projectile starts a coroutine that
 * draws a beam to the shooter and then damages it. A defeated melee owner is sent to "AttackSelf"
 * or "Die". Otherwise the player takes knockback and health damage and an EnemyEvent is raised.
 * Start must run before either handler, because both use the cached controller and health.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Utils/Deflection Manager")]
	public class DeflectionManager : MonoBehaviour
	{
		//--------PUBLIC------//
		[Tooltip("Amount of time to display projectile deflection animation before destoying enemy")]
		public float ProjectileDeflectionDuration = 1f;
        [Tooltip("Feedbacks to play when player deflections a projectile")]
        public MMFeedbacks ProjectileDeflectionFeedbacks;

        private BrirarioController _brirarioController;
        public Transform snowboard;
        private Health _health;

        [Tooltip("Feedbacks to play when player is hit by projectile")]
        public MMFeedbacks PlayerDamagedByProjectileFeedbacks;

        public LineRenderer DeflectionBeam;
        private GameObject currentFeedbacks;
        /// <summary>
        /// Starting beam colour (magenta). Each counterattack copies it and then pulses the green
        /// channel up and down.
        /// </summary>
        Color _startingBeamColor = new Color(1f, 0f, 1f, 1f);

        public void Start()
        {
            _brirarioController = gameObject.GetComponent<BrirarioController>();
            _health = gameObject.GetComponent<Health>();
        }


		public void HandleProjectileCollision(GameObject projectile)
		{
            BrirarioProjectileDamageOnTouch damageOnTouch = projectile.GetComponent<BrirarioProjectileDamageOnTouch>();

            if (_brirarioController.WillDefeatProjectile)
            {
                // The deflection feedbacks object is moved under the snowboard so it outlives the
                // projectile. The coroutine destroys it when the beam ends.
                currentFeedbacks = damageOnTouch.DeflectionFeedbacks.gameObject;
                damageOnTouch.DeflectionFeedbacks.transform.parent = snowboard;
                damageOnTouch.DeflectionFeedbacks.PlayFeedbacks(_brirarioController.SnowboardPosition);

                damageOnTouch.DeactivateProjectile();
                // Owner is the enemy that fired the projectile, so both the beam and the damage go
                // back to it.
                StartCoroutine(CounterAttackProjectile(damageOnTouch.Owner));
            }
            else
            {
                _brirarioController.ApplyDamage(damageOnTouch.DamageCausedKnockbackForce, damageOnTouch.KnockbackTorque);

                damageOnTouch.HitDamageableFeedback?.PlayFeedbacks(_brirarioController.SnowboardPosition);

                // The projectile's owner is recorded as the instigator of the damage.
                _health.Damage(damageOnTouch.DamageCaused, damageOnTouch.Owner, 0f, 0f);

                MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.DamageBrirario, EnemyEvent.EnemyTypes.Projectile));

                damageOnTouch.DeactivateProjectile();
            }
        }

        private System.Collections.IEnumerator CounterAttackProjectile(GameObject target)
        {
            float _deflectionDurationElapsed = 0f;
            Color _currentBeamColor = _startingBeamColor;
            // Kept for this counterattack, since a later deflection replaces currentFeedbacks.
            GameObject feedbacks = currentFeedbacks;

            // The loop runs once per frame. Both beam ends are set again on each pass, so the beam
            // tracks the board and a moving target.
            while (_deflectionDurationElapsed < ProjectileDeflectionDuration)
            {
                DeflectionBeam.positionCount = 2;
                DeflectionBeam.SetPosition(0, _brirarioController.SnowboardPosition);
                DeflectionBeam.SetPosition(1, target.transform.position);


                // Green rises by 0.05 per frame during the first half and falls by 0.05 per frame
                // during the second, so the swing depends on frame count. At 60 fps with a 1 s
                // duration, that is about 30 frames up and 30 down.
                if (_deflectionDurationElapsed < ProjectileDeflectionDuration * 0.5f)
                {
                    _currentBeamColor = new Color(_currentBeamColor.r, _currentBeamColor.g + 0.05f, _currentBeamColor.b, 1);
                }
                else
                {
                    _currentBeamColor = new Color(_currentBeamColor.r, _currentBeamColor.g - 0.05f, _currentBeamColor.b, 1);
                }

                DeflectionBeam.startColor = _currentBeamColor;
                DeflectionBeam.endColor = _currentBeamColor;

                _deflectionDurationElapsed += Time.deltaTime;

                yield return null;
            }

            // This is an exact type check: a boss weapon takes 1 damage per deflection, while any
            // other shooter takes 10000.
            if (target.GetComponent<AIBrain>().GetType() == typeof(BossWeaponAIBrain))
            {
                target.GetComponent<BrirarioBossWeaponHealth>().Damage(1, this.gameObject, 0f, 0f);
            }
            else
            {
                target.GetComponent<BrirarioProjectileEnemyHealth>().Damage(10000, this.gameObject, 0f, 0f);
            }

            // Setting the position count to zero hides the beam.
            DeflectionBeam.positionCount = 0;

            Destroy(feedbacks);

            yield return null;
        }

        public void HandleMeleeCollision(GameObject meleeDamageObject)
		{
            BrirarioDamageOnTouch damageOnTouch = meleeDamageObject.GetComponent<BrirarioDamageOnTouch>();

            // A disabled damage component means the strike is not armed or was already handled, so
            // repeated contacts are ignored.
            if (!damageOnTouch.enabled)
            {
                return;
            }

            GameObject enemy = damageOnTouch.Owner;
            AIBrain enemyBrain = enemy.GetComponent<AIBrain>();
            
            if (_brirarioController.WillDefeatMelee)
            {
                // Boss weapons go to "AttackSelf", while other melee enemies go to "Die".
                if (enemyBrain.GetType() == typeof(BossWeaponAIBrain))
                {
                    enemyBrain.TransitionToState("AttackSelf");
                }
                else
                {
                    enemyBrain.TransitionToState("Die");
                }
            }
            else
            {
                _brirarioController.ApplyDamage(damageOnTouch.DamageCausedKnockbackForce, damageOnTouch.KnockbackTorque);

                damageOnTouch.HitDamageableFeedback?.PlayFeedbacks(_brirarioController.SnowboardPosition);

                // The melee attack parented the enemy to the player. Unparenting it first stops it
                // from following the player before it retreats.
                enemy.transform.parent = null;
                enemyBrain.TransitionToState("Retreat");
                enemy.transform.rotation = Quaternion.identity;
                
                _health.Damage(damageOnTouch.DamageCaused, enemy, 0f, 0f);

                MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.DamageBrirario, EnemyEvent.EnemyTypes.Melee));
            }

            // Disarming the component here makes each strike count once, whether it was defeated
            // or dealt damage.
            damageOnTouch.enabled = false;
        }
	}
}
