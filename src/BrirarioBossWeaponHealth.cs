/*
 * Boss weapon health that, after the standard kill, raises a KillBossWeapon event tagged Boss,
 * which EnemyEventManager logs.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Boss/Brirario Boss Weapon Health")]
    public class BrirarioBossWeaponHealth : Health
    {
        public override void Kill()
        {
            base.Kill();

            MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.KillBossWeapon, EnemyEvent.EnemyTypes.Boss));
        }
        
    }
}
