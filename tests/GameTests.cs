/*
 * Covers game-wide timing and effects: the spawner's eight-second waves sized by level, the
 * level-up at 180 s with its rising caption, pooled blood that restarts its particles each time it
 * is shown, and DetachChildrenAndDestroy passing its children up before its object is removed.
 */
using UnityEngine;
using Xunit;

public class GameTests
{
	[Fact]
	public void SpawnerSendsLevelEnemiesEveryEightSecondsAndLevelsUpEvery180Seconds()
	{
		Play play = new Play("scene1");
		// There is no enemy at 7.9 s and one by 8.1 s, standing within a unit of a waypoint.
		play.Run("wait 7.9");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		play.Run("wait 0.2");
		GameObject first = Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
		Assert.Contains(GameObject.FindGameObjectsWithTag("Waypoint"), spot => (spot.transform.position - first.transform.position).magnitude < 1);
		// Setting the static level to 3 makes the wave at 16 s add three enemies to the one
		// already there, four in all.
		SpawEnemy.level = 3;
		play.Run("wait 7.8");
		Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
		play.Run("wait 0.2");
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("Enemy").Length);
		// Back at level 1, the run reaches 179.9 s and then 180.1 s, which brackets the level-up.
		SpawEnemy.level = 1;
		Assert.Contains("TextLevel \"Level 1\"", play.Run("wait 163.8"));
		Assert.Contains("TextLevel \"Level 2\"", play.Run("wait 0.2"));
		AITerroist again = first.GetComponent<AITerroist>();
		// The expected hp adds 20 for each of the two hide-and-show cycles on top of 200.
		for (int reuse = 0; reuse < 2; reuse++)
		{
			first.SetActive(false);
			first.SetActive(true);
		}
		Assert.Equal(200 + 2 * 20, again.hp);
		// The caption must rise 45 to 55 units in its first second, and its canvas must be gone by
		// 3 s.
		Transform text = GameObject.Find("LevelUpCanvas(Clone)").transform.Find("Text");
		float y = text.position.y;
		play.Run("wait 1");
		Assert.InRange(text.position.y - y, 45, 55);
		play.Run("wait 2");
		Assert.Null(GameObject.Find("LevelUpCanvas(Clone)"));
	}

	[Fact]
	public void BloodRestartsItsParticlesOnEveryShowAndHidesAfterOnePointTwoSeconds()
	{
		Play play = new Play("scene1");
		play.Run("wait 0.1");
		GameObject blood = ObjectPooler.SharedInstance.GetPooledObject("Blood");
		for (int show = 0; show < 2; show++)
		{
			// Every child system, inactive ones included, is set to 0.7 before each show, so the
			// check proves that activation rewinds them to 0 and plays them.
			foreach (ParticleSystem p in blood.GetComponentsInChildren<ParticleSystem>(true)) p.time = 0.7f;
			blood.SetActive(true);
			Assert.All(blood.GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.time == 0 && p.isPlaying));
			// The blood is still active at 1.15 s and has hidden itself by 1.25 s, which brackets
			// 1.2 s.
			play.Run("wait 1.15");
			Assert.True(blood.activeSelf);
			play.Run("wait 0.1");
			Assert.False(blood.activeSelf);
		}
	}

	[Fact]
	public void DetachChildrenAndDestroyHandsItsChildrenToItsParentOrTheRoot()
	{
		Play play = new Play("menu");
		GameObject parent = new GameObject("Parent"), middle = new GameObject("Middle"), top = new GameObject("Top");
		// Middle has a parent and Top has none, so the test covers both places the children can
		// go.
		middle.transform.parent = parent.transform;
		foreach (string name in new[] { "A", "B" }) new GameObject(name).transform.parent = middle.transform;
		new GameObject("C").transform.parent = top.transform;
		middle.AddComponent<DetachChildrenAndDestroy>();
		top.AddComponent<DetachChildrenAndDestroy>();
		// One frame lets both components run, and afterwards their destroyed objects compare
		// false.
		play.Run("wait 0.0167");
		Assert.False(middle);
		Assert.False(top);
		// A and B move to Parent, giving it 2 children, and C moves to the scene root.
		Assert.Equal(2, parent.transform.childCount);
		Assert.Same(parent.transform, Play.Find("B").transform.parent);
		Assert.Null(Play.Find("C").transform.parent);
	}
}
