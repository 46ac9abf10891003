using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brirario
{
	/// <summary>
	/// LevelSelector class
	/// Add this script to an object and it'll move the player to the selected level when using it
	/// </summary>
	[AddComponentMenu("Corgi Engine/Scenes/Brirario Level Selector")]
	public class BrirarioLevelSelector : LevelSelector 
	{
		/// <summary>
		/// Goes to the selected level
		/// </summary>
		public override void GoToLevel()
		{
			// Goes through the scene's level manager, so the fade, save and level end events run
			// before the load.
			BrirarioLevelManager.Instance.GotoLevel(LevelName);
		}
    
		/// <summary>
		/// Reloads current level
		/// </summary>
		public override void RestartLevel()
		{
			// Restarting reloads the active scene by name, which also resets every checkpoint.
			BrirarioLevelManager.Instance.GotoLevel(SceneManager.GetActiveScene().name);
		}
	}
}
