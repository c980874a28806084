/*
 * Checks ObjectPooler after scene1 starts. An inactive copy is handed out again until it is
 * activated, and Bullet grows by one copy when its prewarmed ones run out. Enemy stops at
 * Static.numTerrorOnMap, and both it and an unknown tag then return null.
 */
using UnityEngine;
using Xunit;

public class PoolTests
{
	[Fact]
	public void PoolHandsOutPrewarmedCopiesByTagAndGrowsOnlyWhereAllowed()
	{
		new Play("scene1").Run("wait 0.1");
		ObjectPooler pool = ObjectPooler.SharedInstance;
		GameObject first = pool.GetPooledObject("Bullet");
		Assert.Equal("Bullet", first.tag);
		Assert.Same(first, pool.GetPooledObject("Bullet"));
		int count = pool.pooledObjects.Count;
		for (int i = 0; i <= 20; i++) pool.GetPooledObject("Bullet").SetActive(true);
		Assert.Equal(count + 1, pool.pooledObjects.Count);
		for (int i = 0; i < Static.numTerrorOnMap; i++) pool.GetPooledObject("Enemy").SetActive(true);
		Assert.Null(pool.GetPooledObject("Enemy"));
		Assert.Null(pool.GetPooledObject("NoSuchTag"));
	}
}
