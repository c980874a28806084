// Stand-in for the GUI animator asset (GEAnim, eGUIMove): MoveIn slides the RectTransform in from
// off screen to where it stands, over a short time.
using UnityEngine;

public enum eGUIMove { Self }

public class GEAnim : MonoBehaviour
{
	public float duration = 0.5f;
	Vector3 home, from;
	float elapsed = -1;

	public void MoveIn(eGUIMove move)
	{
		RectTransform rt = GetComponent<RectTransform>();
		home = rt.localPosition;
		from = home + new Vector3(Screen.width, 0, 0);
		rt.localPosition = from;
		elapsed = 0;
	}

	void Update()
	{
		if (elapsed < 0) return;
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(elapsed / duration);
		GetComponent<RectTransform>().localPosition = from + (home - from) * t;
		if (t >= 1) elapsed = -1;
	}
}
