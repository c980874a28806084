/*
 * Holds static settings and state shared across scripts, such as look sensitivity and the knife's
 * weapon-switch lock.
 */
using UnityEngine;

public class Static : MonoBehaviour {

    public static float sensitivity = 1.0f;
	public static bool hasM4a1 = true;
	public static bool hasAka47 = true;
	public static int level = 1;
	public static int numTerroristKilled;
	public static int mapCurrent = 1;
	public static bool canChangeWP;
	public static int numTerrorOnMap = 8;
	public static string sceneName = "scene1";
}
