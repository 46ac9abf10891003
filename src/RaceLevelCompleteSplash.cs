using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Brirario/GUI/Race Level Complete Splash")]
	public class RaceLevelCompleteSplash : MonoBehaviour
	{
		/// Time for this game
		public Text CompletedLevelTime;
		/// Text for whether or not player beat best time
		public Text TimeStatusMessage;
		/// Previous Best Time
		public Text PreviousBestTime;

		public string DidBeatBestTimeText = "You beat the best time!";
		public string NotBeatBestTimeText = "Sorry, try to beat the best time:";

		/// <summary>
		/// Updates ending screen to provide proper time comparison
		/// </summary>
		/// <param name="currentTime">Player's time for this game</param>
		/// <param name="bestTime">Previous best time</param>
		public void ConfigureForTimes(float currentTime, float bestTime)
		{
			// update best time
			System.TimeSpan time = System.TimeSpan.FromSeconds (currentTime);

			//here backslash is must to tell that colon is
			//not the part of format, it just a character that we want in output
			string str = time.ToString ("mm\\:ss\\.f");
			CompletedLevelTime.text = str;
			
			// check if beat best time
			if (currentTime < bestTime) {
				TimeStatusMessage.text = DidBeatBestTimeText;
			}
			else	
			{
				TimeStatusMessage.text = NotBeatBestTimeText;
			}

			// update previous best
			time = System.TimeSpan.FromSeconds (bestTime);

			//here backslash is must to tell that colon is
			//not the part of format, it just a character that we want in output
			str = time.ToString ("mm\\:ss\\.f");
			PreviousBestTime.text = str;
		}
	}
}
