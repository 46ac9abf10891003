/*
 * One clip for CutsceneMusicController; Duration is the timed hold after its fade-in and counts
 * toward PlaybackDuration.
 */
using UnityEngine;

namespace ZennoTia
{
    [AddComponentMenu("ZennoTia/UI/Cutscene Music")]
    public class CutsceneMusic : MonoBehaviour
    {
        [Tooltip("Audio Source to Play")]
        public AudioClip AudioClip;

        [Tooltip("Amount of time to play music")]
        public float Duration;
    }
}
