using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Collects every descendant depth-first. The root object itself is not included.
/// </summary>
public static class GetAllChildren
{
    public static List<GameObject> GetAll(this GameObject obj)
    {
        List<GameObject> allChildren = new List<GameObject>();
        GetChildren(obj, ref allChildren);
        return allChildren;
    }
    public static void GetChildren(GameObject obj, ref List<GameObject> allChildren)
    {
        // obj's own Transform. GetComponentInChildren would give null for an inactive object, so
        // a hidden block would stop the walk.
        Transform children = obj.transform;
        if (children.childCount == 0)
            return;
        foreach (Transform child in children)
        {
            allChildren.Add(child.gameObject);
            GetChildren(child.gameObject, ref allChildren);
        }
    }
}
