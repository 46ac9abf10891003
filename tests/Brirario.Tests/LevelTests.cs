/*
 * Level-wide flow: completion splashes that compare and save best time, high score and kills,
 * level selection and loading, platform pooling, tutorial hints, warping and checkpoint cycling,
 * and lives with respawn and game over. Splash puts a splash object under the GUI, fills its Text
 * fields and hands it to the GUI manager. RideToFinish moves the board to x 80 and runs 0.1 s.
 * Recorders collect the events fired after they are created.
 */
using System.Linq;
using Brirario.Example;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Conditions = MoreMountains.CorgiEngine.CharacterStates.CharacterConditions;
using LevelTypes = Brirario.BrirarioLevelManager.LevelTypes;

namespace Brirario.Tests
{
    public class LevelTests : Play
    {
        /// <summary>
        /// The splash starts inactive. Its Text fields are paired with labels A, B and C in the
        /// order GetFields returns them, and the returned labels are what the assertions read.
        /// </summary>
        static Text[] Splash<T>(LevelScene scene, string name) where T : MonoBehaviour
        {
            var splash = LevelScene.Child(scene.Gui.gameObject, name);
            splash.SetActive(false);
            splash.AddComponent<T>();
            var texts = new[] { LevelScene.Label(splash, "A"), LevelScene.Label(splash, "B"), LevelScene.Label(splash, "C") };
            typeof(T).GetFields().Where(f => f.FieldType == typeof(Text)).Select((f, i) => (f, i)).ToList()
                .ForEach(p => p.f.SetValue(splash.GetComponent<T>(), texts[p.i]));
            // The GUI manager field with the same name as the splash receives it, so name must
            // match one of that manager's fields.
            typeof(BrirarioGUIManager).GetField(name).SetValue(scene.Gui, splash);
            return texts;
        }

        static void RideToFinish(LevelScene scene)
        {
            // Placing the board at (80, 0.25) and running 0.1 s ends the level.
            scene.Board.transform.position = new Vector3(80, 0.25f, 0);
            Run(0.1f);
        }

