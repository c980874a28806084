using UnityEngine;
using System.Collections.Generic;
using System;
// HOW TO USE:
// 1. DROP THIS SCRIPT ON YOUR CAMERA.
// 2. CREATE A TAG FOR YOUR POOLED OBJECT E.G. "PlayerBullet" DON'T FORGET THIS OR IT WON'T WORK. BE CAREFUL NOT TO HAVE SIMILAR TAG NAMES. 
// 3. DO THIS INSIDE YOUR CLASS IF YOU WOULD LIKE TO CREATE AN OBJECT FROM THE POOL EVERYTIME YOU CALL INSTANTIATE:
//
//  GameObject me = ObjectPooler.SharedInstance.GetPooledObject("PlayerBullet");
// 	if (me == null)
// 	  	return;
// 
// 	me.transform.position = _muzzle.position;
// 	me.transform.rotation = Quaternion.Euler(transform.root.eulerAngles.x, transform.root.eulerAngles.y, transform.root.eulerAngles.z); //rotation of the parent
// 	me.SetActive(true);
// 
// HOW TO USE ENDS
  public class ObjectPooler : MonoBehaviour
  {
    /// <summary>
    /// Holds every pooled instance of every item; an object is free for reuse exactly when it is
    /// inactive in the hierarchy.
    /// </summary>
    public List<GameObject> pooledObjects;
    public static ObjectPooler SharedInstance; // create a shared instance. use this script on your scene camera
    public List<ObjectPoolItem> itemsToPool;  // add all objects you wanna be pooled on this list. NOTE: you can set the amount and expand ability of that object here

    [Serializable]
    public class ObjectPoolItem
    {
      public int amountToPool;
      public GameObject objectToPool;
      public bool shouldExpand;
    }

    void Awake()
    {
      // Set in Awake so callers in other scripts' Start can already reach the pool; with two
      // poolers the last one awake wins.
      SharedInstance = this;
    }

    // Use this for initialization
    void Start()
   {
     pooledObjects = new List<GameObject>();
     foreach(ObjectPoolItem item in itemsToPool)
     {
       for(int i=0; i< item.amountToPool; i++)
       {
         // Pre-warms amountToPool inactive copies per item; an amount of zero or less creates
         // none, so the first request relies on shouldExpand.
         GameObject obj = (GameObject)Instantiate(item.objectToPool);
         obj.SetActive(false);
         pooledObjects.Add(obj);
       }
     }
   }

   /// <summary>
   /// Returns an inactive object with the given tag, growing the pool if that item allows it, else
   /// null. The caller must activate it, or the next call hands out the same object again.
   /// </summary>
   public GameObject GetPooledObject(string tag)
   {
    for(int i=0; i< pooledObjects.Count; i++)
    {
      if(!pooledObjects[i].activeInHierarchy && pooledObjects[i].tag == tag)
        {
          return pooledObjects[i];
        }
    }
    foreach(ObjectPoolItem item in itemsToPool)
    {
      // Matching is by tag alone, so two items sharing a tag draw from one mixed set and only the
      // first listed item can expand.
      if(item.objectToPool.tag == tag)
      {
        if(item.shouldExpand)
        {
          GameObject obj = (GameObject)Instantiate(item.objectToPool);
          obj.SetActive(false);
          pooledObjects.Add(obj);
          return obj;
        }
      }
    }
    return null;
   }
  }
