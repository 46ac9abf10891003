/*
 * Pauses the character by switching its condition to Paused, and unpauses by restoring whatever
 * state came before. The other abilities check for Paused and skip their work.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Abilities/Brirario Pause")]
	public class BrirarioPause : CharacterPause
	{
        BrirarioController _brirarioController;

        public void Awake()
        {
            _brirarioController = GetComponent<BrirarioController>();
        }

		public override void PauseCharacter()
		{
			_condition.ChangeState(CharacterStates.CharacterConditions.Paused);
		}
		
		public override void UnPauseCharacter()
		{
			_condition.RestorePreviousState();
		}
	}
}
