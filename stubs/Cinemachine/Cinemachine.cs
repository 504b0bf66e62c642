// Stand-in for Cinemachine's virtual cameras: they keep Follow, LookAt and the blend list's instructions.
using System;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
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
