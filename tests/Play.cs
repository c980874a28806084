// Starts the example host in a scene for one test, with the game's static state fresh (as in a new
// process), saved settings in a file of the test's own and the printed lines captured.
using System;
using System.IO;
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
	public static GameObject player { get { return GameObject.FindWithTag("Player"); } }
	public static string Anim(GameObject go) { return go.GetComponent<Animation>().lastStarted; }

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
