using UnityEngine;

public class MenuScript : MonoBehaviour {

	public static void callMoreGame(){
		Application.OpenURL("market://search?q=pub:" + Application.companyName);
	}

	public static void callRate(){
		Application.OpenURL("market://details?id=" + Application.identifier);
	}

	public static void callFB(){
		Application.OpenURL("https://www.facebook.com/" + Application.companyName);
	}

	// The leaderboard is named after the key the best score is kept under.
	public static void ReportScore(int score){
		Social.ReportScore(score, "bestscore", (bool success) => {});
	}
}
