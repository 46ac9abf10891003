/*
 * Tests for the main menu, the cutscene controllers, path recording, random tiles and the demo
 * balls, each driven through Play's Run, which advances whole 1/60 s frames. Scenes are assembled
 * in code: components are added to inactive objects and configured before activation, and input is
 * set through Input.SetKey before frames run. Cutscene builds the cutscene root that both J16
 * tests use and hands back its text controller, from which the first J16 test reaches the other
 * controllers. The J21 test builds two levels in a row so that the points saved on quit in the
 * first are read back by the second.
 */
using System.IO;
using System.Linq;
using Brirario.Example;
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;
using ZennoTia;

namespace Brirario.Tests
{
    public class MiscTests : Play
    {
        [Fact]
        public void J15_MainMenuQuitsOnEscapeAndStartsTheIntroOnPause()
        {
            // Records builds the game managers with a level manager named "Main Menu"; the menu's
            // own input manager and menu are added after it.
            var game = Records("Main Menu");
            new GameObject("InputManager").AddComponent<InputManager>();
            new GameObject("MainMenu").AddComponent<MainMenu>();
            Input.SetKey("escape", true);
            // Escape is held for five frames; the next assertion expects this to have stored
            // exactly one path record under the level name, the save on quit that J21 also relies
            // on.
            Run(5 / 60f);
            Input.SetKey("escape", false);
            Assert.Single(game.GetComponent<PathTraceSerial>().FindByName("Main Menu"));
            Input.SetKey("Pause", true);
            Run(1 / 60f);
            Assert.Equal("Intro 1", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Adds a T to the object LevelScene.Child gives for root and name, so each cutscene part
        /// sits on its own named object under the root.
        /// </summary>
        static T Item<T>(GameObject root, string name) where T : Component => LevelScene.Child(root, name).AddComponent<T>();

        static CutsceneTextController Cutscene(float maxDuration)
        {
            new GameObject("InputManager").AddComponent<InputManager>();
            // The root stays inactive while its controllers are configured, so none of them wakes
            // before every field below is set; SetActive(true) at the end starts them together.
            var root = new GameObject("Cutscene");
            root.SetActive(false);
            // Kept across scene loads, so the controller is still alive after it loads Level
            // Select, which lets the skip test show that a second press does nothing.
            Object.DontDestroyOnLoad(root);
            var controller = root.AddComponent<BrirarioCutsceneController>();
            controller.SceneToLoad = "Level Select";
            controller.maxSceneDuration = maxDuration;
            var text = root.AddComponent<CutsceneTextController>();
            text.textMeshContainer = Item<TextMeshProUGUI>(root, "Text").gameObject;
            // Each item's first entry is shown for 2 s, its second for 1 s.
            var times = new[] { 2f, 1f };
            text.CutsceneMessages = new[] { "Once", "upon" }.Select((m, i) => { var c = Item<CutsceneMessage>(root, m); c.Message = m; c.DisplayTime = times[i]; return c; }).ToArray();
            var image = root.AddComponent<CutsceneBackgroundImageController>();
            image.BackgroundImage = Item<SpriteRenderer>(root, "Background").gameObject;
            // Both pictures grow from scale 1 to (2, 2, 1); J16 checks for a scale between 1.1 and
            // 1.9 partway through the first.
            image.CutsceneImages = times.Select((time, i) =>
            {
                var picture = Item<CutsceneImage>(root, "Picture" + i);
                picture.Sprite = new Sprite();
                picture.DisplayTime = time;
                picture.StartingScale = Vector3.one;
                picture.TargetScale = new Vector3(2, 2, 1);
                return picture;
            }).ToArray();
            var music = root.AddComponent<CutsceneMusicController>();
            music.audioSource = Item<AudioSource>(root, "Audio").gameObject;
            // Song durations follow the same times, so text, pictures and music all switch to
            // their second entry at the same moment.
            music.CutsceneMusics = times.Select((time, i) =>
            {
                var song = Item<CutsceneMusic>(root, "Song" + i);
                song.AudioClip = new AudioClip();
                song.Duration = time;
                return song;
            }).ToArray();
            // Every item controller on the root gets 0.5 s fades in and out; the J16 timings
            // depend on these values.
            foreach (var item in root.GetComponents<CutsceneItemController>()) item.fadeInTime = item.fadeOutTime = 0.5f;
            root.SetActive(true);
            return text;
        }

        [Fact]
        public void J16_CutsceneFadesAndSwapsItsItemsAndSkipLoadsTheNextSceneOnce()
        {
            // A 30 s limit keeps the time limit out of the way, so only the skip ends this
            // cutscene.
            var text = Cutscene(30);
            var root = text.gameObject;
            var label = text.textMeshContainer.GetComponent<TextMeshProUGUI>();
            var images = root.GetComponent<CutsceneBackgroundImageController>();
            var background = images.BackgroundImage.GetComponent<SpriteRenderer>();
            var music = root.GetComponent<CutsceneMusicController>();
            var audio = music.audioSource.GetComponent<AudioSource>();
            // Text alpha, background alpha and music volume, which the fades move together.
            float[] Shown() => new[] { label.color.a, background.color.a, audio.volume };
            // At 1.25 s (75 frames) the first item is expected mid fade-in, with all three values
            // between 0.3 and 0.7.
            Run(1.25f);
            Assert.All(root.GetComponents<CutsceneItemController>(), i => Assert.Equal(5.5f, i.PlaybackDuration));
            Assert.Equal("Once", label.text);
            Assert.All(Shown(), shown => Assert.InRange(shown, 0.3f, 0.7f));
            Assert.True(audio.isPlaying);
            Assert.Same(images.CutsceneImages[0].Sprite, background.sprite);
            // At 2.25 s the first picture is partway through its growth.
            Run(1f);
            Assert.InRange(background.transform.localScale.x, 1.1f, 1.9f);
            // At 3.25 s all three are fully shown and the first message is still up.
            Run(1f);
            Assert.All(Shown(), shown => Assert.True(shown >= 0.99f));
            Assert.Equal("Once", label.text);
            // At 3.75 s the first item is fading out but has not yet been swapped.
            Run(0.5f);
            Assert.All(Shown(), shown => Assert.InRange(shown, 0.1f, 0.9f));
            Assert.Equal("Once", label.text);
            // At 4.25 s text, sprite and clip have all moved to the second entry.
            Run(0.5f);
            Assert.Equal("upon", label.text);
            Assert.Same(images.CutsceneImages[1].Sprite, background.sprite);
            Assert.Same(music.CutsceneMusics[1].AudioClip, audio.clip);

            // Holding Pause for two frames skips straight to SceneToLoad.
            Input.SetKey("Pause", true);
            Run(2 / 60f);
            Assert.Equal("Level Select", SceneManager.GetActiveScene().name);
            // Loading another scene by hand, then releasing and pressing Pause again, shows the
            // skip loads only once: the scene stays "Elsewhere" although the cutscene root
            // survived the load.
            SceneManager.LoadScene("Elsewhere");
            Input.SetKey("Pause", false);
            Run(2 / 60f);
            Input.SetKey("Pause", true);
            Run(2 / 60f);
            Assert.Equal("Elsewhere", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void J16_CutsceneLoadsTheNextSceneAtItsTimeLimit()
        {
            // With a 3 s limit, 2.8 s (168 frames) still leaves the starting scene active, and 3 s
            // (180 frames) loads Level Select.
            Cutscene(3);
            Run(2.8f);
            Assert.Equal("Scene", SceneManager.GetActiveScene().name);
            Run(0.2f);
            Assert.Equal("Level Select", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void J21_PathPointsAreRecordedSavedOnQuitAndShownOnTheNextStart()
        {
            // The player prefab gets a path recorder that drops a point every 30 frames, so one
            // second of 60 frames is expected to leave two points.
            LevelScene.Build(configure: (s, _) => s.LevelManager.BrirarioPlayerPrefabs[0].gameObject.AddComponent<BrirarioCreatePath>().FrameInterval = 30);
            Run(1f);
            // Skip(1) drops the container's own Transform, which GetComponentsInChildren returns
            // first.
            var points = GameObject.Find("PathContainer").GetComponentsInChildren<Transform>().Skip(1).ToArray();
            Assert.Equal(2, points.Length);
            Assert.All(points, p => Assert.Equal("NewPoint(Clone)", p.name));
            // Quitting is what saves the recorded points; the second build reads them back.
            Application.Quit();

            // Built without the recorder, so the points found after one frame come only from the
            // previous run and must sit at the same positions.
            var scene = LevelScene.Build();
            Run(1 / 60f);
            var shown = GameObject.Find("PathContainer").GetComponentsInChildren<Transform>().Skip(1).ToArray();
            Assert.Equal(points.Select(p => p.position), shown.Select(p => p.position));
            Assert.All(shown, p => Assert.Equal("PreviousPoint(Clone)", p.name));

            var paths = scene.GameManager.GetComponent<PathTraceSerial>();
            // Seeded and sample records together give two entries for Race Level and none for
            // Trick Level; ToString is expected to list points as "{x, y}".
            paths.SeedData();
            paths.ContextMenuAddSampleData();
            Assert.Equal(2, paths.FindByName("Race Level").Count);
            Assert.Empty(paths.FindByName("Trick Level"));
            Assert.Contains("{20, -20}", paths.ToString());
            // DeleteData removes the save file under persistentDataPath, which Play points at a
            // temporary folder.
            paths.DeleteData();
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, paths.fileName)));
        }

        [Fact]
        public void J28_ATileCellAlwaysGetsTheSameSprite()
        {
            // Three distinct sprites let the test see both that one cell is stable and that
            // different cells differ.
            var tile = new RandomTile { m_Sprites = new[] { new Sprite(), new Sprite(), new Sprite() } };
            Sprite At(int x, int y)
            {
                var data = new TileData();
                // A null tilemap is passed, so the sprite chosen can depend only on the tile and
                // the position.
                tile.GetTileData(new Vector3Int(x, y, 0), null, ref data);
                return data.sprite;
            }
            Assert.Same(At(3, 7), At(3, 7));
            // Ten cells along y = 7 must not all get the same sprite.
            Assert.True(Enumerable.Range(0, 10).Select(x => At(x, 7)).Distinct().Count() > 1);
            // With no random sprites left, the tile's own sprite is expected for any cell.
            tile.m_Sprites = new Sprite[0];
            tile.sprite = new Sprite();
            Assert.Same(tile.sprite, At(3, 7));
        }

        [Fact]
        public void J29_DemoBallPlaysItsDeathFeedbackAndHidesAfterItsLifespan()
        {
            var ball = new GameObject("Ball");
            // Inactive while LifeSpan and DeathFeedback are set, so both are in place when the
            // ball is activated.
            ball.SetActive(false);
            var demo = ball.AddComponent<DemoBall>();
            demo.LifeSpan = 1f;
            demo.DeathFeedback = new GameObject("Death").AddComponent<MMFeedbacks>();
            ball.SetActive(true);
            // At 0.9 s (54 frames) the ball is still shown and no feedback has played; by 1.1 s,
            // past its 1 s lifespan, it is hidden after exactly one play.
            Run(0.9f);
            Assert.True(ball.activeSelf);
            Assert.Equal(0, demo.DeathFeedback.PlayCount);
            Run(0.2f);
            Assert.False(ball.activeSelf);
            Assert.Equal(1, demo.DeathFeedback.PlayCount);

            var ghost = new GameObject("Ghost").AddComponent<DemoGhost>();
            // Ending the ghost's animation is expected to deactivate its object.
            ghost.OnAnimationEnd();
            Assert.False(ghost.gameObject.activeSelf);
        }
    }
}
