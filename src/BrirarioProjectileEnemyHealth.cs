/*
 * Projectile enemy health that, after the standard kill, raises a KillEnemy event tagged
 * Projectile, which EnemyEventManager counts in ProjectileKills.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Boss/Brirario Projectile Enemy Health")]
    public class BrirarioProjectileEnemyHealth : Health 
    {
        public override void Kill()
        {
            base.Kill();
            MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.KillEnemy, EnemyEvent.EnemyTypes.Projectile));
        }
    }    
}
