/*
 * Button handlers for the in-game UI. Pausing freezes time, disables the ControlFreak touch
 * controller and shows GroupPause with a label matching the stored sound setting, and continuing
 * undoes that. The sound toggle flips the stored 0/1 value, saves it, sets the global listener
 * volume and relabels the button. Leaving for the menu loads the loading scene, sets
 * Static.sceneName to menu and shows an ad if one is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class CanvasScript : MonoBehaviour {





	public void pauseClick(){
		GameObject.Find("Canvas").transform.Find("GroupPause").gameObject.SetActive(true);
		Time.timeScale = 0;
		GameObject.Find("ControlFreak").GetComponent<TouchController>().enabled = false;
		int sound = PlayerPrefs.GetInt("sound", 1 );
		if(sound == 1){
			GameObject.Find("Canvas").transform.Find("GroupPause").transform.Find("BG").Find("ButtonSound").Find("Text").GetComponent<Text>().text = "Sound on";
		}else  if(sound == 0){
			GameObject.Find("Canvas").transform.Find("GroupPause").transform.Find("BG").Find("ButtonSound").Find("Text").GetComponent<Text>().text = "Sound off";
		}
	}

	public void continueClick(){
		GameObject.Find("Canvas").transform.Find("GroupPause").gameObject.SetActive(false);
		Time.timeScale = 1;
		GameObject.Find("ControlFreak").GetComponent<TouchController>().enabled = true;
	}

	public void mainMenuClick(){
		// Time.timeScale is global and survives scene loads, so it is reset here in case the game
		// was paused at 0.
		Time.timeScale = 1;
		Application.LoadLevel("loading");
		Static.sceneName = "menu";
		if (Advertisement.IsReady())
		{
			Advertisement.Show();
		}
	}

	public void soundOnOff(){

		int sound = PlayerPrefs.GetInt("sound", 1 );
		if(sound == 1){
			PlayerPrefs.SetInt("sound", 0 );
			PlayerPrefs.Save();
			AudioListener.volume = 0;
			GameObject.Find("Canvas").transform.Find("GroupPause").transform.Find("BG").Find("ButtonSound").Find("Text").GetComponent<Text>().text = "Sound off";
		}else if(sound == 0){
			PlayerPrefs.SetInt("sound", 1 );
			PlayerPrefs.Save();
			AudioListener.volume = 1;
			GameObject.Find("Canvas").transform.Find("GroupPause").transform.Find("BG").Find("ButtonSound").Find("Text").GetComponent<Text>().text = "Sound on";
		}

	}

	public void rate(){
		MenuScript.callRate();
	}
	public void fbPage(){
		MenuScript.callFB();
	}

	public void callPostScore(){
		// Reports whichever is larger, the current score or the stored best; when they are equal,
		// the stored best is reported.
		int highScore = PlayerPrefs.GetInt("bestscore", 0 );
		if(SpawEnemy.score > highScore){
			MenuScript.ReportScore(SpawEnemy.score);
		}else{
			MenuScript.ReportScore(highScore);
		}
	}

}
