using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Brirario/GUI/Battle Level Complete Splash")]
	public class BattleLevelCompleteSplash : MonoBehaviour
	{
		/// Number of enemies killed this game
		public Text CompletedTotalKills;
		/// Text for whether or not player beat most kills
		public Text KillsStatusMessage;
		/// Previous Most Kills
		public Text PreviousMostKills;

		public string DidBeatMostKillsText = "You beat the most kills!";
		public string NotBeatMostKillsText = "Sorry, try to beat the most kills:";

		/// <summary>
		/// Updates ending screen to provide proper kills
		/// </summary>
		/// <param name="currentTotalKills">Player's kills for this game</param>
		/// <param name="highTotalKills">Previous most kills</param>
		public void ConfigureForKills(int currentTotalKills, int highTotalKills)
		{
			CompletedTotalKills.text = currentTotalKills.ToString();

			// check if player beat most kills
			if (currentTotalKills > highTotalKills)
			{
				KillsStatusMessage.text = DidBeatMostKillsText;

				// Clear the previous most kills text
				PreviousMostKills.text = "";

				return;
			}
				
			KillsStatusMessage.text = NotBeatMostKillsText;
			PreviousMostKills.text = highTotalKills.ToString();
		}
	}
}
