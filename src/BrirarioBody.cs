/*
 * Routes trigger contacts on the character body by the other object's tag. Projectiles and
 * attacking melee enemies go to the DeflectionManager. Environment triggers that carry a
 * SnowSystemContainer turn that snow system on while the body overlaps them and off when it
 * leaves.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Character/Brirario Body")]
    public class BrirarioBody : MonoBehaviour
    {
        public GameObject connectedBody;
        [Tooltip("Ability that the collision will trigger")]
        public DeflectionManager DeflectionManager;
        
        public void OnTriggerEnter2D(Collider2D collider2D)
        {
            // These are two independent tag checks rather than an else-if chain, and each object
            // has one tag, so at most one handler runs.
            if(collider2D.gameObject.tag == "Projectiles")
            {
                DeflectionManager.HandleProjectileCollision(collider2D.gameObject);
            }
            
            if(collider2D.gameObject.tag == "AttackingMeleeEnemies")
            {
                DeflectionManager.HandleMeleeCollision(collider2D.gameObject);
            }
        }

        public void OnTriggerStay2D(Collider2D collider2D)
        {
            if(collider2D.gameObject.tag == "EnvironmentTriggers")
            {
                // This runs every physics step during the overlap, so EnableByCollision is called
                // repeatedly rather than once. Objects tagged EnvironmentTriggers that have no
                // SnowSystemContainer are ignored.
                SnowSystemContainer _snow = collider2D.gameObject.GetComponent<SnowSystemContainer>();
                if(_snow)
                {
                    _snow.EnableByCollision();
                }
            }

        }
        
        public void OnTriggerExit2D(Collider2D collider2D)
        {
            if(collider2D.gameObject.tag == "EnvironmentTriggers")
            {
                SnowSystemContainer _snow = collider2D.gameObject.GetComponent<SnowSystemContainer>();
                if(_snow)
                {
                    _snow.DisableByCollision();
                }
            }
        }


    }
}
