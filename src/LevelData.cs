/*
 * Saved record for one level: display name, score, time and kill count.
 */
using System;

namespace Brirario
{
    [Serializable]
    public class LevelData
    {
        public string displayName;
        public int savedScore;
        public float savedTime;
        public int savedKillCount;
    }
}
