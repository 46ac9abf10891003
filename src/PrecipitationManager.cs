/*
 * At Start, it gathers every SnowParticleContainer in the scene into a pool, reads the level
 * bounds, and tiles the precipitation prefab over those bounds in a square grid under one parent.
 * The pool is captured before tiling, so it holds only containers that existed at that moment.
 * GetAvailableSnowParticleContainer hands out the first inactive container in the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brirario
{
	/// <summary>
	/// Tiles map with snow particle containers.
	/// Exposes function for pulling pooled game object with snow system attached.
	/// </summary>
	[AddComponentMenu("Brirario/Backgrounds/Precipitation Manager")]
	public class PrecipitationManager : MonoBehaviour
	{
		[Tooltip("Where to place tiled precipitation containers")]
		public GameObject PrecipitationContainerContainer;

		[Tooltip("Prefab to tile on background of level")]
		public GameObject PrecipitationContainerPrefab;

		[Tooltip("Square size of tile")]
		public float PrecipitationTileInterval = 100;

		private List<SnowParticleContainer> _snowParticleContainers;

		private Bounds _levelBounds;
				
		public void Start()
		{
			_snowParticleContainers = new List<SnowParticleContainer>(FindObjectsOfType<SnowParticleContainer>());
			_levelBounds = BrirarioLevelManager.Instance.LevelBounds;
			TilePrecipitationParticleEffects();
		}

		private void TilePrecipitationParticleEffects()
		{
			// The grid starts at the bounds' lower-left corner.
			float xStart = _levelBounds.center.x - _levelBounds.extents.x;
			float yStart = _levelBounds.center.y - _levelBounds.extents.y;

			// For example, a width of 250 with interval 100 gives ceil(2.5) = 3, and the inclusive
			// loop places 4 columns at offsets 0, 100, 200 and 300, reaching past the right edge.
			int xCellCount = (int)System.Math.Ceiling((_levelBounds.extents.x * 2)/PrecipitationTileInterval);
			int yCellCount = (int)System.Math.Ceiling((_levelBounds.extents.y * 2)/PrecipitationTileInterval);
			
			for (int y = 0; y <= yCellCount; y++)
			{
				for (int x = 0; x <= xCellCount; x++)
				{
					// Each tile sits at the corner plus index times interval, at z 0.
					GameObject iteratedContainer = Instantiate(PrecipitationContainerPrefab, new Vector3(xStart + (x * PrecipitationTileInterval), yStart + (y * PrecipitationTileInterval), 0), Quaternion.identity);
					iteratedContainer.SetActive(true);
					iteratedContainer.transform.parent = PrecipitationContainerContainer.transform;
				}
			}
		}

		public SnowParticleContainer GetAvailableSnowParticleContainer()
		{
			foreach(SnowParticleContainer snowParticleContainer in _snowParticleContainers)
			{
				if (!snowParticleContainer.IsActive)
				{
					return snowParticleContainer;
				}
			}
			
			// This returns null when every pooled container is active.
			return null;
		}
	}
}
