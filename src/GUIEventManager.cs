/*
 * Receives GUIEvent messages from MMEventManager and turns each one into a single call on the
 * BrirarioGUIManager found on the UICamera object. OnEnable locates that manager and subscribes,
 * OnDisable unsubscribes, and OnMMEvent hands every event to ProcessEvent. ProcessEvent switches
 * on EventType and passes on the fields that type's constructor filled. A coroutine runs up to its
 * first yield inside StartCoroutine, so the GUI call happens during the sender's TriggerEvent,
 * before that call returns.
 */
using UnityEngine;
using MoreMountains.Tools;
using System.Collections.Generic;
using System.Collections;

namespace Brirario
{
    /// <summary>
    /// GUI Event Manager registers all GUI events for unity
    /// </summary>
    [AddComponentMenu("Brirario/Events/GUI Event Manager")]
    public class GUIEventManager : MonoBehaviour, MMEventListener<GUIEvent>
    {
        #region VARIABLES

        /// <summary>
        /// set to true to enable debugging route checker
        /// </summary>
        public bool DebugMode;
        #endregion

        #region PRIVATE_VARIABLES

        /// <summary>
        /// Looked up by name in OnEnable; every case in ProcessEvent except the default
        /// dereferences it, so it must be set before any event arrives.
        /// </summary>
        private BrirarioGUIManager BrirarioGUIManager;

        #endregion

        #region EVENT LISTENERS

        /// <summary>
        /// Override OnEnable method to capture events based on registration
        /// </summary>
        private void OnEnable()
        {
            // GameObject.Find returns null when no active object is named UICamera, and
            // GetComponent then throws, so that object must exist and be active before this
            // component is enabled. The lookup repeats on each enable.
            BrirarioGUIManager = GameObject.Find("UICamera").GetComponent<BrirarioGUIManager>();
            // If the lookup above throws, this line is never reached and the manager stays
            // unsubscribed.
            EventRegister.MMEventStartListening<GUIEvent>(this);
            if (!DebugMode)
            {
                Debug.Log("Debug Mode off for GUI Event Manager");
            }
        }


        /// <summary>
        /// Override OnDisable method to contain events when done
        /// </summary>
        private void OnDisable()
        {
            // Pairs with the subscription in OnEnable so that a disabled manager stops receiving
            // events.
            EventRegister.MMEventStopListening<GUIEvent>(this);
        }
        #endregion

        #region ON CALLBACK

        /// <summary>
        /// Method to access all GUI events and forward them to respective handling function
        /// </summary>
        /// <param name="guiEvent"></param>
        public virtual void OnMMEvent(GUIEvent guiEvent)
        {
            StartCoroutine(ProcessEvent(guiEvent));
        }

        #endregion

        #region PROCESS EVENT

        /// <summary>
        /// All the work runs before the single yield, so the trailing yield only delays the
        /// coroutine's end by a frame, and nothing waits on it.
        /// </summary>
        private IEnumerator ProcessEvent(GUIEvent guiEvent)
        {
            switch (guiEvent.EventType)
            {
                case GUIEvent.GUIEventTypes.Pause:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Pause Event");
                    BrirarioGUIManager.SetPause(true);
                    break;
                case GUIEvent.GUIEventTypes.Unpause:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Unpause Event");
                    BrirarioGUIManager.SetPause(false);
                    break;
                case GUIEvent.GUIEventTypes.FinishRaceLevel:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Finish Race Level");
                    // Race levels report times, so this reads the fields set by the float
                    // constructor; an event built with the int constructor would show zero times.
                    BrirarioGUIManager.SetRaceLevelComplete(guiEvent.CurrentTime,  guiEvent.BestTime);
                    break;
                case GUIEvent.GUIEventTypes.FinishTrickLevel:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Trick Race Level");
                    // Trick and battle levels read CurrentScore and BestScore, which only the
                    // two-int constructor fills.
                    BrirarioGUIManager.SetTrickLevelComplete(guiEvent.CurrentScore, guiEvent.BestScore);
                    break;
                case GUIEvent.GUIEventTypes.FinishBattleLevel:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Battle Race Level");
                    BrirarioGUIManager.SetBattleLevelComplete(guiEvent.CurrentScore, guiEvent.BestScore);
                    break;
                case GUIEvent.GUIEventTypes.IllustrateTumble:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Illustrate Tumble Event");
                    BrirarioGUIManager.IllustrateTumble(guiEvent.TumbleTime);
                    break;
                case GUIEvent.GUIEventTypes.UpdateBoostBar:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Update Fuel Bar Event");
                    BrirarioGUIManager.UpdateBoostBar(guiEvent.FuelRemaining, guiEvent.MinFuel, guiEvent.MaxFuel);
                    break;
                case GUIEvent.GUIEventTypes.UpdateCurrentComboDisplay:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Update Current Combo Display Event");
                    BrirarioGUIManager.UpdateCurrentScoreDisplays(guiEvent.CurrentMultiplier, guiEvent.CurrentComboScore, guiEvent.CurrentComboCompletedTrick);
                    break;
                case GUIEvent.GUIEventTypes.UpdatePickupMultiplier:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Update Current Pickup Multiplier Event");
                    // Ignores the event's fields and reads the level manager's multiplier at the
                    // moment of handling; the int cast drops any fraction, so 1.5 would show as 1.
                    BrirarioGUIManager.UpdatePickupMultiplierDisplay((int)BrirarioLevelManager.Instance.CurrentPickupMultiplier);
                    break;
                case GUIEvent.GUIEventTypes.CommitScore:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: Commit Score Event");
                    BrirarioGUIManager.CommitScore(guiEvent.StartScore, guiEvent.MultipliedScore, guiEvent.NewTotalScore);
                    break;
                // All ten enum members have cases above, so only a value cast from an integer
                // outside the enum reaches this branch.
                default:
                    if (DebugMode)
                        Debug.Log("GUIEventManager: We don't know how to handle this event");
                    break;
            }
            yield return null;
        }
        #endregion
    }
}
