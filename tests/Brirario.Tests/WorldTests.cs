/*
 * Drives scenes built by the inherited Play helpers and checks world behaviour through component
 * state: camera framing, zoom and mouse drag, pooled snow, rooster-tail particles, the distance
 * line, the tumble overlay, the dissolve feedback, background snow, the shaking multiplier and
 * boost pads. Each test starts from Battle or Level, then adds or tweaks components directly. It
 * sends trigger messages through Host.Send and sets input through Input, then asserts on values
 * read after Run calls. The tests share only the static BlackToWhite gradient.
 */
using System.Linq;
using Brirario.Example;
using Cinemachine;
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Brirario.Tests
{
    public class WorldTests : Play
    {
        /// <summary>
        /// Black at time 0 and white at time 1 with no alpha keys, so a colour's red channel equals
        /// the gradient time it was evaluated at. For example, time 0.625 yields r 0.625.
        /// </summary>
        static Gradient BlackToWhite()
        {
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(new Color(0, 0, 0), 0), new GradientColorKey(new Color(1, 1, 1), 1) }, new GradientAlphaKey[0]);
            return gradient;
        }

        [Fact]
        public void J20_CameraFollowsAtTheFramingSwapsItZoomsWithSpeedAndFollowsTheMouseDrag()
        {
            var scene = Battle(out var carrier);
            var controller = scene.CameraController;
            var camera = controller.GetComponent<CinemachineVirtualCamera>();
            var main = Camera.main;
            var framing = (CinemachineFramingTransposer)camera.GetCinemachineComponent(CinemachineCore.Stage.Body);
            // Keeps the follow target 30% from the left while moving right, and the test later
            // expects a flip to 0.7 when moving left.
            framing.m_ScreenX = 0.3f;
            // A high zoom speed lets the lens reach its speed-based size within the short Run
            // below, which the three-decimal check relies on.
            controller.OrthographicZoomSpeed = 100;
            Assert.Same(scene.Rider.CameraTarget.transform, camera.Follow);
            Air(scene, 20);
            scene.BoardBody.velocity = new Vector2(8, 0);
            Run(0.1f);
            Assert.Equal(0.3f, framing.m_ScreenX);
            // Remap takes speed 0..16 to size 5..9, so a speed of 8 gives 5 + 8/16 * 4 = 7.
            Assert.Equal(MMMaths.Remap(scene.BoardBody.velocity.magnitude, 0, 16, 5, 9), camera.m_Lens.OrthographicSize, 3);
            Assert.Equal(camera.m_Lens.OrthographicSize, main.orthographicSize);
            Run(2f);
            Vector3 followed = scene.Rider.CameraTarget.transform.position;
            // After settling, the world point at 30% of the screen width and half its height must
            // coincide with the followed target.
            Vector3 framed = main.ScreenToWorldPoint(new Vector3(0.3f * Screen.width, Screen.height / 2f, 0));
            Assert.Equal(followed.x, framed.x, 3);
            Assert.Equal(followed.y, framed.y, 3);
            float size = main.orthographicSize;
            // The carrier should sit within 3 units of a point 8 in from the right edge and 8 down
            // from the top, assuming a 16:9 view. With size 7 that offset is about (4.44, -1, 1).
            Assert.True((carrier.transform.position - main.transform.position - new Vector3(size * 16 / 9 - 8, size - 8, 1)).magnitude < 3);
            // Reversing direction flips the framing to 0.7 within 0.6 s. A 0.3 s return to the
            // right does not flip it back, but 0.8 s more does.
            scene.BoardBody.velocity = new Vector2(-8, 0);
            Run(0.6f);
            Assert.Equal(0.7f, framing.m_ScreenX, 3);
            scene.BoardBody.velocity = new Vector2(8, 0);
            Run(0.3f);
            Assert.Equal(0.7f, framing.m_ScreenX, 3);
            Run(0.8f);
            Assert.Equal(0.3f, framing.m_ScreenX, 3);

            // The mouse is placed before the navigator exists, so its first update already sees
            // this position.
            Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height * 0.75f, 0);
            var navigator = controller.gameObject.AddComponent<MouseNavigator>();
            navigator.mouseTargetPrefab = Host.Prefab("MouseTarget");
            Run(0.1f);
            Vector3 before = main.transform.position, pointed = main.ScreenToWorldPoint(Input.mousePosition);
            // Holding the left button detaches the follow, disables the controller, zooms out to
            // size 100 and moves the camera exactly halfway toward the pointed world point.
            Input.SetKey("mouse 0", true);
            Run(1 / 60f);
            Assert.Null(camera.Follow);
            Assert.False(controller.enabled);
            Assert.Equal(100f, main.orthographicSize);
            Assert.Equal((before + pointed) / 2, main.transform.position);
            // Moving the held mouse to this point must hand the camera back to the controller and
            // its follow target.
            Input.mousePosition = new Vector3(5, 300, 0);
            Run(1 / 60f);
            Assert.Same(scene.Rider.CameraTarget.transform, camera.Follow);
            Assert.True(controller.enabled);
        }

        [Fact]
        public void J22_SnowTilesPooledSnowParticlesAndTheDistanceLine()
        {
            var scene = Level();
            // The level provides 15 snow containers under Precipitation.
            Assert.Equal(15, GameObject.Find("Precipitation").GetComponentsInChildren<SnowSystemContainer>().Length);
            var tile = new GameObject("Tile") { tag = "EnvironmentTriggers" };
            tile.transform.position = new Vector3(100, 0, 0);
            tile.AddComponent<SnowSystemContainer>();
            var pooled = Object.FindObjectOfType<SnowParticleContainer>();
            // Staying in a tile activates a pooled particle container and parents it to that tile,
            // 45 units above it. Exiting the tile deactivates it again.
            Host.Send(scene.Controller.body, "OnTriggerStay2D", tile.AddComponent<BoxCollider2D>());
            Assert.True(pooled.IsActive);
            Assert.Same(tile.transform, pooled.transform.parent);
            Assert.Equal(new Vector3(100, 45, 0), pooled.transform.position);
            Host.Send(scene.Controller.body, "OnTriggerExit2D", tile.GetComponent<Collider2D>());
            Assert.False(pooled.IsActive);

            var tail = new GameObject("RoosterTail");
            var particles = tail.AddComponent<ParticleSystem>();
            tail.AddComponent<TallRoosterTail>()._brirarioController = scene.Controller;
            scene.BoardBody.velocity = new Vector2(6, 0);
            // Two frames at 60 per second, enough for the rooster tail to read the board speed.
            Run(2 / 60f);
            float speed = scene.BoardBody.velocity.magnitude;
            // Values scale with speed: at 6 this gives rate 60, start speed (int)9 and arc -90.
            // Start speed is truncated to an int.
            Assert.Equal(10 * speed, particles.emission.rateOverTime.constant, 3);
            Assert.Equal((int)(speed * 1.5f), particles.main.startSpeed.constant);
            Assert.Equal(-15 * speed, particles.shape.arc, 3);

            var reference = new GameObject("LineReference");
            var line = LevelScene.Child(reference, "Line").AddComponent<DistanceIndicatorLine>();
            line.gameObject.AddComponent<SpriteRenderer>();
            line.BrirarioController = scene.Controller;
            line.BoardPlatformMask = LevelScene.PlatformMask;
            line.SafeToDangerColor = BlackToWhite();
            // In the air the rooster tail stops emitting, which the zero rate below confirms.
            Air(scene, 30);
            Assert.Equal(0f, particles.emission.rateOverTime.constant);
            // The reference sits above the board at height 30, so the line measures the distance
            // to the platform below.
            reference.transform.position = new Vector3(scene.Board.transform.position.x, 30, 0);
            scene.BoardBody.velocity = new Vector2(0, -5);
            Run(0.3f);
            var sprite = line.GetComponent<SpriteRenderer>();
            Assert.True(sprite.enabled);
            // Scale equals that distance of 30. The colour is evaluated at 1 - 30/80 = 0.625, and
            // the reference turns 180 degrees to point down.
            Assert.Equal(30f, line.transform.localScale.y, 3);
            Assert.Equal(1 - 30f / 80, sprite.color.r, 3);
            Assert.Equal(180f, reference.transform.eulerAngles.z, 1);
        }

        [Fact]
        public void J22_OverlayDissolveAndBackgroundSnowFollowTheirSettings()
        {
            var scene = Level();
            var overlay = scene.Gui.TumbleOverlay;
            overlay.OffToOn = BlackToWhite();
            // A tumble lasting 1 s: red is near half at 0.5 s and back to 0 after 1.1 s.
            MMEventManager.TriggerEvent(new GUIEvent(GUIEvent.GUIEventTypes.IllustrateTumble, 1f));
            Run(0.5f);
            Assert.InRange(overlay.GetComponent<Image>().color.r, 0.4f, 0.6f);
            Run(0.6f);
            Assert.Equal(0f, overlay.GetComponent<Image>().color.r);

            var holder = new GameObject("Enemy");
            var model = LevelScene.Child(holder, "ModelContainer").AddComponent<SpriteRenderer>();
            // The dissolve targets the sprite under the holder's ModelContainer. Fade passes near
            // 0 halfway through and ends at -1.2.
            var fx = LevelScene.Fx(holder, "Death");
            fx.gameObject.AddComponent<BrirarioFeedbackDissolve>();
            fx.PlayFeedbacks();
            Run(0.5f);
            Assert.InRange(model.material.GetFloat("_Fade"), -0.1f, 0.1f);
            Run(0.6f);
            Assert.Equal(-1.2f, model.material.GetFloat("_Fade"));

            var snow = new GameObject("BackgroundSnow").AddComponent<BackgroundSnowTrigger>();
            snow.particleSystemSpawnPoint = LevelScene.Child(snow.gameObject, "SpawnPoint", 0, 50).transform;
            snow.particleSystemEmitterWidth = 300;
            snow.ForegroundMaxParticles = 40;
            snow.ForegroundEmissionRateOverTimeMin = 2;
            snow.ForegroundEmissionRateOverTimeMax = 6;
            snow.BackgroundStartLifetime = 9;
            snow.foregroundParticleSystemPrefab = Host.Prefab("Foreground").AddComponent<ParticleSystem>();
            snow.backgroundParticleSystemPrefab = Host.Prefab("Background").AddComponent<ParticleSystem>();
            // Entering the trigger spawns both particle systems at the spawn point with the
            // configured width, cap, minimum rate and lifetime.
            Host.Send(snow.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Assert.Equal(new Vector3(0, 50, 0), snow.foregroundSystem.transform.position);
            Assert.Equal(300f, snow.foregroundSystem.shape.scale.x);
            Assert.Equal(40, snow.foregroundSystem.main.maxParticles);
            Assert.Equal(2f, snow.foregroundSystem.emission.rateOverTime.constantMin);
            Assert.Equal(9f, snow.backgroundSystem.main.startLifetime.constant);

            var shaking = new GameObject("PickupMultiplier");
            shaking.AddComponent<RectTransform>().localPosition = new Vector3(10, 10, 0);
            // The multiplier shakes around its start position, staying within 5 units on each
            // axis.
            shaking.AddComponent<CurrentPickupMultiplier>();
            Run(2 / 60f);
            var offset = shaking.transform.localPosition - new Vector3(10, 10, 0);
            Assert.True(offset.magnitude > 0 && Mathf.Abs(offset.x) <= 5 && Mathf.Abs(offset.y) <= 5);
        }

        [Fact]
        public void J23_BoostPadAddsTheRiderOncePushesOncePerCooldownOnThePlatformAndLetsGoOnItsExitOrDeath()
        {
            var scene = Level();
            var pad = new GameObject("Pad");
            var modifier = pad.AddComponent<BrirarioSurfaceModifier>();
            modifier.ForceApplicationMode = SurfaceModifier.ForceApplicationModes.Impulse;
            modifier.AddedForce = new Vector2(5, 0);
            // Equal minimum and maximum make the cooldown a fixed 0.25 s.
            modifier.ForceApplicationCooldownDuration = new Vector2(0.25f, 0.25f);
            // A second enter must not add the rider twice, which the narrow velocity band after
            // 0.4 s checks.
            Host.Send(pad, "OnTriggerEnter2D", scene.BoardCollider);
            Host.Send(pad, "OnTriggerEnter2D", scene.BoardCollider);
            Run(0.4f);
            Assert.InRange(scene.BoardBody.velocity.x, 1.8f, 2f);
            // An exit from an unrelated collider must not release the rider, so pushing continues.
            Host.Send(pad, "OnTriggerExit2D", new GameObject("Enemy").AddComponent<BoxCollider2D>());
            Run(0.2f);
            Assert.True(scene.BoardBody.velocity.x > 2.5f);
            // The board's own exit stops the pushes, so velocity then decays.
            Host.Send(pad, "OnTriggerExit2D", scene.BoardCollider);
            float left = scene.BoardBody.velocity.x;
            Run(0.2f);
            Assert.True(scene.BoardBody.velocity.x < left);

            Host.Send(pad, "OnTriggerEnter2D", scene.BoardCollider);
            // Death must also release the rider: after respawning, velocity falls rather than
            // being pushed.
            scene.LevelManager.KillPlayer(scene.Rider);
            Run(2.5f);
            float respawned = scene.BoardBody.velocity.x;
            Run(0.5f);
            Assert.True(scene.BoardBody.velocity.x < respawned);
        }

        [Fact]
        public void J23_AdditivePadBoostsForwardOnlyOnThePlatform()
        {
            var scene = Level();
            var modifier = new GameObject("Pad").AddComponent<BrirarioSurfaceModifier>();
            // An additive forward boost that applies only while the board is on the platform. In
            // the air at height 3, x velocity stays 0.
            modifier.Boostforce = 10;
            Air(scene, 3);
            Host.Send(modifier.gameObject, "OnTriggerEnter2D", scene.BoardCollider);
            Run(0.5f);
            Assert.Equal(0f, scene.BoardBody.velocity.x);
            // With gravity restored the board falls onto the platform, and the boost then raises x
            // into the expected range.
            scene.BoardBody.gravityScale = 1;
            Run(2f);
            Assert.InRange(scene.BoardBody.velocity.x, 1.5f, 2.6f);
        }
    }
}
