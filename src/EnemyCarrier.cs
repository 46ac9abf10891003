/*
 * Camera-synced carrier that holds a row of enemy slots. On enable it reads the camera's
 * orthographic size and the controller's zoom range, creates EnemyCount slot children spread
 * across its sprite width, and positions itself once. FirstAvailableSlot then hands out free slots
 * in random order and marks each one occupied.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace Brirario
{
    [AddComponentMenu("Brirario/Enemies/Mount/Enemy Carrier")]
    public class EnemyCarrier : CameraPlayerSyncObject
    {
        [Tooltip("Number of enemies this Carrier can hold")]
        public float EnemyCount = 5;
        
        [Tooltip("Controller attached to main Camera")]
        public BrirarioCameraController BrirarioCameraController;
        
        [Tooltip("Obect to instantiate for holding enemies ready to attack")]
        public GameObject EnemySlotPrefab;

        private List<EnemySlot> _enemySlots;

        public override void OnEnable()
        {
            base.OnEnable();
            _orthographicSize = Camera.orthographicSize;
            _minZoom = BrirarioCameraController.OrthographicZoom.x;
            _maxZoom = BrirarioCameraController.OrthographicZoom.y;

            CreateEnemySlots();
            Move();
        }

        // Create a number of enemy slot prefabs that can hold enemy prefabs awaiting attack
        private void CreateEnemySlots()
        {
            _enemySlots = new List<EnemySlot>();
            // Slots shrink as the count grows. With EnemyCount 5, each slot is scaled to (0.2,
            // 0.2, 1).
            var localScale = new Vector3(1, 1, 1 * EnemyCount) / EnemyCount;
            // For sprite width W, slots run from -W/2 to +W/2, 0.25 above the carrier. With 5
            // slots the step is W/4, giving -0.5W, -0.25W, 0, 0.25W and 0.5W.
            var x = -0.5f * _spriteWidth;
            
            for (int i = 0; i < EnemyCount; i++)
            {
                var obj = Instantiate(EnemySlotPrefab, transform.position + new Vector3(x,0.25f,0), Quaternion.identity);
                obj.transform.parent = transform;
                obj.transform.localScale = localScale;
                _enemySlots.Add(obj.GetComponent<EnemySlot>());
                x += ((1.0f / (EnemyCount - 1.0f)) * _spriteWidth);
            }
        }
        
        // Retrieve the first available enemy slot available
        public GameObject FirstAvailableSlot()
        {
            // Shuffling makes the choice random among free slots. A null return means every slot
            // is taken.
            _enemySlots = Shuffle(_enemySlots);
            
            foreach (var slot in _enemySlots)
            {
                if (slot.Occupied)
                {
                    continue;
                }
                else
                {
                    slot.Occupied = true;
                    return slot.gameObject;
                }
            }
            // All slots are occupied
            return null;
        }
        
        // Position the Carrier
        protected override void Move()
        {
            // deltaX is half the visible width (orthographic size times aspect) minus two sprite
            // widths. For size 5 on a 16:9 screen, that is about 8.89 - 2W. deltaY applies the
            // same rule to the half height.
            var deltaX = Camera.orthographicSize * Screen.width / Screen.height - (2f * _spriteWidth);
            var deltaY = Camera.orthographicSize - 2f * _spriteWidth;
            PerformTransform(deltaX, deltaY);
        }

        // Shuffle the list of objects
        private List<T> Shuffle<T>(List<T> _list)
        {
            // Shuffles the list in place. Each index swaps with a random index from itself to the
            // end, since Random.Range excludes its int maximum.
            for (int i = 0; i < _list.Count; i++)
            {
                T temp = _list[i];
                int randomIndex = Random.Range(i, _list.Count);
                _list[i] = _list[randomIndex];
                _list[randomIndex] = temp;
            }
            return _list;
        }
    }
}
