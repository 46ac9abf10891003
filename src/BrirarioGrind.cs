/*
 * Handles rail grinding. Update scores points while the controller is grinding, counts time since
 * the last grind, and decides each frame whether a grind may start through CanGrind. FixedUpdate
 * starts a grind when glide is held with neither trick modifier. While grinding, it turns
 * horizontal input into balancing torque on grindRb2D. NotifyInvoluntaryEndGrind restarts the
 * failure timeout, so the next grind must wait grindTimeout.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using MoreMountains.Feedbacks;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Grind")]
	public class BrirarioGrind : BrirarioAbility
	{
		public GameObject Audio;
		public GameObject Particle;

		[Tooltip("Minimun length of time after a grind that must expire before player can start a new grind")]
		public float grindTimeout;
		[Tooltip("Amount of torque placed on rigid body when player inputs _horizontalInput")]
		public float torque = 10f;
		[Tooltip("Rigid body whose balance this component will control")]
		public Rigidbody2D grindRb2D;

		protected int _animationParameter;
		protected string _animationParameterName = "Grinding";

		private float pointRatePerSecond = 100f;
		private bool _isInitialGrindScoreFrame = true;

		/// <summary>
		/// Seconds since the last involuntary grind end. It starts at grindTimeout, so it passes
		/// the check after the first frame.
		/// </summary>
		float grindFailureTimeoutElapsed;

		protected override void Initialization()
		{
			base.Initialization();
			grindFailureTimeoutElapsed = grindTimeout;
		}

    	protected override void InitializeAnimatorParameters()
    	{
    	    RegisterAnimatorParameter (_animationParameterName, AnimatorControllerParameterType.Bool, out _animationParameter);
    	}

		public override void UpdateAnimator()
		{
			MMAnimatorExtensions.UpdateAnimatorBool(_animator, _animationParameter, (_brirarioController.IsGrinding), _character._animatorParameters);
		}

		public void Update()
		{
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused){
				// The audio and particle objects are switched every frame by pause state alone,
				// whether or not a grind is running.
				Audio.SetActive(false);
				Particle.SetActive(false);
			}else{
				Audio.SetActive(true);
				Particle.SetActive(true);
			}

			if(_brirarioController.IsGrinding){
				if(_isInitialGrindScoreFrame){
					// Points per frame are rounded to an int. At 60 fps, 100 × 0.0167 rounds to 2,
					// so about 120 points per second are sent.
					MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, "grind", (int)Mathf.Round(pointRatePerSecond * Time.deltaTime), true));
					_isInitialGrindScoreFrame = false;
				}else{
					MMEventManager.TriggerEvent(new ScoreEvent(ScoreEvent.ScoreEventTypes.AddTrickScore, "grind", (int)Mathf.Round(pointRatePerSecond * Time.deltaTime), false));
				}
			}else{
				_brirarioController.TimeSinceGrinding += Time.deltaTime;
				_isInitialGrindScoreFrame = true;
			}

            grindFailureTimeoutElapsed += Time.deltaTime;
			if(_brirarioController.IsCollidingWithGrindable && grindFailureTimeoutElapsed > grindTimeout && _brirarioController.TimeSinceGrinding > grindTimeout && Mathf.Abs(_brirarioController.Velocity.x) > 2f){
				// A grind needs contact with a grindable, both timeouts passed, horizontal speed
				// above 2, and rotation within 90° of 0 on either side (270–360 or 0–90 degrees).
				if(_brirarioController.EulerRotation >= 270 && _brirarioController.EulerRotation <= 360 || _brirarioController.EulerRotation >= 0 && _brirarioController.EulerRotation <= 90){
					_brirarioController.CanGrind = true;
					return;
				}
			}

			_brirarioController.CanGrind = false;
		}

		protected override void HandleInput(){}

		public void FixedUpdate()
		{
			// Nothing runs unless a grind is in progress or allowed.
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused || _brirarioController.IsTumbling || !_brirarioController.CanGrind && !_brirarioController.IsGrinding){
				return;
			}

			if(_brirarioController.IsGrinding){
				if(Mathf.Abs(_horizontalInput) > _brirarioController.MovementDeadzone){
					grindRb2D.AddTorque(-torque * _horizontalInput);
				}
				return;
			}

			// Glide must be held without either trick modifier, so a trick combo that uses glide
			// doesn't also start a grind.
			if(_inputManager.GlideButton.State.CurrentState == MMInput.ButtonStates.ButtonPressed && _inputManager.ShootAxis != MMInput.ButtonStates.ButtonPressed && _inputManager.SecondaryShootAxis != MMInput.ButtonStates.ButtonPressed){
				_brirarioController.StartGrind();
			}
		}

		public void NotifyInvoluntaryEndGrind(){
			grindFailureTimeoutElapsed = 0f;
		}
	}
}
