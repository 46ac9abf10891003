/*
 * The method trick: the shared air-trick flow under trickName "method", triggered by holding the
 * secondary trick modifier together with glide. Two animator bools follow the trick's phases. The
 * activating bool is on while the controller has the trick state active and no safe-to-land wait
 * is running. The deactivating bool is on during that wait.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Abilities/Skill Moves/Brirario Method")]
    public class BrirarioMethod : BrirarioAirTrick
    {
        protected string _activatingAnimationParameterName = "ActivatingMethod";
        protected int _activatingAnimationParameter;

        protected string _deactivatingAnimationParameterName = "DeactivatingMethod";
        protected int _deactivatingAnimationParameter;

        protected override void Initialization()
        {
            base.Initialization();
            // Set after base initialization. The base class keys the controller's trick state and
            // the score events on this name.
            trickName = "method";
        }

        protected override void InitializeAnimatorParameters()
        {
            RegisterAnimatorParameter (_activatingAnimationParameterName, AnimatorControllerParameterType.Bool, out _activatingAnimationParameter);
            RegisterAnimatorParameter (_deactivatingAnimationParameterName, AnimatorControllerParameterType.Bool, out _deactivatingAnimationParameter);
        }

        public override void UpdateAnimator()
        {
            // The two bools are never true together, because activating requires
            // deactivatingSkillMove to be false.
            MMAnimatorExtensions.UpdateAnimatorBool(_animator, _activatingAnimationParameter, (_brirarioController.isTrickStateActive(trickName) && !deactivatingSkillMove), _character._animatorParameters);
            MMAnimatorExtensions.UpdateAnimatorBool(_animator, _deactivatingAnimationParameter, (deactivatingSkillMove), _character._animatorParameters);
        }

        protected override bool IsButtonComboPressed(){
            // Glide with the secondary modifier does not start a grind, because the grind trigger
            // requires both modifiers to be released.
            return (IsTrickMod2AxisPressed() && _inputManager.GlideButton.State.CurrentState == MMInput.ButtonStates.ButtonPressed);
        }
    }
}
