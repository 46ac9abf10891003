/*
 * Rail grinding on the board: mounting a rail, scoring while grinding, leaving the rail and
 * handing back speed, refusals for slow or upside-down boards, and GrindRailManager's segment
 * bookkeeping. Rail builds a trigger to mount, and Mount drops the board over it with Glide held,
 * then sends the rail to the controller's railConnector. Tests read the controller's IsGrinding,
 * the board's active state and the combo score.
 */
using Brirario.Example;
using UnityEngine;
using Xunit;

namespace Brirario.Tests
{
    public class GrindTests : Play
    {
        /// <summary>
        /// The trigger is 20 by 0.2 and centred at (20, 5), so it spans x 10 to 30 and its top is
        /// at y 5.1. The child body is frozen on every axis.
        /// </summary>
        static Collider2D Rail()
        {
            var rail = new GameObject("Rail") { tag = "Rail" };
            rail.transform.position = new Vector3(20, 5, 0);
            var collider = rail.AddComponent<BoxCollider2D>();
            collider.size = new Vector2(20, 0.2f);
            collider.isTrigger = true;
            LevelScene.Child(rail, "RailBody").AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            return collider;
        }

        /// <summary>The board glides over the rail at the given speed with the glide button held, and mounts it.</summary>
        static void Mount(LevelScene scene, Collider2D rail, float speed, float angle = 0)
        {
            Air(scene, 5.4f);
            // The board starts at x 15, inside the rail, just above its 5.1 top, moving level at
            // speed and rotated by angle.
            scene.Board.transform.position = new Vector3(15, 5.4f, 0);
            scene.BoardBody.velocity = new Vector2(speed, 0);
            scene.Board.transform.rotation = Quaternion.Euler(0, 0, angle);
            // Glide is held and never released here, so later Mount calls and steps in each test
            // still see it held.
            Input.SetKey("Glide", true);
            // The board reports staying in the rail trigger, then three frames pass before the
            // connector enters it.
            Host.Send(scene.Board, "OnTriggerStay2D", rail);
            Run(3 / 60f);
            Host.Send(scene.Controller.railConnector, "OnTriggerEnter2D", rail);
        }

        [Fact]
        public void J09_GrindStartsOnTheRailScoresAndEndsAtTheHingeLimitHandingBackTheSpeed()
        {
            var scene = Level();
            var c = scene.Controller;
            var rail = Rail();
            Mount(scene, rail, 8);
            Assert.True(c.IsGrinding);
            Assert.False(scene.Board.activeSelf);
            // While grinding, the board object is hidden, the connector sits at y 6.1 and its
            // slider joint is enabled.
            Assert.Equal(6.1f, c.railConnector.transform.position.y, 3);
            Assert.True(c.railConnector.GetComponent<SliderJoint2D>().enabled);
            Run(0.2f);
            // After 0.2 s one grind trick is counted and the combo score has passed 10.
            Assert.Equal(1f, scene.Score.CurrentComboCompletedTrick["grind"]);
            Assert.True(scene.Score.CurrentComboScore > 10);

            // Holding Horizontal right ends the grind within 60 frames. The board reappears with
            // the connector's x velocity, and the grinding container is hidden.
            Input.SetAxis("Horizontal", 1);
            for (int frame = 0; frame < 60 && c.IsGrinding; frame++) Run(1 / 60f);
            Assert.False(c.IsGrinding);
            Assert.True(scene.Board.activeSelf);
            Assert.False(c.GrindingContainer.activeSelf);
            Assert.Equal(c.railConnector.GetComponent<Rigidbody2D>().velocity.x, scene.BoardBody.velocity.x, 1);
            // 0.3 s later the board has not remounted.
            Run(0.3f);
            Assert.False(c.IsGrinding);
        }