        [Fact]
        public void J12_RaceAndBattleLevelsCompareAndSaveTheirRecords()
        {
            Text[] race = null;
            var scene = Level(LevelTypes.Race, "Race Level", configure: (s, _) => race = Splash<RaceLevelCompleteSplash>(s, "RaceLevelCompleteSplash"));
            RideToFinish(scene);
            float time = GameObject.Find("Clock").GetComponent<Clock>().TotalLevelPlaytime;
            // The race finish time is about 4.3 s, and it becomes the saved best.
            Assert.InRange(time, 4.2f, 4.4f);
            Assert.Equal(time, scene.GameManager.GetSavedBestTime());
            // The splash shows the time as mm:ss.f, the beat message, and 59:59.0 as the previous
            // best.
            Assert.Equal(new[] { System.TimeSpan.FromSeconds(time).ToString("mm\\:ss\\.f"), "You beat the best time!", "59:59.0" }, race.Select(t => t.text));
            // A second race level with no record of its own also shows the beat message.
            scene = Level(LevelTypes.Race, "Night Race", configure: (s, _) => race = Splash<RaceLevelCompleteSplash>(s, "RaceLevelCompleteSplash"));
            RideToFinish(scene);
            Assert.Equal("You beat the best time!", race[1].text);

            Text[] battle = null;
            scene = Level(LevelTypes.Battle, "Battle Level", configure: (s, _) => battle = Splash<BattleLevelCompleteSplash>(s, "BattleLevelCompleteSplash"));
            // With 3 kills saved, one melee and one projectile kill give 2 at the finish. That
            // does not beat the record, so 3 stays saved and time stops.
            scene.GameManager.SaveTotalKills(3);
            MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.KillEnemy, EnemyEvent.EnemyTypes.Melee));
            MMEventManager.TriggerEvent(new EnemyEvent(EnemyEvent.EnemyEventTypes.KillEnemy, EnemyEvent.EnemyTypes.Projectile));
            RideToFinish(scene);
            Assert.Equal(new[] { "2", "Sorry, try to beat the most kills:", "3" }, battle.Select(t => t.text));
            Assert.Equal(3, scene.GameManager.GetTotalKillsForLevel("Battle Level"));
            Assert.Equal(0f, Time.timeScale);
        }

        [Fact]
        public void J12_ATiedScoreKeepsTheRecordAndABossLevelJustFreezes()
        {
            var scene = Level();
            // A score equal to the saved 150 does not beat it: the splash shows the sorry message
            // and 150 stays saved.
            scene.GameManager.SaveHiScore(150);
            Trick("nosegrab", 150);
            WriteScore();
            RideToFinish(scene);
            Assert.Equal("Sorry, try to beat the high score:", scene.TrickSplash.ScoreStatusMessage.text);
            Assert.Equal("150", scene.TrickSplash.PreviousHighScore.text);
            Assert.Equal(150, scene.GameManager.GetSavedHiScore());

            // Finishing a boss level only pauses: time scale 0, game paused and the rider's
            // condition Paused.
            scene = Level(LevelTypes.Boss, "Boss Level");
            RideToFinish(scene);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(scene.GameManager.Paused);
            Assert.Equal(Conditions.Paused, scene.Rider.ConditionState.CurrentState);
        }

        [Fact]
        public void J14_LevelSelectShowsRecordsAndLoadsTheChosenLevel()
        {
            var game = Records("Race Level");
            game.SaveBestTime(75.5f);
            // DisplayName is switched before each save, and the select labels then show each
            // record against its own level.
            BrirarioLevelManager.Instance.DisplayName = "Trick Level";
            game.SaveHiScore(320);
            BrirarioLevelManager.Instance.DisplayName = "Battle Level";
            game.SaveTotalKills(7);
            // Makes a label with a Text and then adds the record component that fills it.
            Text Show<T>() where T : MonoBehaviour
            {
                var label = new GameObject(typeof(T).Name);
                var text = label.AddComponent<Text>();
                label.AddComponent<T>();
                return text;
            }
            var texts = new[] { Show<LevelSelectBestTime>(), Show<LevelSelectHiScore>(), Show<LevelSelectMostTotalKills>() };
            Run(1 / 60f);
            // 75.5 s is shown as 01:15.5.
            Assert.Equal(new[] { "Best Time: 01:15.5", "Hi Score: 320", "Most Total Kills: 7" }, texts.Select(t => t.text));

            var engine = new Recorder<CorgiEngineEvent>();
            var saves = new Recorder<MMGameEvent>();
            var fades = new Recorder<MMFadeInEvent>();
            // Going to a level from a paused game fires one LevelEnd, one Save game event and one
            // fade-in.
            game.Pause();
            var selector = new GameObject("Selector").AddComponent<BrirarioLevelSelector>();
            selector.LevelName = "Race Level";
            selector.GoToLevel();
            Assert.Equal(CorgiEngineEventTypes.LevelEnd, engine.Events.Single().EventType);
            Assert.Equal("Save", saves.Events.Single().EventName);
            Assert.Single(fades.Events);
            Run(0.5f);
            // The scene named "Scene" is active at 0.5 s and the chosen level by 1.1 s. By then
            // the game is unpaused at time scale 1 and the old game manager is destroyed.
            Assert.Equal("Scene", SceneManager.GetActiveScene().name);
            Run(0.6f);
            Assert.Equal("Race Level", SceneManager.GetActiveScene().name);
            Assert.Contains(engine.Events, e => e.EventType == CorgiEngineEventTypes.UnPause);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(game);

            // With LevelName left unset, both GoToLevel and RestartLevel end on StartScreen.
            Records();
            new GameObject("Selector").AddComponent<BrirarioLevelSelector>().GoToLevel();
            Run(1.1f);
            Assert.Equal("StartScreen", SceneManager.GetActiveScene().name);
            Records();
            new GameObject("Selector").AddComponent<BrirarioLevelSelector>().RestartLevel();
            Run(1.1f);
            Assert.Equal("StartScreen", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void J19_PlatformPlacedOnceBoundsMovedAndReturnedByTheDespawnTrigger()
        {
            PlatformSpawnTrigger trigger = null;
            SpawnablePlatform first = null, second = null;
            PlatformDespawnTrigger despawn = null;
            var scene = Level(LevelTypes.Boss, "Boss Level", configure: (s, level) =>
            {
                // The spawn trigger is at x 60 and its spawn point 100 further on, at x 160.
                trigger = LevelScene.Child(new GameObject("Spawner"), "SpawnTrigger", 60, 0).AddComponent<PlatformSpawnTrigger>();
                trigger.platformSpawnPoint = LevelScene.Child(trigger.gameObject, "SpawnPoint", 100, 0).transform;
                SpawnablePlatform Pooled(string name, float x)
                {
                    var platform = new GameObject(name);
                    platform.transform.position = new Vector3(x, -100, 0);
                    despawn = LevelScene.Child(platform, "Despawn").AddComponent<PlatformDespawnTrigger>();
                    despawn.CorrespondingSpawnTrigger = trigger;
                    return platform.AddComponent<SpawnablePlatform>();
                }
                second = Pooled("Second", 600);
                first = Pooled("First", 500);
                // Second is pooled before first but listed after it, and first is the one expected
                // to be placed.
                level.AddComponent<PlatformSpawnManager>()._spawnablePlatforms = new[] { first, second };
            });
            // Two touches a frame apart place only one platform and leave the trigger marked as
            // triggered.
            Host.Send(trigger.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Run(1 / 60f);
            Host.Send(trigger.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Assert.Equal(new Vector3(160, 0, 0), first.transform.position);
            Assert.True(first.IsActive && !second.IsActive && trigger.HasBeenTriggered);
            // The level manager moves to the trigger and gets a 400 by 200 box on the NoCollision
            // layer.
            Assert.Equal(trigger.transform.position, scene.LevelManager.transform.position);
            Assert.Equal(new Vector3(400, 200, 0), scene.LevelManager.GetComponent<BoxCollider>().size);
            Assert.Equal(LayerMask.NameToLayer("NoCollision"), scene.LevelManager.gameObject.layer);

            // First's despawn trigger sends it back to its pooled position (500, -100) and re-arms
            // the spawn trigger.
            Host.Send(first.transform.Find("Despawn").gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Assert.Equal(new Vector3(500, -100, 0), first.transform.position);
            Assert.False(first.IsActive || trigger.HasBeenTriggered);
        }

        [Fact]
        public void J24_EachTutorialPointShowsTheNextHintOnce()
        {
            var scene = Level();
            scene.Texts.TutorialTexts.AddRange(new[] { "Lean to ride", "Hold to jump" });
            new GameObject("Tutorial").AddComponent<TutorialEventManager>().UITextManager = scene.Texts;
            // Three points but only two hint texts.
            var points = Enumerable.Range(0, 3).Select(i => new GameObject("Point" + i).AddComponent<TutorialPoint>().gameObject).ToArray();
            Host.Send(points[0], "OnTriggerEnter2D", scene.BoardCollider);
            // A repeat touch of the same point does not advance the hint.
            Host.Send(points[0], "OnTriggerEnter2D", scene.BoardCollider);
            Assert.Equal("Lean to ride", scene.Texts.TutorialText.text);
            Host.Send(points[1], "OnTriggerEnter2D", scene.BoardCollider);
            Assert.Equal("Hold to jump", scene.Texts.TutorialText.text);
            Host.Send(points[2], "OnTriggerEnter2D", scene.BoardCollider);
            // The third point, past the two texts, clears the hint.
            Assert.Equal("", scene.Texts.TutorialText.text);
        }

        [Fact]
        public void J25_RightClickWarpsToTheMouseAndSwimCyclesCheckpoints()
        {
            var scene = Level(configure: (s, _) =>
            {
                // The warp component goes on the player prefab before the level spawns the player.
                // A second checkpoint stands at x 30.
                s.LevelManager.BrirarioPlayerPrefabs[0].gameObject.AddComponent<BrirarioWarp>();
                new GameObject("Second CheckPoint").AddComponent<CheckPoint>().transform.position = new Vector3(30, 0, 0);
            });
            // With the camera at (10, 5) and the mouse at screen centre, the right-click target is
            // (10, 5). The rider and board both land at (10, 1), 4 below it.
            Camera.main.transform.position = new Vector3(10, 5, -10);
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Input.SetKey("mouse 1", true);
            Run(2 / 60f);
            Input.SetKey("mouse 1", false);
            Assert.Equal(new Vector3(10, 5, 0), scene.Rider.transform.position + new Vector3(0, 4, 0));
            Assert.Equal(new Vector3(10, 1, 0), scene.Board.transform.position);
            Run(2 / 60f);
            Assert.True(scene.Board.activeSelf);

            // Each Swim press moves to the next checkpoint, wrapping from the one at x 30 back to
            // the one at x 2.
            float[] visited = new float[3];
            for (int i = 0; i < 3; i++)
            {
                Press("Swim");
                visited[i] = scene.Board.transform.position.x;
            }
            Assert.Equal(new[] { 2f, 30f, 2f }, visited);
        }

        [Fact]
        public void J26_DeathLosesALifeRespawnsAtTheCheckpointAndEndsTheGameAtZero()
        {
            var scene = Level(configure: (s, _) =>
            {
                // Two lives and a named game-over scene.
                s.GameManager.MaximumLives = 2;
                s.GameManager.GameOverScene = "Game Over";
            });
            var points = new Recorder<CorgiEnginePointsEvent>();
            var engine = new Recorder<CorgiEngineEvent>();
            var health = scene.Rider.GetComponent<Health>();
            scene.Rider.transform.position = new Vector3(50, 0, 0);
            // The first death costs a life, leaving 1. The rider stays at x 50 through 1.9 s.
            scene.LevelManager.KillPlayer(scene.Rider);
            Assert.Equal(0f, health.CurrentHealth);
            Assert.Equal(Conditions.Dead, scene.Rider.ConditionState.CurrentState);
            Assert.Equal(1, scene.GameManager.CurrentLives);
            // By 2.1 s the rider is back at the current checkpoint with full health and frozen.
            // Points are set to 0, and the engine events are PlayerDeath then Respawn.
            Run(1.9f);
            Assert.Equal(50f, scene.Rider.transform.position.x);
            Run(0.2f);
            Assert.Equal(scene.LevelManager.CurrentCheckPoint.transform.position, scene.Rider.transform.position);
            Assert.Equal(health.MaximumHealth, health.CurrentHealth);
            Assert.Equal(Conditions.Frozen, scene.Rider.ConditionState.CurrentState);
            Assert.Equal((PointsMethods.Set, 0), (points.Events.Single().PointsMethod, points.Events.Single().Points));
            Assert.Equal(new[] { CorgiEngineEventTypes.PlayerDeath, CorgiEngineEventTypes.Respawn }, engine.Events.Select(e => e.EventType));

            // The second death reaches 0 lives, fires GameOver and has loaded the "Game Over"
            // scene with no further time run.
            scene.LevelManager.KillPlayer(scene.Rider);
            Assert.Equal(0, scene.GameManager.CurrentLives);
            Assert.Contains(engine.Events, e => e.EventType == CorgiEngineEventTypes.GameOver);
            Assert.Equal("Game Over", SceneManager.GetActiveScene().name);
        }
    }
}
