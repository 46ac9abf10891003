/*
 * Sends one next-message tutorial event the first time any 2D collider enters this trigger and
 * ignores later entries.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    public class TutorialPoint : MonoBehaviour
    {
        private bool hasTriggered = false;
        public void OnTriggerEnter2D(Collider2D other)
        {
            if(hasTriggered) return;
            hasTriggered = true;
            MMEventManager.TriggerEvent(new TutorialEvent(TutorialEvent.TutorialEventTypes.NextMessage));
        }
    }
}
