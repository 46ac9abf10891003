/*
 * Keeps the score and tutorial texts in step with the game. The combo multiplier, combo score and
 * trick list are refreshed together, and the pickup multiplier separately. A committed combo is
 * shown as a floating number that eases from the combo score box to the committed score box while
 * counting up, and the committed total is written after that. Tutorial messages are shown one by
 * one from a list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
    [AddComponentMenu("Brirario/UI/UI Text Manager")]
    public class UITextManager : MonoBehaviour
    {
        [Tooltip("Parent Container for Text UI Elements")]
        public GameObject TextContainer;

        [Tooltip("Text box for the total score the player has accumulated in level")]
        public Text CommittedScoreText;

        [Tooltip("Text box for current score accumulated in current player combo")]
        public Text CurrentComboScoreText;

        [Tooltip("Text box for current score multiplier")]
        public Text CurrentComboMultiplierText;

        [Tooltip("Text box for displaying multiplier earned from collecting pickups during combos")]
        public Text PickupMultiplierText;

        [Tooltip("Text box for listing names and count of tricks in current combo")]
        public Text CurrentComboTrickNamesText;

        [Tooltip("Text Box for placing Tutorial Messages")]
        public Text TutorialText;

        [Tooltip("Text Box for animating current combo score to committed score")]
        public GameObject AnimatableComboTextBoxPrefab;

        public List<string> TutorialTexts;
        public float ComboTextAnimationDuration = 2f;
        /// <summary>
        /// Index of the next tutorial message; it only advances.
        /// </summary>
        private int currentTutorialIndex = 0;

        private Vector3 comboCommitAnimStart;
        private Vector3 comboCommitAnimEnd;

        public void Start()
        {
            TutorialText.text = "";
            CurrentComboMultiplierText.text = "";
            CommittedScoreText.text = "0";
            // The animation path is taken from the boxes' world positions at startup, so moving
            // the boxes later does not move the path.
            comboCommitAnimStart = CurrentComboScoreText.transform.position;
            comboCommitAnimEnd = CommittedScoreText.transform.position;
        }

        public void UpdateCurrentScoreDisplays(int currentMultiplier, int currentScore,
            Dictionary<string, float> completedTrickCounts)
        {
            UpdateCurrentComboDisplay(currentMultiplier);
            UpdateCurrentScoreDisplay(currentScore);
            UpdateCurrentComboTrickNameDisplayString(completedTrickCounts);
        }

        public void AnimateCommitScore(int nonMultipliedComboScore, int comboScore,
            int newCommittedScore)
        {
            // Each call starts its own coroutine and floating text box, so several commits can
            // animate at once.
            StartCoroutine(AnimateCommitScoreCo(nonMultipliedComboScore, comboScore, newCommittedScore));
        }


        /**
         *      Animates Combo Text field up to Committed Score
         */
        private System.Collections.IEnumerator AnimateCommitScoreCo(int nonMultipliedComboScore, int comboScore, int newCommittedScore)
        {
            GameObject textBox =
                Instantiate(AnimatableComboTextBoxPrefab, comboCommitAnimStart, Quaternion.identity);

            // Parented under the container for display, keeping the spawn position set above.
            textBox.transform.SetParent(TextContainer.transform);
            textBox.GetComponent<Text>().text = nonMultipliedComboScore.ToString();
            var animationDurationElapsed = 0f;

            while (animationDurationElapsed < ComboTextAnimationDuration)
            {
                var lerpVal = animationDurationElapsed / ComboTextAnimationDuration;
                // The sine makes the motion ease out: with a 2 second duration, 1 second elapsed
                // gives 0.5, which becomes about 0.707.
                lerpVal = Mathf.Sin(lerpVal * Mathf.PI * 0.5f);
                textBox.transform.position =
                    Vector3.Lerp(comboCommitAnimStart, comboCommitAnimEnd, lerpVal);
                animationDurationElapsed += Time.deltaTime;

                // Counting from 100 to 300 at 0.707 gives 241.4, which is shown as 242.
                var newVal = Mathf.CeilToInt(Mathf.Lerp(nonMultipliedComboScore, comboScore, lerpVal));

                textBox.GetComponent<Text>().text = newVal.ToString();

                yield return null;
            }

            // The loop can end before the eased value reaches 1, so the last shown number may fall
            // short of comboScore; the committed total is written only after the box is removed.
            // With a duration of zero or less, the loop is skipped.
            Destroy(textBox);
            UpdateCommittedScoreDisplay(newCommittedScore);

            yield return null;
        }

        private void UpdateCurrentComboDisplay(int val)
        {
            // A multiplier of 0 hides the text; 3 shows "3x".
            if (val == 0)
            {
                CurrentComboMultiplierText.text = "";
                return;
            }

            CurrentComboMultiplierText.text = string.Format("{0}x", val);
        }

        public void UpdatePickupMultiplierDisplay(int val)
        {
            // Values of 1 or less hide the text; 3 shows "X 3".
            if (val <= 1)
            {
                PickupMultiplierText.text = "";
                return;
            }

            PickupMultiplierText.text = string.Format("X {0}", val);
        }

        private void UpdateCurrentScoreDisplay(int val)
        {
            if (val == 0)
            {
                CurrentComboScoreText.text = "";
                return;
            }

            CurrentComboScoreText.text = val.ToString();
        }

        private void UpdateCommittedScoreDisplay(float val)
        {
            // Zero or negative totals show "0"; others are rounded up, so 12.2 shows 13.
            if (val <= 0)
            {
                CommittedScoreText.text = "0";
                return;
            }

            CommittedScoreText.text = Mathf.CeilToInt(val).ToString();
        }

        private void UpdateCurrentComboTrickNameDisplayString(Dictionary<string, float> completedTrickCounts)
        {
            if (completedTrickCounts.Count == 0)
            {
                CurrentComboTrickNamesText.text = "";
                return;
            }

            var displayString = "";
            var first = true;

            foreach (var trick in completedTrickCounts)
            {
                var countColumn = "";
                var plus = "";
                // Counts above 1 get a prefix, so the entries Spin 2 and Grab 1 read "2X Spin +
                // Grab".
                if (trick.Value > 1)
                {
                    countColumn = trick.Value.ToString() + "X ";
                }

                if (!first)
                {
                    plus = " + ";
                }

                displayString += plus + countColumn + trick.Key;
                first = false;
            }

            CurrentComboTrickNamesText.text = displayString;
        }

        public void NextTutorialMessage()
        {
            // Once the list is used up, or if it is empty, each further call clears the text.
            if (currentTutorialIndex > TutorialTexts.Count - 1)
            {
                TutorialText.text = "";
                return;
            }

            TutorialText.text = TutorialTexts[currentTutorialIndex++];
        }
    }
}
