/*
 * A projectile that ignores collisions with its owner's collider and destroys itself after six
 * seconds if it hits nothing. On contact with anything not tagged Particle or Bullet, it sends
 * ApplyDamage to Enemy-tagged objects, spawns an impact effect that lasts three seconds and then
 * destroys itself.
 */
using UnityEngine;

public class BulletDamage : MonoBehaviour {



	public int Damage = 50;
	public GameObject effect;
	public GameObject effect_untagged;
	public GameObject Owner;


	void Start () {
	
		if(Owner  && Owner.GetComponent<Collider>()){
			Physics.IgnoreCollision(GetComponent<Collider>(), Owner.GetComponent<Collider>());
		}
		Destroy(gameObject,6);
	}

	void NormalDamage(Collision collision){
		if(collision.gameObject.tag == "Enemy"){
			collision.gameObject.SendMessage("ApplyDamage", Damage, SendMessageOptions.DontRequireReceiver);
			GameObject bulletImpact = (GameObject)Instantiate(effect, transform.position, transform.rotation);
			Destroy(bulletImpact,3);
		}else{
			GameObject bulletImpact = (GameObject)Instantiate(effect_untagged, transform.position, transform.rotation);
			Destroy(bulletImpact,3);
		}
		Destroy(gameObject);
	}
	void OnCollisionEnter(Collision collision){

		// Other bullets and particles pass through without using up the bullet.
		if(collision.gameObject.tag != "Particle" && collision.gameObject.tag != "Bullet"){
			NormalDamage(collision);
		}
	}
	

}
