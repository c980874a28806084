// Starts the example host in a scene for one test, with the game's static state fresh (as in a new
// process), saved settings in a file of the test's own and the printed lines captured.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
	public readonly Host host;
	readonly StringWriter output = new StringWriter();
	public string screen;

	public Play(string scene, bool keepPrefs = false)
	{
		if (!keepPrefs)
		{
			PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "shooter-tests-prefs.txt");
			PlayerPrefs.Reload();
			PlayerPrefs.DeleteAll();
		}
		PlayerPrefs.Reload();
		SpawEnemy.score = 0;
		Static.sensitivity = 1;
		Static.canChangeWP = false;
		CNMouseLook.fireRateValue = 0;
		Advertisement.ready = true;
		AudioListener.volume = 1;
		Console.SetOut(output);
		host = new Host(scene);
	}

	// Runs the commands as the example does; each must run, and no script may throw.
	public string Run(params string[] commands)
	{
		foreach (string c in commands)
		{
			Assert.Null(host.Command(c));
			Assert.Null(Engine.lastException);
		}
		return screen = host.Screen();
	}

	public string Printed { get { return output.ToString(); } }
	public static float Hp { get { return GameObject.Find("Canvas").transform.Find("HP/Image").localScale.x; } }

	// Runs frames until the condition holds, at most the given seconds.
	public bool Until(Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds; t += Engine.frameTime)
		{
			if (condition()) return true;
			Run("wait 0.0167");
		}
		return condition();
	}
	public static GameObject player { get { return GameObject.FindWithTag("Player"); } }
	public static string Anim(GameObject go) { return go.GetComponent<Animation>().lastStarted; }

	// The fill of an enemy's health bar, as the screen shows it.
	public static float Bar(GameObject enemy)
	{
		object bar = typeof(AITerroist).GetField("hBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy.GetComponent<AITerroist>());
		return ((GameObject)bar).transform.GetChild(0).localScale.x;
	}

	// A BulletDamage shot flying along the z axis, its impact effects a blank prefab.
	public static BulletDamage Shot(float x, float z, float speed)
	{
		GameObject shot = new GameObject("Shot");
		shot.transform.position = new Vector3(x, 3, z);
		Rigidbody body = shot.AddComponent<Rigidbody>();
		body.velocity = new Vector3(0, 0, speed);
		body.useGravity = false;
		shot.AddComponent<SphereCollider>().radius = 0.1f;
		BulletDamage damage = shot.AddComponent<BulletDamage>();
		damage.effect = damage.effect_untagged = Engine.Prefab("Impact");
		return damage;
	}

	// An enemy from the pool at a spot, as SpawEnemy places one.
	public static GameObject Enemy(float x, float z)
	{
		GameObject enemy = ObjectPooler.SharedInstance.GetPooledObject("Enemy");
		enemy.SetActive(true);
		enemy.transform.position = new Vector3(x, 0, z);
		return enemy;
	}
	public static GameObject Find(string name) { return GameObject.Find(name); }
	public static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
}
