/*
 * One recorded path: a level's display name, its coordinate pairs and its creation time as text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brirario
{
    [Serializable]
    public class BrirarioPath
    {
        public string levelDisplayName;
        public List<float[]> points;
        public string createdAt;
    }
}
