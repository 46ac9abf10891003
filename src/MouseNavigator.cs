using System.Collections;
using Cinemachine;
using UnityEngine;

// Add to Virtual Camera with Mouse Navigation Target
namespace Brirario
{
    [AddComponentMenu("Brirario/Camera/Mouse Navigator")]
    public class MouseNavigator : MonoBehaviour
    {
        public int edgeTreshold = 20;

        CinemachineVirtualCamera _virtualCamera;
        BrirarioCameraController _brirarioCameraController;

        float defaultOrthographicSize = 100f;
        Transform followable;
        public GameObject mouseTargetPrefab;
        GameObject mouseTarget;

        // Start is called before the first frame update
        void Start()
        {
            _virtualCamera = gameObject.GetComponent<CinemachineVirtualCamera>();
            _brirarioCameraController = gameObject.GetComponent<BrirarioCameraController>();
            StartCoroutine("SetFollowableObject");
        }

        /// <summary>
        /// Follow is read after the first fixed update, not in Start. Until then followable is
        /// null, so an edge hit would set Follow to null.
        /// </summary>
        IEnumerator SetFollowableObject()
        {
            yield return new WaitForFixedUpdate();
            // Get Original Target for virtual camera
            followable = _virtualCamera.Follow;
        }

        // Update is called once per frame
        void Update()
        {
            // The edge check runs first, so touching a screen edge always hands the camera back to
            // its follow target, even mid-drag.
            if (Input.mousePosition.x <= edgeTreshold
                || Input.mousePosition.y <= edgeTreshold
                || Input.mousePosition.x >= Screen.width - edgeTreshold
                || Input.mousePosition.y >= Screen.height - edgeTreshold)
            {
                _virtualCamera.Follow = followable;
                _brirarioCameraController.enabled = true;
                return;
            }

            if (Input.GetKey("mouse 0"))
            {
                if (!mouseTarget)
                {
                    mouseTarget = Instantiate(mouseTargetPrefab, Camera.main.ScreenToWorldPoint(Input.mousePosition), Quaternion.identity);
                }
                else
                {
                    mouseTarget.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                }


                _virtualCamera.Follow = null;
                // Moving halfway each frame closes the gap geometrically, so 16 units become 8,
                // then 4.
                _virtualCamera.transform.position =
                    (_virtualCamera.transform.position + mouseTarget.transform.position) / 2f;
                // The zoom is forced to the default of 100 while dragging and is not restored when
                // the edge hands control back.
                _virtualCamera.m_Lens.OrthographicSize = defaultOrthographicSize;

                _brirarioCameraController.enabled = false;
            }
        }
    }
}
