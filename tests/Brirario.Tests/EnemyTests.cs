using System.Collections.Generic;
using System.Linq;
using Brirario.Example;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using Xunit;
using LevelTypes = Brirario.BrirarioLevelManager.LevelTypes;

namespace Brirario.Tests
{
    public class EnemyTests : Play
    {
        static AIState State(string name, AIAction action) => new AIState { StateName = name, Actions = { action } };

        static GameObject MeleeEnemy()
        {
            var enemy = Host.Prefab("MeleeEnemy");
            enemy.AddComponent<BoxCollider2D>();
            var brain = enemy.AddComponent<AIBrain>();
            enemy.AddComponent<CharacterFly>();
            enemy.AddComponent<BrirarioMeleeEnemyHealth>().InitialHealth = 1;
            var damage = enemy.AddComponent<BrirarioMeleeDamageOnTouch>();
            damage.enabled = false;
            damage.Owner = enemy;
            damage.DamageCaused = 2;
            damage.DamageCausedKnockbackForce = new Vector2(-10, 10);
            var carry = enemy.AddComponent<AIActionMoveToCarrierSlot>();
            carry.TimeToTarget = 0.5f;
            carry.MoveToCarrierFeedbacks = LevelScene.Fx(enemy, "Carry");
            var pre = enemy.AddComponent<AIActionPreAttackMovement>();
            pre.timeInState = 0.2f;
            var attack = enemy.AddComponent<BrirarioAIActionMeleeAttack>();
            attack.attackDuration = 1f;
            attack.BrirarioDamageOnTouch = damage;
            attack.Feedbacks = LevelScene.Fx(enemy, "Attack");
            brain.States.AddRange(new[] { State("Carry", carry), State("PreAttack", pre), State("Attack", attack),
                State("Die", enemy.AddComponent<AIActionMeleeEnemyDie>()), State("Retreat", enemy.AddComponent<AIActionRetreat>()) });
            return enemy;
        }

        static GameObject Shooter()
        {
            var projectile = Host.Prefab("Projectile");
            projectile.tag = "Projectiles";
            projectile.AddComponent<BoxCollider2D>();
            projectile.AddComponent<HomingProjectile>().TimeToTarget = 0.5f;
            projectile.AddComponent<Health>();
            var damage = projectile.AddComponent<BrirarioProjectileDamageOnTouch>();
            damage.DeflectionFeedbacks = LevelScene.Fx(projectile, "Deflection");
            damage.DamageCaused = 1;
            var shooter = new GameObject("Shooter");
            shooter.transform.position = new Vector3(10, 8, 0);
            shooter.SetActive(false);
            shooter.AddComponent<BrirarioProjectileEnemyHealth>();
            var fire = shooter.AddComponent<AIActionFireHomingProjectile>();
            fire.projectilePrefab = projectile;
            fire.TimeInState = 100;
            fire.FireFeedbacks = LevelScene.Fx(shooter, "Fire");
            shooter.AddComponent<AIBrain>().States.Add(State("Fire", fire));
            shooter.SetActive(true);
            return shooter;
        }

        static (EnemySpawnTrigger, EnemyAttackPoint) Spawner(EnemyCarrier carrier, GameObject enemy)
        {
            var spawner = new GameObject("Spawner").AddComponent<EnemySpawnTrigger>();
            spawner.enemyPrefab = enemy;
            spawner.enemySpawnPoint = LevelScene.Child(spawner.gameObject, "SpawnPoint", -20, 10).transform;
            spawner.EnemyCarrier = carrier;
            spawner.EnemyAttackPoint = new GameObject("AttackPoint").AddComponent<EnemyAttackPoint>();
            return (spawner, spawner.EnemyAttackPoint);
        }

        static void Hold(string axis, string button, bool held)
        {
            Input.SetAxis(axis, held ? 1 : 0);
            Input.SetKey(button, held);
        }

