/*
 * Exercises the rider in built levels: countdown, lunge, acceleration and stopping, jumps, flips,
 * air tricks, combo scoring, crashes, boost, finesse time, pause and level completion. Play's
 * Level builds the level with 80 as its third value and runs 4.2 s (252 frames) past the countdown
 * unless ready is false. Air holds the board still at a given height with gravity off, so tests
 * that need a landing set gravityScale back to 1 themselves. Input comes from Input.SetAxis and
 * SetKey, and every Run advances whole 1/60 s frames, so each time below maps to a frame count.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using Xunit;
using Conditions = MoreMountains.CorgiEngine.CharacterStates.CharacterConditions;

namespace Brirario.Tests
{
    public class RidingTests : Play
    {
        [Fact]
        public void J01_LevelStartsWithCountdownAndFreesTheRider()
        {
            // With ready false, the countdown is left to this loop, which records each new
            // countdown text over 6 s (360 frames).
            var scene = Level(ready: false);
            var shown = new List<string>();
            for (int frame = 1; frame <= 6 * 60; frame++)
            {
                Host.Frame(1f / 60f);
                if (shown.Count == 0 || shown[shown.Count - 1] != scene.Countdown.Countdown.text) shown.Add(scene.Countdown.Countdown.text);
                // Two seconds in, the status message is still up, the rider is frozen and the HUD
                // is hidden.
                if (frame == 120)
                {
                    Assert.Equal("Get Ready!", scene.Countdown.StatusMessage.text);
                    Assert.Equal(Conditions.Frozen, scene.Rider.ConditionState.CurrentState);
                    Assert.False(scene.LevelManager.TextHud.activeSelf);
                }
            }
            Assert.Equal(new[] { "", "3", "2", "1", "GO!", "" }, shown);
            // After the countdown the rider is named Player, stands at x = 2, is free to move, and
            // the camera follows the board's body.
            Assert.Equal("Player", scene.Rider.name);
            Assert.Equal(2f, scene.Rider.transform.position.x);
            Assert.Equal(Conditions.Normal, scene.Rider.ConditionState.CurrentState);
            Assert.True(scene.LevelManager.TextHud.activeSelf);
            Assert.Same(scene.BoardBody, scene.CameraController.TargetRb2d);
        }

        [Fact]
        public void J02_BrakeLungeAccelerateAndStopOnTheGround()
        {
            var scene = Level();
            var c = scene.Controller;
            var body = scene.BoardBody;
            // Three frames of full left stick start a lunge at about 4 units/s; CanLunge stays
            // false until the lunge ends within 1.1 s.
            Input.SetAxis("Horizontal", -1);
            Run(3 / 60f);
            Input.SetAxis("Horizontal", 0);
            Assert.True(c.IsLunging);
            Assert.False(c.CanLunge);
            Assert.InRange(body.velocity.x, -4.01f, -3.8f);
            Run(1.1f);
            Assert.False(c.IsLunging);
            Assert.True(c.CanLunge);

            // The lunge left the rider facing left, so holding left accelerates, and one second of
            // it adds 3.5 to 4.2 units/s.
            Assert.False(scene.Rider.IsFacingRight);
            float speed = body.velocity.magnitude;
            Input.SetAxis("Horizontal", -1);
            Run(1f);
            Assert.InRange(body.velocity.magnitude, speed + 3.5f, speed + 4.2f);
            Assert.Equal(0f, body.drag);
            // Drag is 0 at the speed reached so far; set to 12 units/s, the body gets drag 0.2 and
            // slows.
            body.velocity = new Vector2(-12, 0);
            Run(0.5f);
            Assert.Equal(0.2f, body.drag);
            Assert.True(body.velocity.magnitude < 12);

            // ShootAxis with no stick means stopping: after 0.1 s the speed is 10 to 11.5, 0.5 s
            // later the body is frozen at rest, and letting go unfreezes it.
            Input.SetAxis("Horizontal", 0);
            Input.SetAxis("ShootAxis", 1);
            Run(0.1f);
            Assert.True(c.IsStopping);
            Assert.InRange(body.velocity.magnitude, 10f, 11.5f);
            Run(0.5f);
            Assert.Equal(RigidbodyConstraints2D.FreezeAll, body.constraints);
            Assert.Equal(0f, body.velocity.magnitude);
            Input.SetAxis("ShootAxis", 0);
            Run(0.1f);
            Assert.Equal(RigidbodyConstraints2D.None, body.constraints);
        }

        [Fact]
        public void J03_ChargedJumpIsInProportionToTheChargeAndCapped()
        {
            var scene = Level();
            var jump = scene.Rider.GetComponent<BrirarioChargeJump>();
            // Held 0.4 s, the charge sprite is at 0.6 to 0.8 scale and the board is still down;
            // release gives 3.5 to 5 units/s upward.
            Input.SetKey("Jump", true);
            Run(0.4f);
            Assert.InRange(jump.ChargeSprite.transform.localScale.x, 0.6f, 0.8f);
            Assert.True(scene.Controller.IsCollidingWithPlatform);
            Input.SetKey("Jump", false);
            Run(3 / 60f);
            Assert.InRange(scene.BoardBody.velocity.y, 3.5f, 5f);

            // Two seconds to land, then a full second of charge: the jump comes out at 5.8 to 6.4,
            // the capped value.
            Run(2f);
            Input.SetKey("Jump", true);
            Run(1f);
            Input.SetKey("Jump", false);
            Run(3 / 60f);
            Assert.InRange(scene.BoardBody.velocity.y, 5.8f, 6.4f);
        }

        [Fact]
        public void J03_ReleasingBeforeTheMinimumChargeDoesNotJump()
        {
            var scene = Level();
            // 0.15 s (9 frames) is under the minimum charge: no upward speed, and the sprite is
            // reset to scale 0.
            Input.SetKey("Jump", true);
            Run(0.15f);
            Input.SetKey("Jump", false);
            Run(0.2f);
            Assert.Equal(0f, scene.BoardBody.velocity.y);
            Assert.Equal(0f, scene.Rider.GetComponent<BrirarioChargeJump>().ChargeSprite.transform.localScale.x);
        }

        [Fact]
        public void J03_PlainJumpOnlyWithinTheGroundedWindow()
        {
            // This level's rider also gets a BrirarioJump, added to the player prefab before the
            // level is built.
            var scene = Level(configure: (s, _) => s.LevelManager.BrirarioPlayerPrefabs[0].gameObject.AddComponent<BrirarioJump>());
            Press("Jump");
            Assert.InRange(scene.BoardBody.velocity.y, 5.5f, 6.4f);
            // Held at y = 10 for 0.3 s, the rider is outside the grounded window, so a press gives
            // at most 0.5 units/s.
            Air(scene, 10);
            Run(0.3f);
            Press("Jump");
            Assert.InRange(scene.BoardBody.velocity.y, 0f, 0.5f);
        }

        [Fact]
        public void J04_FullTurnInTheAirScoresAFrontflipFacingRight()
        {
            var scene = Level();
            Air(scene, 20);
            // Full right stick in the air spins at -215 to -190; at 0.5 s no flip is complete yet,
            // and by 2.1 s one frontflip worth 100 is in the combo.
            Input.SetAxis("Horizontal", 1);
            Run(0.5f);
            Assert.InRange(scene.Controller.AngularVelocity, -215f, -190f);
            Assert.False(scene.Score.CurrentComboCompletedTrick.ContainsKey("frontflip"));
            Run(1.6f);
            Assert.Equal(1f, scene.Score.CurrentComboCompletedTrick["frontflip"]);
            Assert.Equal(100f, scene.Score.CurrentComboScore);
        }

        [Fact]
        public void J04_TheOtherWayIsABackflipAndNoTorqueOnTheGround()
        {
            var scene = Level();
            // On the ground the same stick gives no angular velocity at all.
            Input.SetAxis("Horizontal", 0.5f);
            Run(0.3f);
            Assert.Equal(0f, scene.Controller.AngularVelocity);
            Input.SetAxis("Horizontal", 0);
            Air(scene, 20);
            // In the air, full left for 2.2 s yields only a backflip.
            Input.SetAxis("Horizontal", -1);
            Run(2.2f);
            Assert.Equal(new[] { "backflip" }, scene.Score.CurrentComboCompletedTrick.Keys);
        }

        [Fact]
        public void J05_AirTrickScoresAfterItsTimeOneAtATimeAndClearsOnRelease()
        {
            var scene = Level();
            var c = scene.Controller;
            Air(scene, 20);
            // ShootAxis with Interact holds a nosegrab; after 0.3 s it is active but has not
            // scored.
            Input.SetAxis("ShootAxis", 1);
            Input.SetKey("Interact", true);
            Run(0.3f);
            Assert.True(c.isTrickStateActive("nosegrab"));
            Assert.True(c.TrickState.AreAnyTricksActive());
            Assert.Equal(0f, scene.Score.CurrentComboScore);

            // Adding SecondaryShootAxis and Glide for 0.4 s starts no second trick, and by 0.7 s
            // held the nosegrab alone has scored 100 to 130.
            Input.SetAxis("SecondaryShootAxis", 1);
            Input.SetKey("Glide", true);
            Run(0.4f);
            Assert.Equal(1, c.ActiveTrickCount);
            Assert.InRange(scene.Score.CurrentComboScore, 100f, 130f);
            Assert.Equal(new[] { "nosegrab" }, scene.Score.CurrentComboCompletedTrick.Keys);

            // Released for 0.1 s, the nosegrab still counts as active.
            Input.SetAxis("ShootAxis", 0);
            Input.SetAxis("SecondaryShootAxis", 0);
            Input.SetKey("Interact", false);
            Input.SetKey("Glide", false);
            Run(0.1f);
            Assert.True(c.isTrickStateActive("nosegrab"));
            // Pressing again during that lingering keeps it active in each of 24 frames, and its
            // start feedback has played twice, once per press.
            Input.SetAxis("ShootAxis", 1);
            Input.SetKey("Interact", true);
            for (int frame = 0; frame < 24; frame++)
            {
                Run(1 / 60f);
                Assert.True(c.isTrickStateActive("nosegrab"));
            }
            Assert.Equal(2, scene.Rider.transform.Find("Feedbacks").Find("BrirarioNosegrabStart").GetComponent<MoreMountains.Feedbacks.MMFeedbacks>().PlayCount);
            // After this release it lingers past 0.1 s but ends by 0.3 s, leaving no trick active
            // and landing safe.
            Input.SetAxis("ShootAxis", 0);
            Input.SetKey("Interact", false);
            Run(0.1f);
            Assert.True(c.isTrickStateActive("nosegrab"));
            Run(0.2f);
            Assert.False(c.TrickState.AreAnyTricksActive());
            Assert.True(c.IsSafeToLandForTricks);
        }

        [Fact]
        public void J06_ComboScoreMultiplierCommitAndHud()
        {
            var scene = Level();
            var boost = scene.Rider.GetComponent<BrirarioBoost>();
            var texts = scene.Texts;
            // Draining the meter first makes the boost gained on commit visible in
            // BoostMeterDurationLeft.
            boost.ChargeBoost(-3000);
            // Three distinct names, each raised twice, give a multiplier of 3 and a combo of 370,
            // shown as "2X" per name.
            Trick("method", 100);
            Trick("method", 100);
            Trick("frontflip", 100);
            Trick("frontflip", 100);
            Trick("grind", 10);
            Trick("grind", 10);
            Assert.Equal(370f, scene.Score.CurrentComboScore);
            Assert.Equal(3, scene.Score.CurrentMultiplier);
            Assert.Equal("3x", texts.CurrentComboMultiplierText.text);
            Assert.Equal("370", texts.CurrentComboScoreText.text);
            Assert.Equal("2X method + 2X frontflip + 2X grind", texts.CurrentComboTrickNamesText.text);
            scene.Score.AddPickupMultiplier(2);
            Assert.Equal("X 2", texts.PickupMultiplierText.text);

            // Committed 2220 is 370 × multiplier 3 × pickup 2; afterwards every combo HUD text is
            // cleared.
            WriteScore();
            Assert.Equal(2220, scene.Score.CommittedScore);
            Assert.Equal(2.37f, boost.BoostMeterDurationLeft, 3);
            Assert.Equal(new[] { "", "", "", "" }, new[] { texts.CurrentComboMultiplierText.text, texts.CurrentComboScoreText.text, texts.CurrentComboTrickNamesText.text, texts.PickupMultiplierText.text });
            // The committed text counts up: still "0" after 1 s and the full 2220 after 2.1 s.
            Run(1f);
            Assert.Equal("0", texts.CommittedScoreText.text);
            Run(1.1f);
            Assert.Equal("2220", texts.CommittedScoreText.text);
        }

        [Fact]
        public void J06_FinesseDoublesPointsTheCommitRoundsUpAndAnEmptyComboCommitsNothing()
        {
            var scene = Level();
            // Committing an empty combo scores 0 and plays no feedback; a pickup of 0.5 leaves the
            // multiplier at 1.
            WriteScore();
            Assert.Equal(0, scene.Score.CommittedScore);
            Assert.Equal(0, scene.Score.ScoreFeedbacks.PlayCount);
            scene.Score.AddPickupMultiplier(0.5f);
            Assert.Equal(1f, scene.Score.PickupMultiplier);
            // A tailgrab at time scale 0.5 counts 20.4 and a second at normal time 5.1; the 25.5,
            // with one name and pickup 1, commits as 26.
            Time.timeScale = 0.5f;
            Run(1 / 60f);
            Trick("tailgrab", 10.2f);
            Time.timeScale = 1f;
            Run(1 / 60f);
            Trick("tailgrab", 10.2f);
            Assert.Equal(20.4f + 5.1f, scene.Score.CurrentComboScore, 3);
            WriteScore();
            Assert.Equal(26, scene.Score.CommittedScore);
        }

        [Fact]
        public void J07_TrickHeldOnLandingCrashesErasesTheComboAndRespawnsAtTheCheckpoint()
        {
            var scene = Level();
            var c = scene.Controller;
            // Passing x = 40 activates the checkpoint the crash later respawns at.
            scene.Board.transform.position = new Vector3(40, 0.25f, 0);
            Run(0.1f);
            Assert.True(scene.Checkpoint.IsActive);
            Air(scene, 6);
            // Gravity is back on, so the board falls from y = 6 while grabbing; after 0.9 s the
            // combo passes 100 and it is still airborne.
            scene.BoardBody.gravityScale = 1;
            Input.SetAxis("ShootAxis", 1);
            Input.SetKey("Interact", true);
            Run(0.9f);
            Assert.True(scene.Score.CurrentComboScore > 100);
            Assert.False(c.IsCollidingWithPlatform);
            // Landing within the next 0.4 s with the grab held crashes: tumbling, board hidden,
            // combo erased without commit, crash feedback played once.
            Run(0.4f);
            Input.SetAxis("ShootAxis", 0);
            Input.SetKey("Interact", false);
            Assert.True(c.IsTumbling);
            Assert.True(c.CrashingContainer.activeSelf);
            Assert.False(scene.Board.activeSelf);
            Assert.Equal(0f, scene.Score.CurrentComboScore);
            Assert.Equal(0, scene.Score.CommittedScore);
            Assert.Equal(1, scene.Rider.transform.Find("Feedbacks").Find("Crash").GetComponent<MoreMountains.Feedbacks.MMFeedbacks>().PlayCount);

            // After 2.1 s the rider is back on the board at the checkpoint's x.
            Run(2.1f);
            Assert.False(c.IsTumbling);
            Assert.True(scene.Board.activeSelf);
            Assert.False(c.CrashingContainer.activeSelf);
            Assert.Equal(40f, scene.Board.transform.position.x, 3);
        }

        [Fact]
        public void J07_GlideSoundFadesInTheAirSafeLandingCommitsAndTheHeadRayCrashes()
        {
            var scene = Level();
            var c = scene.Controller;
            var glide = scene.Rider.GetComponent<GroundCollisionResolver>().GlidingSnowboardAudioSource;
            // On the ground at 8 units/s the glide sound plays at 0.1; in the air it fades, to
            // 0.01 to 0.06 after 0.2 s and 0 after 0.6 s.
            scene.BoardBody.velocity = new Vector2(8, 0);
            Run(0.1f);
            Assert.Equal(0.1f, glide.volume);
            Air(scene, 4);
            scene.BoardBody.gravityScale = 1;
            Input.SetAxis("ShootAxis", 1);
            Input.SetKey("Interact", true);
            Run(0.2f);
            Assert.InRange(glide.volume, 0.01f, 0.06f);
            Run(0.4f);
            Assert.Equal(0f, glide.volume);
            // Released before touchdown, the landing is safe and commits the grab, 100 to 115.
            Input.SetAxis("ShootAxis", 0);
            Input.SetKey("Interact", false);
            Run(1f);
            Assert.True(c.IsFullyGrounded);
            Assert.InRange(scene.Score.CommittedScore, 100, 115);

            // Upside down at y = 1.2 with gravity off, the board never lands, so the tumble can
            // only come from the head ray.
            Air(scene, 1.2f);
            scene.Board.transform.rotation = Quaternion.Euler(0, 0, 180);
            Run(0.05f);
            Assert.True(c.IsTumbling);
        }

        [Fact]
        public void J08_BoostPushesDrainsTheMeterAndStopsAfterLeavingTheGround()
        {
            var scene = Level();
            var boost = scene.Rider.GetComponent<BrirarioBoost>();
            // One second of boost leaves about 4 of the meter and the bar at about 0.8, the same
            // fraction of the 5 that RefillBoost restores below.
            Input.SetAxis("SecondaryShootAxis", 1);
            Run(1f);
            Assert.True(scene.BoardBody.velocity.x > 1.5f);
            Assert.InRange(boost.BoostMeterDurationLeft, 3.95f, 4.1f);
            Assert.InRange(scene.BoostBar.BarProgress, 0.79f, 0.82f);
            Assert.True(boost.ParticleEmitter.isPlaying && boost.BoostActiveSound.isPlaying);

            // Set to y = 0.45, the board keeps its boost particles playing at 0.5 s and has
            // stopped them by 0.9 s.
            Air(scene, 0.45f);
            Run(0.5f);
            Assert.True(boost.ParticleEmitter.isPlaying);
            Run(0.4f);
            Assert.False(boost.ParticleEmitter.isPlaying);
            Input.SetAxis("SecondaryShootAxis", 0);

            var filled = boost.BoostFilledFeebacks;
            // 500 does not fill the meter; 5000 fills it to BoostMeterDuration and plays the
            // filled feedback once, and a further charge at full does not replay it.
            boost.ChargeBoost(500);
            Assert.Equal(0, filled.PlayCount);
            boost.ChargeBoost(5000);
            Assert.Equal(boost.BoostMeterDuration, boost.BoostMeterDurationLeft);
            Assert.Equal(1, filled.PlayCount);
            boost.ChargeBoost(5000);
            Assert.Equal(1, filled.PlayCount);
            boost.ChargeBoost(-4000);
            // After a drain of 4000, RefillBoost brings the meter back to 5.
            boost.RefillBoost();
            Assert.Equal(5f, boost.BoostMeterDurationLeft);
        }

        [Fact]
        public void J10_PartStickInTheAirSlowsTimeAndGroundingRestoresIt()
        {
            var scene = Level();
            var game = scene.GameManager;
            var overlay = new GameObject("FinesseOverlay");
            overlay.AddComponent<SpriteRenderer>();
            var tint = overlay.AddComponent<FinesseOverlay>();
            // A black-to-white gradient makes the overlay's red channel show how far it has moved:
            // 0.66 in slow time, 1 after.
            tint.OffToOn.SetKeys(new[] { new GradientColorKey(new Color(0, 0, 0), 0), new GradientColorKey(new Color(1, 1, 1), 1) }, new GradientAlphaKey[0]);
            Air(scene, 5);
            // Half stick in the air: at 0.6 s time is normal, by 1.7 s it has slowed to 0.66.
            Input.SetAxis("Horizontal", 0.5f);
            Run(0.6f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(game.IsNormalTime);
            Run(1.1f);
            Assert.Equal(0.66f, Time.timeScale, 3);
            Assert.True(game.IsFinesseTimeActive);
            Assert.False(game.IsNormalTime);
            Assert.Equal(0.66f, overlay.GetComponent<SpriteRenderer>().color.r, 2);
            var finesse = scene.Rider.GetComponent<BrirarioFinesseTime>();
            Assert.True(finesse.AbilityStartFeedbacks.IsPlaying);

            // With gravity on the rider lands within 3 s, restoring time scale 1 and playing the
            // stop feedback.
            scene.BoardBody.gravityScale = 1;
            Run(3f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(game.IsNormalTime && !game.IsFinesseTimeActive);
            Assert.Equal(1f, overlay.GetComponent<SpriteRenderer>().color.r);
            Assert.False(finesse.AbilityStartFeedbacks.IsPlaying);
            Assert.True(finesse.AbilityStopFeedbacks.IsPlaying);
        }

        [Fact]
        public void J10_FullStickCancelsFinesseTime()
        {
            var scene = Level();
            Air(scene, 20);
            Input.SetAxis("Horizontal", 0.5f);
            Run(1.7f);
            Assert.True(scene.GameManager.IsFinesseTimeActive);
            // Full stick during finesse time restores normal time within 0.4 s.
            Input.SetAxis("Horizontal", 1f);
            Run(0.4f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(scene.GameManager.IsNormalTime);
        }

        [Fact]
        public void J11_PauseButtonFreezesAndRestores()
        {
            var scene = Level();
            // One press pauses time, the rider, the ambiance pitch and shows the pause screen; the
            // next press restores each.
            Press("Pause");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(scene.GameManager.Paused);
            Assert.True(scene.Gui.PauseScreen.activeSelf);
            Assert.Equal(Conditions.Paused, scene.Rider.ConditionState.CurrentState);
            Assert.Equal(0f, scene.LevelManager.AmbianceAudioSource.pitch);
            Press("Pause");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(scene.GameManager.Paused);
            Assert.False(scene.Gui.PauseScreen.activeSelf);
            Assert.Equal(Conditions.Normal, scene.Rider.ConditionState.CurrentState);
            Assert.Equal(1f, scene.LevelManager.AmbianceAudioSource.pitch);
        }

        [Fact]
        public void J12_FinishingATrickLevelSavesABetterScoreOnceAndFreezes()
        {
            var scene = Level();
            // A saved hi-score of 100 sits below the 150 committed next.
            scene.GameManager.SaveHiScore(100);
            Trick("nosegrab", 150);
            WriteScore();
            Air(scene, 3);
            // Held in the air at x = 80, no splash shows; it appears only after gravity brings the
            // board down.
            scene.Board.transform.position = new Vector3(80, 3, 0);
            Run(0.2f);
            Assert.False(scene.TrickSplash.gameObject.activeSelf);
            scene.BoardBody.gravityScale = 1;
            Run(1f);
            Assert.True(scene.TrickSplash.gameObject.activeSelf);
            // The splash shows the score, the beaten-record message and an empty previous score;
            // the game saves 150, pauses and disables BrirarioPause.
            Assert.Equal(new[] { "150", "You beat the high score!", "" }, new[] { scene.TrickSplash.CompletedLevelScore.text, scene.TrickSplash.ScoreStatusMessage.text, scene.TrickSplash.PreviousHighScore.text });
            Assert.Equal(150, scene.GameManager.GetSavedHiScore());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(scene.GameManager.Paused);
            Assert.False(scene.Rider.GetComponent<BrirarioPause>().enabled);

            // Resetting the saved score to 100 and completing again leaves it at 100, so
            // completion saves only once.
            scene.GameManager.SaveHiScore(100);
            scene.LevelManager.TryCompleteLevel();
            Assert.Equal(100, scene.GameManager.GetSavedHiScore());
        }
    }
}
