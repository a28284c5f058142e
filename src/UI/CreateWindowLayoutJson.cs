/*
 * Exports a window's UI layout to a JSON file in StreamingAssets and then clears the exported
 * items from the scene. CreateJson walks the objects that GetAllChildren.GetAll returns for
 * CreateWindow and takes the direct children of every object named "Panel". Each child becomes a
 * LayoutItemData, sorted by its ItemData index, with its window, block and island read from the
 * names of its ancestors. The list is wrapped in a WindowLayout and written by JsonUtility to
 * windowname.json. Every Panel child is destroyed afterwards, so a second call finds nothing to
 * export.
 */
using TorraRex.Img;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TorraRex.UI
{
    [System.Serializable]
    public class WindowLayout
    {
        public string name;
        public string layoutname;
        public List<LayoutItemData> layoutitemDatas = new List<LayoutItemData>();
    }

    [System.Serializable]
    public class LayoutItemData
    {
        public string name;
        /// <summary>
        /// A float, so items can be ordered by values between whole numbers.
        /// </summary>
        public float index;
        public string window;
        public string block;
        /// <summary>
        /// Parsed from an ancestor named like "island3", giving 3.
        /// </summary>
        public int island;
        public string title;
        public string processName;
        public string image;
        public string type;
        public string ToggleGroupName;
        public string ToggleGraphicimage;
        public int num;
    }

    public class CreateWindowLayoutJson : MonoBehaviour
    {
        public GameObject CreateWindow;
        public string windowname;

        // Start is called before the first frame update
        void Start()
        {

        }
        
        public void CreateJson()
        {
            List<GameObject> allChildren = GetAllChildren.GetAll(CreateWindow);

            List<GameObject> inChildren = new List<GameObject>();

            foreach (var child in allChildren)
            {
                // Only direct children of a Panel are taken; deeper descendants are not.
                if (child.name == "Panel")
                {
                    foreach (Transform childChild in child.transform)
                    {
                        inChildren.Add(childChild.gameObject);
                    }
                }
            }
            // Every collected child must carry an ItemData, because its index is read for sorting
            // without a null check.
            List<LayoutItemData> layoutItems = inChildren.OrderBy(x => x.GetComponent<ItemData>().index).Select(x =>
            {
                var itemData = x.GetComponent<ItemData>();
                var layoutItem = new LayoutItemData();
                layoutItem.name = itemData.name;
                layoutItem.index = itemData.index;
                // The hierarchy is expected to be window / block / islandN / Panel / item, so four
                // parents up is the window.
                layoutItem.window = x.transform.parent.parent.parent.parent.name;
                layoutItem.block = x.transform.parent.parent.parent.name;
                // Strips the "island" prefix, so "island12" gives 12; int.Parse throws if the rest
                // is not a number.
                layoutItem.island = int.Parse(x.transform.parent.parent.name.Substring("island".Length));
                layoutItem.ToggleGroupName = itemData.ToggleGroupName;
                layoutItem.processName = itemData.processName;

                Debug.Log(itemData.block + "/" + itemData.island + "/" + itemData.name);

                // Without a sprite, image stays unset.
                if (x.GetComponent<UnityEngine.UI.Image>().sprite)
                {
                    layoutItem.image = x.GetComponent<UnityEngine.UI.Image>().sprite.name;
                }

                if (x.transform.Find("Text"))
                {
                    layoutItem.title = x.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text;
                }

                // A name ending in ")" loses its duplicate suffix, e.g. "Button (1)" or
                // "Button (12)" becomes "Button".
                if (itemData.type.name.EndsWith(")"))
                {
                    layoutItem.type = System.Text.RegularExpressions.Regex.Replace(itemData.type.name, @" \(\d+\)$", "");
                }
                else
                {
                    layoutItem.type = itemData.type.name;
                }

                // A "graphic" child must hold an Image with a sprite, because its sprite name is
                // read without a check.
                if (x.transform.Find("graphic"))
                {
                    layoutItem.ToggleGraphicimage = x.transform.Find("graphic").GetComponent<UnityEngine.UI.Image>().sprite.name;
                }

                return layoutItem;
            }).ToList();

            var layout = new WindowLayout()
            {
                layoutitemDatas = layoutItems,
                layoutname = CreateWindow.name,
                name = windowname
            };

            string json = JsonUtility.ToJson(layout);

            Debug.Log(json);

            // The false argument overwrites any existing file of the same name.
            var fs = new StreamWriter(Application.streamingAssetsPath + "/" + windowname + ".json", false);

            fs.WriteLine(json);

            fs.Flush();

            fs.Close();

            // Select is lazy, so ToList is what actually runs the loop that destroys each Panel's
            // children.
            allChildren.Where(x => x.name == "Panel").Select(x =>
            {
                foreach (Transform t in x.transform)
                {
                    GameObject.Destroy(t.gameObject);
                }
                return x;
            }).ToList();
        }
    }
}
