/*
 * Melee enemy health that, after the standard kill, raises a KillEnemy event tagged Melee, which
 * increments EnemyEventManager's MeleeKills.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Boss/Brirario Melee Enemy Health")]
    public class BrirarioMeleeEnemyHealth : Health 
    {
        public override void Kill()
        {
            base.Kill();
            MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.KillEnemy, EnemyEvent.EnemyTypes.Melee));
        }
    }    
}
