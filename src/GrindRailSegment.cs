using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    /// <summary>
    /// Represents a segment of a rail
    /// </summary>
    [AddComponentMenu("Brirario/Character/Abilities/Grind Rail Segment")]
    public class GrindRailSegment : MonoBehaviour
    {
        [MMReadOnly]
        public bool IsCurrentGrindSegment;
        [MMReadOnly]
        public bool WasUsed;
        
        [MMReadOnly]
        public GrindRailManager GrindRailManager;        
        
        // Start is called before the first frame update
        public void Start()
        {
            // The manager must be a component of the direct parent; otherwise this stays null.
            GrindRailManager = transform.parent.gameObject.GetComponent<GrindRailManager>();
        }
    }
}
