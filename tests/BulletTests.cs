/*
 * Drives scene1 through Play to check bullets taken from the pool. It covers player shots that
 * hurt enemies and leave blood, smoke where shots hit terrain, enemy shots that hurt the player,
 * rockets that damage by radius, and BulletDamage sparing its owner. Each test builds a fresh
 * Play, so the pool and the static score start over, and Launch aims a pooled bullet by hand.
 */
using UnityEngine;
using Xunit;

public class BulletTests
{
	/// <summary>
	/// Activates the pooled copy, then places it and sets its velocity along the unit vector from
	/// from to to, so its speed is 120 whatever the distance.
	/// </summary>
	static GameObject Launch(string tag, Vector3 from, Vector3 to)
	{
		GameObject b = ObjectPooler.SharedInstance.GetPooledObject(tag);
		b.SetActive(true);
		b.transform.position = from;
		b.GetComponent<Rigidbody>().velocity = (to - from).normalized * 120;
		return b;
	}

	[Fact]
	public void BulletsBleedBodiesSmokeTerrainDamageWhatTheyHitAndGoBackToThePool()
	{
		Play play = new Play("scene1");
		play.Run("wait 1.6");
		GameObject enemy = Play.Enemy(0, 12);
		play.Run("hold fire 0.0167", "wait 0.2");
		// A single hit moves the bar from 1 to 170/220, so it removes 50 of 220.
		Assert.Equal(170f / 220, Play.Bar(enemy));
		Assert.Contains(GameObject.FindGameObjectsWithTag("Blood"), blood => blood.transform.position.z > 10);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
		enemy.SetActive(false);
		// A downward drag points the next shot at terrain rather than the hidden enemy, and that
		// shot must leave exactly one smoke.
		play.Run("drag 0 800 0.2", "wait 0.5", "hold fire 0.0167", "wait 0.2");
		Assert.Single(GameObject.FindGameObjectsWithTag("Smoke"));
		// Aimed up at open sky, the bullet is still flying 2.5 s after the shot and is back in the
		// pool by 3.1 s.
		play.Run("drag 0 -1600 0.2", "wait 0.5", "hold fire 0.0167", "wait 2.5");
		Assert.Single(GameObject.FindGameObjectsWithTag("Bullet"));
		play.Run("wait 0.6");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
	}

	[Fact]
	public void EnemyBulletsHurtThePlayer()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		Launch("BulletEnemy", new Vector3(0, 3, 10), new Vector3(0, 3, 0));
		Assert.Contains("HP 0.95 blood", play.Run("wait 0.2"));
	}

	[Fact]
	public void RocketsExplodeAndDamageEveryEnemyInTheirRadius()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		GameObject near = Play.Enemy(-20, 30), far = Play.Enemy(-30, 30);
		GameObject rocket = Launch("Bullet", new Vector3(-20, 6, 27), new Vector3(-20, 0, 27));
		rocket.GetComponent<MyBullet>().type = MyBullet.BulletType.Rocket;
		rocket.GetComponent<MyBullet>().radius = 4;
		play.Run("wait 0.2");
		Assert.False(rocket.activeSelf);
		Assert.Single(GameObject.FindGameObjectsWithTag("Explosion"));
		// The enemy 3 units from the impact loses 100 of 220, while the one about 10 units away,
		// outside radius 4, keeps a full bar.
		Assert.Equal(120f / 220, Play.Bar(near));
		Assert.Equal(1, Play.Bar(far));
	}

	[Fact]
	public void BulletDamageSparesItsOwnerAndDamagesTheEnemyItHits()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		GameObject enemy = Play.Enemy(0, 35);
		BulletDamage shot = Play.Shot(0, 0.3f, 100);
		shot.Owner = Play.player;
		play.Run("wait 0.5");
		// A destroyed object compares false, so this shows the shot was destroyed at the enemy and
		// not by the owner it starts beside.
		Assert.False(shot.gameObject);
		Assert.Equal(170f / 220, Play.Bar(enemy));
		// The impact effect appears at the enemy, past z 30, and is gone 3 s later.
		Assert.True(GameObject.Find("Impact(Clone)").transform.position.z > 30);
		play.Run("wait 3");
		Assert.Null(GameObject.Find("Impact(Clone)"));
	}
}
