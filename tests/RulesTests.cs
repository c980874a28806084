/*
 * Checks small rules: CNMouseLook.ClampAngle, terrorists ignoring a player far above them, and
 * BulletDamage passing through objects tagged Bullet or Particle.
 */
using UnityEngine;
using Xunit;

public class RulesTests
{
	[Fact]
	public void ClampAngleWrapsOneTurnOnlyBeforeClamping()
	{
		// Only one full turn is removed before clamping, so 370 gives 10, while −800 becomes −440
		// and then clamps to −60.
		Assert.Equal(10, CNMouseLook.ClampAngle(370, -60, 60));
		Assert.Equal(-10, CNMouseLook.ClampAngle(-370, -60, 60));
		Assert.Equal(60, CNMouseLook.ClampAngle(100, -60, 60));
		Assert.Equal(-60, CNMouseLook.ClampAngle(-800, -60, 60));
	}

	[Fact]
	public void TerroristsDoNotAttackAPlayerMoreThanTwelveUnitsAboveThem()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		// With gravity off, the player hangs 20 units above the enemy, more than twelve, so over 5
		// s the player takes no damage and the enemy keeps walking.
		Play.player.GetComponent<Rigidbody>().useGravity = false;
		Play.player.transform.position = new Vector3(0, 20, 0);
		GameObject enemy = Play.Enemy(0, 10);
		play.Run("wait 5");
		Assert.Equal(1, Play.Hp);
		Assert.Equal("walk", Play.Anim(enemy));
	}

	[Fact]
	public void BulletDamagePassesThroughBulletsAndParticles()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.5");
		foreach (string tag in new[] { "Bullet", "Particle" })
		{
			GameObject other = new GameObject(tag);
			other.tag = tag;
			other.transform.position = new Vector3(10, 3, 5);
			other.AddComponent<BoxCollider>();
		}
		// The shot passes both tagged boxes in its path, so it survives and leaves no impact.
		BulletDamage shot = Play.Shot(10, 0, 50);
		play.Run("wait 0.3");
		Assert.True(shot.gameObject);
		Assert.Null(GameObject.Find("Impact(Clone)"));
	}
}