        [Fact]
        public void J09_RailEndTooSlowAndASecondGrindScoresInFull()
        {
            var scene = Level();
            var c = scene.Controller;
            var rail = Rail();
            Mount(scene, rail, 8);
            Run(0.1f);
            // Leaving the rail trigger ends the grind at once.
            Host.Send(c.railConnector, "OnTriggerExit2D", rail);
            Assert.False(c.IsGrinding);
            // Staying in the rail again does not remount within 0.4 s but does by 0.6 s.
            Host.Send(scene.Board, "OnTriggerStay2D", rail);
            Run(0.4f);
            Assert.False(c.IsGrinding);
            Run(0.2f);
            Assert.True(c.IsGrinding);
            // The second grind counts as 2 and adds exactly 2 to the score in one frame.
            Assert.Equal(2f, scene.Score.CurrentComboCompletedTrick["grind"]);
            float before = scene.Score.CurrentComboScore;
            Run(1 / 60f);
            Assert.Equal(2f, scene.Score.CurrentComboScore - before);

            // A drag of 20 slows the connector until the grind ends, and the board gets back less
            // than 2 units/s (squared speed under 4).
            c.railConnector.GetComponent<Rigidbody2D>().drag = 20;
            Run(0.2f);
            Assert.False(c.IsGrinding);
            Assert.True(scene.BoardBody.velocity.sqrMagnitude < 4);
        }

        [Fact]
        public void J09_TooSlowOrTiltedBoardsCannotGrindAndTheJointSlidesAlongTheRail()
        {
            var scene = Level();
            var rail = Rail();
            // At speed 1.5, or rotated 180°, the board does not mount; at speed 8 upright it does.
            Mount(scene, rail, 1.5f);
            Assert.False(scene.Controller.IsGrinding);
            Mount(scene, rail, 8, 180);
            Assert.False(scene.Controller.IsGrinding);
            Mount(scene, rail, 8);
            Assert.True(scene.Controller.IsGrinding);

            var tilted = Rail();
            // Entering a rail turned 20° sets the slider joint's angle to 20.
            tilted.transform.rotation = Quaternion.Euler(0, 0, 20);
            Host.Send(scene.Controller.railConnector, "OnTriggerEnter2D", tilted);
            Assert.Equal(20f, scene.Controller.railConnector.GetComponent<SliderJoint2D>().angle, 3);
        }

        [Fact]
        public void J27_RailManagerAnswersAndReactivatesItsSegmentsAfterADelay()
        {
            // The manager's points sit at x 10 and -10 with two segments under it. After one
            // frame, each segment refers back to the manager.
            var rail = new GameObject("GrindRail");
            var manager = rail.AddComponent<GrindRailManager>();
            LevelScene.Child(rail, "RightPoint", 10, 0);
            LevelScene.Child(rail, "LeftPoint", -10, 0);
            var segments = new[] { LevelScene.Child(rail, "A").AddComponent<GrindRailSegment>(), LevelScene.Child(rail, "B").AddComponent<GrindRailSegment>() };
            Run(1 / 60f);
            Assert.Same(manager, segments[1].GrindRailManager);
            Assert.True(manager.IsNewGrind());
            // A segment that is both used and current makes the grind no longer new.
            segments[1].WasUsed = segments[1].IsCurrentGrindSegment = true;
            Assert.False(manager.IsNewGrind());
            // Bounds follow the points: x 9 is inside and x -11 is outside.
            Assert.True(manager.IsInBounds(LevelScene.Child(rail, "Inside", 9, 0).transform));
            Assert.False(manager.IsInBounds(LevelScene.Child(rail, "Outside", -11, 0).transform));
            // Deactivating clears the current-segment flag. Reactivating after 1 s makes
            // IsNewGrind true again between 0.9 s and 1.1 s.
            manager.DeactivateSegments();
            Assert.False(segments[1].IsCurrentGrindSegment);
            manager.ReactivateSegments(1f);
            Run(0.9f);
            Assert.False(manager.IsNewGrind());
            Run(0.2f);
            Assert.True(manager.IsNewGrind());
        }
    }
}
