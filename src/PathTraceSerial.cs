/*
 * Keeps recorded paths in a binary file under the persistent data path and mirrors them in
 * brirarioPaths. Reads through FindByName and ToString, and appends through AddPath, reload from
 * disk first, so the list reflects the file and not earlier unsaved edits. Every save rewrites the
 * whole file from the list inside a BrirarioPathData wrapper. Loading passes through a nested
 * binder that admits only the path types. Editor context-menu entries seed, add samples, delete
 * and print the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using MoreMountains.Tools;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

namespace Brirario
{
  [AddComponentMenu("Brirario/Scripts/Utils/Path Trace Serial")]
  public class PathTraceSerial : MonoBehaviour
  {
    [MMReadOnly]
    public List<BrirarioPath> brirarioPaths;
    public string fileName = "PathTrace.dat";
    
    // Start is called before the first frame update
    public void Start()
    {
    }

        public void SavePaths()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            
            // File.Create truncates any existing file, so the full list is rewritten on each save.
            FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, fileName));

            BrirarioPathData data = new BrirarioPathData();
            data.brirarioPaths = brirarioPaths;
            
            formatter.Serialize(stream, data);
            stream.Close();
            Debug.Log("Path data saved!");
        }

        public void LoadPaths()
        {
            if (File.Exists(Path.Combine(Application.persistentDataPath, fileName)))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder is set before Deserialize, so every type name in the file must pass
                // it or loading stops.
                formatter.Binder = new PathDataBinder();
                using FileStream stream = File.Open(Path.Combine(Application.persistentDataPath, fileName), FileMode.Open);
                var data = (BrirarioPathData) formatter.Deserialize(stream);
                // Replaces the in-memory list outright, dropping anything added since the last
                // save.
                brirarioPaths = data.brirarioPaths;
                stream.Close();
                Debug.Log("Game data loaded!");
            }
            else
            {
                // With no file, brirarioPaths keeps whatever it already held, which may be null,
                // so callers that iterate it can throw.
                Debug.LogError("There is no save data");
            }
        }
        
        [ContextMenu("Seed Data")]
        public void ContextMenuSeedData()
        {
            SeedData();
        }

        public void SeedData()
        {
            // Seeding replaces the file, not merges with it: afterwards it holds exactly one
            // sample path.
            DeleteData();
            BinaryFormatter formatter = new BinaryFormatter();
            
            FileStream stream = File.Create(Path.Combine(Application.persistentDataPath, fileName));

            BrirarioPathData data = new BrirarioPathData();
            brirarioPaths = new List<BrirarioPath>();
            BrirarioPath path1 = new BrirarioPath();
            path1.levelDisplayName = "Race Level";
            path1.createdAt = DateTime.Now.ToString();
            path1.points = new List<float[]>();
            path1.points.Add(new float[] {0, 0});
            path1.points.Add(new float[] {1, 1});
            brirarioPaths.Add(path1);
            data.brirarioPaths = brirarioPaths;
            formatter.Serialize(stream, data);
            stream.Close();
            Debug.Log("Game data seeded!");
        }
        
        [ContextMenu("Add Sample Data")]
        public void ContextMenuAddSampleData()
        {
            var points = new List<float[]>();
            points.Add(new float[] {5, -5});
            points.Add(new float[] {20, -20});
            // Goes through AddPath, so the samples are appended to what is on disk and saved at
            // once.
            AddPath("Race Level", points);
        }
        
        public void AddPath(string levelDisplayName, List<float[]> points)
        {
            Debug.Log("Add Path");
            // Reloading first means the append lands on the file's current contents, so the
            // rewrite in SavePaths keeps earlier paths.
            LoadPaths();
            BrirarioPath path = new BrirarioPath();
            path.levelDisplayName = levelDisplayName;
            path.points = points;
            // This text is what GetLatestPathForLevel parses to pick the newest path.
            path.createdAt = DateTime.Now.ToString();
            brirarioPaths.Add(path);
            SavePaths();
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
                Debug.Log("Data reset complete!");
            }
            else
            {
                Debug.Log("No save data to delete.");
            }
        }

        /// <summary>
        /// Matching is exact, case-sensitive string equality; results keep file order and the list
        /// is empty when none match.
        /// </summary>
        public List<BrirarioPath> FindByName(string levelName)
        {
            LoadPaths();
            var retData = new List<BrirarioPath>();
            for (int i = 0; i < brirarioPaths.Count; i++)
            {
                if (brirarioPaths[i].levelDisplayName == levelName)
                {
                    retData.Add(brirarioPaths[i]);
                }
            }

            return retData;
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
            // Reloads so the printout shows what is on disk.
            LoadPaths();
            string retString = "";
            retString += "path datas:\n";
            for (int i = 0; i < brirarioPaths.Count; i++)
            {
                retString += "{\n";
                retString += "  levelDisplayName: " + brirarioPaths[i].levelDisplayName + ",\n";
                retString += "  createdAt: " + brirarioPaths[i].createdAt + ",\n";
                for (int j = 0; j < brirarioPaths[i].points.Count; j++)
                {
                    retString += "  {" + string.Format("{0}, {1}",
                                     brirarioPaths[i].points[j][0],
                                     brirarioPaths[i].points[j][1]) + "}";
                    // Points are joined by a comma and a space, and a newline follows the last
                    // one; two points (0,0) and (1,1) print as "  {0, 0},   {1, 1}" then a
                    // newline, and a path with no points gets no newline before its closing brace.
                    if (j != brirarioPaths[i].points.Count - 1)
                    {
                        retString += ", ";
                    }
                    else
                    {
                        retString += "\n";
                    }

                }
                retString += "}";
                // if not last one, add comma
                if (i != brirarioPaths.Count - 1)
                {
                    retString += ",";
                }

                retString += "\n";
            }

            return retString;
        }

        /// <summary>
        /// Only lets the path save types through when reading the save file.
        /// </summary>
        private sealed class PathDataBinder : SerializationBinder
        {
            /// <summary>
            /// BinaryFormatter writes a List by way of its backing array, so each list type also
            /// needs its array type here: BrirarioPath[] for the path list and float[][] for the
            /// point list.
            /// </summary>
            private static readonly Type[] AllowedTypes =
            {
                typeof(BrirarioPathData),
                typeof(BrirarioPath),
                typeof(BrirarioPath[]),
                typeof(List<BrirarioPath>),
                typeof(List<float[]>),
                typeof(float[][]),
                typeof(float[])
            };

            /// <summary>
            /// Matching is by full type name, or by the type that name resolves to, since a generic
            /// type's full name holds the assembly of its arguments, which differs between runtimes;
            /// the assembly name is ignored.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (var allowed in AllowedTypes)
                {
                    // Type.GetType returns null for a name it can't resolve, so that comparison
                    // simply fails and the scan goes on.
                    if (allowed.FullName == typeName || allowed == Type.GetType(typeName))
                    {
                        return allowed;
                    }
                }

                // Throwing here aborts Deserialize, so LoadPaths fails rather than loading a file
                // with other types.
                throw new SerializationException("Unexpected type in path data: " + typeName);
            }
        }
    }
}
