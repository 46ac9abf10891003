using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Corgi Engine/Scenes/Level Select Best Time")]
	public class LevelSelectBestTime : MonoBehaviour
	{
		/// Level to load data from for displaying on level select
		public string LevelDisplayName = "Race Level";
		
		/// On start, gets saved best time and sets it on the text element
		public void Start()
		{
			float bestTime = BrirarioGameManager.Instance.GetSavedBestTimeForLevel(LevelDisplayName);

			// if its null, set it to the max time
			if (bestTime.Equals(null))
			{
				// This check never succeeds because a float is never null; a missing time shows
				// whatever the getter returns. 3599 s would display as 59:59.0.
				bestTime = 3599;
			}

			TimeSpan time = TimeSpan.FromSeconds (bestTime);

			//here backslash is must to tell that colon is
			//not the part of format, it just a character that we want in output
			string str = time.ToString ("mm\\:ss\\.f");
			GetComponent<Text>().text = "Best Time: " + str;
		}
	}
}
