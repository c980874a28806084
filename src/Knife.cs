using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Knife : MonoBehaviour {
	string idleAnim = "idle";
    public float meleeAttackRange = 3;
    public float meleeDamage = 300;
    
    public TouchController touchCtrl;
    public GameObject weaponAnim;
    public GameObject meleeHitUntagged;
    public GameObject meleeHitEnemy;
    
    private bool inAttack; // Are we in the middle of attacking?
    public AudioClip soundAxeSlash;
	private string[] axeHit = new string[]{"stabmiss", "stab", "midslash", "midslash2", "slash1", "slash2"};
	private string DrawAnimation = "draw";
	
	public float force = 400;
	private Transform mainCamera;
	public LayerMask layerMask;
	private Text textBullet;
    // Use this for initialization
    void Start () {
        if(touchCtrl == null)
			touchCtrl = GameObject.Find("ControlFreak").GetComponent<TouchController>();
        inAttack = false;
		mainCamera = GameObject.FindWithTag("MainCamera").transform;
		textBullet = GameObject.Find("Canvas").transform.Find("TextBullet").GetComponent<Text>();
		textBullet.text = "00";
    }
    
    // Update is called once per frame
    void Update () 
    {
        TouchZone zoneAttack = touchCtrl.GetZone(CNController.ZONE_FIRE);
			// inAttack blocks a new swing until MeleeAttackHit finishes, about one second per
			// attack.
			if(zoneAttack.UniPressed(true, false) &&
				!inAttack)
            {
                StartCoroutine("MeleeAttack");
                inAttack = true;
            }
    }
    
    // Plays an audio clip at a given position
	private void PlayAudioClip(AudioClip clip, Vector3 position, float volume)
	{
		// Create a temporary game object at "position" with audio source
		GameObject go = new GameObject("One shot audio");
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		// Set the clip, volume, pitch and other audio source properties here if neccessary
		source.clip = clip;
		source.volume = volume;
		source.pitch = Random.Range(0.95f, 1.05f);
		source.Play();  // start the sound
		Destroy(go, clip.length);  // destroy object after clip duration
	}
	
	IEnumerator MeleeAttack()  // This is where the starting delay comes in
	{
		// Range with int arguments excludes its maximum, so it picks one of the entries in axeHit.
		weaponAnim.GetComponent<Animation>().CrossFade(axeHit[Random.Range(0, axeHit.Length)]);
		yield return new WaitForSeconds(0.5f);
		PlayAudioClip(soundAxeSlash, transform.position, 1);

		// Raycast and damage at this time:
		StartCoroutine("MeleeAttackHit");
	}

	/// <summary>
	/// Rays go from the knife, not the camera, along the camera forward, up to 1000 units; only
	/// hits closer than meleeAttackRange act.
	/// </summary>
	IEnumerator MeleeAttackHit()
	{
		Vector3 direction = mainCamera.TransformDirection(0, 0, 1);
        RaycastHit hit;
        if (Physics.Raycast(transform.position, direction, out hit, 1000, layerMask.value))
        {
            if (hit.distance < meleeAttackRange)
            {
                if(hit.rigidbody)
                    hit.rigidbody.AddForceAtPosition(force * direction, hit.point);
				if(hit.transform.tag == "Terrain")
              	{
	                GameObject spark = ObjectPooler.SharedInstance.GetPooledObject("Smoke");
					if (spark != null)
					{
						spark.SetActive (true);
						spark.transform.position = hit.point;
						spark.transform.rotation = Quaternion.identity;
					}
              	}
                if (hit.transform.tag == "Enemy")
                {
                    // Pooled effects are activated before moving, so a visible one may flash one
                    // frame at its old spot.
                    GameObject blood = ObjectPooler.SharedInstance.GetPooledObject("Blood");
					if (blood != null)
					{
						blood.SetActive (true);
						blood.transform.position = hit.point;
						blood.transform.rotation = Quaternion.identity;
					}
                    // Receivers take the damage as an int.
                    hit.collider.SendMessageUpwards("ApplyDamage", (int)meleeDamage, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
		weaponAnim.GetComponent<Animation>().CrossFade(idleAnim);
		yield return new WaitForSeconds(0.5f);
		inAttack = false;
	}
	
	void DrawWeapon()
	{
		if(textBullet != null)
			textBullet.text = "00";
		// A swing cut off by switching weapons leaves inAttack set, so each draw clears it.
		inAttack = false;
		StartCoroutine("DrawWeapon1");
	}
	IEnumerator DrawWeapon1()
	{
		// Blocks weapon switching for the 1 second draw animation.
		Static.canChangeWP = false;
		// Start the animation
		PlayAudioClip(soundAxeSlash, transform.position, 1);
		weaponAnim.GetComponent<Animation>().Rewind(DrawAnimation);
		weaponAnim.GetComponent<Animation>().Play(DrawAnimation);
		yield return new WaitForSeconds(1);
		Static.canChangeWP = true;
	}
	
}
