/*
 * Attaches the character to a rail through a SliderJoint2D. Entering a Rail-tagged trigger aligns
 * this object and the balance bar to the rail and enables the joint along the rail's angle.
 * Leaving the rail, or dropping below 2 units per second, ends the grind. EndGrind clears the
 * joint and tells BrirarioController whether the dismount was voluntary, and disabling the object
 * resets its rotations.
 */
using System;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Abilities/RailConnector")]
    public class RailConnector : MonoBehaviour
    {
        SliderJoint2D      SliderJoint2D;
        private GameObject railBalancer;

        [Tooltip("It is required that this is hooked up to the Brirario Controller Game Object")]
        public BrirarioController BrirarioController;

        private bool _grinding;
        
        private   CircleCollider2D  CircleCollider2D;
        private   Vector3           InitialColliderSize;

        private Vector2 ClosestPoint;

        public GameObject BalanceBar;
        public GameObject BalanceBarIndicator;
        
        private Rigidbody2D rb2d;

        public void Awake()
        {
            SliderJoint2D  = GetComponent<SliderJoint2D>();
            // Needs a direct child named RailBalancer. If there is none, Find returns null and
            // this line throws.
            railBalancer   = transform.Find("RailBalancer").gameObject;
            CircleCollider2D = GetComponent<CircleCollider2D>();
            rb2d           = GetComponent<Rigidbody2D>();
        }
        
        public void OnDisable()
        {
            // Resets both rotations so the next enable starts upright.
            transform.rotation        = Quaternion.identity;
            railBalancer.transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// A squared speed under 4 means under 2 units per second. This runs only while the
        /// grinding container is active, and the controller ignores an end when no grind is
        /// active.
        /// </summary>
        public void FixedUpdate()
        {
            // Comparing squared speed avoids a square root. For example, a velocity of (1.5, 1)
            // has a squared speed of 3.25, which is under 4, so the grind ends.
            if(rb2d.velocity.sqrMagnitude < 4)
            {
                Debug.Log("Too slow: dismounted grind");
                EndGrind(false);
            }
        }
        
        public void OnTriggerEnter2D(Collider2D collider2D)
        {
            GameObject otherObject = collider2D.gameObject;
            if ( otherObject.tag == "Rail" )
            {
               
                ClosestPoint = collider2D.ClosestPoint(transform.position);
                
                Connect(otherObject);
            }
        }

        public void OnTriggerExit2D(Collider2D collider2D)
        {
            // Exits are ignored while not grinding, so an exit after a too-slow dismount does not
            // end the grind a second time.
            if ( !_grinding )
            {
                return;
            }

            if ( collider2D.gameObject.tag == "Rail" )
            {
                Debug.Log("Reached end of grindable surface or jumped: dismounted grind");
                EndGrind(true);
            }
        }

        public void Connect(GameObject rail)
        {
            // Resetting to identity first makes the subtraction below equal to minus the rail's
            // angles. For example, a rail at z 30 gives a balanceDegrees z of -30, which is added
            // to the bar after this object turns to 30.
            transform.rotation = Quaternion.identity;
            BalanceBar.transform.rotation = Quaternion.identity;
            Vector3 balanceDegrees = transform.rotation.eulerAngles - rail.transform.rotation.eulerAngles;
            
            transform.rotation = rail.transform.rotation;
            BalanceBar.transform.eulerAngles += balanceDegrees;
            // The joint connects to the first Rigidbody2D found on the rail or its children.
            SliderJoint2D.connectedBody = rail.GetComponentInChildren<Rigidbody2D>();
            // The joint's angle is in degrees, the rail's z rotation.
            SliderJoint2D.angle = rail.transform.rotation.eulerAngles.z;
            SliderJoint2D.enabled = true;
            _grinding    = true;
            railBalancer.SetActive(true);
        }

        public void EndGrind(bool wasVoluntary)
        {
            // The joint is released before the controller is notified, so the body is already free
            // when the controller handles the end.
            SliderJoint2D.connectedBody = null;
            SliderJoint2D.enabled = false;
            _grinding = false;
            BrirarioController.EndGrind(wasVoluntary);
            BalanceBar.transform.rotation = Quaternion.identity;
            
        }

        
    }
    
}
