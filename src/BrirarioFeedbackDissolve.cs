/*
 * Dissolves a sprite by animating its material's _Fade value from MaxValue down to MinValue over
 * DissolveDuration seconds. Initialization finds the material, and playing the feedback starts the
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("")]
    [FeedbackHelp("Modify a sharder's Fade")]
    [FeedbackPath("Shaders/Dissolve")]
    public class BrirarioFeedbackDissolve : MMFeedback
    {
        public float DissolveDuration = 1f;
        public float MaxValue = 1.2f;
        public float MinValue = -1.2f;
        protected Material material;
        
        protected override void CustomInitialization(GameObject owner)
        {
            // Expects a sibling named ModelContainer under the owner's parent, holding a
            // SpriteRenderer. Reading .material gives that renderer its own material instance.
            material = owner.transform.parent.Find("ModelContainer").gameObject.GetComponent<SpriteRenderer>().material;
            return;
        }
        
        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1.0f)
        {
            // The coroutine is started by name, so renaming DimFade breaks this call.
            StartCoroutine("DimFade");
        }

        IEnumerator DimFade()
        {
            float fadeDurationElapsed = 0f;
            // Starts at MaxValue, above MinValue, so the loop always runs at least once.
            float fade = MaxValue;
            
            while (fade > MinValue)
            {
                
                // Lerp clamps its factor, so the last pass sets exactly MinValue and ends the
                // loop. For example, a duration of 1 with 0.5 s frames sets 1.2, then 0, then
                // -1.2.
                fade = Mathf.Lerp(MaxValue, MinValue, fadeDurationElapsed / DissolveDuration);
                material.SetFloat("_Fade",fade);
                fadeDurationElapsed += Time.deltaTime;
                yield return null;
            }
            yield return null;
        }
    }
}
