/*
 * Tests the weapons in scene1 by reading the bullet count and the weapon animation from the screen
 * text. It covers the pistol's draw, fire rate, muzzle flash, empty click and reload, the
 * switching order and when switching is blocked, the AK's firing and reload, and the knife's
 * delayed slash and terrain smoke. Bullets parses the number after TextBullet, and Sounded looks
 * for a one-shot audio object playing a clip by name.
 */
using UnityEngine;
using Xunit;

public class WeaponTests
{
	/// <summary>
	/// Takes the text between TextBullet and the next quote, and the empty count shown during the
	/// draw would make int.Parse throw.
	/// </summary>
	static int Bullets(string screen) { return int.Parse(screen.Split("TextBullet \"")[1].Split('"')[0]); }
	static bool Sounded(string clip) { return Engine.objects.Exists(go => go.name == "One shot audio" && go.GetComponent<AudioSource>().clip.name == clip); }

	[Fact]
	public void PistolIsDrawnThenFiresPooledBulletsAtItsRateClicksWhenEmptyAndReloads()
	{
		Play play = new Play("scene1");
		// With one spare magazine, the first reload uses it up and any later reload refills
		// nothing.
		Play.Get<WeaponPistolAndScar>("Pistol").magazines = 1;
		// Holding fire during the draw spends no round and spawns no bullet.
		Assert.Contains("TextBullet \"\" | HP 1.00 | player (0.0, 2.0, 0.0) yaw 0 pitch 0 | Pistol mdraw", play.Run("hold fire 0.5"));
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
		// After the draw, one frame of fire spends one round and spawns one pooled bullet, and the
		// flash is off again 0.1 s later.
		play.Run("wait 1.1", "hold fire 0.0167");
		Assert.Equal(49, Bullets(play.screen));
		Assert.True(Play.Find("MuzzleFlash").GetComponent<Renderer>().enabled);
		Assert.Single(GameObject.FindGameObjectsWithTag("Bullet"));
		play.Run("wait 0.1");
		Assert.False(Play.Find("MuzzleFlash").GetComponent<Renderer>().enabled);
		// A second of fire then spends 9 to 11 more rounds, which fixes the rate near ten a
		// second.
		Assert.InRange(Bullets(play.Run("hold fire 1")), 38, 40);
		Assert.Contains("Pistol shoot1", play.Run("hold fire 5"));
		Assert.Equal(0, Bullets(play.screen));
		Assert.True(Sounded("soundEmpty"));
		Assert.Contains("Pistol reload", play.Run("tap reload"));
		Assert.False(Static.canChangeWP);
		// During the reload, fire neither shoots nor clicks, switching is blocked, and the count
		// stays 0 at 2.9 s after the tap and reads 50 by 3.1 s.
		Assert.Equal(0, Bullets(play.Run("hold fire 0.5")));
		Assert.False(Sounded("soundEmpty"));
		Assert.Equal(0, Bullets(play.Run("wait 2.4")));
		Assert.Contains("TextBullet \"50\" | HP 1.00 | player (0.0, 2.0, 0.0) yaw 0 pitch 0 | Pistol idle", play.Run("wait 0.2"));
		Assert.True(Static.canChangeWP);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
		// Reloading a full pistol changes nothing, and once the spare is used, emptying and
		// reloading leaves 0.
		Assert.Contains("Pistol idle", play.Run("tap reload"));
		Assert.Equal(0, Bullets(play.Run("hold fire 6", "tap reload", "wait 3.5")));
	}

