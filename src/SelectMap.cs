/*
 * Drives the map-selection screen: the back and more buttons animate in at start, and each button
 * writes a scene name to Static.sceneName before loading the "loading" scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class SelectMap : MonoBehaviour {
	public GEAnim btnBack;
	public GEAnim btnMore;
	// Use this for initialization
	void Start () {
		btnBack.MoveIn (eGUIMove.Self);
		btnMore.MoveIn (eGUIMove.Self);
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKey (KeyCode.Escape)) {
			clickBack();
		}
	}
	
	public void clickBack() {
		// An ad is shown only when one is ready; the scene change goes ahead either way.
		if (Advertisement.IsReady()) {
			Advertisement.Show();
		}
		Static.sceneName = "menu";
		Application.LoadLevel ("loading");
	}
	
	public void clickMoreGame() {
		MenuScript.callMoreGame();
	}
	
	public void clickMap1() {
		Static.sceneName = "scene1";
		Application.LoadLevel ("loading");
	}
	public void clickMap2() {
		Static.sceneName = "scene2";
		Application.LoadLevel ("loading");
	}
}
