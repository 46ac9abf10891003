// Replacement for the Cinemachine types the game's camera scripts use: a virtual camera holding
// what it follows, its lens size and its body component (a framing transposer with its screen X),
// which drives the main camera once a frame, after the game's updates, with no damping.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public static class CinemachineCore
    {
        public enum Stage { Body }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_ScreenX = 0.5f;
    }

    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };

        public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage) =>
            GetComponent<CinemachineComponentBase>();

        /// <summary>
        /// The main camera takes the live virtual camera's lens size and, while it follows, the
        /// position that puts the target at the framing's screen X and at mid-height, z kept.
        /// </summary>
        internal static void DriveMainCamera()
        {
            var virtualCamera = Host.Live(typeof(CinemachineVirtualCamera)).Cast<CinemachineVirtualCamera>().FirstOrDefault(c => c.enabled);
            var camera = Camera.main;
            if (!virtualCamera || !camera) return;
            float size = camera.orthographicSize = virtualCamera.m_Lens.OrthographicSize;
            if (!virtualCamera.Follow) return;
            var framing = virtualCamera.GetCinemachineComponent(CinemachineCore.Stage.Body) as CinemachineFramingTransposer;
            float screenX = framing ? framing.m_ScreenX : 0.5f;
            Vector3 target = virtualCamera.Follow.position;
            float halfWidth = size * Screen.width / Screen.height;
            camera.transform.position = new Vector3(target.x - (screenX - 0.5f) * 2 * halfWidth, target.y, camera.transform.position.z);
        }
    }
}
