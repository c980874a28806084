// Stand-in for Unity's built-in components the scripts use, plain and silent: Animation,
// AudioClip, AudioSource, AudioListener, Renderer, TrailRenderer, Light, ParticleSystem and Camera;
// and for PlayerPrefs (kept in a file) and Social (the leaderboard, a sign-in service).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum WrapMode { Default, Once, Loop }
	public enum PlayMode { StopSameLayer, StopAll }

	public class AnimationState
	{
		public string name;
		public float speed = 1;
		public float length = 1;
		public int layer;
		public WrapMode wrapMode;
		public void AddMixingTransform(Transform mix) { }
	}

	// Named states are made on first use; it remembers the clip last started, for the screen.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string lastStarted = "";

		internal override void ResetCopy()
		{
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> s in states)
				copy[s.Key] = new AnimationState { name = s.Key, speed = s.Value.speed, length = s.Value.length, layer = s.Value.layer, wrapMode = s.Value.wrapMode };
			states = copy;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode) { lastStarted = name; return true; }
		public void CrossFade(string name) { Play(name); }
		public void Blend(string name) { }
		public void Blend(string name, float targetWeight) { }
		public void Rewind(string name) { }
		public void Stop() { lastStarted = ""; }
	}

	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		double until = -1;
		public bool isPlaying { get { return Engine.time < until; } }
		public void Play() { if (clip) until = Engine.time + clip.length; }
		public void PlayOneShot(AudioClip c) { if (c) until = Math.Max(until, Engine.time + c.length); }
		public void Stop() { until = -1; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}

	public class Light : Behaviour { }

	public class ParticleSystem : Component
	{
		public float time;
		public bool isPlaying;
		public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; isPlaying = false; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c && c.enabled) return c;
				}
				return null;
			}
		}
		// Perspective into Screen.width x Screen.height pixels; z is the depth in front.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			if (Math.Abs(l.z) < 1e-6f) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			return new Vector3(Screen.width / 2f + l.x / l.z * f, Screen.height / 2f + l.y / l.z * f, l.z);
		}
	}

	// Kept in a file so a saved best score and sound choice outlive a run.
	public static class PlayerPrefs
	{
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "playerprefs.txt");
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values()
		{
			if (values != null) return values;
			values = new Dictionary<string, int>();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int eq = line.LastIndexOf('=');
					int v;
					if (eq > 0 && int.TryParse(line.Substring(eq + 1), out v)) values[line.Substring(0, eq)] = v;
				}
			return values;
		}

		// Forgets what was read, so the next read comes from the file at path.
		public static void Reload() { values = null; }
		public static int GetInt(string key, int defaultValue) { int v; return Values().TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Values()[key] = value; }
		public static void DeleteAll() { Values().Clear(); Save(); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in Values()) lines.Add(kv.Key + "=" + kv.Value);
			string dir = Path.GetDirectoryName(path);
			if (dir != "") Directory.CreateDirectory(dir);
			File.WriteAllLines(path, lines);
		}
	}

	// The leaderboard (a sign-in service) stand-in: prints the score and board, answers the callback.
	public static class Social
	{
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("[Social] ReportScore " + score + " to " + board);
			callback(true);
		}
	}
}
