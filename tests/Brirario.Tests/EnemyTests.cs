/*
 * Drives enemies through battle and boss levels: melee enemies carried into slots before they
 * attack, homing-projectile shooters, shooters that lead the rider, a shell that accelerates
 * toward an attack point, and a boss with two weapons. Static builders put each enemy together
 * from components and list its AIBrain states in a fixed order. Each test then sends trigger
 * messages with Host.Send and advances play with Run. Assertions read the brain's current state
 * name, Health values, tags and the EnemyEventManager counters on the level manager. Hold presses
 * an axis and a button together, and tests release them before a later step that must not see them
 * held.
 */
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
        /// <summary>
        /// Builds an AIState with one action and an empty transition list, so the StateName strings
        /// given here are the only thing linking states. Assertions compare against these exact
        /// names, such as "Attack", "Die" and "Retreat".
        /// </summary>
        static AIState State(string name, AIAction action) => new AIState { StateName = name, Actions = { action } };

        /// <summary>
        /// Melee enemy whose brain lists Carry, PreAttack, Attack, Die and Retreat in that order.
        /// With InitialHealth 1, a single hit takes it to 0, which the kill test checks.
        /// </summary>
        static GameObject MeleeEnemy()
        {
            var enemy = Host.Prefab("MeleeEnemy");
            enemy.AddComponent<BoxCollider2D>();
            var brain = enemy.AddComponent<AIBrain>();
            enemy.AddComponent<CharacterFly>();
            enemy.AddComponent<BrirarioMeleeEnemyHealth>().InitialHealth = 1;
            var damage = enemy.AddComponent<BrirarioMeleeDamageOnTouch>();
            // Touch damage starts disabled and reaches the attack action through
            // BrirarioDamageOnTouch. The knockback test expects it disabled again once the enemy
            // has retreated.
            damage.enabled = false;
            damage.Owner = enemy;
            // DamageCaused 2 and the (-10, 10) knockback are the numbers the knockback test
            // checks. Rider health ends at 8, and the crashing container's velocity is (-10, 10)
            // divided by the board body's mass.
            damage.DamageCaused = 2;
            damage.DamageCausedKnockbackForce = new Vector2(-10, 10);
            var carry = enemy.AddComponent<AIActionMoveToCarrierSlot>();
            // A 0.5 s TimeToTarget is why the tests run 0.6 s before expecting the enemy parented
            // at its slot.
            carry.TimeToTarget = 0.5f;
            carry.MoveToCarrierFeedbacks = LevelScene.Fx(enemy, "Carry");
            var pre = enemy.AddComponent<AIActionPreAttackMovement>();
            // 0.2 s of pre-attack movement comes before Attack. Tests run 0.3 s after the attack
            // point is touched so the enemy is inside Attack, and its 1 s attackDuration keeps it
            // there through the next step.
            pre.timeInState = 0.2f;
            var attack = enemy.AddComponent<BrirarioAIActionMeleeAttack>();
            attack.attackDuration = 1f;
            attack.BrirarioDamageOnTouch = damage;
            attack.Feedbacks = LevelScene.Fx(enemy, "Attack");
            brain.States.AddRange(new[] { State("Carry", carry), State("PreAttack", pre), State("Attack", attack),
                State("Die", enemy.AddComponent<AIActionMeleeEnemyDie>()), State("Retreat", enemy.AddComponent<AIActionRetreat>()) });
            return enemy;
        }

        /// <summary>
        /// Homing projectile tagged "Projectiles" that takes 0.5 s to reach its target and causes 1
        /// damage. The self-damage test reads its Health and expects 8 after two self-inflicted
        /// hits of 1.
        /// </summary>
        static GameObject HomingProjectilePrefab()
        {
            var projectile = Host.Prefab("Projectile");
            projectile.tag = "Projectiles";
            projectile.AddComponent<BoxCollider2D>();
            projectile.AddComponent<HomingProjectile>().TimeToTarget = 0.5f;
            projectile.AddComponent<Health>();
            var damage = projectile.AddComponent<BrirarioProjectileDamageOnTouch>();
            damage.DeflectionFeedbacks = LevelScene.Fx(projectile, "Deflection");
            damage.DamageCaused = 1;
            return projectile;
        }

        /// <summary>
        /// The object stays inactive until every field is set. Its components therefore see
        /// projectilePrefab and FireFeedbacks already assigned when it is activated. With
        /// TimeInState 100, its single Fire state lasts far longer than any test.
        /// </summary>
        static GameObject Shooter()
        {
            var shooter = new GameObject("Shooter");
            shooter.transform.position = new Vector3(10, 8, 0);
            shooter.SetActive(false);
            shooter.AddComponent<BrirarioProjectileEnemyHealth>();
            var fire = shooter.AddComponent<AIActionFireHomingProjectile>();
            fire.projectilePrefab = HomingProjectilePrefab();
            fire.TimeInState = 100;
            fire.FireFeedbacks = LevelScene.Fx(shooter, "Fire");
            shooter.AddComponent<AIBrain>().States.Add(State("Fire", fire));
            shooter.SetActive(true);
            return shooter;
        }

        /// <summary>
        /// Wires a spawn trigger to the shared carrier and gives it a fresh attack point. The spawn
        /// point is offset (-20, 10) from a trigger at the origin, which is where the first test
        /// expects the enemy to appear.
        /// </summary>
        static (EnemySpawnTrigger, EnemyAttackPoint) Spawner(EnemyCarrier carrier, GameObject enemy)
        {
            var spawner = new GameObject("Spawner").AddComponent<EnemySpawnTrigger>();
            spawner.enemyPrefab = enemy;
            spawner.enemySpawnPoint = LevelScene.Child(spawner.gameObject, "SpawnPoint", -20, 10).transform;
            spawner.EnemyCarrier = carrier;
            spawner.EnemyAttackPoint = new GameObject("AttackPoint").AddComponent<EnemyAttackPoint>();
            return (spawner, spawner.EnemyAttackPoint);
        }

        /// <summary>
        /// Axis 1 and key down while held, axis 0 and key up when released, so one call sets or
        /// clears both inputs of a trick.
        /// </summary>
        static void Hold(string axis, string button, bool held)
        {
            Input.SetAxis(axis, held ? 1 : 0);
            Input.SetKey(button, held);
        }

        [Fact]
        public void J17_SpawnedEnemiesAreDefeatedByTheRightTrickAndCounted()
        {
            // Battle supplies the carrier; the scene is expected to hold exactly three EnemySlots,
            // which bounds how many enemies can be carried.
            var scene = Battle(out var carrier);
            var kills = scene.LevelManager.GetComponent<EnemyEventManager>();
            var slots = Object.FindObjectsOfType<EnemySlot>();
            Assert.Equal(3, slots.Length);

            var (spawner, attackPoint) = Spawner(carrier, MeleeEnemy());
            // When the board touches the spawn trigger, the trigger deactivates and an enemy
            // appears at the spawn point. That enemy is reached through the attack point's
            // enemyBrain.
            Host.Send(spawner.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Assert.False(spawner.gameObject.activeSelf);
            var enemy = attackPoint.enemyBrain;
            Assert.Equal(new Vector3(-20, 10, 0), enemy.transform.position);
            // 0.6 s outlasts the 0.5 s carry, so exactly one slot is occupied and the enemy sits
            // at that slot as its child.
            Run(0.6f);
            var slot = slots.Single(s => s.Occupied);
            Assert.Same(slot.transform, enemy.transform.parent);
            Assert.Equal(slot.transform.position, enemy.transform.position);

            // Touching the attack point starts PreAttack. After 0.3 s, past its 0.2 s, the enemy
            // is in Attack and carries the AttackingMeleeEnemies tag.
            Host.Send(attackPoint.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Run(0.3f);
            Assert.Equal("Attack", enemy.CurrentState.StateName);
            Assert.Equal("AttackingMeleeEnemies", enemy.tag);
            Air(scene, 10);
            // ShootAxis and Interact are held for 0.1 s before the touch. This is the combination
            // under which touching an attacking melee enemy defeats it instead of hurting the
            // rider.
            Hold("ShootAxis", "Interact", true);
            Run(0.1f);
            var body = scene.Controller.body;
            // The body touching the attacking enemy sends it to Die with health 0 and adds one
            // melee kill.
            Host.Send(body, "OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
            Assert.Equal("Die", enemy.CurrentState.StateName);
            Assert.Equal(0f, enemy.GetComponent<Health>().CurrentHealth);
            Assert.Equal(1, kills.MeleeKills);
            Hold("ShootAxis", "Interact", false);

            // After 0.6 s, past the projectile's 0.5 s TimeToTarget, the shot sits on the board's
            // position, and its damage Owner is the shooter that fired it.
            var shooter = Shooter();
            Run(0.6f);
            var projectile = Object.FindObjectOfType<HomingProjectile>();
            Assert.Same(shooter, projectile.GetComponent<BrirarioProjectileDamageOnTouch>().Owner);
            Assert.Equal(scene.Board.transform.position, projectile.transform.position);
            // Holding SecondaryShootAxis and Glide before the touch deflects the shot instead of
            // taking damage. The projectile deactivates at once.
            Hold("SecondaryShootAxis", "Glide", true);
            Run(0.1f);
            Host.Send(body, "OnTriggerEnter2D", projectile.GetComponent<Collider2D>());
            Assert.False(projectile.gameObject.activeSelf);
            Run(0.5f);
            // The deflection beam has two points about 0.5 s after the deflection and none about
            // 0.6 s later. By then one projectile kill is counted and the shooter's brain is
            // disabled.
            Assert.Equal(2, scene.Controller.GetComponent<DeflectionManager>().DeflectionBeam.positionCount);
            Run(0.6f);
            Assert.Equal(0, scene.Controller.GetComponent<DeflectionManager>().DeflectionBeam.positionCount);
            Assert.Equal(1, kills.ProjectileKills);
            Assert.False(shooter.GetComponent<AIBrain>().enabled);
            // Neither the melee hit nor the projectile reached the rider, so both damage counters
            // stay at 0.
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
            // The same touch without the held inputs sends the enemy to Retreat and detaches it
            // from its slot. It costs the rider its 2 damage.
            Host.Send(scene.Controller.body, "OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
            Assert.Equal("Retreat", enemy.CurrentState.StateName);
            Assert.Null(enemy.transform.parent);
            Assert.Equal(8f, health.CurrentHealth);
            Assert.Equal(1, counts.MeleePlayerTookDamage);
            Assert.True(scene.Controller.IsTumbling);
            // The board starts tumbling, and its crashing container moves at the (-10, 10)
            // knockback divided by the board body's mass.
            Assert.Equal(new Vector2(-10, 10) / scene.BoardBody.mass, scene.Controller.CrashingContainer.GetComponent<Rigidbody2D>().velocity);
            Assert.False(enemy.GetComponent<BrirarioDamageOnTouch>().enabled);
            // Within 2.1 s of retreating, the enemy object is destroyed, which Unity's bool
            // conversion reports as false.
            Run(2.1f);
            Assert.False(enemy);

            // A further 2 s passes before the rider is put back in the air for the projectile
            // step.
            Run(2f);
            Air(scene, 10);
            var shooter = Shooter();
            Run(0.6f);
            var projectile = Object.FindObjectOfType<HomingProjectile>();
            // An undeflected homing shot deals its 1 damage (8 to 7), counts as projectile damage
            // to the player and leaves the shooter's brain running.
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
            // Four triggers share one enemy prefab and a carrier with three slots, and all four
            // are touched before any time passes.
            var triggers = Enumerable.Range(0, 4).Select(_ => Spawner(carrier, enemy).Item1).ToArray();
            foreach (var trigger in triggers) Host.Send(trigger.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Run(0.6f);
            var carried = Object.FindObjectsOfType<AIActionMoveToCarrierSlot>();
            // Only three enemies are carried, each parented to its brain's Target. The fourth
            // trigger is destroyed without spawning anything.
            Assert.Equal(3, carried.Length);
            Assert.All(carried, c => Assert.Same(c.GetComponent<AIBrain>().Target, c.transform.parent));
            Assert.False(triggers[3]);
        }

        static BossAIBrain BossPrefab(out List<BossWeaponAIBrain> weapons)
        {
            // Boss with two weapons at local x 0 and 4. Each has a glove one unit below it.
            var boss = Host.Prefab("Boss");
            var brain = boss.AddComponent<BossAIBrain>();
            // With zero minimum and maximum time between attacks, an attack is queued within the
            // first 0.1 s that J18 runs.
            brain.MinTimeBetweenAttacks = brain.MaxTimeBetweenAttacks = 0;
            // J18 sees this 0.5 s DeathDelayTime between the last weapon's death and the boss's
            // health reaching 0.
            brain.DeathDelayTime = 0.5f;
            var sync = boss.AddComponent<CameraPlayerSyncObject>();
            sync.ModelContainer = LevelScene.Child(boss, "Model").transform;
            sync.VerticalOscillationAmplitude = 0;
            // Camera sync starts disabled; J18 expects it enabled once the boss has spawned under
            // the camera controller.
            sync.enabled = false;
            boss.AddComponent<Health>();
            for (int i = 0; i < 2; i++)
            {
                var weapon = LevelScene.Child(boss, "Weapon" + i, i * 4, 0);
                var weaponBrain = weapon.AddComponent<BossWeaponAIBrain>();
                weaponBrain.BossAIBrain = brain;
                weapon.AddComponent<BrirarioBossWeaponHealth>().InitialHealth = 1;
                var glove = LevelScene.Child(weapon, "Glove", 0, -1);
                // The glove carries the tag an attacking melee enemy gets, and J18 beats it with
                // the same held ShootAxis and Interact.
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
                // J18 runs 0.4 s, longer than AttackSelf's 0.3 s travel, before expecting the
                // weapon's single point of health gone.
                self.TravelTime = 0.3f;
                self.AttackObject = glove;
                self.DeflectFeedbacks = LevelScene.Fx(weapon, "Deflect");
                // Each weapon brain lists Idle, InitiateAttack, Attack and AttackSelf, the names
                // J18 asserts against.
                weaponBrain.States.AddRange(new[] { State("Idle", idle), State("InitiateAttack", initiate), State("Attack", attack), State("AttackSelf", self) });
                brain.WeaponBrains.Add(weaponBrain);
            }
            // weapons refers to the boss's own WeaponBrains list, so it reflects later changes to
            // that list.
            weapons = brain.WeaponBrains;
            return brain;
        }

        [Fact]
        public void J18_BossSpawnsAtTheCameraAttacksWhenTheRiderLeavesTheGroundAndDiesAfterItsWeapons()
        {
            GameObject sensor = null;
            // The configure callback adds the platform and boss managers. It also adds a sensor
            // with a 0.3-radius circle that checks collisions against the platform mask.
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
            // Touching the boss trigger spawns the boss as a child of the camera controller, with
            // camera sync enabled.
            Host.Send(trigger.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            var boss = Object.FindObjectOfType<BossAIBrain>();
            Assert.Same(scene.CameraController.transform, boss.transform.parent);
            Assert.True(boss.GetComponent<CameraPlayerSyncObject>().enabled);
            Run(0.1f);
            Assert.True(boss.IsAttackQueued);
            // This first platform exit comes before Air and before the sensor moves onto the
            // board, and it leaves the attack queued.
            Host.Send(sensor, "OnTriggerExit2D", scene.Platform);
            Assert.True(boss.IsAttackQueued);

            Air(scene, 5);
            sensor.transform.position = scene.Board.transform.position;
            Host.Send(sensor, "OnTriggerExit2D", scene.Platform);
            // Once the board is airborne and the sensor sits on it, the same exit puts exactly one
            // weapon into InitiateAttack and clears the queue.
            var weapon = boss.WeaponBrains.Single(w => w.CurrentState.StateName == "InitiateAttack");
            Assert.False(boss.IsAttackQueued);
            // 0.3 s later that weapon is in Attack with its glove's line renderer showing.
            Run(0.3f);
            Assert.Equal("Attack", weapon.CurrentState.StateName);
            var glove = weapon.transform.Find("Glove");
            Assert.True(glove.GetComponent<LineRenderer>().enabled);
            // Touching the glove with ShootAxis and Interact held turns the weapon's attack onto
            // itself.
            Hold("ShootAxis", "Interact", true);
            Run(0.1f);
            Host.Send(scene.Controller.body, "OnTriggerEnter2D", glove.GetComponent<Collider2D>());
            Assert.Equal("AttackSelf", weapon.CurrentState.StateName);
            // After 0.4 s the weapon's health is 0, its brain is disabled and the glove line is
            // hidden.
            Run(0.4f);
            Assert.Equal(0f, weapon.GetComponent<Health>().CurrentHealth);
            Assert.False(weapon.enabled);
            Assert.False(glove.GetComponent<LineRenderer>().enabled);

            // The boss survives losing one weapon.
            Run(1f);
            var bossHealth = boss.GetComponent<Health>();
            Assert.True(bossHealth.CurrentHealth > 0);
            // The remaining enabled weapon is killed directly. A further exit then leaves the boss
            // alive at 0.3 s and dead by 0.7 s, which brackets the 0.5 s DeathDelayTime.
            Object.FindObjectsOfType<BossWeaponAIBrain>().Single(w => w.enabled).GetComponent<Health>().Kill();
            Host.Send(sensor, "OnTriggerExit2D", scene.Platform);
            Run(0.3f);
            Assert.True(bossHealth.CurrentHealth > 0);
            Run(0.4f);
            Assert.Equal(0f, bossHealth.CurrentHealth);
        }
        [Fact]
        public void J17_ShootersFiringTogetherEachLeadTheRiderAndClearTheirAimTargetAfterTheLeadTime()
        {
            var scene = Battle(out _);
            var bullet = Host.Prefab("Bullet");
            bullet.AddComponent<Projectile>();
            // Local builder for a shooter at (x, 10) whose weapon fires bullet and whose shoot
            // action leads the rider by lead seconds. It stays inactive until wired.
            AIBrain Shooter(float x, float lead)
            {
                var shooter = new GameObject("Shooter");
                shooter.SetActive(false);
                shooter.transform.position = new Vector3(x, 10, 0);
                var weapon = LevelScene.Child(shooter, "Weapon");
                weapon.AddComponent<WeaponAim>();
                weapon.AddComponent<ProjectileWeapon>().ProjectilePrefab = bullet;
                shooter.AddComponent<CharacterHandleWeapon>().CurrentWeapon = weapon.GetComponent<Weapon>();
                var shoot = shooter.AddComponent<BrirarioAIActionShoot>();
                shoot.playerLeadTime = lead;
                var brain = shooter.AddComponent<AIBrain>();
                brain.States.Add(State("Shoot", shoot));
                return brain;
            }
            // The shooter at x 20 leads by 1 s and the one at -20 by 2 s; both are activated
            // together.
            var brains = new[] { Shooter(20, 1), Shooter(-20, 2) };
            foreach (var brain in brains) brain.gameObject.SetActive(true);
            // With the board moving at 5 units/s, a 1 s lead puts the first aim target 5 ahead of
            // the board in x. That target is a separate transform rather than the board's own.
            scene.BoardBody.velocity = new Vector2(5, 0);
            Run(2 / 60f);
            var aims = brains.Select(b => b.Target).ToArray();
            Assert.NotEqual(scene.Board.transform, aims[0]);
            Assert.Equal(scene.Board.transform.position.x + 5, aims[0].position.x, 0);
            // Each shooter has fired exactly one projectile, found through its shooterObject.
            var projectiles = Object.FindObjectsOfType<Projectile>();
            Assert.Equal(2, projectiles.Length);
            for (int i = 0; i < 2; i++)
            {
                var shooter = brains[i].gameObject;
                var projectile = projectiles.Single(p => p.shooterObject == shooter);
                Assert.True(projectile.speedManuallySet);
                // Speed is the distance to the aim target times 10 over the lead. For example, a
                // target 30 away with the 2 s lead gives 30 × 10 / 2 = 150.
                Assert.Equal((aims[i].position - shooter.transform.position).magnitude * 10 / (i + 1), projectile.Speed, 2);
                // Direction is taken from the Weapon child's position, not the shooter's origin.
                Assert.Equal((aims[i].position - shooter.transform.Find("Weapon").position).normalized, projectile.Direction);
            }
            var farAim = aims[1].position;
            var farShot = projectiles.Single(p => p.shooterObject == brains[1].gameObject);
            // The first aim target still exists after about 0.9 s and is destroyed by about 1.2 s,
            // which brackets its 1 s lead.
            Run(0.9f);
            Assert.True(aims[0]);
            Run(0.3f);
            Assert.False(aims[0]);
            Run(0.8f);
            // At about 2 s, the far shot's lead time, that shot is within 0.5 of where its aim
            // target stood when it fired.
            Assert.True((farShot.transform.position - farAim).magnitude < 0.5f);
        }

        [Fact]
        public void J17_AProjectileDamagesItselfOnWhatHasNoHealth()
        {
            var scene = Battle(out _);
            var projectile = Object.Instantiate(HomingProjectilePrefab());
            var damage = projectile.GetComponent<BrirarioProjectileDamageOnTouch>();
            // Both the platform and a child ledge on the platform layer match TargetLayerMask but
            // have no Health. Each touch therefore costs the projectile DamageTakenEveryTime (1),
            // and two touches leave it at 8.
            damage.TargetLayerMask = LevelScene.PlatformMask;
            damage.DamageTakenEveryTime = 1;
            var ledge = LevelScene.Child(scene.Platform.gameObject, "Ledge");
            ledge.layer = LevelScene.PlatformLayer;
            Host.Send(projectile, "OnTriggerEnter2D", scene.Platform);
            Host.Send(projectile, "OnTriggerEnter2D", ledge.AddComponent<BoxCollider2D>());
            Assert.Equal(8f, projectile.GetComponent<Health>().CurrentHealth);
        }

        [Fact]
        public void J17_AShellAcceleratesToTheAttackPointAlikeAtEveryFrameRate()
        {
            // The diver at (30, 20) targets an attack point 3 to the right of the board, and
            // FinalAttackPosition is (3, 2).
            var scene = Battle(out _);
            Air(scene, 10);
            var shell = Host.Prefab("Shell");
            shell.AddComponent<Rigidbody2D>().gravityScale = 0;
            var diver = new GameObject("Diver");
            diver.SetActive(false);
            diver.transform.position = new Vector3(30, 20, 0);
            var brain = diver.AddComponent<AIBrain>();
            brain.Target = LevelScene.Child(scene.Board, "AttackPoint", 3, 0).transform;
            var time = diver.AddComponent<AIDecisionTimeInState>();
            // Setting the time-in-state decision to 5 s at both ends keeps the diver in Dive
            // throughout.
            time.AfterTimeMin = time.AfterTimeMax = 5;
            var accelerate = diver.AddComponent<BrirarioAIActionConstantAccelToAttackPoint>();
            accelerate.shellPrefab = shell;
            accelerate.SpriteRenderer = diver.AddComponent<SpriteRenderer>();
            accelerate.AIDecisionTimeInState = time;
            accelerate.FinalAttackPosition = new Vector3(3, 2, 0);
            accelerate.AccelToPointFeedbacks = LevelScene.Fx(diver, "Accelerate");
            brain.States.Add(State("Dive", accelerate));
            diver.SetActive(true);
            Run(1 / 60f);
            // The shell the action spawns is looked up by its "Enemy Shell" name.
            var body = GameObject.Find("Enemy Shell").GetComponent<Rigidbody2D>();
            // Velocity gained over 0.3 s of frames at the given rate: 9 frames at 30 fps or 36 at
            // 120 fps.
            Vector2 Gain(int framesPerSecond)
            {
                var before = body.velocity;
                for (int i = 0; i < framesPerSecond * 0.3f; i++) Host.Frame(1f / framesPerSecond);
                return body.velocity - before;
            }
            var slow = Gain(30);
            var fast = Gain(120);
            // The shell accelerates toward negative x and y. The gains at both rates must match
            // within 10%, which holds only if acceleration is scaled by frame time.
            Assert.True(slow.x < 0 && slow.y < 0);
            Assert.InRange(fast.x / slow.x, 0.9f, 1.1f);
            Assert.InRange(fast.y / slow.y, 0.9f, 1.1f);
        }

        [Fact]
        public void J17_EnemyActionsTimeEveryVisitToTheirStateAfresh()
        {
            // The shooter cycles Wait (0.2 s), PreFire (0.3 s), Fire (0.2 s) and
            // PostAttackMovement (0.3 s), and each action names the next state.
            var scene = Battle(out _);
            var shooter = new GameObject("Shooter");
            shooter.SetActive(false);
            shooter.transform.position = new Vector3(10, 8, 0);
            var brain = shooter.AddComponent<AIBrain>();
            brain.Target = new GameObject("Anchor").transform;
            var wait = shooter.AddComponent<AIActionPreAttackMovement>();
            wait.timeInState = 0.2f;
            wait.TransitionToState = "PreFire";
            var pre = shooter.AddComponent<AIActionPreFireMovement>();
            pre.TimeMoving = 0.3f;
            pre.PositionRelativeToParent = new Vector3(0, 2, 0);
            pre.TransitionToState = "Fire";
            pre.TellSprite = LevelScene.Child(shooter, "Tell");
            pre.TellFeedbacks = LevelScene.Fx(shooter, "TellFeedbacks");
            var fire = shooter.AddComponent<AIActionFireHomingProjectile>();
            fire.projectilePrefab = HomingProjectilePrefab();
            fire.TimeInState = 0.2f;
            fire.FireFeedbacks = LevelScene.Fx(shooter, "Fire");
            var post = shooter.AddComponent<AIActionPostFireMovement>();
            post.TimeMoving = 0.3f;
            post.PositionRelativeToParent = new Vector3(0, 4, 0);
            post.TransitionToState = "Wait";
            brain.States.AddRange(new[] { State("Wait", wait), State("PreFire", pre), State("Fire", fire), State("PostAttackMovement", post) });

            // A flier alternates Approach for 0.5 s and Rest for 0.1 s through time-in-state
            // transitions, heading for (5, 5) from the board.
            var flier = new GameObject("Flier");
            flier.SetActive(false);
            flier.transform.position = new Vector3(30, 10, 0);
            flier.AddComponent<CharacterFly>();
            var flierBrain = flier.AddComponent<AIBrain>();
            var approachTime = flier.AddComponent<AIDecisionTimeInState>();
            approachTime.AfterTimeMin = approachTime.AfterTimeMax = 0.5f;
            var restTime = flier.AddComponent<AIDecisionTimeInState>();
            restTime.AfterTimeMin = restTime.AfterTimeMax = 0.1f;
            var approach = flier.AddComponent<BrirarioAIActionConstantSpeedToAttackPoint>();
            approach.AIDecisionTimeInState = approachTime;
            approach.DestinationPosition = new Vector2(5, 5);
            approach.Feedbacks = LevelScene.Fx(flier, "Approach");
            flierBrain.States.Add(new AIState { StateName = "Approach", Actions = { approach }, Transitions = { new AITransition { Decision = approachTime, TrueState = "Rest" } } });
            flierBrain.States.Add(new AIState { StateName = "Rest", Actions = { flier.AddComponent<AIActionDoNothing>() }, Transitions = { new AITransition { Decision = restTime, TrueState = "Approach" } } });
            Air(scene, 10);
            shooter.SetActive(true);
            flier.SetActive(true);

            var entries = new List<(string, int)>();
            var distances = new List<float>();
            // 126 frames at 1/60 s, about 2.1 s, cover two 1 s shooter cycles and a return to
            // Wait. The loop records each state change with its frame.
            for (int frame = 0; frame < 126; frame++)
            {
                Run(1 / 60f);
                if (entries.Count == 0 || entries[entries.Count - 1].Item1 != brain.CurrentState.StateName) entries.Add((brain.CurrentState.StateName, frame));
                distances.Add((flier.transform.position - (scene.Board.transform.position + new Vector3(5, 5, 0))).magnitude);
            }
            Assert.Equal(new[] { "Wait", "PreFire", "Fire", "PostAttackMovement", "Wait", "PreFire", "Fire", "PostAttackMovement", "Wait" }, entries.Select(e => e.Item1));
            // Each state's length in the second cycle must match the first within one frame. A
            // timer left over from an earlier visit would break this.
            for (int i = 0; i < 4; i++)
                Assert.InRange((entries[i + 5].Item2 - entries[i + 4].Item2) - (entries[i + 1].Item2 - entries[i].Item2), -1, 1);
            // The tell and fire feedbacks play once per visit, so twice in two cycles.
            Assert.Equal(2, pre.TellFeedbacks.PlayCount);
            Assert.Equal(2, fire.FireFeedbacks.PlayCount);
            // The flier never strays 30 or more from its (5, 5) point beside the board.
            Assert.True(distances.Max() < 30);
        }
    }
}
