using UnityEngine;

/// <summary>
/// Sits on the weapons holder, whose children are the weapons in switching order.
/// </summary>
public class WeaponSwitcher : MonoBehaviour {

	// The in-game change-weapon button; refused while a weapon draws or reloads.
	public void changeWeaponClick(){
		if (!Static.canChangeWP)
			return;
		int current = 0;
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeSelf)
				current = i;
		transform.GetChild(current).gameObject.SetActive(false);
		GameObject next = transform.GetChild((current + 1) % transform.childCount).gameObject;
		next.SetActive(true);
		next.SendMessage("DrawWeapon");
	}
}
