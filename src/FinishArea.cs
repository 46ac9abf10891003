using UnityEngine;

namespace Brirario
{
	/// <summary>
	/// Collider that tries to complete the level while the player stays inside it
	/// </summary>
	[AddComponentMenu("Brirario/Environment/Finish Area")]
	public class FinishArea : MonoBehaviour
	{
		/// <summary>
		/// Called on every physics step while the player stays inside, so TryCompleteLevel runs
		/// repeatedly.
		/// </summary>
		public void OnTriggerStay2D(Collider2D collider2D)
		{
			if (collider2D.gameObject.tag == "Player")
			{
				BrirarioLevelManager.Instance.TryCompleteLevel();
			}
		}
	}
}
