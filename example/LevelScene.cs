// Builds in code what a level scene of the game holds, from the game's own classes, and plays the
// physics engine's contact part for its one flat platform: it keeps the board from sinking into the
// platform and calls the collision and trigger callbacks where Unity would. The example and the
// tests use it. The stand-in physics has no joints: in place of the joint that holds the rider's
// body on the board, the body's Rigidbody2D is frozen (FreezeAll), so it moves with the board; the
// rail connector and balancer bodies have no gravity.
using System;
using System.Collections.Generic;
using Cinemachine;
using MoreMountains.CorgiEngine;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brirario.Example
{
    public class LevelScene
    {
        /// <summary>
        /// Each layer index is looked up once, when the class is first used. PlatformMask sets only
        /// that layer's bit, so a platform layer of 8 would give 256. The RespawnHelper and the
        /// GroundCollisionResolver take this mask, and the platform is put on this layer so that
        /// what they cast against it can hit.
        /// </summary>
        public static readonly int PlatformLayer = LayerMask.NameToLayer("Platforms");
        public static readonly int PlayerLayer = LayerMask.NameToLayer("Player");
        public static int PlatformMask => 1 << PlatformLayer;

        public BrirarioGameManager GameManager;
        public SaveSerial Save;
        public InputManager Input;
        public BrirarioCameraController CameraController;
        public BrirarioGUIManager Gui;
        public UITextManager Texts;
        public MMProgressBar BoostBar;
        public TrickLevelCompleteSplash TrickSplash;
        public LevelStartCountdown Countdown;
        public BrirarioLevelManager LevelManager;
        public ScoreEventManager Score;
        public CheckpointTrigger Checkpoint;
        public BoxCollider2D Platform;
        public BoxCollider2D Finish;
        /// <summary>The trigger areas the board enters and leaves: the checkpoint and the finish, and any a test adds.</summary>
        public readonly List<Collider2D> Triggers = new List<Collider2D>();
        /// <summary>
        /// Holds the trigger areas the board was inside at the last check. Adding to the set tells
        /// a first frame inside (Enter) from a later one (Stay), and removing from it tells when
        /// Exit is due.
        /// </summary>
        readonly HashSet<Collider2D> _inside = new HashSet<Collider2D>();
        /// <summary>
        /// Holds the board's contact state from the last call, so a collision Enter or Exit goes
        /// out only when that state changes, not on every call.
        /// </summary>
        bool _boardTouching;

        /// <summary>
        /// These accessors are worked out again on every use, so they follow whatever character the
        /// level manager holds at that moment.
        /// </summary>
        public BrirarioCharacter Rider => LevelManager.BrirarioCharacter;
        public BrirarioController Controller => Rider.GetComponent<BrirarioController>();
        public GameObject Board => Rider.DefaultContainer;
        public Rigidbody2D BoardBody => Board.GetComponent<Rigidbody2D>();
        /// <summary>
        /// This depends on the Deck and Snowboard Collider children that BuildRider makes. If
        /// either is renamed there, this lookup breaks.
        /// </summary>
        public Collider2D BoardCollider => Board.transform.Find("Deck").Find("Snowboard Collider").GetComponent<Collider2D>();

        /// <summary>Starts a new scene holding a level of the given type; configure runs before its objects wake.</summary>
        public static LevelScene Build(BrirarioLevelManager.LevelTypes type = BrirarioLevelManager.LevelTypes.Trick,
            string displayName = "Trick Level", float finishX = 80f, Action<LevelScene, GameObject> configure = null)
        {
            Host.Reset(displayName);
            var scene = new LevelScene();
            var roots = new List<GameObject>();
            // Every top-level object is made inactive and recorded. Components can then be added
            // and wired without waking, and all roots are switched on together at the end. Objects
            // made with Child have no flag of their own, but they stay inactive in the hierarchy
            // under an inactive root.
            GameObject Root(string name, float x = 0, float y = 0)
            {
                var g = new GameObject(name);
                g.SetActive(false);
                g.transform.position = new Vector3(x, y, 0);
                roots.Add(g);
                return g;
            }

            var managers = Root("GameManagers");
            scene.Save = managers.AddComponent<SaveSerial>();
            scene.GameManager = managers.AddComponent<BrirarioGameManager>();
            managers.AddComponent<PathTraceSerial>();
            var paths = managers.AddComponent<PathTraceManager>();
            paths.previousPointPrefab = Host.Prefab("PreviousPoint");
            paths.newPointPrefab = Host.Prefab("NewPoint");
            paths.PathContainer = Root("PathContainer");
            scene.Input = Root("InputManager").AddComponent<InputManager>();
            Root("EventSystem").AddComponent<EventSystem>();

            // The MainCamera tag lets Camera.main find this object. The virtual camera and its
            // framing transposer sit on the same object, where the camera scripts look them up
            // with GetComponent.
            var camera = Root("Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CinemachineVirtualCamera>();
            camera.AddComponent<CinemachineFramingTransposer>();
            scene.CameraController = camera.AddComponent<BrirarioCameraController>();
            scene.CameraController.UseOrthographicZoom = true;

            var ui = Root("UICamera");
            scene.Gui = ui.AddComponent<BrirarioGUIManager>();
            scene.Texts = ui.AddComponent<UITextManager>();
            var texts = Child(ui, "Texts");
            scene.Texts.TextContainer = texts;
            scene.Texts.CommittedScoreText = Label(texts, "CommittedScore");
            scene.Texts.CurrentComboScoreText = Label(texts, "ComboScore");
            scene.Texts.CurrentComboMultiplierText = Label(texts, "ComboMultiplier");
            scene.Texts.PickupMultiplierText = Label(texts, "PickupMultiplier");
            scene.Texts.CurrentComboTrickNamesText = Label(texts, "ComboTricks");
            scene.Texts.TutorialText = Label(texts, "Tutorial");
            // The combo text box prefab gets a Text, so each box made from it carries one.
            var comboBox = Host.Prefab("ComboTextBox");
            comboBox.AddComponent<Text>();
            scene.Texts.AnimatableComboTextBoxPrefab = comboBox;
            scene.Gui.UITextManager = scene.Texts;
            scene.BoostBar = Child(ui, "BoostBar").AddComponent<MMProgressBar>();
            scene.Gui.BoostBars = new[] { scene.BoostBar };
            var tumble = Child(ui, "TumbleOverlay");
            tumble.AddComponent<Image>();
            scene.Gui.TumbleOverlay = tumble.AddComponent<TumbleOverlay>();
            // The pause screen, the result splash and the text HUD start hidden. The pre-start
            // screen stays visible, because the countdown shows on it.
            scene.Gui.PauseScreen = Child(ui, "PauseScreen");
            scene.Gui.PauseScreen.SetActive(false);
            var splash = Child(ui, "TrickLevelCompleteSplash");
            splash.SetActive(false);
            scene.TrickSplash = splash.AddComponent<TrickLevelCompleteSplash>();
            scene.TrickSplash.CompletedLevelScore = Label(splash, "Score");
            scene.TrickSplash.ScoreStatusMessage = Label(splash, "Status");
            scene.TrickSplash.PreviousHighScore = Label(splash, "Previous");
            scene.Gui.TrickLevelCompleteSplash = splash;
            var hud = Child(ui, "TextHud");
            hud.SetActive(false);
            var preStart = Child(ui, "PreStartScreen");
            scene.Countdown = preStart.AddComponent<LevelStartCountdown>();
            scene.Countdown.Countdown = Label(preStart, "Countdown");
            scene.Countdown.StatusMessage = Label(preStart, "Status");
            scene.Countdown.CountdownNumberFeedbacks = Fx(preStart, "CountdownFeedbacks");

            var clock = Root("Clock");
            clock.AddComponent<Text>();
            clock.AddComponent<Clock>();
            // This CheckPoint stands at x 2 on the ground line, and it is the only CheckPoint
            // built here.
            Root("CheckPoint", 2).AddComponent<CheckPoint>();
            // The checkpoint trigger is centred at (40, 5). Its 2 by 20 area covers x 39 to 41 and
            // y -5 to 15. The spawn point sits 2 below the centre, at (40, 3).
            var checkpoint = Root("CheckpointTrigger", 40, 5);
            scene.Triggers.Add(Area(checkpoint, 2, 20));
            scene.Checkpoint = checkpoint.AddComponent<CheckpointTrigger>();
            scene.Checkpoint.PlayerSpawnPoint = Child(checkpoint, "SpawnPoint", 0, -2).transform;
            // The platform is centred at (900, -5) with a size of 2000 by 10. It covers x -100 to
            // 1900, and its top lies at y 0, which is the surface Contacts holds the board on. The
            // Grounded tag and the platform layer let the game's ground checks recognise it.
            var platform = Root("Platform", 900, -5);
            platform.tag = "Grounded";
            platform.layer = PlatformLayer;
            scene.Platform = platform.AddComponent<BoxCollider2D>();
            scene.Platform.size = new Vector2(2000, 10);
            // The finish area is 4 by 20 and centred at (finishX, 5). With the default finishX of
            // 80, the board counts as inside while its position lies within x 78 to 82 and y -5 to
            // 15.
            var finish = Root("FinishArea", finishX, 5);
            scene.Finish = Area(finish, 4, 20);
            scene.Triggers.Add(scene.Finish);
            finish.AddComponent<FinishArea>();
            var snowPool = Root("SnowParticles");
            Child(snowPool, "SnowParticleContainer").AddComponent<SnowParticleContainer>();

            var level = Root("LevelManager");
            scene.LevelManager = level.AddComponent<BrirarioLevelManager>();
            scene.LevelManager.LevelType = type;
            scene.LevelManager.DisplayName = displayName;
            // The level bounds are centred at (100, 50) with a size of 400 by 200, so they cover x
            // -100 to 300 and y -50 to 150.
            scene.LevelManager.LevelBounds = new Bounds(new Vector3(100, 50, 0), new Vector3(400, 200, 0));
            // The rider is built as a prefab and given to the level manager as its only player
            // prefab.
            scene.LevelManager.BrirarioPlayerPrefabs = new[] { BuildRider() };
            scene.LevelManager.TextHud = hud;
            scene.LevelManager.PreStartScreen = preStart;
            scene.LevelManager.StartLevelFeedbacks = Fx(level, "StartLevelFeedbacks");
            scene.LevelManager.AmbianceAudioSource = Child(level, "Ambiance").AddComponent<AudioSource>();
            scene.LevelManager.MusicAudioSource = Child(level, "Music").AddComponent<AudioSource>();
            scene.Score = level.AddComponent<ScoreEventManager>();
            scene.Score.ScoreFeedbacks = Fx(level, "ScoreFeedbacks");
            var precipitation = level.AddComponent<PrecipitationManager>();
            precipitation.PrecipitationContainerContainer = Root("Precipitation");
            precipitation.PrecipitationContainerPrefab = Host.Prefab("SnowTile");
            precipitation.PrecipitationContainerPrefab.AddComponent<SnowSystemContainer>();

            // configure runs while every root is still inactive. It gets the level root, so a test
            // can add components there or change fields before any Awake runs.
            configure?.Invoke(scene, level);
            // The roots are switched on in the order they were created.
            foreach (var root in roots) root.SetActive(true);
            // From here on the host uses Contacts as its contact step, and this is what keeps the
            // board on the platform.
            Host.Contacts = scene.Contacts;
            return scene;
        }

        static BrirarioCharacter BuildRider()
        {
            var rider = Host.Prefab("Player");
            rider.tag = "Player";
            rider.layer = PlayerLayer;
            rider.AddComponent<BoxCollider2D>();

            // The board sits 0.25 above the rider's origin and carries the only movable,
            // gravity-affected body of the character's parts here. Its mass is 5.
            var board = Child(rider, "Snowboard", 0, 0.25f);
            var boardBody = board.AddComponent<Rigidbody2D>();
            boardBody.mass = 5f;
            board.AddComponent<Snowboard>();
            // The two ground ray points sit 0.9 to either side of the board centre, just inside
            // the deck's half-width of 1. The centre ray origin sits 0.5 above the centre.
            var front = Child(board, "FrontRayPoint", 0.9f, 0).transform;
            var rear = Child(board, "RearRayPoint", -0.9f, 0).transform;
            var center = Child(board, "CenterRayOrigin", 0, 0.5f).transform;
            var respawn = board.AddComponent<RespawnHelper>();
            respawn.frontGroundedRayPoint = front;
            respawn.rearGroundedRayPoint = rear;
            respawn.boardPlatformMask = PlatformMask;
            // The collider is nested under Deck and Snowboard Collider to match the path
            // BoardCollider looks up. It measures 2 by 0.5, so its bottom lies 0.25 below its
            // centre.
            var deck = Child(Child(board, "Deck"), "Snowboard Collider");
            deck.tag = "Player";
            deck.layer = PlayerLayer;
            deck.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.5f);
            var effects = Child(board, "GroundParticleEffects");
            var puff = Child(board, "LandingPuff");
            puff.AddComponent<ParticleSystem>();
            var boostParticles = Child(board, "BoostParticles").AddComponent<ParticleSystem>();
            var boostSound = Child(board, "BoostSound").AddComponent<AudioSource>();
            var glideSound = Child(board, "GlideSound").AddComponent<AudioSource>();

            var body = Child(board, "Body", 0, 1f);
            var bodyBody = body.AddComponent<Rigidbody2D>();
            bodyBody.constraints = RigidbodyConstraints2D.FreezeAll;
            body.AddComponent<BoxCollider2D>().isTrigger = true;
            var brirarioBody = body.AddComponent<BrirarioBody>();
            var model = Child(body, "ModelContainer");
            var bodyFeedbacks = Child(body, "BodyFeedbacks");
            var chargeSprite = Child(body, "JumpChargeSprite");
            var cameraTarget = Child(body, "CameraTarget");

            var grinding = Child(rider, "GrindingContainer");
            var connector = Child(grinding, "RailConnector");
            connector.AddComponent<Rigidbody2D>().gravityScale = 0;
            connector.AddComponent<SliderJoint2D>();
            connector.AddComponent<CircleCollider2D>();
            var balancer = Child(connector, "RailBalancer");
            var balancerBody = balancer.AddComponent<Rigidbody2D>();
            balancerBody.gravityScale = 0;
            balancer.AddComponent<HingeJoint2D>();
            var grindModel = Child(balancer, "GrindModel").AddComponent<SpriteRenderer>();
            var balanceBar = Child(grinding, "BalanceBar");
            var indicator = Child(balanceBar, "BalanceBarIndicator");
            var crashing = Child(rider, "CrashingContainer");
            crashing.AddComponent<Rigidbody2D>();
            var fx = Child(rider, "Feedbacks");

            // The board becomes DefaultContainer, which the Board accessor reads back through the
            // level manager's character.
            var character = rider.AddComponent<BrirarioCharacter>();
            character.DefaultContainer = board;
            character.GrindModelRenderer = grindModel;
            character.CameraTarget = cameraTarget;
            character.DebugMode = false;
            var controller = rider.AddComponent<BrirarioController>();
            controller.cameraTarget = cameraTarget;
            controller.bodyFeedbacks = bodyFeedbacks;
            controller.body = body;
            controller.GrindingContainer = grinding;
            controller.railConnector = connector;
            controller.railBalancer = balancer;
            controller.CrashingContainer = crashing;
            controller.GroundParticleEffects = effects;
            controller.modelContainer = model;
            controller.jumpChargeSprite = chargeSprite;
            var railConnector = connector.AddComponent<RailConnector>();
            railConnector.BrirarioController = controller;
            railConnector.BalanceBar = balanceBar;
            railConnector.BalanceBarIndicator = indicator;
            balancer.AddComponent<RailBalancer>().BalanceBarIndicator = indicator;

            // The resolver gets the same mask and ray points as the RespawnHelper, so both read
            // the ground the same way.
            var resolver = rider.AddComponent<GroundCollisionResolver>();
            resolver.boardPlatformMask = PlatformMask;
            resolver.CenterRayOrigin = center;
            resolver.frontGroundedRayPoint = front;
            resolver.rearGroundedRayPoint = rear;
            resolver.snowboard = board;
            resolver.GlidingSnowboardAudioSource = glideSound;
            var contacts = rider.AddComponent<GroundContactEventManager>();
            contacts.SafeLandFeedbacks = Fx(fx, "SafeLand");
            contacts.CrashFeedbacks = Fx(fx, "Crash");
            contacts.CollideWithPlatformFeedbacks = Fx(fx, "CollideWithPlatform");
            contacts.landingPuff = puff;
            rider.AddComponent<FlipStateTracker>().snowboard = board;
            var deflection = rider.AddComponent<DeflectionManager>();
            deflection.snowboard = board.transform;
            deflection.ProjectileDeflectionFeedbacks = Fx(fx, "ProjectileDeflection");
            deflection.PlayerDamagedByProjectileFeedbacks = Fx(fx, "DamagedByProjectile");
            deflection.DeflectionBeam = Child(rider, "DeflectionBeam").AddComponent<LineRenderer>();
            // The body and the rider share one DeflectionManager.
            brirarioBody.DeflectionManager = deflection;
            rider.AddComponent<Health>();
            rider.AddComponent<BrirarioPause>();

            rider.AddComponent<BrirarioAccelerate>();
            rider.AddComponent<BrirarioDecelerate>();
            rider.AddComponent<BrirarioStop>();
            rider.AddComponent<BrirarioLunge>();
            var jump = rider.AddComponent<BrirarioChargeJump>();
            jump.brirarioBodyRb2d = bodyBody;
            jump.ChargeSprite = chargeSprite;
            rider.AddComponent<BrirarioFlip>();
            var boost = rider.AddComponent<BrirarioBoost>();
            boost.BoostActiveSound = boostSound;
            boost.ParticleEmitter = boostParticles;
            boost.BoostFilledFeebacks = Fx(fx, "BoostFilled");
            boost.RotationReferenceObject = board.transform;
            var grind = rider.AddComponent<BrirarioGrind>();
            grind.Audio = Child(rider, "GrindAudio");
            grind.Particle = Child(rider, "GrindParticle");
            grind.grindRb2D = balancerBody;
            grind.grindTimeout = 0.5f;
            var finesse = rider.AddComponent<BrirarioFinesseTime>();
            finesse.AbilityStartFeedbacks = Fx(fx, "FinesseStart");
            finesse.AbilityStopFeedbacks = Fx(fx, "FinesseStop");
            // Each air trick gets three feedback objects named after its type. For BrirarioMethod
            // these are BrirarioMethodStart, BrirarioMethodActive and BrirarioMethodRelease, all
            // under Feedbacks.
            foreach (var trick in new BrirarioAirTrick[] { rider.AddComponent<BrirarioMethod>(), rider.AddComponent<BrirarioNosegrab>(), rider.AddComponent<BrirarioTailgrab>() })
            {
                string name = trick.GetType().Name;
                trick.TrickStartFeedbacks = Fx(fx, name + "Start");
                trick.TrickActiveFeedbacks = Fx(fx, name + "Active");
                trick.TrickReleaseFeedbacks = Fx(fx, name + "Release");
            }
            return character;
        }

        /// <summary>
        /// The parent is set before localPosition, so x and y are relative to the parent. For
        /// example, SpawnPoint at (0, -2) under the checkpoint trigger at (40, 5) ends up at (40,
        /// 3).
        /// </summary>
        public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            child.transform.localPosition = new Vector3(x, y, 0);
            return child;
        }

        /// <summary>
        /// Each helper makes a named child and returns the one component it adds there.
        /// </summary>
        public static Text Label(GameObject parent, string name) => Child(parent, name).AddComponent<Text>();
        public static MMFeedbacks Fx(GameObject parent, string name) => Child(parent, name).AddComponent<MMFeedbacks>();

        /// <summary>
        /// The trigger box takes the owner's position as its centre, because no offset is set. Its
        /// half-sizes are half of width and height.
        /// </summary>
        static BoxCollider2D Area(GameObject owner, float width, float height)
        {
            var area = owner.AddComponent<BoxCollider2D>();
            area.size = new Vector2(width, height);
            area.isTrigger = true;
            return area;
        }

        /// <summary>The contact part of the physics engine, for the board on the one flat platform.</summary>
        void Contacts()
        {
            // Nothing is done while there is no rider or the board is inactive in the hierarchy.
            // In that case the stored contact and trigger states also stay as they were.
            if (!Rider || !Board.activeInHierarchy) return;
            var board = Board;
            Bounds deck = BoardCollider.bounds, ground = Platform.bounds;
            float top = ground.center.y + ground.extents.y;
            // Only the deck's centre x is tested against the platform's horizontal extent. The
            // deck's bottom may be up to 0.001 above the platform top and still count as touching.
            // For example, with the top at 0, a deck centred at y 0.2 has its bottom at -0.05, so
            // it is touching.
            bool touching = Mathf.Abs(deck.center.x - ground.center.x) <= ground.extents.x && deck.center.y - deck.extents.y <= top + 0.001f;
            if (touching)
            {
                // The rotation is cleared first and the bounds are read again, because a tilted
                // deck has a taller bounding box. The whole board is then raised by the gap, so
                // the deck bottom rests exactly on the top: a bottom at -0.05 lifts the board, and
                // the body under it, by 0.05.
                board.transform.rotation = Quaternion.identity;
                deck = BoardCollider.bounds;
                board.transform.position += new Vector3(0, top - (deck.center.y - deck.extents.y), 0);
                var body = BoardBody;
                // Spin is stopped and only downward speed is cancelled. Upward speed is kept, so a
                // jump can still leave the platform.
                body.angularVelocity = 0;
                if (body.velocity.y < 0) body.velocity = new Vector2(body.velocity.x, 0);
            }
            // Enter or Exit goes to the board's object, with a Collision2D built from the
            // platform, once for each change of contact state.
            if (touching != _boardTouching)
            {
                _boardTouching = touching;
                Host.Send(board, touching ? "OnCollisionEnter2D" : "OnCollisionExit2D", new Collision2D(Platform));
            }
            // The loop works on a copy of the list, so a callback that adds or removes trigger
            // areas does not break it.
            foreach (var area in Triggers.ToArray())
            {
                Bounds b = area.bounds;
                Vector3 p = board.transform.position;
                // The test uses the board's position, a single point, not the deck's bounds. For
                // example, a board at (79, 2) is inside the default finish area. It gets Enter on
                // the first such call, Stay on each later one, and one Exit when it leaves.
                bool inside = area && Mathf.Abs(p.x - b.center.x) <= b.extents.x && Mathf.Abs(p.y - b.center.y) <= b.extents.y;
                if (inside) Host.Send(area.gameObject, _inside.Add(area) ? "OnTriggerEnter2D" : "OnTriggerStay2D", BoardCollider);
                else if (_inside.Remove(area)) Host.Send(area.gameObject, "OnTriggerExit2D", BoardCollider);
            }
        }
    }
}
