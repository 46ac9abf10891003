/*
 * Tints this sprite from the OffToOn gradient according to time scale. At normal time it shows the
 * gradient's end colour, and while the game is paused it leaves the colour unchanged.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Finesse Outline")]
    public class FinesseOutline : MonoBehaviour
    {
        public Gradient OffToOn;
        private SpriteRenderer _spriteRenderer;
        
        public void Start()
        {
            _spriteRenderer         = GetComponent<SpriteRenderer>();
            _spriteRenderer.enabled = true;
        }
        
        public void Update()
        {
            if ( BrirarioGameManager.Instance.Paused) return;
            
            if ( BrirarioGameManager.Instance.IsNormalTime )
            {
                _spriteRenderer.color = OffToOn.Evaluate(1);
                return;
            }
            
            // Time scale picks the position in the gradient. For example, 0.5 gives the midpoint
            // colour and 0 gives the start colour.
            _spriteRenderer.color = OffToOn.Evaluate(Time.timeScale);
        }
    }
}
