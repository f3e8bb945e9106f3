/*
 * Pools bullet objects. Start creates numberOfBullets inactive copies of the prefab under this
 * object, and GetBullet activates and returns the first inactive one. When all are in use, it adds
 * a new one if grow is set and otherwise returns null, so callers must check the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class NestedBulletPool : Singleton<NestedBulletPool>
{
    public GameObject bulletPrefab;
    List<GameObject> bulletPool;
    public int numberOfBullets = 50;
    public bool grow = true;

    void Start ()
    {
        bulletPool = PopulateList (numberOfBullets, bulletPrefab);
    }

    List<GameObject> PopulateList (int numberOfItems, GameObject prefab)
    {
        List<GameObject> newList = new List<GameObject> ();
        for (int i = 0; i < numberOfItems; i++)
        {
            newList.Add (CreateObj (prefab));
        }
        return newList;
    }

    GameObject CreateObj (GameObject prefab)
    {
        var newGameObj = (GameObject)Instantiate (prefab);
        newGameObj.name = prefab.name;
        newGameObj.SetActive (false);
        newGameObj.transform.parent = transform;
        return newGameObj;
    }

    public GameObject GetBullet ()
    {
        // Finding a free bullet is a linear scan from the start of the list, so the cost grows
        // with pool size.
        foreach (var item in bulletPool) {
            if (!item.activeInHierarchy) {
                item.SetActive (true);
                return item;
            }
        }
        if (grow) {
            var newObj = CreateObj (bulletPrefab);
            bulletPool.Add (newObj);
            newObj.SetActive (true);
            return newObj;
        }
        return null;
    }
}
