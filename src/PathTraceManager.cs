/*
 * Shows the most recent saved path for the current level and records a new one during play. Start
 * fetches the PathTraceSerial on the same object and looks up paths named after the level
 * manager's display name. It keeps the newest of them and spawns a previous-point marker under
 * PathContainer for each of its points. AddPoint spawns a new-point marker and collects its
 * coordinates, and SavePath hands them all to the serial store as one new path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Serialization;

namespace Brirario
{
    [AddComponentMenu("Brirario/Scripts/Utils/Path Trace Manager")]
    public class PathTraceManager : MMSingleton<PathTraceManager>
    {
        [Tooltip("GameObject to instantiane for points created in last run")]
        public GameObject previousPointPrefab;
        [Tooltip("GameObject to instantiane for points created in current run")]
        public GameObject newPointPrefab;

        public GameObject PathContainer;
        
        private PathTraceSerial DataRepo;

        private List<float[]> points = new List<float[]>();
        private List<float[]> previousPoints;
        
        // Start is called before the first frame update
        public void Start()
        {
            DataRepo = gameObject.GetComponent<PathTraceSerial>();
            // When nothing matches, an empty path with null points comes back, and
            // PrintPreviousPoints treats that as nothing to draw.
            previousPoints = GetLatestPathForLevel().points;
            PrintPreviousPoints();
        }
        
        public BrirarioPath GetLatestPathForLevel()
        {
            var found = DataRepo.FindByName(BrirarioLevelManager.Instance.DisplayName);
            if (found.Count > 0)
            {
                // createdAt is written with DateTime.Now.ToString and read back with
                // DateTime.Parse, both under the current culture; an ascending, stable sort then
                // Last gives the newest, with ties going to the later entry in the file.
                var ordered = found.OrderBy(o => DateTime.Parse(o.createdAt));
                var mostRecent = ordered.ToList().Last();
                return mostRecent;
            }
            
            return new BrirarioPath();
        }

        void PrintPreviousPoints()
        {
            if (previousPoints == null) return;
            for (var i = 0; i < previousPoints.Count; i++)
            {
                var point = previousPoints[i];
                var pointGO = Instantiate(previousPointPrefab, new Vector2(point[0], point[1]), Quaternion.identity);
                pointGO.transform.parent = PathContainer.transform;

            }
        }
        
        public void AddPoint(Vector2 point)
        {
            var pointGO = Instantiate(newPointPrefab, point, Quaternion.identity);
            pointGO.transform.parent = PathContainer.transform;
            // Stored as two-element arrays so they match the float array list that the path file
            // holds.
            points.Add(new []{point.x, point.y});
        }

        public void SavePath(string levelName)
        {
            // The list is not cleared afterwards, so calling this twice saves the same points
            // again as a second entry.
            DataRepo.AddPath(levelName, points);
        }
    }
}
