using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Brirario/GUI/Trick Level Complete Splash")]
	public class TrickLevelCompleteSplash : MonoBehaviour
	{
		/// Score for this game
		public Text CompletedLevelScore;
		/// Text for whether or not player beat high score
		public Text ScoreStatusMessage;
		/// Previous High Score
		public Text PreviousHighScore;

		public string DidBeatHighScoreText = "You beat the high score!";
		public string NotBeatHighScoreText = "Sorry, try to beat the high score:";

		/// <summary>
		/// Updates ending screen to provide proper score comparison
		/// </summary>
		/// <param name="currentScore">Player's score for this game</param>
		/// <param name="highScore">Previous high score</param>
		public void ConfigureForScores(int currentScore, int highScore)
		{
			CompletedLevelScore.text = currentScore.ToString();

			// check if player beat high score
			if (currentScore > highScore)
			{
				ScoreStatusMessage.text = DidBeatHighScoreText;
				
				// Clear the previous high score text
				PreviousHighScore.text = "";

				return;
			}
				
			ScoreStatusMessage.text = NotBeatHighScoreText;
			PreviousHighScore.text = highScore.ToString();
		}
	}
}
