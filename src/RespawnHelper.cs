using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Utils/Respawn Helper")]
	public class RespawnHelper : MonoBehaviour
	{
		[Tooltip("Point from which to draw Front Raycast")]
		public Transform frontGroundedRayPoint;
		[Tooltip("Point from which to draw Reat Raycast")]
		public Transform rearGroundedRayPoint;
		public float raycastLength = 100f;

		/// <summary>
		/// Measures board clearance with two rays fired down from the front and rear of the board.
		/// </summary>
		float frontCollisionDistance;                                                                                               //how far away from the board the ray hit an object
		float rearCollisionDistance;                                                                                                    //how far away from the board the ray hit an object
		/// <summary>
		/// 270 is passed through NormalizedDirectionOf, so "down" follows the controller's frame.
		/// </summary>
		float down = 270;                                                                                                    //direction to cast the ray downwards

		public LayerMask boardPlatformMask;
		BrirarioController _brirarioController;

		//-------------------METHODS-------------------//
		public void Start()
		{
			_brirarioController = transform.parent.gameObject.GetComponent<BrirarioController>();
		}

		//get closest distance to an object
		public float ClosestDistance()
		{
			frontCollisionDistance = CollisionDistance(frontGroundedRayPoint);
			rearCollisionDistance = CollisionDistance(rearGroundedRayPoint);

			return Mathf.Min(frontCollisionDistance, rearCollisionDistance);
		}

		/// <summary>
		/// Uses the distances cached by the last ClosestDistance call, so that must run first. If
		/// the gap exceeds 0.2, the result tilts 10 degrees toward the lower end. Example: front
		/// 1.5 and rear 1.0 give -10.
		/// </summary>
		public float TargetRotation()
		{

			if (frontCollisionDistance - rearCollisionDistance > 0.2f)
			{
				return -10f;
			}
			else if (rearCollisionDistance - frontCollisionDistance > 0.2f)
			{
				return 10f;
			}
			else
			{
				return 0;
			}
		}

		float CollisionDistance(Transform origin)
		{
			//send out the raycast, set the layermask to be the ground so it only collides with the objects we are interested in
			return Physics2D.Raycast(origin.position, _brirarioController.NormalizedDirectionOf(down), raycastLength, boardPlatformMask).distance;
		}

		void OnDrawGizmos()
		{
			if (!_brirarioController) return;
			DrawDebugFor(frontGroundedRayPoint);
			DrawDebugFor(rearGroundedRayPoint);
		}

		void DrawDebugFor(Transform origin)
		{
			// Draw debug ray for visualization in editor window only
			Debug.DrawRay(origin.position, _brirarioController.NormalizedDirectionOf(down) * raycastLength, Color.red);
		}
	}
}
