/*
 * Keeps a process-wide table of items keyed by iid, plus the id of the currently selected item.
 * AddItem and SetItemList insert or overwrite by iid, so SetItemList merges rather than replaces:
 * items missing from the new array stay in the table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorraRex
{
    public static class ItemManager
    {
        private static Dictionary<int, Item> itemList = new Dictionary<int, Item>();
        /// <summary>
        /// -1 until SetCurrentItemID is called; nothing here checks that the id exists in itemList.
        /// </summary>
        private static int currentSelectItemId = -1;

        public static void AddItem(Item item)
        {
            itemList[item.iid] = item;
        }

        public static void RemoveItem(int iid)
        {
            if (itemList.ContainsKey(iid))
            {
                itemList.Remove(iid);
            }
        }

        public static List<Item> GetItemList()
        {
            // A copy of the values, so callers can change the returned list without touching the
            // table.
            return new List<Item>(itemList.Values);
        }

        public static void SetItemList(Item[] list)
        {
            foreach (Item item in list)
            {
                AddItem(item);
            }
        }

        public static Item GetItem(int iid)
        {
            if (itemList.ContainsKey(iid))
            {
                return itemList[iid];
            }
            return null;
        }


        public static int GetCurrentSelectItemId()
        {
            return currentSelectItemId;
        }

        public static void SetCurrentItemID(int id)
        {
            currentSelectItemId = id;
        }
    }
}
