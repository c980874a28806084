/*
 * Pooled projectile that hides itself after LifeTime seconds or on its first collision. On a hit
 * it spawns pooled effects and sends ApplyDamage. A Normal bullet damages what it hits and leaves
 * Blood, or Smoke on Terrain. A Rocket spawns an Explosion and damages every non-Terrain collider
 * within radius.
 */
using UnityEngine;
using System.Collections;

public class MyBullet : MonoBehaviour {

	public int damage;
	public float LifeTime = 3;
	public float radius = 1f;
	public BulletType type;
	public enum BulletType{
		Normal,
		Rocket
	}
	Transform mTransform;
	TrailRenderer trailRender;

	void Awake(){
		trailRender =GetComponentInChildren<TrailRenderer> ();
		mTransform = transform;
	}
	void Start(){
		StartCoroutine (deActiveLifeTime());
	}

	void OnEnable(){
		// The trail is cleared so a reused bullet doesn't streak from its previous position. The
		// lifetime timer restarts on each activation, and Unity stops coroutines on deactivation,
		// so an old timer can't hide a reused bullet.
		trailRender.Clear ();
		StartCoroutine (deActiveLifeTime());
	}
	protected IEnumerator deActiveLifeTime(){
		yield return new WaitForSeconds (LifeTime);
			this.gameObject.SetActive (false);
	}

	void OnCollisionEnter (Collision collision)
	{
		if (type == BulletType.Rocket) {
					GameObject _explosion = ObjectPooler.SharedInstance.GetPooledObject ("Explosion");
					if (_explosion != null) {
							_explosion.transform.position = mTransform.position;
							_explosion.transform.rotation = Quaternion.identity;
							_explosion.SetActive (true);
					}
					Collider[] colliders = Physics.OverlapSphere (mTransform.position, radius);
					foreach (Collider hit in colliders) {
							if (hit.tag != "Terrain") {
									// Colliders without an ApplyDamage method are skipped
									// silently.
									hit.gameObject.SendMessage ("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
							}
					}
			this.gameObject.SetActive (false);
		} else {
				
				if (collision.gameObject.tag != "Terrain") {
						GameObject _hit = ObjectPooler.SharedInstance.GetPooledObject ("Blood");
						if (_hit != null) {
								_hit.SetActive (true);
								_hit.transform.position = mTransform.position;
								_hit.transform.rotation = Quaternion.identity;
						}
				} else {
						GameObject _smoke = ObjectPooler.SharedInstance.GetPooledObject ("Smoke");
						if (_smoke != null) {
								_smoke.SetActive (true);
								_smoke.transform.position = mTransform.position;
								_smoke.transform.rotation = Quaternion.identity;
						}
				}			
					collision.gameObject.SendMessage("ApplyDamage",damage,SendMessageOptions.DontRequireReceiver);
					this.gameObject.SetActive(false);
		}
		
	}
}
