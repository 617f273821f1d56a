/*
 * Helpers that clone a GameObject beside its original and that fetch a component, adding it when
 * it is absent.
 */
using UnityEngine;

public static class GameObjectUtility
{
    public static GameObject Duplicate(GameObject original)
    {
        GameObject go = GameObject.Instantiate(original) as GameObject;
        // The copy joins the original's parent and is reset to local position zero and scale one.
        go.transform.parent = original.transform.parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static T Duplicate<T>(GameObject original) where T : MonoBehaviour
    {
        // Returns null when the copy has no T component.
        return Duplicate(original).GetComponent<T>();
    }

    public static T GetOrAddComponent<T>(GameObject obj) where T : MonoBehaviour
    {
        T m = obj.GetComponent<T>();
        if (m == null)
        {
            m = obj.AddComponent<T>();
        }
        return m;
    }
}
