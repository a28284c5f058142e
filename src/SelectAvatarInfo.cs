/*
 * Links a selectable avatar number to its UI object and button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class SelectAvatarInfo
    {
        public int no;
        public GameObject obj;
        public Button button;
    }
}
