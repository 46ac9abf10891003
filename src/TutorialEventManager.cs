using UnityEngine;
using MoreMountains.Tools;
using System.Collections;

namespace Brirario
{
    /// <summary>
    /// Tutorial Event Manager registers all tutorial events for unity
    /// </summary>
    [AddComponentMenu("Brirario/Events/Tutorial Event Manager")]
    public class TutorialEventManager : MonoBehaviour, MMEventListener<TutorialEvent>
    {
        #region VARIABLES       

        /// <summary>
        /// Assigned in the inspector; NextMessage events fail if it is left empty.
        /// </summary>
        public UITextManager UITextManager;
        /// <summary>
        /// set to true to enable debugging route checker
        /// </summary>
        public bool DebugMode;
        #endregion

        #region EVENT LISTENERS

        /// <summary>
        /// Override OnEnable method to capture events based on registration
        /// </summary>
        private void OnEnable()
        {
            EventRegister.MMEventStartListening<TutorialEvent>(this);
            if (!DebugMode)
            {
                Debug.Log("Debug Mode off for Tutorial Event Manager");
            }
        }


        /// <summary>
        /// Override OnDisable method to contain events when done
        /// </summary>
        private void OnDisable()
        {
            EventRegister.MMEventStopListening<TutorialEvent>(this);
        }
        #endregion

        #region ON CALLBACK

        /// <summary>
        /// Method to access all tutorial events and forward them to respective handling function
        /// </summary>
        /// <param name="TutorialEvent"></param>
        public virtual void OnMMEvent(TutorialEvent TutorialEvent)
        {
            // Handled in a coroutine, so no messages advance while this object is disabled.
            StartCoroutine(ProcessTutorialEvent(TutorialEvent));
        }

        #endregion

        #region PROCESS EVENT

        private IEnumerator ProcessTutorialEvent(TutorialEvent TutorialEvent)
        {
            switch (TutorialEvent.EventType)
            {
                case TutorialEvent.TutorialEventTypes.NextMessage:
                    if (DebugMode)
                        Debug.Log("TutorialEventManager: Writing Combo Tutorial to Total Tutorial");
                    UITextManager.NextTutorialMessage();
                    break;
                default:
                    if (DebugMode)
                        Debug.Log("TutorialEventManager: We don't know how to handle this event");
                    break;
            }
            yield return null;
        }
        #endregion
    }
}
