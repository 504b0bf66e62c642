// Stand-in for Cinemachine's virtual cameras: they keep Follow, LookAt and the blend list's instructions.
using System;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public Transform m_Follow;
        public Transform m_LookAt;

        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase { }

    public class CinemachineBlendListCamera : CinemachineVirtualCameraBase
    {
        [Serializable]
        public struct Instruction
        {
            public CinemachineVirtualCameraBase m_VirtualCamera;
        }

        public Instruction[] m_Instructions = new Instruction[0];
    }
}
