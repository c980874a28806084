/*
 * Checks the player in scene1. It covers stick movement relative to the view, with the run
 * animation and footsteps, and the jump arc with only weak control in the air. It also covers drag
 * look, which turns the body and pitches the camera under a clamp scaled by sensitivity and pushed
 * by recoil. Finally it covers damage that shows blood and shrinks the HP bar, then at zero ends
 * the game and saves the best score.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void StickMovesRelativeToTheCameraWithDiagonalsLimitedAndRunsWithFootsteps()
	{
		Play play = new Play("scene1");
		// A 2057 drag across turns the view about 90 degrees, so stick forward-right then moves
		// toward +x and −z.
		play.Run("wait 2", "drag 2057 0 0.2", "wait 1");
		Assert.InRange(Play.player.transform.eulerAngles.y, 89, 91);
		Vector3 start = Play.player.transform.position;
		play.Run("stick 1 1 1");
		Vector3 moved = Play.player.transform.position - start;
		// The diagonal covers about 8 × 0.7071 ≈ 5.66 units in the second, with more than 3.5
		// along each axis.
		Assert.InRange(moved.magnitude, 8 * 0.7071f - 0.2f, 8 * 0.7071f + 0.2f);
		Assert.True(moved.x > 3.5f && moved.z < -3.5f);
		Assert.Equal("Run", Play.Anim(GameObject.Find("Weapons")));
		Assert.StartsWith("step", Play.player.GetComponent<AudioSource>().clip.name);
		// Half a second after the stick is released, the weapons go back to idle breathing.
		play.Run("wait 0.5");
		Assert.Equal("IdleBreath", Play.Anim(GameObject.Find("Weapons")));
		play.Run("stick 0 1 0.5");
		Assert.Equal("Run", Play.Anim(GameObject.Find("Weapons")));
	}

	[Fact]
	public void JumpRisesAndLandsWithOnlyWeakControlInTheAir()
	{
		Play play = new Play("scene1");
		// After a 0.1 s jump and 0.4 s of forward stick, the player is above 4 but has drifted
		// less than 0.2 forward.
		play.Run("wait 0.5", "hold jump 0.1", "stick 0.5 1 0.4");
		Vector3 top = Play.player.transform.position;
		Assert.True(top.y > 4);
		Assert.InRange(top.z, 0.01f, 0.2f);
		play.Run("wait 2");
		// Two seconds later the player is back at its standing height of about 2.
		Assert.InRange(Play.player.transform.position.y, 1.9f, 2.1f);
	}

	[Fact]
	public void DragTurnsTheBodyAndPitchesTheCameraClampedScaledBySensitivityAndRecoil()
	{
		Play play = new Play("scene1");
		Transform cam = GameObject.FindWithTag("MainCamera").transform;
		// A 128 drag across turns the body by 5 to 6 degrees.
		play.Run("drag 128 0 0.2", "wait 1");
		float yaw = Play.player.transform.eulerAngles.y;
		Assert.InRange(yaw, 5, 6);
		// A large upward drag stops at the 60 degree pitch limit, and one shot's recoil then
		// pushes it up to a degree past that limit.
		play.Run("drag 0 -2000 0.2", "wait 1");
		Assert.InRange(360 - cam.localRotation.eulerAngles.x, 59.9f, 60.1f);
		play.Run("tap fire");
		Assert.InRange(360 - cam.localRotation.eulerAngles.x, 60.1f, 61);

		Play again = new Play("scene1");
		// Sensitivity is set after new Play, because the constructor resets it to 1, and a value
		// of 2 doubles the yaw of the same drag.
		Static.sensitivity = 2;
		again.Run("drag 128 0 0.2", "wait 1");
		Assert.InRange(Play.player.transform.eulerAngles.y, 2 * yaw - 0.5f, 2 * yaw + 0.5f);
	}

	[Fact]
	public void HitsShrinkTheHpBarAndShowBloodThenGameOverSavesTheBestScore()
	{
		Play play = new Play("scene1");
		PlayerPrefs.SetInt("bestscore", 70);
		play.Run("wait 0.5");
		GameObject enemy = Play.Enemy(60, 60);
		// 300 of 2000 leaves the bar at 0.85, with blood shown for about 2 s.
		Play.player.SendMessage("ApplyDamage", 300);
		Assert.Contains("HP 0.85 blood", play.Run("wait 1.9"));
		Assert.Contains("HP 0.85 |", play.Run("wait 0.2"));
		// incHP brings the bar back to full.
		Play.player.GetComponent<CNController>().incHP();
		Assert.Contains("HP 1.00", play.Run("wait 0.1"));
		SpawEnemy.score = 120;
		// The lethal hit turns off movement and look and makes the enemy idle, and the later hit
		// must not disturb the game-over that follows.
		Play.player.SendMessage("ApplyDamage", 2000);
		Play.player.SendMessage("ApplyDamage", 50);
		Assert.False(Play.player.GetComponent<CNController>().enabled);
		Assert.False(Play.player.GetComponent<CNMouseLook>().enabled);
		Assert.Equal("idle", Play.Anim(enemy));
		// The game-over panel appears between 1.9 and 2.1 s after death, with the best score
		// raised from 70 to 120, and the ad shows a second after that.
		Assert.DoesNotContain("GroupGameOver", play.Run("wait 1.9"));
		Assert.Contains("HP 0.00 blood | GroupGameOver \"Your Score : 120\" \"Best Score : 120\"", play.Run("wait 0.2"));
		Assert.False(Play.Get<TouchController>("ControlFreak").enabled);
		Assert.DoesNotContain("[Advertisement] Show", play.Printed);
		play.Run("wait 1");
		Assert.Contains("[Advertisement] Show", play.Printed);

		// With prefs kept, a score of 0 leaves the saved best at 120.
		Play next = new Play("scene1", keepPrefs: true);
		next.Run("wait 0.5");
		Play.player.SendMessage("ApplyDamage", 2000);
		Assert.Contains("\"Your Score : 0\" \"Best Score : 120\"", next.Run("wait 2.1"));
	}
}
