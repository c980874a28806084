/*
 * Checks enemy behaviour through Play: a terrorist's patrol, attack, hiding and return, its chase
 * at a high frame rate, and its health bar, death and delayed hiding, along with a zombie's close
 * hit and score. The tests move the player by hand and poll with Play.Until, so each timeout is an
 * upper bound, not an exact moment.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class EnemyTests
{
	[Fact]
	public void TerroristPatrolsThenAttacksAndShootsTheSeenPlayerHidesAndReturnsToTheLastSeenSpot()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		// Puts the player 115 units away, so the enemy first patrols between the waypoint nodes.
		Play.player.transform.position = new Vector3(0, 2, -90);
		GameObject enemy = Play.Enemy(0, 25);
		NavMeshAgent agent = enemy.GetComponent<NavMeshAgent>();
		play.Run("wait 2");
		Assert.Equal("walk", Play.Anim(enemy));
		Assert.Contains(GameObject.Find("WaypointPathfinder").GetComponentsInChildren<Transform>(), node => node.position == agent.destination);
		Assert.True((enemy.transform.position - new Vector3(0, 0, 25)).magnitude > 5);
		// With the player beside it, the enemy must switch to shooting within 8 s and cause a hit
		// within 2 s after that.
		Play.player.transform.position = new Vector3(0, 2, 0);
		Assert.True(play.Until(() => Play.Anim(enemy) == "shoot_ak47", 8));
		Assert.True(play.Until(() => Play.Hp < 1, 2));
		// An enabled agent at speed 6 while idle is taken here as the run to cover, and its
		// destination is kept to check that it is a waypoint.
		Assert.True(play.Until(() => Play.Anim(enemy) == "idle" && agent.enabled && agent.speed == 6, 15));
		Vector3 hide = agent.destination;
		Assert.Contains(GameObject.Find("WaypointPathfinder").GetComponentsInChildren<Transform>(), node => node.position == hide);
		Assert.True(play.Until(() => agent.destination != hide, 15));
		// After hiding, the enemy heads back to the player's last seen position.
		Assert.Equal(new Vector3(0, 2, 0), agent.destination);
	}

	[Fact]
	public void TerroristKeepsChasingTheSeenPlayerAtTwoHundredFramesASecond()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		NavMeshAgent agent = Play.Enemy(0, 25).GetComponent<NavMeshAgent>();
		// The frame time is shared static state, so the finally puts back 60 frames a second for
		// the tests that follow.
		Engine.frameTime = 1f / 200;
		try
		{
			// Once the agent is disabled, moving the player 25 units away must not turn it back on
			// within 2.5 s.
			Assert.True(play.Until(() => !agent.enabled, 1));
			Play.player.transform.position = new Vector3(0, 2, -25);
			play.Run("wait 2.5");
			Assert.False(agent.enabled);
		}
		finally { Engine.frameTime = 1f / 60; }
	}

	[Fact]
	public void TerroristHealthBarFallsAndAtZeroItDiesAndIsHiddenFiveSecondsLater()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		GameObject enemy = Play.Enemy(0, 35);
		enemy.SendMessage("ApplyDamage", 55);
		// Removing 55 of 220 leaves the bar at 0.75.
		Assert.Contains("bar 0.75", play.Run("wait 0.1"));
		enemy.SendMessage("ApplyDamage", 180);
		// The next 180 is more than what is left, so the enemy dies, the score rises by 50, the
		// toast shows and the bar leaves the screen.
		Assert.Matches("TextScore \"Score 50\" .* TextToast \"Enemy down\"", play.Run("wait 0.1"));
		Assert.DoesNotContain(" bar ", play.screen);
		Assert.StartsWith("dead", Play.Anim(enemy));
		Assert.False(enemy.GetComponent<CapsuleCollider>().enabled);
		Assert.True(enemy.activeSelf);
		// The enemy must still be active at 4.9 s and inactive by 5.1 s, which brackets the
		// five-second hide.
		play.Run("wait 4.8");
		Assert.True(enemy.activeSelf);
		play.Run("wait 0.2");
		Assert.False(enemy.activeSelf);
		Assert.Equal(enemy.GetComponent<AITerroist>().scoreAdward, SpawEnemy.score);
	}

	[Fact]
	public void ZombieComesCloseAndItsHitBleedsAndTakesTenHpAndItsDeathScoresAHundred()
	{
		Play play = new Play("scene2");
		play.Run("wait 0.5");
		GameObject zombie = Play.Enemy(0, 12);
		// A zombie hit removes 10 of 2000, leaving 1990/2000, and the zombie stands between 0.5
		// and 3 units from the player.
		Assert.True(play.Until(() => Play.Hp < 1, 10));
		Assert.Equal(1990f / 2000, Play.Hp);
		Assert.InRange(zombie.transform.position.z, 0.5f, 3);
		Assert.Contains(GameObject.FindGameObjectsWithTag("Blood"), blood => blood.transform.position.z < 1);
		zombie.SendMessage("ApplyDamage", 1000);
		Assert.Contains("TextScore \"Score 100\" | TextLevel \"Level 1\" | TextBullet \"50\" | TextToast", play.Run("wait 0.1"));
		Assert.StartsWith("dead", Play.Anim(zombie));
		// A second lethal hit on the dead zombie must add nothing, so the score stays at 100.
		zombie.SendMessage("ApplyDamage", 1000);
		Assert.Equal(100, SpawEnemy.score);
		Assert.DoesNotContain("TextToast", play.Run("wait 2"));
		// A hide-and-show cycle must bring hp back from its lethal value to the total the test
		// sums.
		zombie.SetActive(false);
		zombie.SetActive(true);
		Assert.Equal(200 + 10 + 20, zombie.GetComponent<AIZombie>().hp);
	}
}
