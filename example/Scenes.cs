// The host's part: builds each scene in code as the scripts expect to find it, with blank
// placeholder art (silent clips, empty renderers) and the values the Inspector would hold.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Scenes holds one builder per scene name plus the screen rectangles and stick radius, which both
/// the touch controller and Host's gestures use.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// This mask has every bit set except bit 2, which is Unity's built-in Ignore Raycast layer. It
	/// is given to the weapons, the knife and the enemies as their layer mask.
	/// </summary>
	public const int Everything = ~(1 << 2);
	/// <summary>
	/// The rectangles are in screen pixels on the 1280×720 screen. LookRect covers the right half
	/// and overlaps FireRect, JumpRect and ReloadRect, so the order list in Game decides which zone
	/// gets a touch.
	/// </summary>
	public static readonly Rect StickRect = new Rect(0, 0, 400, 400);
	public static readonly Rect JumpRect = new Rect(1100, 0, 180, 180);
	public static readonly Rect ReloadRect = new Rect(1100, 180, 180, 150);
	public static readonly Rect FireRect = new Rect(900, 0, 200, 200);
	public static readonly Rect LookRect = new Rect(640, 0, 640, 720);
	/// <summary>
	/// A stick push of this many pixels is full deflection. Host multiplies its -1..1 arguments by
	/// this value.
	/// </summary>
	public const float StickRadius = 100;

	/// <summary>
	/// identifier and companyName feed the store and page URLs that MenuScript builds. scene1 is
	/// built with terrorists and scene2 with zombies.
	/// </summary>
	public static void Register()
	{
		Application.identifier = "com.example.fps";
		Application.companyName = "ExampleGames";
		Engine.scenes["menu"] = () => new GameObject("Menu", typeof(StartAppBackPlugin));
		Engine.scenes["loading"] = () => new GameObject("Loading", typeof(LoadingScript));
		Engine.scenes["selectmap"] = SelectMapScene;
		Engine.scenes["scene1"] = () => Game(false);
		Engine.scenes["scene2"] = () => Game(true);
	}

	/// <summary>
	/// 13230 samples at 44100 Hz is 0.3 s, so an AudioSource reports playing for 0.3 s after each
	/// sound.
	/// </summary>
	static AudioClip Silent(string name) { return AudioClip.Create(name, 13230, 1, 44100, false); }

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		// Passing false keeps the child's local position at zero under its parent rather than
		// preserving a world position.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static Text Label(GameObject parent, string name, string text)
	{
		Text t = Child(parent, name, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// Only btnBack and btnMore carry GEAnim and are wired into SelectMap. When MoveIn runs, Screen
	/// shows their x starting a screen width (1280) to the right and sliding back over the
	/// animation.
	/// </summary>
	static void SelectMapScene()
	{
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
		Child(canvas, "btnMap1", typeof(RectTransform)).transform.localPosition = new Vector3(-200, 0, 0);
		Child(canvas, "btnMap2", typeof(RectTransform)).transform.localPosition = new Vector3(200, 0, 0);
		GameObject back = Child(canvas, "btnBack", typeof(RectTransform), typeof(GEAnim));
		back.transform.localPosition = new Vector3(-500, -300, 0);
		GameObject more = Child(canvas, "btnMore", typeof(RectTransform), typeof(GEAnim));
		more.transform.localPosition = new Vector3(500, -300, 0);
		SelectMap select = new GameObject("SelectMap").AddComponent<SelectMap>();
		select.btnBack = back.GetComponent<GEAnim>();
		select.btnMore = more.GetComponent<GEAnim>();
	}

	/// <summary>
	/// Scripts are only added here, and their Start runs in the first Engine.Frame, so fields set
	/// right after AddComponent are in place before Start.
	/// </summary>
	static void Game(bool zombies)
	{
		GameObject ground = new GameObject("Ground");
		ground.tag = "Terrain";
		ground.transform.position = new Vector3(0, -0.5f, 0);
		// The box is centred at y = -0.5 with height 1, so the ground's top surface is at y = 0.
		ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

		BuildCanvas();

		TouchController touch = new GameObject("ControlFreak").AddComponent<TouchController>();
		TouchZone look = new TouchZone { rect = LookRect }, jump = new TouchZone { rect = JumpRect };
		TouchZone reload = new TouchZone { rect = ReloadRect }, fire = new TouchZone { rect = FireRect };
		TouchStick stick = new TouchStick { rect = StickRect, radius = StickRadius };
		touch.zones.AddRange(new[] { look, jump, reload, fire });
		touch.sticks.Add(stick);
		// The look zone is last in the order, so a touch beginning in the fire, jump or reload
		// rectangle goes to that button. Only touches elsewhere on the right half turn the view.
		touch.order.AddRange(new[] { stick, jump, reload, fire, look });

		BuildPlayer();

		GameObject path = new GameObject("WaypointPathfinder");
		// The four path nodes form a 30 by 20 loop: x from -15 to 15 and z from 15 to 35.
		Vector3[] nodes = { new Vector3(15, 0, 15), new Vector3(-15, 0, 15), new Vector3(-15, 0, 35), new Vector3(15, 0, 35) };
		for (int i = 0; i < nodes.Length; i++) Child(path, "Waypoint" + i).transform.position = nodes[i];
		// The spawn points are separate, tagged Waypoint objects. The path nodes above are
		// untagged children.
		Vector3[] spots = { new Vector3(0, 0, 40), new Vector3(25, 0, 30), new Vector3(-25, 0, 30) };
		for (int i = 0; i < spots.Length; i++)
		{
			GameObject spot = new GameObject("Spawn" + i);
			spot.tag = "Waypoint";
			spot.transform.position = spots[i];
		}

		// Clones of this prefab are named LevelUpCanvas(Clone), and their child must be named
		// Text, because Screen looks for both names.
		GameObject levelText = Engine.Prefab("LevelUpCanvas");
		Label(levelText, "Text", "Level Up");
		new GameObject("SpawEnemy").AddComponent<SpawEnemy>().canvasText = levelText;

		ObjectPooler pooler = new GameObject("ObjectPooler").AddComponent<ObjectPooler>();
		// Player bullets deal 50 damage and enemy bullets 100. Every pool may grow except the
		// enemy pool, which is fixed at Static.numTerrorOnMap.
		pooler.itemsToPool = new List<ObjectPooler.ObjectPoolItem>
		{
			Item(BulletPrefab("Bullet", 50), 20, true),
			Item(BulletPrefab("BulletEnemy", 100), 20, true),
			Item(EffectPrefab("Blood"), 10, true),
			Item(EffectPrefab("Smoke"), 10, true),
			Item(EffectPrefab("Explosion"), 5, true),
			Item(EnemyPrefab(zombies), Static.numTerrorOnMap, false),
		};
	}

	static ObjectPooler.ObjectPoolItem Item(GameObject prefab, int amount, bool expand)
	{
		return new ObjectPooler.ObjectPoolItem { objectToPool = prefab, amountToPool = amount, shouldExpand = expand };
	}

	static void BuildCanvas()
	{
		// Screen and the HUD scripts find these children by name and path, so renaming any of them
		// breaks those lookups.
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasScript));
		Child(canvas, "HealthBars", typeof(RectTransform));
		Label(canvas, "TextBullet", "");
		Label(canvas, "TextScore", "Score 0");
		Label(canvas, "TextLevel", "Level 1");
		// The toast starts inactive, so Screen leaves it out until something activates it.
		Label(canvas, "TextToast", "Enemy down").gameObject.SetActive(false);
		Child(Child(canvas, "HP", typeof(RectTransform)), "Image", typeof(RectTransform), typeof(Image));
		// Disabled at first; Screen prints " blood" once it is enabled.
		Child(canvas, "Damage", typeof(RectTransform), typeof(Image)).GetComponent<Image>().enabled = false;
		GameObject pause = Child(canvas, "GroupPause", typeof(RectTransform));
		Label(Child(Child(pause, "BG", typeof(RectTransform)), "ButtonSound", typeof(RectTransform)), "Text", "Sound on");
		pause.SetActive(false);
		GameObject over = Child(canvas, "GroupGameOver", typeof(RectTransform));
		GameObject bg = Child(over, "BG", typeof(RectTransform));
		Label(bg, "TextScore", "");
		Label(bg, "TextBestScore", "");
		over.SetActive(false);
	}

	static void BuildPlayer()
	{
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		// The player starts at y = 2 with a 4-high capsule, which puts its bottom on the ground's
		// top.
		player.transform.position = new Vector3(0, 2, 0);
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>().height = 4;
		player.AddComponent<AudioSource>();
		// Camera.main returns the enabled camera tagged MainCamera, so this tag is what makes this
		// camera the main one.
		GameObject cam = Child(player, "Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 1.5f, 0);
		// WeaponSwitcher cycles the holder's children in order: Pistol, AK47, then Knife. Only the
		// pistol starts active.
		GameObject holder = Child(cam, "Weapons", typeof(Animation), typeof(WeaponSwitcher));
		Weapon<WeaponPistolAndScar>(holder, "Pistol", "mdraw", "shoot1", "reload", "idle");
		Weapon<AKA47RedDragon>(holder, "AK47", "draw", "shoot", "reload", "idle").SetActive(false);
		GameObject knife = Child(holder, "Knife", typeof(Animation));
		knife.transform.localPosition = new Vector3(0.2f, -0.2f, 0.3f);
		// The knife is built here rather than through Weapon<T> because it takes a different set
		// of fields.
		Knife k = knife.AddComponent<Knife>();
		k.weaponAnim = knife;
		k.soundAxeSlash = Silent("slash");
		k.layerMask = Everything;
		knife.SetActive(false);

		CNController controller = player.AddComponent<CNController>();
		controller.playerWeapons = holder;
		controller.concrete = new[] { Silent("step1"), Silent("step2") };
		// There are two look scripts: the MouseX one turns the player's body, which Screen reads
		// as yaw. The MouseY one on the camera tilts it, which Screen reads as pitch.
		CNMouseLook body = player.AddComponent<CNMouseLook>();
		body.axes = CNMouseLook.RotationAxes.MouseX;
		body.targetTrans = player;
		cam.AddComponent<CNMouseLook>().axes = CNMouseLook.RotationAxes.MouseY;
	}

	static GameObject Weapon<T>(GameObject holder, string name, params string[] clips) where T : MonoBehaviour
	{
		GameObject weapon = Child(holder, name, typeof(Animation));
		weapon.transform.localPosition = new Vector3(0.2f, -0.2f, 0.3f);
		// Every named clip is given a length of 0.5 s, so each draw, shoot, reload and idle takes
		// that long.
		foreach (string clip in clips) weapon.GetComponent<Animation>()[clip].length = 0.5f;
		GameObject muzzle = Child(weapon, "MuzzleFlash", typeof(Renderer), typeof(Light));
		muzzle.transform.localPosition = new Vector3(0, 0, 0.8f);
		T script = weapon.AddComponent<T>();
		Set(script, "weaponAnim", weapon);
		Set(script, "muzzleFlash", muzzle.GetComponent<Renderer>());
		Set(script, "muzzleLight", muzzle.GetComponent<Light>());
		// The int is converted to LayerMask up front, because FieldInfo.SetValue applies no
		// user-defined conversion. A field name the script lacks makes GetField return null, and
		// SetValue then throws.
		Set(script, "layerMask", (LayerMask)Everything);
		foreach (string sound in new[] { "soundDraw", "soundEmpty", "soundFire", "soundReload" }) Set(script, sound, Silent(sound));
		return weapon;
	}

	// The Inspector's part: the two gun scripts name the same public fields.
	static void Set(object script, string field, object value) { script.GetType().GetField(field).SetValue(script, value); }

	static GameObject BulletPrefab(string tag, int damage)
	{
		GameObject bullet = Engine.Prefab(tag);
		bullet.tag = tag;
		// Bullets get no gravity and a 0.05 radius sphere collider. The tag equals the name, which
		// is how player and enemy bullets are told apart.
		bullet.AddComponent<Rigidbody>().useGravity = false;
		bullet.AddComponent<SphereCollider>().radius = 0.05f;
		Child(bullet, "Trail", typeof(TrailRenderer));
		bullet.AddComponent<MyBullet>().damage = damage;
		return bullet;
	}

	static GameObject EffectPrefab(string tag)
	{
		GameObject effect = Engine.Prefab(tag);
		effect.tag = tag;
		// All three effect pools, including Smoke and Explosion, get the same two particle
		// children and a BloodEffect script.
		Child(effect, "Particles", typeof(ParticleSystem));
		Child(effect, "Sparks", typeof(ParticleSystem));
		effect.AddComponent<BloodEffect>();
		return effect;
	}

	static GameObject EnemyPrefab(bool zombie)
	{
		GameObject enemy = Engine.Prefab(zombie ? "Zombie" : "Terrorist");
		// The Enemy tag is what Screen's FindGameObjectsWithTag lists.
		enemy.tag = "Enemy";
		enemy.AddComponent<NavMeshAgent>();
		enemy.AddComponent<Rigidbody>().freezeRotation = true;
		CapsuleCollider body = enemy.AddComponent<CapsuleCollider>();
		body.height = 4;
		body.center = new Vector3(0, 2, 0);
		// The body capsule spans 0 to 4 around centre y = 2. The extra 1.5 radius sphere shares
		// that centre.
		SphereCollider near = enemy.AddComponent<SphereCollider>();
		near.radius = 1.5f;
		near.center = new Vector3(0, 2, 0);
		enemy.AddComponent<AudioSource>();
		Animation anim = enemy.AddComponent<Animation>();
		// Every named clip is given a length of 1 s.
		foreach (string clip in new[] { "run", "walk", "shoot", "idle", "idleall", "shoot_ak47", "dead1", "dead2", "dead3" })
			anim[clip].length = 1;
		GameObject bone = Child(enemy, "Spine");
		bone.transform.localPosition = new Vector3(0, 2.5f, 0);
		GameObject muzzle = Child(enemy, "Muzzle");
		muzzle.transform.localPosition = new Vector3(0, 3, 1.7f);
		// The health bar prefab carries a Fill child with an Image. Screen prints the x scale of
		// child 0 as the bar value.
		GameObject bar = Engine.Prefab("HealthBar", typeof(RectTransform));
		Child(bar, "Fill", typeof(RectTransform), typeof(Image));
		// AIZombie is assigned to an AITerroist variable, so both kinds take the same setup below.
		AITerroist ai = zombie ? enemy.AddComponent<AIZombie>() : enemy.AddComponent<AITerroist>();
		ai.bone = bone.transform;
		ai.anim = anim;
		ai.muzzleFlash = muzzle.transform;
		ai.healthBar = bar;
		ai.layerMask = Everything;
		ai.fireSound = Silent("fire");
		ai.soundDie = Silent("die");
		ai.hahaSound = Silent("haha");
		// Zombies stop at 2.5 units and terrorists at 8.
		ai.dontComeCloserRange = zombie ? 2.5f : 8;
		return enemy;
	}
}
