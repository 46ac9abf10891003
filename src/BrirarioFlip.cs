/*
 * Spins the snowboard by adding Z torque each physics step, scaled by the square of the stick
 * input so small deflections turn gently. Torque stops being added once angular velocity reaches
 * maxSpinAngularVelocity in the input's direction. Stick input under 0.25, or any blocking state,
 * adds nothing.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Flip")]
	public class BrirarioFlip : BrirarioAbility
	{
		public float torque = 10f;
		public float maxSpinAngularVelocity = 200f;
		private FlipStateTracker FlipStateTracker;

        protected override void Initialization()
        {
			FlipStateTracker = GetComponent<FlipStateTracker>();
            base.Initialization();
        }

        protected override void HandleInput(){}

		public void FixedUpdate()
		{
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused || !_brirarioController.CanFlip || _brirarioController.HasTakenDamage || _brirarioController.IsGrinding || _brirarioController.IsTumbling || Mathf.Abs(_horizontalInput) < 0.25f){
				return;
			}

			if(_horizontalInput < 0){
				if(_brirarioController.AngularVelocity < maxSpinAngularVelocity){
					// Squaring loses the sign, so it is put back here. For example, input -0.5
					// gives -0.25, and with the default torque of 10 the applied torque is -10 ×
					// -0.25 = +2.5.
					ApplyRotationalAccel(-Mathf.Pow(_horizontalInput, 2));
				}
			}else{
				if(_brirarioController.AngularVelocity > -maxSpinAngularVelocity){
					ApplyRotationalAccel(Mathf.Pow(_horizontalInput, 2));
				}
			}
		}

		private void ApplyRotationalAccel(float input)
		{
			_brirarioController.AddZTorqueToSnowboard(-torque * input);
		}
	}
}
