/*
 * Shakes a UI element each frame by offsetting it from its starting local position with fresh
 * random X and Y values, leaving Z unchanged.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/GUI/CurrentPickupMultiplier")]
    public class CurrentPickupMultiplier : MonoBehaviour
    {
        /// Distance from center that the text container will move each frame
        public float ShakeFactor = 5;

        private RectTransform _rectTransform;
        private Vector3 _startingPosition;
        
        public void Start()
        {
            _rectTransform = gameObject.GetComponent<RectTransform>();
            _startingPosition = _rectTransform.localPosition;
        }
        
        public void Update()
        {
            // Offsets are taken from the stored start, not the last position, so the element never
            // drifts: with ShakeFactor 5 it stays within 5 units on each axis.
            _rectTransform.localPosition = _startingPosition + new Vector3(Random.Range(-ShakeFactor, ShakeFactor), Random.Range(-ShakeFactor, ShakeFactor), 0);
        }
    }
}
