/*
 * Draws a line from the glove's parent to the glove while the line is on, refreshing both ends
 * each physics step. EnableLine and DisableLine switch the flag and the renderer together.
 */
using UnityEngine;

namespace Brirario 
{
	[AddComponentMenu("Brirario/Character/Boss/Boss Boxing Glove")]
	[RequireComponent(typeof(LineRenderer))]
	public class BossBoxingGlove : MonoBehaviour 
	{
		private LineRenderer _lineRenderer;
		private bool lineEnabled = false;
		
		public void Start()
		{
			_lineRenderer = GetComponent<LineRenderer>();
		}
		
		public void FixedUpdate()
		{
			if (!lineEnabled)
			{
				_lineRenderer.SetPositions(new Vector3[0]);
				return;
			}

			var positions = new Vector3[2];
			// Both ends are read again each step, so the line follows the parent and the glove as
			// they move.
			positions[0] = transform.parent.position;
			positions[1] = transform.position;

			_lineRenderer.SetPositions(positions);
		}

		public void EnableLine()
		{
			lineEnabled = true;
			_lineRenderer.enabled = true;
		}

		public void DisableLine()
		{
			lineEnabled = false;
			_lineRenderer.enabled = false;
		}
	}
}
