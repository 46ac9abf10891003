using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    /// <summary>
    /// Keeps its own list of boosted controllers and applies force in FixedUpdate instead of the
    /// base class stay handling.
    /// </summary>
    [AddComponentMenu("Brirario/Environment/Brirario Surface Modifier")]
    public class BrirarioSurfaceModifier : SurfaceModifier
    {
        /// <summary>
        /// Holds at most one entry per controller; OnTriggerEnter2D checks for duplicates before
        /// adding.
        /// </summary>
        private List<BrirarioSurfaceModifierTarget> _brirarioTargets;

        [Tooltip("Instructs player controller which direction to boost in. Use true if moving from left to right")]
        public bool IsForward = true;

        public float Boostforce = 10f;
        
        protected BrirarioController _brirarioController;
        protected BrirarioCharacter _brirarioCharacter;
        
        /// <summary>
        /// base.Awake is not called, so only the target list is set up here.
        /// </summary>
        protected override void Awake()
        {
            _brirarioTargets = new List<BrirarioSurfaceModifierTarget>();
        }

        /// <summary>
        /// Unused, done in Selection process
        /// Overriding while the built in methods get sorted out
        /// </summary>
        /// <param name="collider"></param>
        public override void OnTriggerStay2D(Collider2D collider)
        {
        }

        /// <summary>
        /// Add current character to modifier
        /// </summary>
        /// <param name="collider"></param>
        public void OnTriggerEnter2D(Collider2D collider)
        {
            // Only the object named "Snowboard Collider" is accepted. Its grandparent must carry a
            // Snowboard component.
            if (collider.gameObject.name != "Snowboard Collider")
                return;
            
            _brirarioController = collider
                                .gameObject
                                .transform.parent
                                .transform.parent
                                .GetComponent<Snowboard>().BrirarioController;
            // The character always comes from the level manager, whatever collider entered.
            _brirarioCharacter = BrirarioLevelManager.Instance.BrirarioCharacter;

            if (!_brirarioController)
            {
                Debug.Log("null controller");
                return;
            }

            // Check if target is already in the list; add if not
            var isInList = false;
            // Matches by controller, so a second snowboard collider from the same rider adds
            // nothing.
            foreach (var target in _brirarioTargets)
            {
                if (target.TargetController == _brirarioController)
                    isInList = true;
            }

            if (!isInList)
            {
                var brirarioSurfaceModifierTarget = new BrirarioSurfaceModifierTarget();
                brirarioSurfaceModifierTarget.TargetController = _brirarioController;
                brirarioSurfaceModifierTarget.TargetCharacter = _brirarioCharacter;
                _brirarioTargets.Add(brirarioSurfaceModifierTarget);
            }
        }

        /// <summary>
        /// Remove current character from the Modifier
        /// </summary>
        /// <param name="collider"></param>
        protected override void OnTriggerExit2D(Collider2D collider)
        {
            // Skip any collider but the snowboard's, as on entry
            if (collider.gameObject.name != "Snowboard Collider")
                return;
            
            // The exit uses the last controller stored on entry, not one taken from the exiting
            // collider.
            if (_brirarioController == null)
                return;
            
            // Look if in list of targets; get position in the list if yes
            var isInList = false;
            // placeInArray keeps the last match. With no duplicates there is only one.
            var placeInArray = 0;
            var i = 0;
            foreach (var target in _brirarioTargets)
            {
                if (target.TargetController == _brirarioController)
                {
                    placeInArray = i;
                    isInList = true;
                }
                
                i++;
            }

            // remove target form the list if yes
            if (isInList)
            {
                // Forces are zeroed before removal only when the inherited ResetForcesOnExit is
                // set.
                if(ResetForcesOnExit)
                { 
                    _brirarioController.SetForce(Vector2.zero);
                }
                _brirarioTargets.RemoveAt(placeInArray);
            }
        }
        


        /// <summary>
        /// Applys force of modifier to current character
        /// </summary>
        protected void FixedUpdate()
        {
            // Nothing to iterate through, so exit
            if (_brirarioTargets.Count == 0 
                || !_brirarioController.IsCollidingWithPlatform)
                return;

            // A dead character is flagged for removal here; the loop stops and the removal below
            // runs.
            var isRemoving = false;
            var placeInArray = 0;

            // Iterate through all modifier targets and apply force, 
            // Checking to see if cooldown is exceeded
            for (var i = 0; i < _brirarioTargets.Count; i++)
            {
                // The entry is a struct copy, written back into the list below once its
                // timestamps change.
                var currentTarget = _brirarioTargets[i];
                
                // Destroying self null check, causes error without. 
                if (_brirarioController == null)
                    return;
                
                if (_brirarioCharacter != null 
                    && _brirarioCharacter.ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead)
                {
                    isRemoving = true;
                    placeInArray = i;
                    break;
                }


                // The x and y axes have separate cooldowns. With a cooldown of 0.5, force is
                // applied again only when more than 0.5 s has passed since LastForceAppliedAt.x.
                if (Time.time - currentTarget.LastForceAppliedAt.x > ForceApplicationCooldownDuration.x)
                {
                    if (ForceApplicationMode == ForceApplicationModes.Additive)
                    {
                        // Use additve force
                        _brirarioController.PredefinedDirectionalBoost(IsForward, Boostforce);
                    }
                    else
                    {
                        // In impulse mode AddedForce.x is used, and IsForward and Boostforce are
                        // ignored.
                        _brirarioController.ApplyImpulseForce(new Vector2(AddedForce.x, 0));
                    }
                    
                    currentTarget.LastForceAppliedAt = currentTarget.LastForceAppliedAt.MMSetX(Time.time);
                }
                if (Time.time - currentTarget.LastForceAppliedAt.y > ForceApplicationCooldownDuration.y)
                {
                    if (ForceApplicationMode == ForceApplicationModes.Additive)
                    {
                        // Use Additive force
                        var velocity = Mathf.Sqrt(2f * AddedForce.y * -_brirarioController.Parameters.Gravity);
                        _brirarioController.ApplyForce(new Vector2(0, velocity));
                    }
                    else
                    {
                        // Use Impulse force
                        _brirarioController.ApplyImpulseForce(new Vector2(0, AddedForce.y));
                    }

                    currentTarget.LastForceAppliedAt = currentTarget.LastForceAppliedAt.MMSetY(Time.time);
                }

                _brirarioTargets[i] = currentTarget;
            }

            // Removal happens after the loop so the list is not changed while it is being
            // enumerated.
            if (isRemoving)
            {
                _brirarioTargets.RemoveAt(placeInArray);
                isRemoving = false;
            }
        }

        /// <summary>
        /// Empty override, so the base class Update logic never runs.
        /// </summary>
        protected override void Update()
        {
            
        }
    }
}
