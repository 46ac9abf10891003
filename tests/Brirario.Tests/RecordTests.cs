/*
 * Follows the save data through a level select scene: seeding on first start, saving a hi-score,
 * lookups with and without the loaded list, deletion, and a deadzone that a newly built level
 * reads.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Brirario.Tests
{
    public class RecordTests : Play
    {
        [Fact]
        public void J13_SavedRecordsAreSeededSavedFoundAndDeleted()
        {
            var game = Records();
            var save = game.DataRepo;
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SaveData.dat")));
            save.LoadGame();
            Assert.Equal(new[] { "Trick Level", "Race Level", "Battle Level" }, save.levelDatas.Select(l => l.displayName));
            Assert.Equal(3599f, game.GetSavedBestTimeForLevel("Race Level"));

            game.SaveHiScore(250);
            // With the list cleared, the lookup must still find 250 for "Trick Level", the name
            // Records gives by default.
            save.levelDatas = null;
            Assert.Equal(250, game.GetSavedHiScoreForLevel("Trick Level"));
            Assert.Contains("savedScore: 250", save.ToString());
            // An unknown name gives a result whose displayName is null rather than a null
            // reference.
            Assert.Null(save.FindByName("No Such Level").displayName);

            save.DeleteData();
            save.LoadGame();
            Assert.Empty(save.levelDatas);
            Assert.Null(save.FindByName("Trick Level").displayName);
            Assert.Contains("level datas count: 0", save.ToString());
            Assert.Equal(0.25f, game.GetMovementDeadzone());

            save.movementDeadzone = 0.6f;
            save.SaveGame();
            var scene = Level();
            Assert.Equal(0.6f, scene.Controller.MovementDeadzone);
            // -0.5 is inside the 0.6 deadzone, so no lunge starts; J02 lunges at -1.
            Input.SetAxis("Horizontal", -0.5f);
            Run(0.2f);
            Assert.False(scene.Controller.IsLunging);
        }
    }
}
