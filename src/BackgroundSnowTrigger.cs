/*
 * Spawns a foreground and a background snow particle system at a shared spawn point each time an
 * object tagged Player enters this trigger. Before each copy is made, the inspector values for
 * emitter width, start lifetime, particle cap and emission range are written into that prefab's
 * shape, main and emission modules, so the new instance starts with them. The background system is
 * built after the foreground one, and both share the same emitter width and spawn position.
 */
using UnityEngine;

namespace Brirario
{
	/// <summary>
	/// Spawn two particle systems offset from each other when player passes through
	/// </summary>
	[AddComponentMenu("Brirario/Backrounds/Background Snow Trigger")]
	[RequireComponent(typeof(BoxCollider2D))]
	public class BackgroundSnowTrigger : MonoBehaviour
	{
		[Tooltip("Where to spawn the particle systems")]
		public Transform particleSystemSpawnPoint;

		[Tooltip("X width of worldspace for witdth of emitter shape of both systems")]
		public float particleSystemEmitterWidth;

		[Tooltip("Prefab for foreground snow")]
		public ParticleSystem foregroundParticleSystemPrefab;
		public float ForegroundStartLifetime;
		public int ForegroundMaxParticles;
		public int ForegroundEmissionRateOverTimeMin;
		public int ForegroundEmissionRateOverTimeMax;

		[Tooltip("Prefab for background snow")]
		public ParticleSystem backgroundParticleSystemPrefab;
		public float BackgroundStartLifetime;
		public int BackgroundMaxParticles;
		public int BackgroundEmissionRateOverTimeMin;
		public int BackgroundEmissionRateOverTimeMax;

		/// <summary>
		/// These hold the most recently spawned instances; each further player entry instantiates a
		/// new pair and overwrites both references.
		/// </summary>
		public ParticleSystem foregroundSystem;
		public ParticleSystem backgroundSystem;

		public void OnTriggerEnter2D(Collider2D collider2D)
		{
			if (collider2D.gameObject.tag == "Player")
			{
				BuildForeground();
				// There is no guard against re-entry, so every entry by the player adds another
				// pair of systems.
				BuildBackground();
			}			
		}

		private void BuildForeground()
		{
			ParticleSystem.ShapeModule FPSShape = foregroundParticleSystemPrefab.shape;
			// Only the shape's X scale is replaced and Y and Z are kept; for example, a width of
			// 50 on a (10, 2, 1) shape gives (50, 2, 1).
			FPSShape.scale = new Vector3(particleSystemEmitterWidth, FPSShape.scale.y, FPSShape.scale.z);

			ParticleSystem.MainModule FPSMain = foregroundParticleSystemPrefab.main;
			// A single-value MinMaxCurve gives every particle the same lifetime.
			FPSMain.startLifetime = new ParticleSystem.MinMaxCurve(ForegroundStartLifetime);
			FPSMain.maxParticles = ForegroundMaxParticles;

			ParticleSystem.EmissionModule FPSEmission = foregroundParticleSystemPrefab.emission;
			// A two-constant MinMaxCurve picks the rate between the bounds; for example, Min 10
			// and Max 30 yield a rate somewhere from 10 to 30 per second.
			FPSEmission.rateOverTime = new ParticleSystem.MinMaxCurve(ForegroundEmissionRateOverTimeMin, ForegroundEmissionRateOverTimeMax);
			
			// The position comes from the spawn point, but the rotation is copied from the
			// prefab's own transform.
			foregroundSystem = Instantiate(foregroundParticleSystemPrefab, particleSystemSpawnPoint.position, foregroundParticleSystemPrefab.transform.rotation).GetComponent<ParticleSystem>();
		}
		
		private void BuildBackground()
		{
			ParticleSystem.ShapeModule BPSShape = backgroundParticleSystemPrefab.shape;
			BPSShape.scale = new Vector3(particleSystemEmitterWidth, BPSShape.scale.y, BPSShape.scale.z);

			ParticleSystem.MainModule BPSMain = backgroundParticleSystemPrefab.main;
			BPSMain.startLifetime = new ParticleSystem.MinMaxCurve(BackgroundStartLifetime);
			BPSMain.maxParticles = BackgroundMaxParticles;

			ParticleSystem.EmissionModule BPSEmission = backgroundParticleSystemPrefab.emission;
			BPSEmission.rateOverTime = new ParticleSystem.MinMaxCurve(BackgroundEmissionRateOverTimeMin, BackgroundEmissionRateOverTimeMax);

			backgroundSystem = Instantiate(backgroundParticleSystemPrefab, particleSystemSpawnPoint.position, backgroundParticleSystemPrefab.transform.rotation).GetComponent<ParticleSystem>();
		}

		public void OnDrawGizmos()
		{
			// This draws an editor line from the trigger to the spawn point.
			Debug.DrawLine(transform.position, particleSystemSpawnPoint.position, MoreMountains.Tools.MMColors.White);
		}
	}
}
