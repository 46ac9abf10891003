/*
 * Tints a sprite by time scale on each physics step, using the gradient's end colour in normal
 * time and the colour at the current time scale otherwise, and leaving the colour unchanged while
 * the game is paused.
 */
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/GUI/Finesse Overlay")]
    public class FinesseOverlay : MonoBehaviour
    {
        public Gradient OffToOn; 
        private SpriteRenderer _spriteRenderer;
       
        public void Start()
        {
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            _spriteRenderer.enabled = true;
        }

        public void FixedUpdate()
        {
            if (BrirarioGameManager.Instance.Paused)
            {
                return;
            }
            
            if (BrirarioGameManager.Instance.IsNormalTime)
            {
                _spriteRenderer.color = OffToOn.Evaluate(1);
            }
            else
            {
                // Slower time moves the colour toward the gradient's start: a time scale of 0.5
                // samples its midpoint.
                _spriteRenderer.color = OffToOn.Evaluate(Time.timeScale);
            }
        }
    }
}
