/*
 * Drives one enemy through a per-frame state machine in Update: it patrols random children of the
 * WaypointPathfinder object with a NavMeshAgent, attacks when it has line of sight to the Player,
 * and at times runs off to a random waypoint. While attacking, the agent is disabled and the enemy
 * steers its own transform, with the sphere collider on; every return to navigation turns the
 * agent back on and the sphere collider off. Shots run as coroutines guarded by isAttacking.
 * ApplyDamage ends the machine in DEAD, and a screen-space health bar follows the enemy each
 * frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class AITerroist : MonoBehaviour {
	/// <summary>
	/// Shoot and idle play on layer 5 mixed only onto this bone's hierarchy, so they overlay the
	/// walk or run animation on the rest of the body.
	/// </summary>
	public Transform bone;
	public float shootRange = 15f;
	/// <summary>
	/// Degrees: a shot starts only while the horizontal angle between forward and the direction to
	/// the player is below this.
	/// </summary>
	public float shootAngle = 4f;
	public float attackRange = 30f;
	public float delayShootTime = 0.35f;
	public float speed = 5f;
	public float runSpeed = 6f;
	public float rotationSpeed = 1f;
	public LayerMask layerMask;
	
	public int hp = 200;
	protected Vector3 targetRandom;
	public Transform nodeArrayPoints;
	/// <summary>
	/// In ATTACK, the enemy walks toward the player beyond this horizontal distance and only turns
	/// in place within it.
	/// </summary>
	public float dontComeCloserRange;
	
	public Animation anim;
	protected Transform target;
	protected bool jumping = false;
	public AudioClip fireSound;
	public AudioClip soundDie;
	public AudioClip hahaSound;
	/// <summary>
	/// True while Shoot or ShootWhenRun is running, so Update never starts a second shot before the
	/// first one's delay ends.
	/// </summary>
	protected bool isAttacking = false;
	/// <summary>
	/// Seconds spent in ATTACKSHOOT, reset when the enemy enters ATTACK; once this passes
	/// TIMEATTACK, the enemy switches to GOHIDE.
	/// </summary>
	protected float timeGoHide;
	float TIMERANDOMHIDE = 2;
	public float TIMEATTACK = 6;
	
	/// <summary>
	/// Current health, while hp holds this life's maximum and serves as the health bar's
	/// denominator.
	/// </summary>
	protected int hhp;
	// The Inspector's hp, before any level bonus.
	protected int hp0;
	public Transform muzzleFlash;
	protected AudioSource audioSource;
	protected State state;
	protected Vector3 lastVisiblePlayerPosition;
	public GameObject healthBar;
	protected GameObject hBar;
	protected UnityEngine.AI.NavMeshAgent agent;
	public int scoreAdward = 50;

	/// <summary>
	/// Accumulated time of slow movement, used by MoveTowards to detect being stuck.
	/// </summary>
	protected float timeCount;

	protected Vector3 lastPos;

	protected Transform mTransform;
	private Coroutine showHPCoroutine;
	protected enum State {
		GOTOTARGET=1,
		ATTACK=2,
		ATTACKSHOOT=8,
		GOTOLASTPOSTARGET=3,
		GOHIDE=4,
		DEAD=5,
		IDLE=7,
	}
	void Awake(){
		agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
		
		audioSource = GetComponent<AudioSource>();
		
		nodeArrayPoints = GameObject.Find("WaypointPathfinder").transform;
		target = GameObject.FindGameObjectWithTag("Player").transform;
		
		anim["run"].speed = 1.8f;
		anim["walk"].speed = 1.8f;
		
		anim["shoot"].layer = 5;
		anim["shoot"].AddMixingTransform(bone);
		
		anim["idle"].layer = 5;
		anim["idle"].AddMixingTransform(bone);
		
		anim.Play("idleall");
		
		lastPos = target.position;
		state = State.GOTOLASTPOSTARGET;
		
		timeGoHide = UnityEngine.Random.Range(5f, 12f);
		// OnEnable adds the level bonus to this base on every activation, so the bonus never
		// compounds: with hp 200, level 3 always gives 260.
		hp0 = hp;

		muzzleFlash.gameObject.SetActive(false);
		
		hBar = (GameObject)Instantiate(healthBar,GameObject.Find("Canvas").transform.GetChild(0));
		hBar.GetComponent<RectTransform>().localPosition = Vector3.zero;
		hBar.GetComponent<RectTransform>().localScale = Vector3.one;
		
		hBar.SetActive(false);
		
		mTransform = transform;
		sphereCollider = GetComponent<SphereCollider>();
	}
	/// <summary>
	/// Resets the enemy on each activation, undoing the physics and collider changes that
	/// ApplyDamage makes on death.
	/// </summary>
	void OnEnable()
	{
		state = State.GOTOLASTPOSTARGET;
		// The integer Random.Range excludes its upper bound, so the index can pick any child.
		targetRandom = nodeArrayPoints.GetChild(UnityEngine.Random.Range(0,nodeArrayPoints.transform.childCount)).position;
		hp = hp0 + (SpawEnemy.level * 20);
		hhp = hp;
		hBar.GetComponent<RectTransform>().localScale = Vector3.one;
		if (agent != null)
		{
			agent.enabled = true;
			agent.SetDestination (targetRandom);
			agent.enabled = true;
			agent.Resume ();
			agent.speed = speed;
		}
		
		anim.Play ("walk");
		anim.Blend("idle");

		GetComponent<Rigidbody> ().drag = 0.1f;
		GetComponent<Rigidbody> ().angularDrag = 0.1f;
		GetComponent<Rigidbody> ().useGravity = true;
		GetComponent<CapsuleCollider> ().enabled = true;
	}
	/// <summary>
	/// Casts from 3.2 units above this enemy to 1 unit above the player; it returns true only when
	/// the first collider hit on layerMask belongs to the player itself.
	/// </summary>
	protected  bool CanSeeTarget()
	{
		RaycastHit hitInfo;
		if (Physics.Linecast (mTransform.position + new Vector3(0,3.2f,0), target.position + Vector3.up, out hitInfo, layerMask)) {
			return hitInfo.transform == target;
		} else {
			return false;
		}
	}

	public void jump()
	{
		if(jumping)
			return;
		anim.CrossFade ("run");
		// Scaling by mass makes the jump's velocity change the same whatever the Rigidbody's mass.
		GetComponent<Rigidbody> ().AddForce (new Vector3(0,320 * GetComponent<Rigidbody> ().mass,0));
		jumping = true;
	}
	/// <summary>
	/// Fires one bullet without stopping or showing the muzzle flash; further shots are blocked for
	/// 0.3 + delayShootTime seconds (0.65 with the defaults).
	/// </summary>
	protected IEnumerator ShootWhenRun()
	{
		isAttacking = true;
		if(fireSound) audioSource.PlayOneShot(fireSound);
		anim.CrossFade ("run");
		GameObject b = ObjectPooler.SharedInstance.GetPooledObject ("BulletEnemy");
		if (b != null) {
			b.SetActive (true);
			b.transform.position = muzzleFlash.position;
			b.transform.rotation = Quaternion.identity;
			// Velocity is zeroed so that only this force sets the bullet's speed; the force is
			// fixed at 6000 on a unit direction, so the speed does not depend on distance.
			b.GetComponent<Rigidbody> ().velocity = Vector3.zero;
			Vector3 dir = target.position - muzzleFlash.position + Vector3.up;
			b.GetComponent<Rigidbody> ().AddForce (dir.normalized*6000);
		}
		yield return new WaitForSeconds(0.3f + delayShootTime);
		isAttacking = false;
	}

	/// <summary>
	/// Fires while standing: shows the flash for 0.05 s, then keeps isAttacking set for the clip
	/// length plus delayShootTime.
	/// </summary>
	protected IEnumerator Shoot()
	{
		isAttacking = true;
		muzzleFlash.gameObject.SetActive (true);
		if(fireSound) audioSource.PlayOneShot(fireSound);
		anim.Play ("shoot_ak47",PlayMode.StopAll);
		GameObject b = ObjectPooler.SharedInstance.GetPooledObject ("BulletEnemy");
		if (b != null) {
			b.SetActive (true);
			b.transform.position = muzzleFlash.position;
			b.transform.rotation = Quaternion.identity;
			b.GetComponent<Rigidbody> ().velocity = Vector3.zero;
			Vector3 dir = target.position - muzzleFlash.position + Vector3.up;
			b.GetComponent<Rigidbody> ().AddForce (dir.normalized*6000);
		}
		
		yield return new WaitForSeconds (0.05f);
		muzzleFlash.gameObject.SetActive(false);
		yield return new WaitForSeconds(anim.GetComponent<Animation>()["shoot_ak47"].length + delayShootTime);
		isAttacking = false;
	}
	
	
	
	/// <summary>
	/// Compares horizontal distance with attackRange, then needs line of sight; a height gap under
	/// 12 units starts ATTACK and resets timeGoHide.
	/// </summary>
	protected  void checkAttackPlayer()
	{
		if (target == null)
			return;
		Vector3 dir = mTransform.position - target.position;
		dir.y = 0;
		float distance = dir.magnitude;
		
		if (distance > attackRange)
			return;
		
		if (CanSeeTarget ()) {
			float heightDiff = Mathf.Abs(mTransform.position.y - target.position.y);
			
			if (heightDiff < 12.0f) {
					state = State.ATTACK;
					timeGoHide = 0;
					if(!audioSource.isPlaying)
						audioSource.PlayOneShot(hahaSound);
			} else {
				if (state != State.GOTOLASTPOSTARGET) {
					state = State.GOTOLASTPOSTARGET;
					targetRandom = nodeArrayPoints.GetChild(UnityEngine.Random.Range(0,nodeArrayPoints.transform.childCount)).position;
					agent.SetDestination (targetRandom);
					agent.speed = runSpeed;
				}
			}
		}
	}

	/// <summary>
	/// Turns the enemy at once, with no easing, to face the position horizontally; below 0.1 units
	/// the direction is too short to give a rotation.
	/// </summary>
	protected void RotateTowards (Vector3 position)
	{
		anim.CrossFade ("walk");
		anim.Blend ("idle");
		Vector3 dir = position - mTransform.position;
		dir.y = 0;
		if (dir.magnitude < 0.1f) {
			return;
		}
		mTransform.rotation = Quaternion.LookRotation (dir);
		mTransform.eulerAngles = new Vector3 (0,mTransform.eulerAngles.y,0);		
	}
	
	/// <summary>
	/// Turns the enemy part of the way each frame by rotationSpeed times deltaTime, then moves it
	/// along its own forward, not straight at the position.
	/// </summary>
	protected void MoveTowards(Vector3 position)
	{
		Vector3 dir = position - mTransform.position;
		dir.y = 0;
		mTransform.rotation = Quaternion.Slerp (mTransform.rotation, Quaternion.LookRotation (dir), rotationSpeed * Time.deltaTime);
		mTransform.eulerAngles = new Vector3 (0,mTransform.eulerAngles.y,0);
		
		dir = mTransform.forward * speed;
		dir.y = 0;
		mTransform.position += dir * Time.deltaTime;
		anim.GetComponent<Animation>().CrossFade("run");
		
		// If the enemy moved slower than 2.4 units a second (0.04 units in a frame at 60 frames a
		// second) for a total of over 2 seconds it is treated as stuck, and navigation resumes
		// toward the nearest waypoint.
		Vector3 moved = mTransform.position - lastPos;
		moved.y = 0;
		if (moved.magnitude < 2.4f * Time.deltaTime) {
			timeCount += Time.deltaTime;
			
			if (timeCount > 2.0f) {
				timeCount = 0;
				
				// Holds squared distances and starts huge, so the loop keeps the nearest waypoint:
				// with children at squared distances 50 and 18, the second wins.
				float distance = 200000.0f;
				
				for (int i = 0; i < nodeArrayPoints.childCount; i++) {
					Vector3 dirT = mTransform.position - nodeArrayPoints.GetChild(i).position;
					
					if (dirT.sqrMagnitude < distance) {
						distance = dirT.sqrMagnitude;
						targetRandom = nodeArrayPoints.GetChild(i).position;
					}
					
				}
				state = State.GOTOLASTPOSTARGET;
				sphereCollider.enabled = false;
				agent.enabled = true;
				agent.Resume();
				agent.SetDestination (targetRandom);
				
			}
			
			
		}
		
		lastPos.Set(mTransform.position.x,mTransform.position.y,mTransform.position.z);
	}
	/// <summary>
	/// Enabled only while the enemy steers itself in ATTACK.
	/// </summary>
	protected SphereCollider sphereCollider ;
	/// <summary>
	/// The state blocks run in sequence, so a state set by one block is handled by a later block in
	/// the same frame; the ATTACKSHOOT timeout returns early, skipping the health bar update that
	/// frame.
	/// </summary>
	void Update ()
	{
		if (state == State.DEAD) {
			hBar.SetActive(false);
			return;
		}
		
		if (state == State.ATTACK) {
			if (CanSeeTarget ()) {
				if (agent.enabled)	agent.Stop();
				agent.enabled = false;
				sphereCollider.enabled = true;
				
				lastVisiblePlayerPosition.Set (target.position.x, target.position.y, target.position.z);
				
				Vector3 fromTarget = mTransform.position - target.position;
				fromTarget.y = 0;
				float distance = fromTarget.magnitude;
				
				if (distance > dontComeCloserRange) {
					MoveTowards (lastVisiblePlayerPosition);
				} else {
					RotateTowards (lastVisiblePlayerPosition);
				}
				
				Vector3 forward = mTransform.forward;
				Vector3 toPlayer = lastVisiblePlayerPosition - mTransform.position;
				toPlayer.y = 0;
				float angle = Vector3.Angle (toPlayer, forward);
				if (!isAttacking) {
					// Inside shootRange, an aimed enemy stops and shoots from ATTACKSHOOT; farther
					// out, it fires while moving.
					if (distance < shootRange) {
						if (angle < shootAngle) {
							state = State.ATTACKSHOOT;
						}
					} else {
						if (angle < shootAngle) {
							StartCoroutine("ShootWhenRun");
						}
					}
				}
			} else {
				// When sight is lost, navigation resumes toward where the player was last seen.
				sphereCollider.enabled = false;
				agent.enabled = true;
				agent.speed = speed;
				agent.Resume();
				anim.CrossFade("run");
				anim.Blend("idle");
				state = State.GOTOLASTPOSTARGET;
				targetRandom = lastVisiblePlayerPosition;
				agent.SetDestination (targetRandom);
			}
		}
		
		if (state == State.ATTACKSHOOT) {
			
			timeGoHide += Time.deltaTime;
			// With TIMEATTACK 6, after about six seconds of shooting the enemy runs to a random
			// waypoint at runSpeed.
			if (timeGoHide > TIMEATTACK) {
				timeGoHide = 0;
				TIMERANDOMHIDE = UnityEngine.Random.Range(4f,8f);
				state = State.GOHIDE;
				agent.enabled = true;
				sphereCollider.enabled = false;
				agent.speed = runSpeed;
				anim.CrossFade("run");
				targetRandom = nodeArrayPoints.GetChild (UnityEngine.Random.Range(0,nodeArrayPoints.transform.childCount)).position;
				agent.Resume();
				agent.SetDestination (targetRandom);
				return;
				
			} else {
				if (CanSeeTarget ()) {
					lastVisiblePlayerPosition.Set (target.position.x, target.position.y, target.position.z);
					Vector3 forward = mTransform.forward;
					Vector3 toPlayer = lastVisiblePlayerPosition - mTransform.position;
					toPlayer.y = 0;
					float angle = Vector3.Angle (toPlayer, forward);
					if (!isAttacking) {
						RotateTowards (lastVisiblePlayerPosition);
						if(angle<shootAngle)
							StartCoroutine("Shoot");
					}
				} else {
					state = State.GOTOLASTPOSTARGET;
					anim.CrossFade("run");
					targetRandom = lastVisiblePlayerPosition;
					agent.enabled = true;
					agent.Resume();
					sphereCollider.enabled = false;
					agent.speed = runSpeed;
					agent.SetDestination (targetRandom);

				}
			}
			
		}
		
		
		if (state == State.GOHIDE) {
			anim.Play("idle");
			float sqrDistance = (targetRandom.x - mTransform.position.x) * (targetRandom.x - mTransform.position.x) + (targetRandom.z - mTransform.position.z) * (targetRandom.z - mTransform.position.z);
			// Arrival means a horizontal squared distance under 2, about 1.41 units: dx 1 and dz
			// 0.9 give 1.81 and count as arrived.
			if (sqrDistance < 2.0f) {
				state = State.GOTOLASTPOSTARGET;
				targetRandom = lastVisiblePlayerPosition;
				agent.SetDestination (targetRandom);
			}
		}
		
		if (state == State.GOTOLASTPOSTARGET) {
			checkAttackPlayer();
			
			float sqrDistance = (targetRandom.x-mTransform.position.x)*(targetRandom.x-mTransform.position.x)+(targetRandom.z-mTransform.position.z)*(targetRandom.z-mTransform.position.z);
			// On reaching its patrol point, the enemy picks another random waypoint and walks
			// there at normal speed.
			if(sqrDistance<2.0f)
			{
				targetRandom = nodeArrayPoints.GetChild(UnityEngine.Random.Range(0,nodeArrayPoints.transform.childCount)).position;
				agent.SetDestination (targetRandom);
				anim.CrossFade("walk");
				anim.Blend("idle");
				agent.speed = speed;
				sphereCollider.enabled = false;
			}
		}
		if (hBar == null)
			return;

		Vector3 pos = Camera.main.WorldToScreenPoint (mTransform.position + new Vector3(0,5,0));
		
		// z is the depth in front of the camera, so the bar shows only for depths between 0 and
		// 40; its scale of 10/z makes it half size at depth 20 and double at depth 5.
		if (pos.z > 0 && pos.z < 40) {
			hBar.SetActive(true);
			hBar.GetComponent<RectTransform>().position = pos;
			hBar.GetComponent<RectTransform>().localScale = new Vector3(10.0f/pos.z,10.0f/pos.z,1);
		} else {
			hBar.SetActive(false);
		}
		
		// The fill fraction is current health over maximum: 130 of 260 gives 0.5.
		hBar.transform.GetChild (0).localScale = new Vector3 ((float)hhp / hp, 1, 1);
	}
	/// <summary>
	/// Damage arriving after death is ignored, so the score is added once; death stops the agent,
	/// and the raised drag with no gravity stops the body from falling.
	/// </summary>
	void ApplyDamage(int dam)
	{
		if (hhp <= 0) return;
		hhp = hhp - dam;
		if (hhp<=0) { 
			hhp = 0;
			audioSource.Stop();
			audioSource.PlayOneShot(soundDie);
			state=State.DEAD;
			if(agent.enabled)	agent.Stop();
			GetComponent<Rigidbody>().drag = 5;
			GetComponent<Rigidbody>().angularDrag = 5;
			GetComponent<Rigidbody>().useGravity = false;
			GetComponent<CapsuleCollider>().enabled = false;
			
			// The integer Random.Range(1, 4) picks dead1, dead2 or dead3.
			anim.GetComponent<Animation>().Play("dead" + UnityEngine.Random.Range (1, 4),PlayMode.StopAll);
			SpawEnemy.ins.addScore(scoreAdward);
			
			Invoke("disableObject",5.0f);
		}
	}

	/// <summary>
	/// Called by name through Invoke five seconds after death.
	/// </summary>
	protected void disableObject()
	{
		gameObject.SetActive (false);
	}
	/// <summary>
	/// Update has no IDLE branch, so the enemy stands still and only its health bar keeps updating.
	/// </summary>
	void stopAttack()
	{
		state = State.IDLE;
		anim.GetComponent<Animation>().Play ("idle");
	}
}
