/*
 * Spawns enemies from a shared pool at waypoint positions on an eight-second cycle and raises the
 * level every 180 seconds, keeping score and level in static fields. Start must run first: it
 * finds the UI texts and waypoints and sets ins, which addScore uses to run the score toast.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SpawEnemy : MonoBehaviour {

	public GameObject enemy;
	public Text textScore;
	public Text textLevel;
	private Text textToast;
	/// <summary>
	/// Static and not reset in Start, so the score carries over when this scene loads again, unlike
	/// level.
	/// </summary>
	public static int score = 0;
	public static int level;
	private float time = 0f;
	private GameObject[] arrPos;
	public static SpawEnemy ins;
	public GameObject canvasText;
	private float timeLevel;

	// Use this for initialization
	void Start () {
		textScore = GameObject.Find ("Canvas").transform.Find ("TextScore").GetComponent<Text> ();
		textLevel = GameObject.Find ("Canvas").transform.Find ("TextLevel").GetComponent<Text> ();
		textToast = GameObject.Find ("Canvas").transform.Find ("TextToast").GetComponent<Text> ();
		arrPos = GameObject.FindGameObjectsWithTag ("Waypoint");
		timeLevel = 0;
		level = 1;
		textLevel.text = "Level "+level;
		ins = this;
	}

	IEnumerator levelUpEffect(){
		GameObject obj = GameObject.Instantiate (canvasText, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
		float time = 0;
		GameObject objText = obj.transform.Find ("Text").gameObject;
		while (time <3) {
			time += Time.deltaTime;
			objText.GetComponent<RectTransform>().position += new Vector3 (0, (Time.deltaTime * 50), 0);
			// Waits about one frame per step; the text rises 50 units per second for three seconds
			// before the whole instance is destroyed.
			yield return new WaitForSeconds(Time.deltaTime);
		}
		Destroy (obj);
	}

	// Update is called once per frame
	void Update () {
		timeLevel += Time.deltaTime;
		if (timeLevel > 180) {
			level ++;
			timeLevel = 0f;
			textLevel.text = "Level "+level;
			StartCoroutine(levelUpEffect());
		}
		time += Time.deltaTime;
		if (time >8.0f) {
			time=0; 
			// Spawns one enemy per level each cycle, e.g. level 3 brings three enemies every eight
			// seconds; a null from the pool skips that enemy.
			for (int i=0; i<level; ++i)
			{
				GameObject obj=ObjectPooler.SharedInstance.GetPooledObject("Enemy");
				if (obj!=null)
				{
					obj.SetActive(true);
					obj.transform.position=arrPos[Random.Range(0,arrPos.Length)].transform.position;
					obj.transform.rotation=Quaternion.identity;
				}
			}
		}
	}
	
	public IEnumerator showToast() {
		textToast.transform.gameObject.SetActive (true);
		yield return new WaitForSeconds (2.0f);
		textToast.transform.gameObject.SetActive (false);
	}
	
	public void addScore (int v) {
		score += v;
		textScore.text = "Score "+score;
		ins.StartCoroutine (ins.showToast ());
	}
}
