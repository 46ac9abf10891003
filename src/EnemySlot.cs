/*
 * One seat on a carrier. EnemyCarrier.FirstAvailableSlot sets Occupied when it hands this slot
 * out.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Enemies/Mount/Enemy Slot")]
    public class EnemySlot : MonoBehaviour
    {
        [MMReadOnly]
        public bool Occupied;

        public void OnDrawGizmos()
        {
            Gizmos.color = MMColors.Orange;
            Gizmos.DrawSphere(this.transform.position, this.transform.localScale.x * 2);
        }
    }
}
