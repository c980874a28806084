// Stand-in for the Control Freak touch-input asset (TouchController, TouchZone, TouchStick,
// TouchCoordSys): screen rectangles the host sets, read from Input.touches once per frame, on the
// first call of the frame, so the answers hold whatever order the scripts' Updates run in.
using System.Collections.Generic;
using UnityEngine;

public enum TouchCoordSys { Touch, Screen }

public class TouchZone
{
	public Rect rect;
	internal int finger = -1;
	internal bool began;
	internal Vector2 start, pos, last;

	public bool UniPressed(bool a, bool b) { return finger >= 0; }
	// The touch began this frame.
	public bool JustUniPressed(bool a, bool b) { return finger >= 0 && began; }
	// How far the touch moved since the last frame, in screen widths.
	public Vector2 GetUniDragDelta(TouchCoordSys sys, bool b) { return finger >= 0 ? (pos - last) / Screen.width : Vector2.zero; }
}

public class TouchStick : TouchZone
{
	public float radius = 100;
	// The offset from where the touch began over the radius, at most length 1.
	public Vector2 GetVec()
	{
		if (finger < 0) return Vector2.zero;
		Vector2 v = (pos - start) / radius;
		return v.magnitude > 1 ? v.normalized : v;
	}
}

public class TouchController : MonoBehaviour
{
	public List<TouchZone> zones = new List<TouchZone>();
	public List<TouchStick> sticks = new List<TouchStick>();
	// Zones and sticks in the host's order: a touch belongs to the first that holds where it began.
	public List<TouchZone> order = new List<TouchZone>();
	int polled = -1;
	HashSet<int> fingers = new HashSet<int>();

	public TouchZone GetZone(int i) { Poll(); return zones[i]; }
	public TouchStick GetStick(int i) { Poll(); return sticks[i]; }

	void Poll()
	{
		if (polled == Time.frameCount) return;
		polled = Time.frameCount;
		foreach (TouchZone z in order)
		{
			z.began = false;
			z.last = z.pos;
			Touch? held = null;
			foreach (Touch t in Input.touches)
				if (t.fingerId == z.finger) held = t;
			if (held == null || !enabled) z.finger = -1;
			else z.pos = held.Value.position;
		}
		HashSet<int> before = fingers;
		fingers = new HashSet<int>();
		foreach (Touch t in Input.touches)
		{
			fingers.Add(t.fingerId);
			if (!enabled || before.Contains(t.fingerId)) continue;
			TouchZone owner = order.Find(z => z.rect.Contains(t.position));
			if (owner == null || owner.finger >= 0) continue;
			owner.finger = t.fingerId;
			owner.began = true;
			owner.start = owner.pos = owner.last = t.position;
		}
	}
}
