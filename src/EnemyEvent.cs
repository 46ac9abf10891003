/*
 * Event data sent through MMEventManager, holding what happened and which kind of enemy it
 * concerns.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    public struct EnemyEvent
    {
        public enum EnemyEventTypes
        {
            KillEnemy,
            DamageBrirario,
            TriggerBossAttack,
            KillBossWeapon
        }

        public enum EnemyTypes
        {
            Projectile,
            Melee,
            Boss
        }

        public EnemyTypes EnemyType;
        public EnemyEventTypes EventType;

        /// <summary>
        /// When no enemy type is given, the event is tagged Boss.
        /// </summary>
        public EnemyEvent(EnemyEventTypes eventType)
        {
            EventType = eventType;
            EnemyType = EnemyTypes.Boss;
        }

        public EnemyEvent(EnemyEventTypes eventType, EnemyTypes enemyTypes)
        {
            EventType = eventType;
            EnemyType = enemyTypes;
        }
    }
}
