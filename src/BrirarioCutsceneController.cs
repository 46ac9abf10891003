/*
 * Ends a cutscene early when the pause button is pressed, or just before the scene's maximum
 * duration, by overriding the base controller's end-of-scene check with a timer that grows by the
 * frame time on each call.
 */
using System.Resources;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZennoTia;
using MoreMountains.Tools;

namespace Brirario
{
    /// <summary>
    /// CutsceneController overridden for Brirario specific check for end of scene
    /// </summary>
    [AddComponentMenu("Brirario/UI/Brirario Cutscene Controller")]
    public class BrirarioCutsceneController : CutsceneController
    {
        private InputManager _inputManager;
        protected bool isLoadingGame = false;
        protected float sceneTimer = 0;
        
        private void Awake()
        {
            _inputManager = FindObjectOfType(typeof(InputManager)) as InputManager;
        }

        protected override bool CheckLoadDemo()
        {
            sceneTimer += Time.deltaTime;
            // The 0.1 offset ends the scene slightly early: with maxSceneDuration 5, this returns
            // true once sceneTimer passes 4.9.
            return _inputManager.PauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown || sceneTimer + 0.1f >
                maxSceneDuration;
        }
    }
}