	[Fact]
	public void ChangeWeaponShowsAndDrawsTheNextWeaponOnlyWhenSwitchingIsAllowed()
	{
		Play play = new Play("scene1");
		// A click during the pistol's draw is ignored.
		Assert.Contains("| Pistol mdraw", play.Run("click Weapons changeWeaponClick"));
		Assert.Contains("| AK47 draw", play.Run("wait 1.5", "click Weapons changeWeaponClick"));
		Assert.DoesNotContain("Pistol", play.screen);
		// A click during the AK's draw is also ignored, and after it the knife comes up with the
		// count shown as 00, followed by the pistol.
		Assert.Contains("| AK47 draw", play.Run("click Weapons changeWeaponClick"));
		Assert.Contains("TextBullet \"00\"", play.Run("wait 1.5", "click Weapons changeWeaponClick"));
		Assert.Contains("| Knife draw", play.screen);
		Assert.Contains("| Pistol mdraw", play.Run("wait 1", "click Weapons changeWeaponClick"));
		// Switching during a pistol reload is refused.
		Assert.Contains("| Pistol reload", play.Run("wait 1.5", "hold fire 0.2", "tap reload", "click Weapons changeWeaponClick"));
	}

	[Fact]
	public void AkFiresAfterItsDrawClicksWhenEmptyAndReloadsEvenWhenFull()
	{
		Play play = new Play("scene1");
		// Fire held during the AK's draw spends nothing, and after that one second of fire spends
		// 9 or 10 rounds.
		Assert.Equal(50, Bullets(play.Run("wait 1.6", "click Weapons changeWeaponClick", "hold fire 1")));
		Assert.InRange(Bullets(play.Run("wait 0.6", "hold fire 1")), 40, 41);
		Assert.Contains("AK47 shoot", play.screen);
		Assert.Equal(0, Bullets(play.Run("hold fire 5")));
		Assert.True(Sounded("soundEmpty"));
		Assert.Contains("AK47 reload", play.Run("tap reload"));
		Assert.Equal(50, Bullets(play.Run("wait 3")));
		// Unlike the pistol, the AK starts a reload even when full, and switching stays blocked
		// during it.
		Assert.Contains("AK47 reload", play.Run("tap reload"));
		Assert.False(Static.canChangeWP);
	}

	[Fact]
	public void KnifeSlashesAnEnemyInRangeHalfASecondLaterAndSmokesTerrain()
	{
		Play play = new Play("scene1");
		// Two switches, each after its draw, bring up the knife, and the enemy is placed 2.5 units
		// ahead, within reach.
		play.Run("wait 1.6", "click Weapons changeWeaponClick", "wait 1.6", "click Weapons changeWeaponClick", "wait 1");
		GameObject enemy = Play.Enemy(0, 2.5f);
		// The slash is one of six animations, and the enemy must still be alive at 0.3 s after the
		// press and dead by 0.6 s.
		string slash = play.Run("hold fire 0.3").Split("| Knife ")[1].Split(' ')[0];
		Assert.Contains(slash, new[] { "stabmiss", "stab", "midslash", "midslash2", "slash1", "slash2" });
		Assert.DoesNotContain("dead", Play.Anim(enemy));
		play.Run("wait 0.3");
		Assert.StartsWith("dead", Play.Anim(enemy));
		Assert.Contains(GameObject.FindGameObjectsWithTag("Blood"), blood => blood.transform.position.z > 0.9f);
		enemy.SetActive(false);
		// With the enemy hidden, a terrain-tagged box 2 units ahead takes the slash and must leave
		// exactly one smoke.
		GameObject wall = new GameObject("Wall");
		wall.tag = "Terrain";
		wall.transform.position = new Vector3(0, 3, 2);
		wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.5f);
		play.Run("wait 0.5", "hold fire 0.6");
		Assert.Single(GameObject.FindGameObjectsWithTag("Smoke"));
		play.Run("click Weapons changeWeaponClick", "wait 1.6", "click Weapons changeWeaponClick", "wait 1.6", "click Weapons changeWeaponClick", "wait 1");
		// After cycling back to the knife, its draw is over within 1 s, so firing shows a slash
		// and not the draw.
		Assert.DoesNotContain("| Knife draw", play.Run("hold fire 0.3"));
	}
}
