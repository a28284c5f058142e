/*
 * Logs every item from ItemManager as iid, file name and url between dashed lines, as a button
 * click handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
  public class ItemTest : MonoBehaviour
  {
    public void OnClick()
    {
      List<Item> itemList = ItemManager.GetItemList();
      Debug.Log("----------");
      foreach (var t in itemList)
      {
        Debug.Log(t.iid + " : " + t.file_name + " : " + t.url);
      }
      Debug.Log("----------");
    }
  }
}
