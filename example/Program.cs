// The example: does the engine's part for a trick level. It builds the scene in code, plays it with
// scripted input for twenty game seconds at 60 frames a second, and prints what the screen shows.
// Usage: dotnet run --project example [folder for the saved data]
using System;
using System.IO;
using UnityEngine;

namespace Brirario.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("brirario-").FullName;
            Directory.CreateDirectory(folder);
            // The game's files go in a data folder inside the given one.
            Application.persistentDataPath = Path.Combine(folder, "data");
            var scene = LevelScene.Build();
            Console.WriteLine($"Saved data in {folder}");

            const int fps = 60;
            for (int frame = 1; frame <= 20 * fps; frame++)
            {
                Script(frame / (float)fps);
                Host.Frame(1f / fps);
                if (frame % fps == 0) Print(scene, frame / fps);
            }

            var splash = scene.TrickSplash;
            Console.WriteLine($"Result splash: score {splash.CompletedLevelScore.text} | {splash.ScoreStatusMessage.text} {splash.PreviousHighScore.text}");
            Console.WriteLine($"Saved hi score for {scene.LevelManager.DisplayName}: {scene.GameManager.GetSavedHiScore()}");
        }

        /// <summary>Brake to allow a lunge, lunge and ride right, charge a jump, hold a nosegrab in the air, land, boost, ride to the finish.</summary>
        static void Script(float t)
        {
            float horizontal = t >= 5.0f && t < 5.1f ? -1f : (t >= 5.6f && t < 9.4f) || t >= 11.6f ? 1f : 0f;
            Input.SetAxis("Horizontal", horizontal);
            Input.SetKey("Jump", t >= 9.4f && t < 9.9f);
            bool nosegrab = t >= 9.95f && t < 10.7f;
            Input.SetAxis("ShootAxis", nosegrab ? 1f : 0f);
            Input.SetKey("Interact", nosegrab);
            Input.SetAxis("SecondaryShootAxis", t >= 13f && t < 15f ? 1f : 0f);
        }

        static void Print(LevelScene scene, int second)
        {
            var texts = scene.Texts;
            string countdown = $"{scene.Countdown.StatusMessage.text} {scene.Countdown.Countdown.text}".Trim();
            Console.WriteLine($"{second,2}s | countdown: {countdown,-14} | score: {texts.CommittedScoreText.text,-5} | combo: {texts.CurrentComboScoreText.text,-4} {texts.CurrentComboMultiplierText.text,-3} {texts.CurrentComboTrickNamesText.text,-10} | boost: {scene.BoostBar.BarProgress:P0}");
        }
    }
}
