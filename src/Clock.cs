/*
 * Counts level playtime in physics steps and shows it in the Text on the same GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
    [AddComponentMenu("Brirario/UI/Clock")]
    public class Clock : MonoBehaviour
    {
        public float TotalLevelPlaytime;
        Text Timer;

        void Start()
        {
            Timer = gameObject.GetComponent<Text>();
        }

        void FixedUpdate()
        {
            TotalLevelPlaytime += Time.fixedDeltaTime;
            TimeSpan t = TimeSpan.FromSeconds(TotalLevelPlaytime);

            // For example, 75.34 seconds shows as 01:15.3.
            Timer.text = t.ToString(@"mm\:ss\.f");

        }
    }
}
