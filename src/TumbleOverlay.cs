/*
 * Flashes an image through a colour gradient: Trigger starts a coroutine that sweeps from the
 * gradient's start to its end over the given duration, one step per frame, then snaps back to the
 * start colour. Start must run first so the image is cached and shown in the off colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario
{
	[AddComponentMenu("Brirario/GUI/Tumble Overlay")]
	public class TumbleOverlay : MonoBehaviour
	{
		public Gradient OffToOn; 
		  private Image _image;
		  private float _timeExpired;

		/// Sets overlay to be visible
		public void Start()
		{
			_image = gameObject.GetComponent<Image>();
			_image.enabled = true;
			_image.color = OffToOn.Evaluate(0);
		}

		  public void Trigger(float duration)
		  {
			  StartCoroutine(Illustrate(duration));
		  }

		  private IEnumerator Illustrate(float duration)
		  {
			  _timeExpired = 0;

			  while (_timeExpired < duration)
			  {
				  _timeExpired += Time.deltaTime;
				  var interpolation = _timeExpired / duration;
				  // Mathf.Lerp clamps the ratio, so a last frame that overshoots the duration
				  // still samples the end colour. With a duration of zero the loop is skipped.
				  _image.color = OffToOn.Evaluate(Mathf.Lerp(0, 1, interpolation));
				  yield return null;
			}
			
			  // return image to off state
			  _image.color = OffToOn.Evaluate(0); 
			  yield return null;
		  }
	}
}
