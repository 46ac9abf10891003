using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Corgi Engine/Scenes/Level Select Hi Score")]
	public class LevelSelectHiScore : MonoBehaviour
	{
		/// Level to load data from for displaying on level select
		public string LevelDisplayName = "Trick Level";
		
		/// On start, gets saved high score and sets text element
		public void Start()
		{
			float currentHiScore = BrirarioGameManager.Instance.GetSavedHiScoreForLevel(LevelDisplayName);
			// A float is never equal to null, so this branch never runs.
			if (currentHiScore.Equals(null))
			{
				currentHiScore = 0;
			}

			GetComponent<Text>().text = "Hi Score: " + $"{currentHiScore}";
		}
	}
}
