using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;

namespace ZennoTia
{
    /// <summary>
    /// Loads SceneToLoad when the pause button is pressed or maxSceneDuration runs out.
    /// </summary>
    [AddComponentMenu("ZennoTia/UI/Cutscene Controller")]
    public class CutsceneController : MonoBehaviour
    {
        private InputManager _inputManager;

        [Tooltip("Amount of time to display scene before player presses skip key")]
        public float maxSceneDuration = 60.0f;

        public bool DebugMode = true;

        public string SceneToLoad;

        private bool isLoadingGame;

        private float sceneTimer;

        private CutsceneTextController CutsceneTextController;

        private CutsceneBackgroundImageController CutsceneBackgroundImageController;

        private CutsceneMusicController CutsceneMusicController;

        // Start is called before the first frame update
        public virtual void Start()
        {
            // Needs an InputManager in the scene; CheckLoadDemo reads its pause button every
            // frame.
            _inputManager = FindObjectOfType(typeof(InputManager)) as InputManager;
            // GetComponent searches only this GameObject, so the three item controllers must sit
            // on it.
            CutsceneTextController = this.GetComponent<CutsceneTextController>();
            CutsceneBackgroundImageController = this.GetComponent<CutsceneBackgroundImageController>();
            CutsceneMusicController = this.GetComponent<CutsceneMusicController>();

            if (DebugMode)
            {
                Debug.Log("Cutscene Configuration:");
                Debug.Log($"Max Cutscene Duration: {maxSceneDuration}");
                // Each duration is set in that controller's own Start and reads 0 if it has not
                // run yet.
                Debug.Log($"Text Playback Duration: {CutsceneTextController.PlaybackDuration}");
                Debug.Log($"Image Playback Duration: {CutsceneBackgroundImageController.PlaybackDuration}");
                Debug.Log($"Music Playback Duration: {CutsceneMusicController.PlaybackDuration}");
            }
        }

        // Update is called once per frame
        public virtual void Update()
        {
            // If we are already loading the scene...
            if (isLoadingGame)
            {
                // Stops the timer and prevents a second LoadSceneAsync call while the first load
                // is under way.
                return;
            }

            // Check to see if the demo scene should be loaded
            if (CheckLoadDemo())
            {
                // Flag that we are loading
                isLoadingGame = true;

                // Load the demo scene
                SceneManager.LoadSceneAsync(SceneToLoad);
            }
        }

        /// <summary>
        /// The 0.1 s margin triggers slightly early: with maxSceneDuration 60 the switch starts
        /// once sceneTimer passes 59.9.
        /// </summary>
        protected virtual bool CheckLoadDemo()
        {
            // Update our timer
            sceneTimer += Time.deltaTime;

            // If the pause button has been pressed (skip) or the Scene Duration has expired...
            if ((_inputManager.PauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
                || ((sceneTimer + 0.1f) > maxSceneDuration))
            {
                // We are ready for the demo scene
                return true;
            }

            // Not ready to transition to the demo scene
            return false;
        }
    }
}
