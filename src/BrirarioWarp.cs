/*
 * Teleports the rider. A right mouse click moves the object and controller to the clicked world
 * point. The swim button warps to the scene's checkpoints in turn, wrapping back to the first
 * after the last. Checkpoints are collected once at initialization.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/Brirario Warp")]
	public class BrirarioWarp : BrirarioAbility
	{
		CheckPoint[] CheckPoints;
		int activeCheckpointIndex = 0;

		protected override void Initialization(){
			base.Initialization();
			// Collected once, so checkpoints added later are not included. The order is whatever
			// FindObjectsOfType returns.
			CheckPoints = FindObjectsOfType<CheckPoint>();
		}

		protected override void HandleInput()
		{
			if(_condition.CurrentState == CharacterStates.CharacterConditions.Paused){
				return;
			}

			if (Input.GetMouseButtonDown(1))
			{
				Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// The z value is forced to 0 because the converted point carries the camera's
				// depth.
				worldPosition.z = 0f;

				gameObject.transform.position = worldPosition;
				
				_brirarioController.WarpTo(worldPosition);
			}


			// With no checkpoints in the scene there is nowhere to warp to.
			if(_inputManager.SwimButton.State.CurrentState == MMInput.ButtonStates.ButtonDown && CheckPoints.Length > 0){
				_brirarioController.WarpTo(CheckPoints[activeCheckpointIndex].transform.position);
				// The index cycles through the checkpoints: with three, successive presses go to
				// 0, 1, 2, then 0 again.
				activeCheckpointIndex++;
				if(activeCheckpointIndex > CheckPoints.Length-1){
					activeCheckpointIndex = 0;
				}
			}
				
		}
	}
}
