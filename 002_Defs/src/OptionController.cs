/*
 * Gathers the IOptionItem components on this object and its active children once at Start. Save
 * forwards to each of them, so all settings are written together.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionController : MonoBehaviour
{
    IOptionItem[] items;

    void Start()
    {
        var list = new List<IOptionItem>(16);
        foreach (var t in gameObject.GetComponentsInChildren<Transform>())
        {
            var op = t.gameObject.GetComponent(typeof(IOptionItem)) as IOptionItem;
            if (op != null)
            {
                list.Add(op);
            }
        }

        items = list.ToArray();
    }

    public void Save()
    {
        foreach (var item in items)
            item.Save();
    }
}
