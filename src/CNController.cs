/*
 * Moves a touch-controlled first-person player on a Rigidbody. FixedUpdate steers it along the
 * camera's heading from a touch stick and jumps from a touch zone, and OnCollisionStay marks it
 * grounded again and picks run or idle weapon animations and footsteps. ApplyDamage lowers hp and
 * scales the HP bar. At zero it freezes the player and the enemies, and a chain of coroutines
 * shows the game over panel, saves the best score and then shows an ad. Start must find the
 * camera, the canvas objects and the capsule first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody))]
public class CNController : MonoBehaviour {
	
	public float movementSpeed = 5.0f;
	public float inAirControl = 0.1f;
	public float maxVelocityChange = 10.0f;
	public float jumpHeight = 2.0f;
	public float gravity = 20.0f;
	public float speed = 10.0f;
	public bool limitDiagonalSpeed = true;
    public float walkSpeed = 8;
    public int hp0 = 2000;
	
	public TouchController touchCtrl;
	public const float ROTATE_SPEED = 15.0f;
	
	private GameObject mainCameraGO;
	
	public bool grounded = false;
	public bool sliding = false;
	private float rayDistance;
	
	public GameObject playerWeapons;
	
	public AudioClip[] concrete;
	
	private int hp;
	private Transform hpBar;
	
	public const int ZONE_JUMP = 1;
	public const int ZONE_RELOAD = 2;
	public const int ZONE_FIRE = 3;
	
	private Transform transformCam;
	public GameObject deadPlayer;
	private Image imgBlood;
	private float timeDamage;
	private bool step = true;
	public float audioStepLengthWalk = 1.0f;
	
	// Use this for initialization
	void Start () {
		if(touchCtrl == null)
			touchCtrl = GameObject.Find("ControlFreak").GetComponent<TouchController>();
		
		transformCam = GameObject.FindWithTag("MainCamera").transform;
		hpBar = GameObject.Find("Canvas").transform.Find("HP").Find("Image");
		hp = hp0;
		imgBlood = GameObject.Find("Canvas").transform.Find("Damage").GetComponent<Image>();
		GetComponent<Rigidbody>().freezeRotation = true;
		// The ray starts at the transform position and reaches 0.1 past half the capsule height,
		// so a height of 2 gives 1.1 and only ground just under the feet counts for a jump.
		rayDistance = GetComponent<CapsuleCollider>().height*.5f +.1f;
	}
	
	// Update is called once per frame
	void Update () {
		if(timeDamage > 0)
		{
			timeDamage -= Time.deltaTime;
			// Keeps the blood overlay up for the 2 seconds that ApplyDamage sets.
			imgBlood.enabled = true;
		}
		else
		{
			imgBlood.enabled = false;
		}
	}
	
	void FixedUpdate() {
	
		if ( grounded ) {
						
			TouchStick stick = touchCtrl.GetStick(0);
			Vector2 vec = stick.GetVec();
			
			float hDiff = vec.x;
			float vDiff = vec.y;
            
            // isMoving is true when either stick axis is nonzero.
            if(hDiff != 0 || vDiff != 0)
                isMoving = true;
            else
                isMoving = false;
				
			// When both axes are nonzero, each is scaled by about 1/√2, so a full diagonal (1, 1)
			// has length about 1.0 instead of 1.41.
			float currentSpeed = (hDiff != 0 && vDiff != 0 && limitDiagonalSpeed)
				? .7071f : 1.0f;
			

			//And finally we add the force: notice we primarily work on x and z. y stays the same.
			Vector3 dir = new Vector3( hDiff * currentSpeed, 0, vDiff * currentSpeed);
			
			dir = transformCam.TransformDirection(dir);
			
			dir *= speed;
            // Zeroing y after the camera transform keeps motion flat, but with the camera pitched
            // 60° a full forward stick keeps only half its horizontal length.
            dir.y = 0.0f;
            
            transform.position += dir * Time.deltaTime;
			
			//Jump!
			TouchZone zoneJump = touchCtrl.GetZone(ZONE_JUMP);
			RaycastHit hitTerrain;
			if ( grounded &&
				zoneJump.UniPressed(false, false) &&
					 Physics.Raycast(transform.position, -Vector3.up, out hitTerrain, rayDistance) ) {
				grounded = false;
				// The default force mode applies mass × 420 over one physics step, so the upward
				// speed gained is 420 × step length, which is 8.4 with 0.02 s steps.
				GetComponent<Rigidbody>().AddForce( new Vector3(0,GetComponent<Rigidbody>().mass * 420.0f,0));
			}
			
			// This is set after moving, so the first grounded step uses the inspector value of
			// speed.
			speed = walkSpeed;
        } else {
			TouchStick stick = touchCtrl.GetStick(0);
			Vector2 vec = stick.GetVec();
			Vector3 dir = new Vector3( vec.x, 0, vec.y);
	        dir = transformCam.TransformDirection(dir) * inAirControl;
	        transform.position += dir * Time.deltaTime;
        }
		// OnCollisionStay sets it again after this physics step while any contact lasts.
		grounded = false;
	}
	
	IEnumerator WalkOnCMap()
	{
		// step stays false until audioStepLengthWalk has passed, because OnCollisionStay runs
		// every physics step and would otherwise restart the footstep each time.
		step = false;
        GetComponent<AudioSource>().clip = concrete[Random.Range(0, concrete.Length)];
        GetComponent<AudioSource>().volume = 1;
        GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(audioStepLengthWalk);
		step = true;
	}
	
	/// <summary>
	/// FixedUpdate writes this and OnCollisionStay reads it to choose the run or idle animation.
	/// </summary>
	bool isMoving;
	
	//Public events
	void OnCollisionStay(Collision col) {
		grounded = true;
        if(isMoving == true)
        {
            playerWeapons.GetComponent<Animation>().CrossFade("Run");
        if(step)
			StartCoroutine(WalkOnCMap());
		}else{
			playerWeapons.GetComponent<Animation>().CrossFade("IdleBreath");
		}
	}
	
	void HitJumpPad(float velocity)
	{
		GetComponent<Rigidbody>().velocity += new Vector3(0,0,velocity);
	}
	
	float CalculateJumpVerticalSpeed () {
		// From the jump height and gravity we deduce the upwards speed 
		// for the character to reach at the apex.
		return Mathf.Sqrt(2 * jumpHeight * gravity);
	}
	
	public void ApplyDamage(int dam)
	{
		// Once hp reaches zero, further damage is ignored.
		if(hp <= 0)
			return;
		hp -= dam;
		// The bar width follows the fraction of hp left, so 2000 hp taking 300 damage scales it to
		// 0.85.
		hpBar.localScale = new Vector3((float)hp / hp0, 1, 1);
		timeDamage = 2;
		imgBlood.enabled = true;
		if(hp <= 0)
		{
			hp = 0;
			hpBar.localScale = new Vector3(0, 1, 1);
			// Disabling this component stops its Update and FixedUpdate but not the coroutine
			// started below.
			GetComponent<CNController>().enabled = false;
			GetComponent<CNMouseLook>().enabled = false;
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Enemy");
			foreach(GameObject go in gos)
				go.SendMessage("stopAttack");
			StartCoroutine(showGameOver());
		}
	}
	
	IEnumerator showQC()
	{
		yield return new WaitForSeconds(1);
		if(Advertisement.IsReady())
        {
            Advertisement.Show();
        }
	}
	
	IEnumerator showGameOver()
	{
		yield return new WaitForSeconds(2);
		GameObject.Find("ControlFreak").GetComponent<TouchController>().enabled = false;
		GameObject.Find("Canvas").transform.Find("GroupGameOver").gameObject.SetActive(true);
		GameObject.Find("Canvas").transform.Find("GroupGameOver").Find("BG").Find("TextScore").GetComponent<Text>().text = "Your Score : " + SpawEnemy.score;
		// A score above the saved best is saved and shown as the new best.
		int bestScore = PlayerPrefs.GetInt("bestscore", 0);
		if(SpawEnemy.score > bestScore)
		{
			bestScore = SpawEnemy.score;
			PlayerPrefs.SetInt("bestscore", SpawEnemy.score);
      		PlayerPrefs.Save();
		}
		GameObject.Find("Canvas").transform.Find("GroupGameOver").Find("BG").Find("TextBestScore").GetComponent<Text>().text = "Best Score : " + bestScore;
        // The ad check waits one more second, and showQC shows nothing if no ad is ready.
        StartCoroutine( showQC());
	}

	public static void showToast(string str)
	{
	}
	
	public IEnumerator showT()
	{
		yield return new WaitForSeconds(2);
	}
	
	public void incHP()
	{
		// Restores full health and a full bar but does not re-enable the components disabled at
		// death.
		hp = hp0;
		hpBar.localScale = new Vector3((float)hp / hp0, 1, 1);
	}
}
