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
            // Like the other air tricks, the combo holds while the mod-1 axis and the glide button
            // are both held.
            return IsTrickMod1AxisPressed() && _inputManager.GlideButton.State.CurrentState == ButtonStates.ButtonPressed;
        }
    }
}
