/*
 * Balances the player on a rail using a limited hinge. Awake stores the configured angle limits
 * and locks the joint at zero. Each OnEnable resets rotation and, after stickyBalanceTime, opens
 * the limits, frees rotation and applies a random torque. OnDisable locks the joint again. Each
 * physics step mirrors the joint angle on a balance bar and ends the grind through the parent's
 * RailConnector when a limit is reached.
 */
using System.Collections;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
	[AddComponentMenu("Brirario/Character/Abilities/RailBalancer")]
	public class RailBalancer : MonoBehaviour
	{
		//---------------------PUBLIC---------------------//
		[Tooltip("Where the center of mass of object is. Default is near the 'head' of the player")]
		public Vector3 centerOfMassPosition = new Vector3(0, 0.5f, 0);
		[Tooltip("Low and high range of initial Torque after Sticky Balance Time")]
		public float initialTorque = 20f;
		[Tooltip("Amount of time player stays upright and does not need to control their balance")]
		public float stickyBalanceTime = 0.3f;
		[Tooltip("Max angle of Hinge joint rotation (inverse of Min suggested)")]
		public float maxAngle = 30f;
		[Tooltip("Min angle of Hinge joint rotation (inverse of Max suggested)")]
		public float minAngle = -30f;

		private Rigidbody2D rb2d;
		private HingeJoint2D hingeJoint2D;
		private JointAngleLimits2D jointAngleLimits2D;
		/// <summary>
		/// Min and max are both zero, so this value holds the hinge upright.
		/// </summary>
		private JointAngleLimits2D lockedAngleLimits2D;
		private RailConnector RailConnector;

		public GameObject BalanceBarIndicator;


		public void Awake()
		{
			rb2d = GetComponent<Rigidbody2D>();
			rb2d.centerOfMass = centerOfMassPosition;

			//set up jointAngleLimits
			hingeJoint2D = GetComponent<HingeJoint2D>();
			jointAngleLimits2D = hingeJoint2D.limits;
			jointAngleLimits2D.max = maxAngle;
			jointAngleLimits2D.min = minAngle;

			lockedAngleLimits2D.max = 0;
			lockedAngleLimits2D.min = 0;

			hingeJoint2D.limits = lockedAngleLimits2D;

			// A parent with a RailConnector is required, because FixedUpdate calls it when balance
			// fails.
			RailConnector = transform.parent.gameObject.GetComponent<RailConnector>();
		}

		// Called when first initialized, and when reinitialized from pool
		public void OnEnable()
		{
			transform.rotation = Quaternion.identity;
			StartCoroutine("EnableHingeJoint");
		}

		//Co-routine that applies CharacterBalancer to a Character (Ragdoll player) hingeJoint2D, after stickyBalanceTime
		IEnumerator EnableHingeJoint()
		{
			yield return new WaitForSeconds(stickyBalanceTime);

			hingeJoint2D.limits = jointAngleLimits2D;
			rb2d.constraints = RigidbodyConstraints2D.None;
			// The kick is random in the range -initialTorque to initialTorque (20 by default), so
			// balance starts off-centre in a random direction.
			rb2d.AddTorque(Random.Range(-initialTorque, initialTorque));
		}


		public void OnDisable()
		{
			rb2d.constraints = RigidbodyConstraints2D.FreezeRotation;
			hingeJoint2D.limits = lockedAngleLimits2D;
		}


		public void FixedUpdate()
		{
			BalanceBarIndicator.transform.eulerAngles = new Vector3(0, 0, -hingeJoint2D.jointAngle);

			// Reaching either limit (±30 degrees by default) counts as a fall and calls
			// EndGrind(false) on every physics step the joint stays there.
			if (hingeJoint2D.limitState == JointLimitState2D.UpperLimit || hingeJoint2D.limitState == JointLimitState2D.LowerLimit)
			{
				Debug.Log("Hit Angle Limit on Hinge Joint: dismounted grind");
				RailConnector.EndGrind(false);
			}
		}

		public void OnDrawGizmos()
		{
			Gizmos.color = MMColors.Blue;
			Gizmos.DrawSphere(transform.TransformPoint(centerOfMassPosition), 0.05f);
		}
	}
}
