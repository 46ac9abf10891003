using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Brirario/Utils/Brirario GUI Manager")]
	public class BrirarioGUIManager : GUIManager
	{
		/// Progress bars to display boost remaining
		public MMProgressBar[] BoostBars;
		/// Game Object containing level completion details and options to move on from the level
		public GameObject TrickLevelCompleteSplash, RaceLevelCompleteSplash, BattleLevelCompleteSplash;
		
		// additional UI elements
		public UITextManager UITextManager;
		public TumbleOverlay TumbleOverlay;

		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// Update boost bar based on currentBoost
		/// </summary>
		/// <param name="currentBoost">Boost currently in reserve</param>
		/// <param name="minFuel">Minimum amount of boost</param>
		/// <param name="maxFuel">Max boost</param>
		public void UpdateBoostBar(float currentBoost, float minFuel, float maxFuel)
		{
			if (BoostBars == null)
			{ 
				return;
			}

			foreach (var fuelBar in BoostBars)
			{
				// The first null entry stops the loop, so bars after it are not updated either.
				if (fuelBar == null)
				{
					return;
				}
			
				fuelBar.UpdateBar(currentBoost, minFuel, maxFuel);
			}
		}

		/// <summary>
		/// Updates ending screen to provide proper time comparison
		/// </summary>
		/// <param name="currentTime">Player's time for this game</param>
		/// <param name="previousBestTime">Previous best time</param>
		public void SetRaceLevelComplete(float currentTime, float previousBestTime)
		{
			if (RaceLevelCompleteSplash)
			{
				RaceLevelCompleteSplash.SetActive(true);
				RaceLevelCompleteSplash.GetComponent<RaceLevelCompleteSplash>().ConfigureForTimes(currentTime, previousBestTime);
				// The result splash needs UI navigation events so it can be used with a controller
				// or keys.
				EventSystem.current.sendNavigationEvents = true;
			}
		}
	
		/// <summary>
		/// Updates ending screen to provide proper score comparison
		/// </summary>
		/// <param name="currentScore">Player's score for this game</param>
		/// <param name="previousHighScore">Previous high score</param>
		public void SetTrickLevelComplete(int currentScore, int previousHighScore)
		{
			if (TrickLevelCompleteSplash)
			{
				TrickLevelCompleteSplash.SetActive(true);
				TrickLevelCompleteSplash.GetComponent<TrickLevelCompleteSplash>().ConfigureForScores(currentScore, previousHighScore);
				EventSystem.current.sendNavigationEvents = true;
			}
		}
	
		/// <summary>
		/// Updates ending screen to provide proper kills comparison
		/// </summary>
		/// <param name="currentKills">Player's kills for this game</param>
		/// <param name="previousMostKills">Previous most kills</param>
		public void SetBattleLevelComplete(int currentKills, int previousMostKills)
		{
			if (BattleLevelCompleteSplash)
			{
				BattleLevelCompleteSplash.SetActive(true);
				BattleLevelCompleteSplash.GetComponent<BattleLevelCompleteSplash>().ConfigureForKills(currentKills, previousMostKills);
				EventSystem.current.sendNavigationEvents = true;
			}
		}

		/// <summary>
		/// Animate the overlay... get it, like a movie overlay'
		/// </summary>
		public void IllustrateTumble(float duration)
		{
			TumbleOverlay.Trigger(duration);
		}

		/// <summary>
		/// Triggers adding current score to total and updates text with relevant numbers
		/// </summary>
		/// <param name="startAnimateScore">Current score for this plane</param>
		/// <param name="endAnimateScore">High score value when plane ended</param>
		/// <param name="newTotalScore">Sum of now commited score plus current score</param>
		public void CommitScore(int startAnimateScore, int endAnimateScore, int newTotalScore)
		{
			UITextManager.AnimateCommitScore(startAnimateScore, endAnimateScore, newTotalScore);
		}

		/// <summary>
		/// Updates score with given values
		/// </summary>
		/// <param name="multiplier">Trick score multiplier</param>
		/// <param name="score">Point value for score</param>
		/// <param name="trickList">List of name of trick with value for score</param>
		public void UpdateCurrentScoreDisplays(int multiplier, int score, Dictionary<string, float> trickList)
		{
			UITextManager.UpdateCurrentScoreDisplays(multiplier, score, trickList);
		}

		/// <summary>
		/// Updates the pickup multiplier that is applied to pickup rewards in the level
		/// </summary>
		/// <param name="pickupMultiplier">The pickup multiplier</param>
		public void UpdatePickupMultiplierDisplay(int pickupMultiplier)
		{
			UITextManager.UpdatePickupMultiplierDisplay(pickupMultiplier);
		}

	}
}
