/*
 * Removes itself on start and keeps its children in the scene, under its parent or at the root.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetachChildrenAndDestroy : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(transform.parent == null)
		{
			transform.DetachChildren();
		}
		else
		{
			List<Transform> childs = new List<Transform>();
			foreach(Transform t in transform)
				childs.Add(t);
			foreach(Transform child in childs)
				child.parent = transform.parent;
		}
		Destroy (gameObject);
	}
}
