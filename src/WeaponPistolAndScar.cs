/*
 * Runs a touch-driven gun: Update reads the fire and reload zones, fireSemi paces shots by
 * fireRate and starts fireOneBullet, which launches a pooled bullet, plays sound and animation and
 * decrements ammo. FixedUpdate keeps triggerTime between the aim or hip limits, LateUpdate shows
 * the muzzle flash only on a frame with a shot, and the draw and reload coroutines block firing
 * and weapon switching through their flags and Static.canChangeWP.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WeaponPistolAndScar : MonoBehaviour {

	public int damage = 50;
	public int bulletsPerMag = 50;
	public int magazines = 5;
	private float fireRate = 0.1f;
	public float fireRateFirstMode = 0.1f;
	public float fireRateSecondMode = 0.1f;
	public float reloadTime = 3.0f;
	public float reloadAnimSpeed =1.2f;
	public float drawTime = 1.5f;
	public float range = 250f;
	public float force = 200f;
	private float baseInaccuracy;
	public TouchController touchCtrl;
	private Transform mainCamera;
	private float baseInaccuracyAIM = 0.005f;
	private float baseInaccuracyHIP = 1.5f;
	private float inaccuracyIncreaseOverTime = 0.2f;
	private float inaccuracyDecreaseOverTime = 0.5f;
	private float maxInaccuracyHIP = 5f;
	private float maxInaccuracyAIM = 1f;
	private float maximumInaccuracy;
	private float triggerTime = 0.05f;
	private bool aiming;
	public float aimSpeed = 0.25f;
	

	
	
	public float zoomSpeed = 0.5f;
	public float FOV = 40f;
	private Vector3 curVect;
	
	//Sounds
	public AudioClip soundDraw;
	public AudioClip soundEmpty;
	public AudioClip soundFire;
	public AudioClip soundReload;
	private int bulletsLeft ;

	private float nextFireTime;
	private bool reloading = false;
	private bool draw = false;
	private bool playing = false;
	public bool selected = false;
	private bool isFiring = false;

	public GameObject weaponAnim;
	private GameObject player;
	public LayerMask layerMask ;
	
	public Renderer muzzleFlash;
	public Light muzzleLight;
	int m_LastFrameShot = -10;
	Text textBullet;
	void Start () 
	{
		mainCamera = GameObject.FindWithTag("MainCamera").transform;
		player = GameObject.FindWithTag ("Player");
		
		muzzleFlash.enabled = false;
		muzzleLight.enabled = false;

		textBullet = GameObject.Find ("Canvas").transform.Find ("TextBullet").GetComponent<Text> ();
		
		weaponAnim.GetComponent<Animation>() ["idle"].wrapMode = WrapMode.Loop;
		bulletsLeft = bulletsPerMag;

		// Falls back to the TouchController on the object named ControlFreak when none is assigned
		// in the inspector.
		if (touchCtrl==null)touchCtrl=GameObject.Find("ControlFreak").GetComponent<TouchController>();
		DrawWeapon ();
	}
	private bool flag = false ;
	
	public const int ZONE_FIRE=3;
	public const int ZONE_RELOAD=2;
	private float adjustMaxCroshairSize=6.0f;
	void Update ()
	{
		TouchZone z=touchCtrl.GetZone(ZONE_FIRE);
		
		if (z.UniPressed(true,false))
		{
			fireSemi();
			if (bulletsLeft>0)
			{
				isFiring=true;
			}
		}
		
		if (touchCtrl.GetZone(ZONE_RELOAD).JustUniPressed(false,false))
		{
			StartCoroutine("Reload");
		}
		// Each shot adds 0.6 to this shared value; here it decays at 10.1 per second while
		// positive, so it can end slightly below zero.
		if (CNMouseLook.fireRateValue>0) { CNMouseLook.fireRateValue-=10.1f * Time.deltaTime; }
	}
	
	void FixedUpdate () 
	{	
		
			if (aiming)
			{
				maximumInaccuracy = maxInaccuracyAIM;
				baseInaccuracy = baseInaccuracyAIM;
			}
			else 
			{
				maximumInaccuracy = maxInaccuracyHIP;
				baseInaccuracy = baseInaccuracyHIP;
			}
			// Moving faster than 3 units per second adds 0.5 per physics step on top of any firing
			// increase.
			if (player.GetComponent<Rigidbody>().velocity.magnitude > 3 ) 
			{
				triggerTime += inaccuracyDecreaseOverTime ;
			}
			if (isFiring) 
			{
				triggerTime += inaccuracyIncreaseOverTime;
			} 
			else 
			{ 
				// Inaccuracy only shrinks while not firing and moving slower than 3; e.g. from the
				// hip maximum of 5 it falls 0.5 per step back to the 1.5 base in seven steps.
				if (player.GetComponent<Rigidbody>().velocity.magnitude < 3 )
				{
					triggerTime -= inaccuracyDecreaseOverTime;
				}
			}
			if (triggerTime >= maximumInaccuracy)
			{ 
				triggerTime= maximumInaccuracy;
			}
			if (triggerTime <= baseInaccuracy)
			{
				triggerTime = baseInaccuracy;
			}
		if (nextFireTime > Time.time)
		{ 
			isFiring = false;
		}
	}
	void LateUpdate ()
	{
		// Show muzzle flash
		if (m_LastFrameShot == Time.frameCount)
		{
			// A random roll around the barrel axis makes consecutive flashes look different;
			// m_LastFrameShot starts at -10 so no flash shows before the first shot.
			muzzleFlash.transform.localRotation = Quaternion.AngleAxis (Random.value * 360, Vector3.forward);
			muzzleFlash.enabled = true;
			muzzleLight.enabled = true;
		}
		else
		{
			muzzleFlash.enabled = false;
			muzzleLight.enabled = false;
		}	
	}
	
	void fireSemi ()
	{
		// While reloading with ammo left the call just returns; an empty magazine plays the empty
		// click instead.
		if (reloading || bulletsLeft <= 0) 
		{
			if (bulletsLeft==0)StartCoroutine(OutOfAmmo());
			return;
		}
		// After a pause longer than fireRate, nextFireTime is pulled to just before now so the
		// loop fires once instead of catching up; e.g. fireRate 0.1 and nextFireTime 2.0 at time
		// 5.0 give one shot and nextFireTime 5.1.
		if (Time.time - fireRate > nextFireTime)
		{
			nextFireTime = Time.time - Time.deltaTime;
		}
		
		while (nextFireTime < Time.time) 
		{
			// StartCoroutine runs fireOneBullet up to its first yield at once, so its nextFireTime
			// check sees the old value before the line below pushes it fireRate ahead and ends the
			// loop.
			StartCoroutine(fireOneBullet());
			nextFireTime = Time.time + fireRate;
			
		}
	}
	
    
	
	
	
	IEnumerator fireOneBullet ()
	{
		if (nextFireTime > Time.time || draw) 
		{
			if (bulletsLeft <= 0) 
			{
				StartCoroutine(OutOfAmmo());
			}
			yield break;
		}
		

		//raycasting

		
		var direction = mainCamera.TransformDirection (new Vector3 (Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f), 1));
		
		RaycastHit hit;
		var start = transform.position;
		
		// Did we hit anything?
		if (Physics.Raycast(start, direction, out hit, range, layerMask.value))
		{
			// On a hit the bullet is aimed from the muzzle toward the hit point; with no hit it
			// keeps the camera direction with its small random spread.
			direction=(hit.point -muzzleFlash.transform.position ).normalized;
		} 
		
		GameObject objBullet=ObjectPooler.SharedInstance.GetPooledObject("Bullet");
		if (objBullet!=null)
		{
			objBullet.SetActive(true);
			objBullet.transform.position=muzzleFlash.transform.position;
			objBullet.transform.rotation=Quaternion.identity;
			// Zeroing velocity first keeps a reused pooled bullet from adding its old motion to
			// the new force.
			objBullet.GetComponent<Rigidbody>().velocity=Vector3.zero;
			objBullet.GetComponent<Rigidbody>().AddForce(direction*6000);
		}
		// Play sound
		PlayAudioClip(soundFire, transform.position, 1f);
		
		// Current frame we have shot bullets
		m_LastFrameShot = Time.frameCount;
		
		// Play the shooting animation
		weaponAnim.GetComponent<Animation>().Rewind("shoot1");
		weaponAnim.GetComponent<Animation>().Play("shoot1");
		
		bulletsLeft--;
		
		textBullet.text = "" + bulletsLeft;
		
		CNMouseLook.fireRateValue+=0.6f;
		yield return new WaitForSeconds(0.05f);

	}
	
	void PlayAudioClip(AudioClip clip, Vector3 position, float volume)
	{
		GameObject go = new GameObject("One shot audio"); // create the temp object
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = Random.Range(0.95f, 1.05f);
		source.Play();
		Object.Destroy(go, clip.length); // destroy object after clip duration
	}
	
	IEnumerator OutOfAmmo ()
	{
		// The playing flag limits the empty click to once per 0.2 seconds however often the fire
		// zone is held.
		if (!reloading && !playing) 
		{
			playing = true;
			PlayAudioClip(soundEmpty, transform.position, 1f);
			
			weaponAnim.GetComponent<Animation>().Rewind("shoot1");
			weaponAnim.GetComponent<Animation>().Play("shoot1");
			
			yield return new WaitForSeconds (0.2f);
			playing = false;
		}
	}
	
	IEnumerator Reload ()
	{
		
		if (!reloading) 
		{
			Static.canChangeWP=false ; 
			reloading = true;
			// With no magazines left or a full magazine, the flags below are reset at once and
			// nothing else changes.
			if (magazines > 0 && bulletsLeft != bulletsPerMag) 
			{
				
				weaponAnim.GetComponent<Animation>() ["reload"].speed=reloadAnimSpeed;
				weaponAnim.GetComponent<Animation>().CrossFade("reload");
				
				PlayAudioClip(soundReload, transform.position, 1f);
				
				yield return new WaitForSeconds (reloadTime);
				
				weaponAnim.GetComponent<Animation>().CrossFade("idle");
				
				// Bullets still in the magazine are discarded: e.g. 10 left with 50 per magazine
				// becomes 50 and uses one whole magazine.
				bulletsLeft = bulletsPerMag;
				magazines--;
				textBullet.text = "" + bulletsLeft;
			}
			reloading = false;
			Static.canChangeWP=true;
			isFiring = false;
		}
	}
	
	
	void DrawWeapon (){
		
		StartCoroutine(DrawWeapon1 ());
	}
	IEnumerator DrawWeapon1 ()
	{
		Static.canChangeWP=false;
		// draw makes fireOneBullet return without shooting until drawTime has passed.
		draw = true;
		
		PlayAudioClip(soundDraw, transform.position, 1f);
		
		weaponAnim.GetComponent<Animation>().Play("mdraw");
		
		yield return new WaitForSeconds (drawTime);
		
		draw = false;
		reloading = false;
		selected = true;
		Static.canChangeWP=true;
		textBullet.text = "" + bulletsLeft;
	}
}
