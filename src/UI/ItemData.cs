/*
 * Holds a layout item's data as a component, with a static helper that builds a bare instance.
 * Fields marked NonSerialized are left out of Unity's serialization and start empty at runtime.
 * methods holds callbacks that each take the item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex.UI
{
    public class ItemData: MonoBehaviour
    {

        public string name;
        public float index;
        [System.NonSerialized]
        public string window;
        [System.NonSerialized]
        public string block;
        [System.NonSerialized]
        public int island;
        [System.NonSerialized]
        public string title;
        public string processName;
        [System.NonSerialized]
        public Sprite image;
        [System.NonSerialized]
        public string str;
        public GameObject type;
        public List<Methods> methods = new List<Methods>();
        public delegate void Methods(ItemData item);
        public string ToggleGroupName;
        public string url = "";
        public int num;
        [System.NonSerialized]
        public Sprite ToggleGraphicimage;

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so the returned component can still be
        /// filled in before its object is removed.
        /// </summary>
        public static ItemData Create() {
            GameObject g = new GameObject();
            var data = g.AddComponent<ItemData>();
            Destroy(g);
            return data;
        }

    }
}
