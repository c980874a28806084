using UnityEngine;

/// <summary>
/// The shared loading scene's script: opens the scene stored in Static.sceneName.
/// </summary>
public class LoadingScript : MonoBehaviour {

	void Start () {
		Application.LoadLevel(Static.sceneName);
	}
}