        [Fact]
        public void J17_SpawnedEnemiesAreDefeatedByTheRightTrickAndCounted()
        {
            var scene = Battle(out var carrier);
            var kills = scene.LevelManager.GetComponent<EnemyEventManager>();
            var slots = Object.FindObjectsOfType<EnemySlot>();
            Assert.Equal(3, slots.Length);

            var (spawner, attackPoint) = Spawner(carrier, MeleeEnemy());
            Host.Send(spawner.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Assert.False(spawner.gameObject.activeSelf);
            var enemy = attackPoint.enemyBrain;
            Assert.Equal(new Vector3(-20, 10, 0), enemy.transform.position);
            Run(0.6f);
            var slot = slots.Single(s => s.Occupied);
            Assert.Same(slot.transform, enemy.transform.parent);
            Assert.Equal(slot.transform.position, enemy.transform.position);

            Host.Send(attackPoint.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Run(0.3f);
            Assert.Equal("Attack", enemy.CurrentState.StateName);
            Assert.Equal("AttackingMeleeEnemies", enemy.tag);
            Air(scene, 10);
            Hold("ShootAxis", "Interact", true);
            Run(0.1f);
            var body = scene.Controller.body;
            Host.Send(body, "OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
            Assert.Equal("Die", enemy.CurrentState.StateName);
            Assert.Equal(0f, enemy.GetComponent<Health>().CurrentHealth);
            Assert.Equal(1, kills.MeleeKills);
            Hold("ShootAxis", "Interact", false);

            var shooter = Shooter();
            Run(0.6f);
            var projectile = Object.FindObjectOfType<HomingProjectile>();
            Assert.Same(shooter, projectile.GetComponent<BrirarioProjectileDamageOnTouch>().Owner);
            Assert.Equal(scene.Board.transform.position, projectile.transform.position);
            Hold("SecondaryShootAxis", "Glide", true);
            Run(0.1f);
            Host.Send(body, "OnTriggerEnter2D", projectile.GetComponent<Collider2D>());
            Assert.False(projectile.gameObject.activeSelf);
            Run(0.5f);
            Assert.Equal(2, scene.Controller.GetComponent<DeflectionManager>().DeflectionBeam.positionCount);
            Run(0.6f);
            Assert.Equal(0, scene.Controller.GetComponent<DeflectionManager>().DeflectionBeam.positionCount);
            Assert.Equal(1, kills.ProjectileKills);
            Assert.False(shooter.GetComponent<AIBrain>().enabled);
            Assert.Equal(0, kills.MeleePlayerTookDamage + kills.ProjectilePlayerTookDamage);
        }

        [Fact]
        public void J17_WithoutTheTrickTheRiderIsKnockedBackAndDamaged()
        {
            var scene = Battle(out var carrier);
            var counts = scene.LevelManager.GetComponent<EnemyEventManager>();
            var health = scene.Rider.GetComponent<Health>();
            var (spawner, attackPoint) = Spawner(carrier, MeleeEnemy());
            Host.Send(spawner.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            var enemy = attackPoint.enemyBrain;
            Run(0.6f);
            Host.Send(attackPoint.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Run(0.3f);
            Air(scene, 10);
            Host.Send(scene.Controller.body, "OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
            Assert.Equal("Retreat", enemy.CurrentState.StateName);
            Assert.Null(enemy.transform.parent);
            Assert.Equal(8f, health.CurrentHealth);
            Assert.Equal(1, counts.MeleePlayerTookDamage);
            Assert.True(scene.Controller.IsTumbling);
            Assert.Equal(new Vector2(-10, 10) / scene.BoardBody.mass, scene.Controller.CrashingContainer.GetComponent<Rigidbody2D>().velocity);
            Assert.False(enemy.GetComponent<BrirarioDamageOnTouch>().enabled);
            Run(2.1f);
            Assert.False(enemy);

            Run(2f);
            Air(scene, 10);
            var shooter = Shooter();
            Run(0.6f);
            var projectile = Object.FindObjectOfType<HomingProjectile>();
            Host.Send(scene.Controller.body, "OnTriggerEnter2D", projectile.GetComponent<Collider2D>());
            Assert.Equal(7f, health.CurrentHealth);
            Assert.Equal(1, counts.ProjectilePlayerTookDamage);
            Assert.True(shooter.GetComponent<AIBrain>().enabled);
            Assert.Equal(0, counts.MeleeKills + counts.ProjectileKills);
        }

        [Fact]
        public void J17_ASpawnPastTheCarriersSlotsSpawnsNothingAndRemovesItsTrigger()
        {
            var scene = Battle(out var carrier);
            var enemy = MeleeEnemy();
            var triggers = Enumerable.Range(0, 4).Select(_ => Spawner(carrier, enemy).Item1).ToArray();
            foreach (var trigger in triggers) Host.Send(trigger.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Run(0.6f);
            var carried = Object.FindObjectsOfType<AIActionMoveToCarrierSlot>();
            Assert.Equal(3, carried.Length);
            Assert.All(carried, c => Assert.Same(c.GetComponent<AIBrain>().Target, c.transform.parent));
            Assert.False(triggers[3]);
        }

        static BossAIBrain BossPrefab(out List<BossWeaponAIBrain> weapons)
        {
            var boss = Host.Prefab("Boss");
            var brain = boss.AddComponent<BossAIBrain>();
            brain.MinTimeBetweenAttacks = brain.MaxTimeBetweenAttacks = 0;
            brain.DeathDelayTime = 0.5f;
            var sync = boss.AddComponent<CameraPlayerSyncObject>();
            sync.ModelContainer = LevelScene.Child(boss, "Model").transform;
            sync.VerticalOscillationAmplitude = 0;
            sync.enabled = false;
            boss.AddComponent<Health>();
            for (int i = 0; i < 2; i++)
            {
                var weapon = LevelScene.Child(boss, "Weapon" + i, i * 4, 0);
                var weaponBrain = weapon.AddComponent<BossWeaponAIBrain>();
                weaponBrain.BossAIBrain = brain;
                weapon.AddComponent<BrirarioBossWeaponHealth>().InitialHealth = 1;
                var glove = LevelScene.Child(weapon, "Glove", 0, -1);
                glove.tag = "AttackingMeleeEnemies";
                glove.AddComponent<BoxCollider2D>();
                glove.AddComponent<LineRenderer>();
                glove.AddComponent<BossBoxingGlove>();
                var damage = glove.AddComponent<BrirarioMeleeDamageOnTouch>();
                damage.enabled = false;
                damage.Owner = weapon;
                var idle = weapon.AddComponent<AIActionBossMeleeDoNothing>();
                idle.AttackObject = glove;
                var initiate = weapon.AddComponent<AIActionBossInitiateAttack>();
                initiate.InitateAttackFeedbacks = LevelScene.Fx(weapon, "Initiate");
                initiate.TellEmitter = LevelScene.Child(weapon, "Tell");
                var attack = weapon.AddComponent<AIActionBossMeleeAttack>();
                attack.AttackObject = glove;
                attack.AttackFeedbacks = LevelScene.Fx(weapon, "Attack");
                var self = weapon.AddComponent<AIActionBossMeleeAttackSelf>();
                self.TravelTime = 0.3f;
                self.AttackObject = glove;
                self.DeflectFeedbacks = LevelScene.Fx(weapon, "Deflect");
                weaponBrain.States.AddRange(new[] { State("Idle", idle), State("InitiateAttack", initiate), State("Attack", attack), State("AttackSelf", self) });
                brain.WeaponBrains.Add(weaponBrain);
            }
            weapons = brain.WeaponBrains;
            return brain;
        }

        [Fact]
        public void J18_BossSpawnsAtTheCameraAttacksWhenTheRiderLeavesTheGroundAndDiesAfterItsWeapons()
        {
            GameObject sensor = null;
            var scene = Level(LevelTypes.Boss, "Boss Level", configure: (s, level) =>
            {
                level.AddComponent<PlatformSpawnManager>();
                var manager = level.AddComponent<BossManager>();
                manager.Camera = s.CameraController.GetComponent<Camera>();
                manager.BrirarioCameraController = s.CameraController;
                manager.BossPrefab = BossPrefab(out _).gameObject;
                sensor = new GameObject("BossSensor");
                sensor.AddComponent<CircleCollider2D>().radius = 0.3f;
                sensor.AddComponent<BossAttackTriggerSensor>().PlatformMask = LevelScene.PlatformMask;
            });
            var trigger = new GameObject("BossTrigger").AddComponent<BossSpawnTrigger>();
            trigger.bossSpawnPoint = LevelScene.Child(trigger.gameObject, "SpawnPoint", 30, 10).transform;
            Host.Send(trigger.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            var boss = Object.FindObjectOfType<BossAIBrain>();
            Assert.Same(scene.CameraController.transform, boss.transform.parent);
            Assert.True(boss.GetComponent<CameraPlayerSyncObject>().enabled);
            Run(0.1f);
            Assert.True(boss.IsAttackQueued);
            Host.Send(sensor, "OnTriggerExit2D", scene.Platform);
            Assert.True(boss.IsAttackQueued);

            Air(scene, 5);
            sensor.transform.position = scene.Board.transform.position;
            Host.Send(sensor, "OnTriggerExit2D", scene.Platform);
            var weapon = boss.WeaponBrains.Single(w => w.CurrentState.StateName == "InitiateAttack");
            Assert.False(boss.IsAttackQueued);
            Run(0.3f);
            Assert.Equal("Attack", weapon.CurrentState.StateName);
            var glove = weapon.transform.Find("Glove");
            Assert.True(glove.GetComponent<LineRenderer>().enabled);
            Hold("ShootAxis", "Interact", true);
            Run(0.1f);
            Host.Send(scene.Controller.body, "OnTriggerEnter2D", glove.GetComponent<Collider2D>());
            Assert.Equal("AttackSelf", weapon.CurrentState.StateName);
            Run(0.4f);
            Assert.Equal(0f, weapon.GetComponent<Health>().CurrentHealth);
            Assert.False(weapon.enabled);
            Assert.False(glove.GetComponent<LineRenderer>().enabled);

            Run(1f);
            var bossHealth = boss.GetComponent<Health>();
            Assert.True(bossHealth.CurrentHealth > 0);
            Object.FindObjectsOfType<BossWeaponAIBrain>().Single(w => w.enabled).GetComponent<Health>().Kill();
            Host.Send(sensor, "OnTriggerExit2D", scene.Platform);
            Run(0.3f);
            Assert.True(bossHealth.CurrentHealth > 0);
            Run(0.4f);
            Assert.Equal(0f, bossHealth.CurrentHealth);
        }
        [Fact]
        public void J17_ShooterLeadsTheRiderAndClearsItsAimTargetAfterTheLeadTime()
        {
            var scene = Battle(out _);
            var bullet = Host.Prefab("Bullet");
            bullet.AddComponent<Projectile>();
            var shooter = new GameObject("Shooter");
            shooter.SetActive(false);
            shooter.transform.position = new Vector3(20, 10, 0);
            var weapon = LevelScene.Child(shooter, "Weapon");
            weapon.AddComponent<WeaponAim>();
            weapon.AddComponent<ProjectileWeapon>().ProjectilePrefab = bullet;
            shooter.AddComponent<CharacterHandleWeapon>().CurrentWeapon = weapon.GetComponent<Weapon>();
            var shoot = shooter.AddComponent<BrirarioAIActionShoot>();
            var brain = shooter.AddComponent<AIBrain>();
            brain.States.Add(State("Shoot", shoot));
            shooter.SetActive(true);
            scene.BoardBody.velocity = new Vector2(5, 0);
            Run(2 / 60f);
            var aim = brain.Target;
            Assert.NotEqual(scene.Board.transform, aim);
            Assert.Equal(scene.Board.transform.position.x + 5, aim.position.x, 0);
            var projectile = Object.FindObjectOfType<Projectile>();
            Assert.True(projectile.speedManuallySet);
            Assert.Same(shooter, projectile.shooterObject);
            Assert.Equal((aim.position - shooter.transform.position).magnitude * 10, projectile.Speed, 2);
            Assert.Equal((aim.position - weapon.transform.position).normalized, projectile.Direction);
            Run(0.9f);
            Assert.True(aim);
            Run(0.3f);
            Assert.False(aim);
        }
    }
}
