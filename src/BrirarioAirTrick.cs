/*
 * Runs a held air trick for a subclass that supplies the button combo. Each frame, HandleInput
 * stops on blocking controller states, then calls IsButtonComboPressed. While the combo is held,
 * the controller's trick state named by trickName is switched on and hold time builds up. Once the
 * hold passes timeToActivate, an opening score event is sent, then a score event each frame scaled
 * by frame time. On release, release feedbacks play and a coroutine waits timeToSafeToLand before
 * switching the trick state off; pressing again during that wait cancels it. Flags gate the start,
 * hold and release feedbacks so each set plays once per cycle rather than every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Feedbacks;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
    public class BrirarioAirTrick : BrirarioAbility
    {
        [Tooltip("The time in seconds it takes to activate the skill move, on activate skill moves accumulate points")]
        public float timeToActivate = 0.5f;
        [Tooltip("The time in seconds it takes to be safe to land after letting go of button combination, on relase skill moves stop accumulating points")]
        public float timeToSafeToLand = 0.2f;
        [Tooltip("Points to accumulate over time after player activates move")]
        public float pointRatePerSecond = 100f;

        /// <summary>
        /// Seconds the combo has been held without a break. It is zeroed on release or crash and
        /// compared against timeToActivate.
        /// </summary>
        protected float timeHoldingMove = 0f;
        /// <summary>
        /// True only while SetSkillMoveSafeToLand is waiting. It stops OnComboInactive from
        /// starting the coroutine again, and subclasses read it for their animator bools.
        /// </summary>
        protected bool deactivatingSkillMove = false;
        protected string trickName = "";
        private bool hasPlayedTrickStartFeedbacks = false;
        private bool hasPlayedFirstTrickHoldFeedbacks = false;
        /// <summary>
        /// Starts true so that a release without a completed hold plays no release feedbacks. It
        /// turns false only when the hold feedbacks play.
        /// </summary>
        private bool hasPlayedTrickReleaseFeedbacks = true;
        private bool hasActivated = false;

        public MMFeedbacks TrickStartFeedbacks;
        public MMFeedbacks TrickActiveFeedbacks;
        public MMFeedbacks TrickReleaseFeedbacks;

        public void ResetFeedbackState()
        {
            hasPlayedTrickStartFeedbacks = false;
            hasPlayedFirstTrickHoldFeedbacks = false;
            hasPlayedTrickReleaseFeedbacks = true;
        }

        protected override void HandleInput()
        {
            // A crash clears the hold time and resets the controller's trick state before any
            // other check runs.
            if(_brirarioController.HasCrashed){
                timeHoldingMove = 0f;
                _brirarioController.ResetTrickState();
                return;
            }

            if(_brirarioController.IsCollidingWithPlatform || _brirarioController.IsLunging || _brirarioController.HasTakenDamage || _brirarioController.IsGrinding || _condition.CurrentState == CharacterStates.CharacterConditions.Paused){
                return;
            }

            // While another trick holds the controller's active state, this one receives no input,
            // so a second trick cannot start while one is active.
            if(_brirarioController.ActiveTrickCount > 0 && !_brirarioController.isTrickStateActive(trickName)){
                return;
            }

            if(IsButtonComboPressed()){
                OnComboActive();
            }else{
                OnComboInactive();
            }
        }

        protected void OnComboActive()
        {
            if(!hasPlayedTrickStartFeedbacks){
                TrickStartFeedbacks.PlayFeedbacks();
                // Calling ResetFeedbackState here gives the hold and release flags a fresh start
                // for this press. It also clears the start flag, which the next line sets back.
                ResetFeedbackState();
                hasPlayedTrickStartFeedbacks = true;
            }

            timeHoldingMove += Time.deltaTime;
            // Pressing again cancels any pending safe-to-land wait and clears its flag, so the
            // trick stays active with no gap.
            StopCoroutine("SetSkillMoveSafeToLand");
            deactivatingSkillMove = false;
            _brirarioController.enableTrickState(trickName);
            if(timeHoldingMove >= timeToActivate){ //accumulate points after holding skill move for x seconds
                if(!hasPlayedFirstTrickHoldFeedbacks){
                    TrickActiveFeedbacks.PlayFeedbacks();
                    hasPlayedFirstTrickHoldFeedbacks = true;
                    hasPlayedTrickReleaseFeedbacks = false;
                }
                
                // The first scoring frame sends the full pointRatePerSecond with the flag set to
                // true, then returns, so it adds nothing for that frame's time. Later frames send
                // rate times frame time, e.g. 100 × 0.016 = 1.6 points at about 60 fps.
                if(!hasActivated){
                    MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, trickName, pointRatePerSecond, true));
                    hasActivated = true;
                    return;
                }

                MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, trickName, pointRatePerSecond * Time.deltaTime, false));
            }
        }

        protected void OnComboInactive()
        {
            // Release clears the hold timer, so the next press must wait timeToActivate again
            // before it scores.
            hasActivated = false;

            timeHoldingMove = 0f;
            // The wait starts only once per release. deactivatingSkillMove stays true while the
            // coroutine runs, so later inactive frames skip this block.
            if(_brirarioController.isTrickStateActive(trickName) && !deactivatingSkillMove){
                if(!hasPlayedTrickReleaseFeedbacks){
                    TrickReleaseFeedbacks.PlayFeedbacks();
                    hasPlayedTrickReleaseFeedbacks = true;
                    hasPlayedTrickStartFeedbacks = false;
                }

                StartCoroutine("SetSkillMoveSafeToLand");
            }
        }

        /// <summary>
        /// Started and stopped by its string name. After timeToSafeToLand seconds it resets the
        /// feedback flags and switches the controller's trick state off.
        /// </summary>
        protected IEnumerator SetSkillMoveSafeToLand()
        {
            deactivatingSkillMove = true;
            yield return new WaitForSeconds(timeToSafeToLand);
            ResetFeedbackState();
            _brirarioController.disableTrickState(trickName);
            deactivatingSkillMove = false;
        }

        /// <summary>
        /// The base returns false, so a trick subclass that doesn't override this never activates.
        /// </summary>
        protected virtual bool IsButtonComboPressed(){
            Debug.Log("You haven't implemented IsButtonComboPressed for this move!");
            return false;
        }
        
        protected bool IsTrickMod1AxisPressed()
        {
            return (_inputManager.ShootAxis == MMInput.ButtonStates.ButtonPressed);
        }

        protected bool IsTrickMod2AxisPressed()
        {
            return (_inputManager.SecondaryShootAxis == MMInput.ButtonStates.ButtonPressed);
        }
    }
}
