using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Serialization;

// Add to player character
namespace Brirario
{
    public class BrirarioAbility : CharacterAbility
    {
        protected BrirarioController _brirarioController;

        protected override void Initialization()
        {
            base.Initialization();
            // Subclasses need a BrirarioController on the same GameObject, and Initialization must
            // run before they use it.
            _brirarioController = gameObject.GetComponent<BrirarioController>();
        }
    }
}
