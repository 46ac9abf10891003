/*
 * Counts down on screen once IsActive is set, showing whole seconds from countdownTime, then "GO!"
 * for ShowGoStatusTime, then clears the number and deactivates its GameObject.
 * ShowInitialStatusMessage puts up the ready message, which the "GO!" phase clears.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
    [AddComponentMenu("Brirario/UI/Level Start Countdown")]
    public class LevelStartCountdown : MonoBehaviour
    {
        [MMReadOnly]
        public float countdownTime = 3f;

        [Tooltip("Number Text object where countdown is illustrated")]
        public Text Countdown;

        [Tooltip("Text object where Ready/Go status message can be shown")]
        public Text StatusMessage;

        [Tooltip("How long to show 'GO!' after level starts")]
        public float ShowGoStatusTime = 1f;

        public MMFeedbacks CountdownNumberFeedbacks;

        public bool IsActive;


        private float _countdownTimeElapsed;
        private float _showGoTimeElapsed;

        private void OnEnable()
        {
            // Starting from empty text makes the first counted frame differ from the shown value,
            // so the feedbacks play for the first number.
            Countdown.text = "";
            StatusMessage.text = "";
        }

        void Update()
        {
            if (!IsActive)
            {
                return;
            }

            if (_countdownTimeElapsed < countdownTime)
            {
                // With countdownTime 3, elapsed times of 0 or 0.5 show 3, 1.2 shows 2, and 2.9
                // shows 1.
                var curVal = Mathf.CeilToInt(countdownTime - _countdownTimeElapsed);

                var countDownValue = 0;

                if (Countdown.text != "")
                {
                    countDownValue = int.Parse(Countdown.text);
                }

                // Feedbacks play only when the shown whole second changes, not every frame.
                if (countDownValue != curVal)
                {
                    CountdownNumberFeedbacks.PlayFeedbacks();
                }


                Countdown.text = curVal.ToString();
                _countdownTimeElapsed += Time.deltaTime;
            }
            else if (_showGoTimeElapsed < ShowGoStatusTime)
            {
                StatusMessage.text = "";
                Countdown.text = "GO!";
                _showGoTimeElapsed += Time.deltaTime;
            }
            else
            {
                Countdown.text = "";
                // Deactivating stops Update, so this branch runs once.
                gameObject.SetActive(false);
            }
        }

        public void ShowInitialStatusMessage()
        {
            StatusMessage.text = "Get Ready!";
        }
    }
}
