/*
 * On start, moves the children of each child tagged MenuItem up to this object, flattening one
 * level of nesting. Any vertical or horizontal layout group is disabled first. Each pass over the
 * items moves at most the first child of each item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class UnrollChildMenuitems : MonoBehaviour
{
    void Start()
    {
        List<Transform> menuItems = new List<Transform>();
        foreach (Transform elem in transform)
        {
            if (elem.parent == transform && elem.gameObject.tag == "MenuItem")
            {
                menuItems.Add(elem);
            }
        }
        if (GetComponent<VerticalLayoutGroup>())
        {
            GetComponent<VerticalLayoutGroup>().enabled = false;
        }
        if (GetComponent<HorizontalLayoutGroup>())
        {
            GetComponent<HorizontalLayoutGroup>().enabled = false;
        }
        int childlessCount = 0;
        // The count grows across passes and resets whenever a child is moved. With two empty
        // items, one pass gives 2, which still loops, and the next gives 4, which stops.
        while (menuItems.Count > 0 && childlessCount <= menuItems.Count)
        {
            foreach (Transform menuItem in menuItems)
            {
                if (menuItem.childCount == 0)
                {
                    childlessCount = childlessCount + 1;
                    continue;
                }
                else
                {
                    Transform unpackedItem = menuItem.GetChild(0);
                    childlessCount = 0;
                    if (unpackedItem.parent == menuItem)
                    {
                        unpackedItem.SetParent(transform);
                    }
                }
            }
        }
    }
}
