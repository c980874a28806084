/*
 * Runs a touch-controlled automatic rifle. Update reads the fire and reload touch zones. fireSemi
 * limits the rate of fire and starts fireOneBullet, which aims from the camera, launches a pooled
 * bullet and updates the ammo text. Coroutines handle the empty click, reload and draw, and they
 * share the reloading, draw and playing flags. Static.canChangeWP stays false while a reload or
 * draw runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class AKA47RedDragon : MonoBehaviour
{
		public TouchController touchCtrl;
		public GameObject weaponAnim;
	    public AudioClip soundDraw;
        public AudioClip soundEmpty;
        public AudioClip soundFire;
        public AudioClip soundReload;
	    public LayerMask layerMask;
	    public Renderer muzzleFlash;
	    public Light muzzleLight;
        public int damage = 50;
        public int bulletsPerMag = 50;
        public int magazines = 5;
        public float fireRate = 0.1f;
        public float reloadTime = 3f;
        public float reloadAnimSpeed = 1.2f;
        public float drawTime = 1.5f;
        public float range = 250f;
        public float force = 200f;
        public float triggerTime = 1.05f;
        public float aimSpeed = 0.25f;
        bool aiming;
        Vector3 curVect;
        int bulletsLeft;
        float nextFireTime;
        bool reloading;
        bool draw;
        bool playing;
        bool isFiring;
        /// <summary>
        /// Starting at -10 keeps this from matching Time.frameCount before the first shot, so the
        /// flash stays off.
        /// </summary>
        private int m_LastFrameShot = -10;
        float adjustMaxCroshairSize = 6f;
        GameObject player;
        bool flag;
        public const int ZONE_FIRE = 3;
        public const int ZONE_RELOAD = 2;
        private Text textBullet;
        Transform mainCamera;

    void Start()
    {
			// When none is assigned in the Inspector, the TouchController on the object named
			// ControlFreak is used.
			if(touchCtrl == null){
					touchCtrl = GameObject.Find("ControlFreak").GetComponent<TouchController>();
			}
			player = GameObject.FindWithTag("Player");
			mainCamera = GameObject.FindWithTag("MainCamera").transform;
			muzzleFlash.enabled = false;
			muzzleLight.enabled = false;
			weaponAnim.GetComponent<Animation> ()["idle"].wrapMode = WrapMode.Loop;
			weaponAnim.GetComponent<Animation> ()["idle"].speed = 0.6f;
			weaponAnim.GetComponent<Animation> ()["draw"].speed = 0.6f;
			weaponAnim.GetComponent<Animation> ()["shoot"].speed = 0.6f;
			weaponAnim.GetComponent<Animation> ()["reload"].speed = 0.6f;
			bulletsLeft = bulletsPerMag;
			textBullet = GameObject.Find ("Canvas").transform.Find ("TextBullet").GetComponent<Text> ();
		}

    void Update()
    {
			TouchZone fireZone = touchCtrl.GetZone(ZONE_FIRE);
			// Holding the fire zone calls fireSemi every frame, and fireSemi itself limits shots
			// to one per fireRate.
			if(fireZone.UniPressed(true, false)){
					fireSemi ();
					if(bulletsLeft > 0){
							isFiring = true;
					}
			}
			TouchZone reloadZone = touchCtrl.GetZone(ZONE_RELOAD);
			if(reloadZone.JustUniPressed(false, false)){
					StartCoroutine("Reload");
			}
			// Shot recoil drains at 10.1 units per second, so one shot's 1.2 is gone in about 0.12
			// s.
			if(CNMouseLook.fireRateValue > 0) {
				CNMouseLook.fireRateValue -= 10.1f * Time.deltaTime;
			}
    }

		void FixedUpdate(){
				if (nextFireTime > Time.time) {
						isFiring = false;
				}
		}

		void LateUpdate()
		{
        // The flash is lit only on the exact frame of a shot, with a random roll so that
        // consecutive flashes look different.
        if (m_LastFrameShot == (Time.frameCount))
        {
            muzzleFlash.transform.localRotation = Quaternion.AngleAxis(Random.value * 360f, Vector3.forward);
            muzzleFlash.enabled = true;
            muzzleLight.enabled = true;
        }
        else
        {
            muzzleFlash.enabled = false;
            muzzleLight.enabled = false;
        }
		}

	void fireSemi()
    {
			// No shot is fired while reloading or empty, and the empty click plays only when
			// bulletsLeft is exactly zero.
			if (reloading || bulletsLeft <= 0)
            {
                if (bulletsLeft == 0)
                {
                    StartCoroutine(OutOfAmmo());
                }
                return;
            }
			// If the last scheduled shot is more than one fireRate old, the next shot time is
			// pulled back to one frame ago so the gun fires at once instead of catching up. For
			// example, with fireRate 0.1, Time.time 5.0 and nextFireTime 4.7, 4.9 > 4.7, so
			// nextFireTime becomes 5.0 minus the frame time.
			if (Time.time - fireRate > nextFireTime) {
					nextFireTime = Time.time - Time.deltaTime;
			}

			// With a positive fireRate this loop runs at most once, because the first pass moves
			// nextFireTime past Time.time. StartCoroutine runs fireOneBullet up to its first yield
			// before that move, so that coroutine's check sees the old time.
			while (nextFireTime < Time.time) {
					StartCoroutine(fireOneBullet ());
					nextFireTime = Time.time + fireRate;
			}

    }
		
	IEnumerator fireOneBullet()
	{
			// The shot is skipped while drawing, and if the gun is also empty the empty click
			// plays instead.
			if (nextFireTime > Time.time || draw) {
				if (bulletsLeft <= 0) {
					StartCoroutine(OutOfAmmo ());
				}
			} else {
					// The aim is the camera's forward axis with a spread of up to ±0.01 per axis,
					// scaled by triggerTime. If the ray from the weapon hits something in range on
					// layerMask, the bullet is re-aimed from the muzzle to that point.
					Vector3 direction = mainCamera.TransformDirection (new Vector3 (Random.Range (-0.01f, 0.01f) * triggerTime, Random.Range (-0.01f, 0.01f) * triggerTime, 1));
					Vector3 position = transform.position;
					RaycastHit hit;
					if (Physics.Raycast (position, direction, out hit, range, layerMask.value)) {
							direction = (hit.point - muzzleFlash.transform.position).normalized;
					}
					GameObject _bullet = ObjectPooler.SharedInstance.GetPooledObject ("Bullet");
					if (_bullet != null) {
							_bullet.SetActive (true);
							_bullet.transform.position = muzzleFlash.transform.position;
							_bullet.transform.rotation = Quaternion.identity;
							// Velocity is zeroed because a pooled bullet keeps its Rigidbody
							// motion from its last use.
							_bullet.GetComponent<Rigidbody>().velocity = Vector3.zero;
							_bullet.GetComponent<Rigidbody>().AddForce(direction * 6000);
					}
					PlayAudioClip (soundFire, transform.position, 1f);
					m_LastFrameShot = Time.frameCount;
				// Rewinding restarts the shoot animation on every shot, even if it is still
				// playing.
				weaponAnim.GetComponent<Animation> ().Rewind ("shoot");
				weaponAnim.GetComponent<Animation> ().Play ("shoot");
					bulletsLeft--;
					textBullet.text = "" + bulletsLeft;
					CNMouseLook.fireRateValue += 1.2f;
					yield return new WaitForSeconds (0.6f);
			}
	}

    void PlayAudioClip(AudioClip clip, Vector3 position, float volume)
    {
        // Each sound gets its own temporary AudioSource with a slightly random pitch, and the
        // AudioSource is destroyed once the clip's length has passed.
        GameObject emptyObject = new GameObject("One shot audio");
        emptyObject.transform.position = position;
        AudioSource source = emptyObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = Random.Range(0.95f, 1.05f);
        source.Play();
        Destroy(emptyObject, clip.length);
    }

    IEnumerator OutOfAmmo()
    {
        // The playing flag stops repeated empty presses from stacking clicks, so a new click can
        // start only 0.2 s after the last one.
        if (!reloading && !playing)
        {
            playing = true;
            PlayAudioClip(soundEmpty, transform.position, 1f);
				weaponAnim.GetComponent<Animation> ().Rewind ("shoot");
				weaponAnim.GetComponent<Animation> ().Play ("shoot");
            yield return new WaitForSeconds(0.2f);
            playing = false;
        }
    }

    IEnumerator Reload()
    {
        // A reload requested while another is running is ignored.
        if (!reloading)
        {
				Static.canChangeWP = false;

            reloading = true;
				weaponAnim.GetComponent<Animation> ().Play ("reload", PlayMode.StopAll);
				PlayAudioClip (soundReload, transform.position, 1f);
            yield return new WaitForSeconds(reloadTime);
            bulletsLeft = bulletsPerMag;
            textBullet.text = "" + bulletsLeft;
            reloading = false;
				Static.canChangeWP = true;
				isFiring = false;
			}
    }

	void DrawWeapon(){
			StartCoroutine (DrawWeapon1 ());
	}
	IEnumerator DrawWeapon1(){
			// While draw is set, fireOneBullet fires nothing until drawTime has passed.
			draw = true;
			Static.canChangeWP = false;
			PlayAudioClip (soundDraw, transform.position, 1f);
			weaponAnim.GetComponent<Animation> ().Play ("draw");
			yield return new WaitForSeconds(drawTime);
			draw = false;
			reloading = false;
			Static.canChangeWP = true;
			textBullet.text = "" + bulletsLeft;
    }
}
