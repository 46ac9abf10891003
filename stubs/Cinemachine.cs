// Replacement for the Cinemachine types the game's camera scripts use: a virtual camera holding
// what it follows, its lens size and its body component (a framing transposer with its screen X).
using System;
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
    }
}
