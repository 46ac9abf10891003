using UnityEngine;
using static MoreMountains.Tools.MMInput;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Abilities/Skill Moves/Brirario Tailgrab")]
    public class BrirarioTailgrab : BrirarioAirTrick
    {
        protected override void Initialization()
        {
            base.Initialization();
            trickName = "tailgrab";
        }

        protected override bool IsButtonComboPressed()
        {
            // The trick fires only while the mod-1 axis is held and the glide button is in its
            // first-press state, so holding glide from before does not retrigger it.
            return IsTrickMod1AxisPressed() && _inputManager.GlideButton.State.CurrentState == ButtonStates.ButtonPressed;
        }
    }
}
