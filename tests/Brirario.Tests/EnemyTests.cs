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

        static LevelScene Battle(out EnemyCarrier carrier)
        {
            EnemyCarrier made = null;
            var scene = Level(LevelTypes.Battle, "Battle Level", configure: (s, _) =>
            {
                var prefab = s.LevelManager.BrirarioPlayerPrefabs[0];
                var body = prefab.GetComponent<BrirarioController>().body;
                body.AddComponent<BrirarioBody>().DeflectionManager = prefab.GetComponent<DeflectionManager>();
                var camera = s.CameraController.GetComponent<Camera>();
                camera.orthographicSize = 10;
                var holder = new GameObject("EnemyCarrier");
                holder.SetActive(false);
                made = holder.AddComponent<EnemyCarrier>();
                made.Camera = camera;
                made.ModelContainer = LevelScene.Child(holder, "Model").transform;
                made.ModelContainer.localScale = new Vector3(4, 1, 1);
                made.VerticalOscillationAmplitude = 0;
                made.BrirarioCameraController = s.CameraController;
                made.EnemyCount = 3;
                made.EnemySlotPrefab = Host.Prefab("Slot");
                made.EnemySlotPrefab.AddComponent<EnemySlot>();
                s.LevelManager.EnemyCarrier = holder;
            });
            carrier = made;
            return scene;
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
            Assert.Equal(new Vector3(10 * 16f / 9 - 8, 2, 1), carrier.transform.position);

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
    }
}
