/*
 * Singleton that spawns the boss and passes attack requests to its brain. SpawnBoss must run
 * before TriggerAttack, because only SpawnBoss sets the cached brain.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Characters/Enemies/Boss/Boss Manager")]
    public class BossManager: MMSingleton<BossManager> 
    {
        public GameObject BossPrefab;
        
        [Tooltip("Main Game Camera")]
        public Camera Camera;
        
        [Tooltip("Controller attached to main Camera")]
        public BrirarioCameraController BrirarioCameraController;
        
        private BossAIBrain _bossAIBrain;
        private CameraPlayerSyncObject _bossMovementSyncObject;
        
        public void SpawnBoss(Vector3 position)
        {
            var boss = Instantiate(BossPrefab, position, Quaternion.identity);
            // Parenting to the camera carries the boss with the view. The sync component then
            // receives the camera and the controller's OrthographicZoom x and y before it is
            // enabled.
            boss.transform.parent = Camera.transform;
            _bossMovementSyncObject = boss.GetComponent<CameraPlayerSyncObject>();
            _bossMovementSyncObject.SetCamera(Camera);
            _bossMovementSyncObject.SetZoom(BrirarioCameraController.OrthographicZoom.x, BrirarioCameraController.OrthographicZoom.y);
            _bossMovementSyncObject.enabled = true;
            _bossAIBrain = boss.GetComponent<BossAIBrain>();
        }

        public void TriggerAttack()
        {
            _bossAIBrain.TriggerAttack();
        }
    }
}
