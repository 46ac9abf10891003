using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Corgi Engine/Scenes/Level Select Most Total Kills")]
	public class LevelSelectMostTotalKills : MonoBehaviour
	{
		/// Level to load data from for displaying on level select
		public string LevelDisplayName = "Battle Level";
		
		/// Gets total kills value for given level and sets it to the text element
		public void Start()
		{
			int currentTotalKills = BrirarioGameManager.Instance.GetTotalKillsForLevel(LevelDisplayName);
			// An int is never null; the value from the getter is shown as is.
			if (currentTotalKills.Equals(null))
			{
				currentTotalKills = 0;
			}

			GetComponent<Text>().text = "Most Total Kills: " + $"{currentTotalKills}";
		}
	}
}
