/*
 * Keeps game settings and per-level records in a binary file, mirrored in the read-only inspector
 * fields. Start writes a default file when none exists but does not load it. LoadGame copies the
 * deadzone and level records from disk into the fields, and SaveGame writes those fields back, so
 * changes must go into the fields before saving. FindByName and ToString reload first. DeleteData
 * removes the file and at once writes one with only the default deadzone, and SeedData builds on
 * that by overwriting it with three default levels.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Serialization;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;

namespace Brirario
{
    [AddComponentMenu("Brirario/Scripts/Utils/Save Serial")]
    public class SaveSerial : MonoBehaviour
    {
        public string fileName = "SaveData.dat";
        /// <summary>
        /// Score, time and the two monster counts are not part of SaveData, so SaveGame and
        /// LoadGame leave these fields untouched.
        /// </summary>
        [MMReadOnly]
        public int score;
        [MMReadOnly]
        public float time;
        [MMReadOnly]
        public int meleeMonsterCount;
        [MMReadOnly]
        public int projectileMonsterCount;
        [MMReadOnly]
        public float movementDeadzone;
        [MMReadOnly]
        public LevelData[] levelDatas;

        // Start is called before the first frame update
        public void Start()
        {
            // Only a missing file triggers seeding; an existing file is left as it is.
            if (!File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
            {
                SeedData();
            }
        }

        public void SaveGame()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            
            // File.Create truncates, so only the deadzone and level records from the fields end up
            // in the file.
            FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, fileName));

            SaveData data = new SaveData();
            data.levelDatas = levelDatas;
            data.movementDeadzone = movementDeadzone;
            
            formatter.Serialize(stream, data);
            stream.Close();
            Debug.Log("Game data saved!");
        }

        public void LoadGame()
        {
            if (File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder must be in place before Deserialize so that only the three save types
                // are resolved.
                formatter.Binder = new SaveDataBinder();
                using FileStream stream = File.Open(Path.Combine(Application.persistentDataPath, fileName), FileMode.Open);
                var data = (SaveData) formatter.Deserialize(stream);
                movementDeadzone = data.movementDeadzone;
                levelDatas = data.levelDatas;
                stream.Close();
                Debug.Log("Game data loaded!");
            }
            else
            {
                // Fields keep their previous values when the file is missing.
                Debug.LogError("There is no save data, try seeding from the BrirarioGameManager context menu!");
            }
        }
        
        [ContextMenu("Delete Data")]
        public void ContextMenuDeleteData()
        {
            DeleteData();
        }

        public void DeleteData()
        {
            if (File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
            {
                File.Delete(Path.Combine(Application.persistentDataPath, fileName));
                // preserve non level data
                SeedNonLevelData();
                Debug.Log("Data reset complete!");
            }
            else
            {
                Debug.Log("No save data to delete.");
            }
        }

        [ContextMenu("Seed Data")]
        public void ContextMenuSeedData()
        {
            SeedData();
        }

        public void SeedData()
        {
            // DeleteData writes a file holding only the deadzone, and the File.Create below
            // truncates that, so seeding ends with just the three default records.
            DeleteData();
            BinaryFormatter formatter = new BinaryFormatter();
            
            FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, fileName));

            SaveData data = new SaveData();
            LevelData traditionalLevelData = new LevelData();
            LevelData raceLevelData = new LevelData();
            LevelData battleLevelData = new LevelData();

            traditionalLevelData.displayName = "Trick Level";
            traditionalLevelData.savedScore = 0;
            
            raceLevelData.displayName = "Race Level";
            // Evaluates to 3599.
            raceLevelData.savedTime = 59 * 60 + 59;
            
            battleLevelData.displayName = "Battle Level";
            battleLevelData.savedKillCount = 0;

            LevelData[] levelDatas = new LevelData[] { traditionalLevelData, raceLevelData, battleLevelData };

            data.levelDatas = levelDatas;
            data.movementDeadzone = .25f;
            
            formatter.Serialize(stream, data);
            stream.Close();
            Debug.Log("Game data seeded!");
        }

        /// <summary>
        /// Reloads from disk, then returns the first record whose name matches exactly; with no
        /// match it returns a new LevelData with a null name and zero values that is not added to
        /// the array.
        /// </summary>
        public LevelData FindByName(string levelName)
        {
            LoadGame();
            for (int i = 0; i < levelDatas.Length; i++)
            {
                if (levelDatas[i].displayName == levelName)
                {
                    return levelDatas[i];
                }
            }

            return new LevelData();
        }
    
        private void SeedNonLevelData()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, fileName));

            SaveData data = new SaveData();
            // No level records are kept, so levelDatas is an empty array until a full seed or save
            // writes them.
            data.levelDatas = new LevelData[0];
            // A fixed 0.25 is written, not the current movementDeadzone field, so deleting resets
            // the deadzone to this value.
            data.movementDeadzone = .25f;
            
            formatter.Serialize(stream, data);
            stream.Close();
            Debug.Log("Non Level Game Data Seeded!");
        }

        [ContextMenu("Print Saved Data")]
        public void ContextMenuPrintSavedData()
        {
            Debug.Log(ToString());
        }

        /// <summary>
        /// Comes out as a nice JSON like format, for easy visual inspection.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reloads first so the printed values come from the file.
            LoadGame();
            string retString = "";
            retString += string.Format("movementDeadzone: {0},\n", movementDeadzone);
            retString += string.Format("level datas count: {0},\n", levelDatas.Length);
            retString += "level datas:\n";
            for (int i = 0; i < levelDatas.Length; i++)
            {
                retString += "{\n";
                retString += "  displayName: " + levelDatas[i].displayName + ",\n";
                retString += string.Format("  savedScore: {0},\n", levelDatas[i].savedScore);
                retString += string.Format("  savedTime: {0},\n", levelDatas[i].savedTime);
                retString += string.Format("  savedKillCount: {0},\n", levelDatas[i].savedKillCount);
                retString += "}";
                // if not last one, add comma
                if (i != levelDatas.Length - 1)
                {
                    retString += ",";
                }
                retString += "\n";
            }

            return retString;
        }

        /// <summary>
        /// Only lets the save data types through when reading the save file.
        /// </summary>
        private sealed class SaveDataBinder : SerializationBinder
        {
            /// <summary>
            /// The level records are written as an array field, so the array type must be allowed
            /// alongside its element type.
            /// </summary>
            private static readonly Type[] AllowedTypes =
            {
                typeof(SaveData),
                typeof(LevelData),
                typeof(LevelData[])
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (var allowed in AllowedTypes)
                {
                    // Only an exact full-name match passes; none of these types is generic, so the
                    // name holds no argument assemblies.
                    if (allowed.FullName == typeName)
                    {
                        return allowed;
                    }
                }

                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
        }
    }
}
