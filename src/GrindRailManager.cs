/*
 * Treats every GrindRailSegment below this object as one rail: the segments are gathered once in
 * Start, and the methods clear their flags, report whether any was used, and reset them all after
 * a delay. Start replaces any Inspector-set RightPoint and LeftPoint with children of those exact
 * names, so the other methods need Start to have run first.
 */
using System.Collections;
using UnityEngine;

namespace Brirario
{
    /// <summary>
    /// Manages a grind rail.
    /// </summary>
    [AddComponentMenu("Brirario/Character/Abilities/Grind Rail Manager")]
    public class GrindRailManager : MonoBehaviour
    {
        private GrindRailSegment[] GrindRailSegments;

        public Transform RightPoint;
        public Transform LeftPoint;
        
        
        // Start is called before the first frame update
        public void Start()
        {
            GrindRailSegments = gameObject.GetComponentsInChildren<GrindRailSegment>();
            RightPoint = transform.Find("RightPoint");
            LeftPoint = transform.Find("LeftPoint");
        }

        public void DeactivateSegments()
        {
            for (var i = 0; i < GrindRailSegments.Length; i++)
            {
                GrindRailSegments[i].IsCurrentGrindSegment = false;
            }
        }

        public bool IsNewGrind()
        {
            // One used segment marks the whole rail as not new; a rail with no segments counts as
            // new.
            for (var i = 0; i < GrindRailSegments.Length; i++)
            {
                if (GrindRailSegments[i].WasUsed)
                    return false;
            }

            return true;
        }

        public bool IsInBounds(Transform transform)
        {
            // Only x is compared, and the edges count as inside: with LeftPoint at 0 and
            // RightPoint at 10, x of 10 is in bounds and 10.1 is not.
            if (transform.position.x > RightPoint.transform.position.x 
                || transform.position.x < LeftPoint.transform.position.x)
                return false;

            return true;
        }
        
        
        
        /// <summary>
        /// Reset grind usability after seconds
        /// </summary>
        /// <param name="seconds"></param>
        public void ReactivateSegments(float seconds)
        {
            // Each call starts its own coroutine, so overlapping calls each reset the rail after
            // their own delay.
            StartCoroutine(ReactivateSegmentsCo(seconds));
        }
        
        
        /// <summary>
        /// Coroutine to reactivate the grind for all segments
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private IEnumerator ReactivateSegmentsCo(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            for (var i = 0; i < GrindRailSegments.Length; i++)
            {
                GrindRailSegments[i].IsCurrentGrindSegment = false;
                // Unlike DeactivateSegments, this also clears WasUsed, so IsNewGrind returns true
                // again.
                GrindRailSegments[i].WasUsed = false;
            }
        }
    }
}
