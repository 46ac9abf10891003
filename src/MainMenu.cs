using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brirario
{
	public class MainMenu : MonoBehaviour
	{
		private InputManager _inputManager;

		/// Find the InputManager object
		private void Awake()
		{
			_inputManager = FindObjectOfType(typeof(InputManager)) as InputManager;
		}

		/// Start the Prologue scene on start button press, exit on escape
		private void Update()
		{
			// The pause button is also the start button on this screen.
			if (_inputManager.PauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
			{
				// The scene is loaded directly, without LoadingSceneManager's loading screen.
				SceneManager.LoadSceneAsync("Intro 1");
			}
			else if (Input.GetKey("escape"))
			{
				// GetKey stays true while held. Quit does nothing in the editor.
				Application.Quit();
			}
		}
	}
}
