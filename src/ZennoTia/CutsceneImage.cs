/*
 * Settings for one cutscene background image, read by CutsceneBackgroundImageController when that
 * image is loaded.
 */
using UnityEngine;

namespace ZennoTia
{
    [AddComponentMenu("ZennoTia/UI/Cutscene Image")]
    public class CutsceneImage : MonoBehaviour
    {
        [Tooltip("Sprite to display")]
        public Sprite Sprite;

        /// <summary>
        /// Also serves as the scale and position lerp time.
        /// </summary>
        [Tooltip("Amount of time to display sprite")]
        public float DisplayTime;

        public Vector3 StartingScale;

        public Vector3 TargetScale;

        public Vector3 StartingPosition;

        public Vector3 TargetPosition;
    }
}
