/*
 * Gives each cell one of several sprites, chosen from the cell's coordinates, so a given cell gets
 * the same sprite on every refresh.
 */
using UnityEngine;

namespace UnityEngine.Tilemaps
{
    [System.Serializable]
    public class RandomTile : Tile {
        [SerializeField] public Sprite[] m_Sprites;

        public override void GetTileData(Vector3Int location, ITilemap tileMap, ref TileData tileData) {
            base.GetTileData(location, tileMap, ref tileData);
            // With no sprites, the base tile data is left as it is.
            if (m_Sprites != null && m_Sprites.Length > 0) {
                // Mixes x and then y into a 64-bit hash by shifts, adds and xors. The hash is
                // truncated to int and used as the seed.
                long val = location.x;
                val = (val + 2882343476) + (val << 15);
                val = (val + 159903659) ^ (val >> 11);
                val = val ^ location.y;
                val = (val + 1185682173) + (val << 7);
                val = (val + 3197579439) ^ (val << 11);

                // Reseeds the shared UnityEngine.Random state, so the value read next depends only
                // on the cell.
                Random.InitState((int)val);
                var sprite = m_Sprites[(int)(m_Sprites.Length * Random.value)];
                tileData.sprite = sprite;
            }
        }
    }
}
