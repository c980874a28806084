/*
 * Turns the target, by default the main camera, from touch drags in the rotate zone. Each frame
 * the drag delta is scaled by sensitivity and the camera's field of view, then added to stored
 * angles. The axes mode picks one of three outputs: yaw and pitch set directly, smoothed yaw
 * alone, or smoothed inverted pitch with an extra tilt from fireRateValue. The result is composed
 * onto the rotation captured in Start.
 */
using UnityEngine;

/// Rotates the target transform based on the touch drag delta.
/// Minimum and Maximum values can be used to constrain the possible rotation
public class CNMouseLook : MonoBehaviour {
	
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;
    
    public TouchController touchCtrl;
	public float sensitivityX = 56F;
	public float sensitivityY = 56F;
	
	public float minimumX = -60F;
	public float maximumX = 60F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	
	public float offsetY = 0;
	public float offsetX = 0;
	
	float currentRotationX = 0f;
	float currentRotationY = 0f;
	
	public float rotationX = 0F;
	
	public float rotationY = 0F;
	Quaternion originalRotation;
	public GameObject targetTrans;
    
	public const int ZONE_ROTATE= 0;
	private GameObject mainCam;
	Quaternion fireRateRotate;
	public static float fireRateValue = 0;
	// Use this for initialization
	void Start () {
		if(touchCtrl == null)
			touchCtrl = GameObject.Find("ControlFreak").GetComponent<TouchController>();
		
		mainCam = GameObject.FindWithTag("MainCamera");
		fireRateRotate = Quaternion.AngleAxis(0, Vector3.left);
		
		// Replaces the inspector sensitivities with the shared setting, so a setting of 1.0 gives
		// 56.
		sensitivityX = Static.sensitivity * 56;
		sensitivityY = Static.sensitivity * 56;

		if (GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
		// This is read from this object's local rotation, though it is applied to targetTrans.
		originalRotation = transform.localRotation;
		
		if(targetTrans == null)
			targetTrans = mainCam;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(axes == RotationAxes.MouseXAndY)
		{
			TouchZone zoneRotate = touchCtrl.GetZone(ZONE_ROTATE);
			Vector2 delta = zoneRotate.GetUniDragDelta(TouchCoordSys.Touch, true);
			// A drag of 0.01 with sensitivity 56 and field of view 60 adds 0.01 × 56 / 30 × 60 =
			// 1.12 degrees.
			rotationX += delta.x * sensitivityX / 30 * mainCam.GetComponent<Camera>().fieldOfView + offsetX;
			rotationY += delta.y * sensitivityY / 30 * mainCam.GetComponent<Camera>().fieldOfView + offsetY;

			rotationX = ClampAngle (rotationX, minimumX, maximumX);
			rotationY = ClampAngle (rotationY, minimumY, maximumY);
			
			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
			
			targetTrans.transform.localRotation = originalRotation * xQuaternion * yQuaternion;
		}
		else if (axes == RotationAxes.MouseX)
		{
			TouchZone zoneRotate = touchCtrl.GetZone(ZONE_ROTATE);
			Vector2 delta = zoneRotate.GetUniDragDelta(TouchCoordSys.Touch, true);
			rotationX += delta.x * sensitivityX / 60 * mainCam.GetComponent<Camera>().fieldOfView + offsetX;

			// Each frame closes 10.5 × frame time of the remaining gap, about 21% at 0.02 s, so
			// yaw eases toward its target.
			currentRotationX += (rotationX -currentRotationX) * Time.deltaTime * 10.5f;
			Quaternion xQuaternion = Quaternion.AngleAxis (currentRotationX, Vector3.up);
			targetTrans.transform.localRotation = originalRotation * xQuaternion;
		}
		else
		{
			TouchZone zoneRotate = touchCtrl.GetZone(ZONE_ROTATE);
			Vector2 delta = zoneRotate.GetUniDragDelta(TouchCoordSys.Touch, true);
			// Subtracting here makes a drag pitch the view the opposite way to the MouseXAndY
			// mode.
			rotationY -= delta.y * sensitivityY / 60 * mainCam.GetComponent<Camera>().fieldOfView + offsetY;
			rotationY = ClampAngle (rotationY, minimumY, maximumY);
			
			currentRotationY += (rotationY - currentRotationY) * Time.deltaTime * 10.5f;	// Small value will greater delay
			Quaternion yQuaternion = Quaternion.AngleAxis (currentRotationY, Vector3.left);
			// fireRateValue is static, so any script can set this extra pitch.
			fireRateRotate = Quaternion.AngleAxis(fireRateValue, Vector3.left);
			targetTrans.transform.localRotation = originalRotation * yQuaternion * fireRateRotate;
		}
		// The offsets apply for one frame only.
		offsetY = 0;
		offsetX = 0;
	}
	
	public static float ClampAngle (float angle, float min, float max) {
		// Wraps only once, so 370 becomes 10 before clamping, while 800 stays above 360 and clamps
		// to max.
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}
}
