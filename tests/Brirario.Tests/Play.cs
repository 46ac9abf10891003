// Test helpers: a fresh scene with its saved data in a temporary folder, and frames at 60 a second.
using System;
using System.IO;
using Brirario.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brirario.Tests
{
    public abstract class Play : IDisposable
    {
        readonly string _folder = Directory.CreateTempSubdirectory("brirario-test-").FullName;

        protected Play()
        {
            // The game's files go in a data folder inside the temporary one.
            Application.persistentDataPath = Path.Combine(_folder, "data");
            Host.Reset();
        }

        /// <summary>Fails the test when the game's code threw during its frames.</summary>
        public void Dispose()
        {
            Directory.Delete(_folder, true);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>Runs frames of 1/60 s for the given real seconds.</summary>
        protected static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++) Host.Frame(1f / 60f);
        }

        /// <summary>A level built by the example, started and past its countdown when ready is set.</summary>
        protected static LevelScene Level(BrirarioLevelManager.LevelTypes type = BrirarioLevelManager.LevelTypes.Trick,
            string name = "Trick Level", bool ready = true, Action<LevelScene, GameObject> configure = null)
        {
            var scene = LevelScene.Build(type, name, 80f, configure);
            if (ready) Run(4.2f);
            return scene;
        }

        /// <summary>A battle level whose enemy carrier holds three slots, placed from a camera of size 10.</summary>
        protected static LevelScene Battle(out EnemyCarrier carrier)
        {
            EnemyCarrier made = null;
            var scene = Level(BrirarioLevelManager.LevelTypes.Battle, "Battle Level", configure: (s, _) =>
            {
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

        /// <summary>Lifts the board off the platform and holds it there, out of gravity's reach.</summary>
        protected static void Air(LevelScene scene, float height)
        {
            scene.Board.transform.position = new Vector3(scene.Board.transform.position.x, height, 0);
            scene.BoardBody.gravityScale = 0;
            scene.BoardBody.velocity = Vector2.zero;
            Run(0.05f);
        }

        /// <summary>Raises a trick score as the game's tricks do.</summary>
        protected static void Trick(string name, float points, bool first = true) =>
            MoreMountains.Tools.MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, name, points, first));

        /// <summary>Commits the combo, as a safe landing does.</summary>
        protected static void WriteScore() =>
            MoreMountains.Tools.MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.WriteScore));

        /// <summary>Presses a button for two frames and lets it go for two.</summary>
        protected static void Press(string button)
        {
            Input.SetKey(button, true);
            Run(2 / 60f);
            Input.SetKey(button, false);
            Run(2 / 60f);
        }

        /// <summary>A level select scene: the game managers and a level manager of the given name.</summary>
        protected static BrirarioGameManager Records(string name = "Trick Level")
        {
            var managers = new GameObject("GameManagers");
            managers.SetActive(false);
            managers.AddComponent<SaveSerial>();
            managers.AddComponent<PathTraceSerial>();
            managers.AddComponent<PathTraceManager>();
            var game = managers.AddComponent<BrirarioGameManager>();
            var level = new GameObject("LevelManager");
            level.SetActive(false);
            var levelManager = level.AddComponent<BrirarioLevelManager>();
            levelManager.LevelType = BrirarioLevelManager.LevelTypes.LevelSelect;
            levelManager.DisplayName = name;
            managers.SetActive(true);
            level.SetActive(true);
            Host.Frame(1f / 60f);
            return game;
        }
    }

    /// <summary>Keeps the events of one type that reach it while it listens.</summary>
    public sealed class Recorder<T> : MoreMountains.Tools.MMEventListener<T> where T : struct
    {
        public readonly System.Collections.Generic.List<T> Events = new System.Collections.Generic.List<T>();
        public Recorder() => MoreMountains.Tools.MMEventManager.AddListener(this);
        public void OnMMEvent(T e) => Events.Add(e);
    }
}
