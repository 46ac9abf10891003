/*
 * One text message for CutsceneTextController, held on screen about DisplayTime seconds between
 * fades.
 */
using UnityEngine;

namespace ZennoTia
{
    [AddComponentMenu("ZennoTia/UI/Cutscene Message")]
    public class CutsceneMessage : MonoBehaviour
    {
        [Tooltip("Message to display")]
        public string Message;

        [Tooltip("Amount of time to display message")]
        public float DisplayTime;
    }
}
