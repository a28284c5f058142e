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
        public float index;
        public string window;
        public string block;
        public int island;
        public string title;
        public string processName;
        public string image;
        public string type;
        public string ToggleGroupName;
        public string ToggleGraphicimage;
        public int num;
    }

    /// <summary>
    /// Editor helper that writes the buttons under each "Panel" of CreateWindow to StreamingAssets
    /// as windowname.json, then destroys those buttons.
    /// </summary>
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

            // Only direct children of objects named "Panel" are exported; a "Panel" nested inside
            // another "Panel" adds its own children too.
            foreach (var child in allChildren)
            {
                if (child.name == "Panel")
                {
                    foreach (Transform childChild in child.transform)
                    {
                        inChildren.Add(childChild.gameObject);
                    }
                }
            }
            // Sorting by ItemData.index sets the order in the JSON; every exported child must have
            // ItemData and an Image component.
            List<LayoutItemData> ai = inChildren.OrderBy(x => x.GetComponent<ItemData>().index).Select(x =>
            {
                var id = x.GetComponent<ItemData>();
                var a = new LayoutItemData();
                a.name = id.name;
                a.index = id.index;
                // Expects the hierarchy window/block/islandN/Panel/item; a shallower tree throws
                // here.
                a.window = x.transform.parent.parent.parent.parent.name;
                a.block = x.transform.parent.parent.parent.name;
                // The parent name must be "island" followed by an integer, e.g. "island3" gives 3;
                // any other name throws.
                a.island = int.Parse(x.transform.parent.parent.name.Substring("island".Length));
                a.ToggleGroupName = id.ToggleGroupName;
                a.processName = id.processName;
                a.ToggleGroupName = id.ToggleGroupName;

                Debug.Log(id.block + "/" + id.island + "/" + id.name);

                if (x.GetComponent<UnityEngine.UI.Image>().sprite)
                {
                    var b = x.GetComponent<UnityEngine.UI.Image>().sprite;
                    a.image = b.name;
                }

                if (x.transform.Find("Text"))
                {
                    var c = x.transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
                    a.title = c.text;
                }

                // A name ending in ")" loses its duplicate suffix, e.g. "Button (1)" or
                // "Button (12)" becomes "Button".
                if (id.type.name.EndsWith(")"))
                {
                    a.type = System.Text.RegularExpressions.Regex.Replace(id.type.name, @" \(\d+\)$", "");
                }
                else
                {
                    a.type = id.type.name;
                }

                if (x.transform.Find("graphic"))
                {
                    var d = x.transform.Find("graphic").GetComponent<UnityEngine.UI.Image>().sprite;
                    a.ToggleGraphicimage = d.name;
                }

                return a;
            }).ToList();

            var layout = new WindowLayout()
            {
                layoutitemDatas = ai,
                layoutname = CreateWindow.name,
                name = windowname
            };

            string json = JsonUtility.ToJson(layout);

            Debug.Log(json);

            // Overwrites any existing file of the same name.
            var fs = new StreamWriter(Application.streamingAssetsPath + "/" + windowname + ".json", false);

            fs.WriteLine(json);

            fs.Flush();

            fs.Close();

            // ToList forces the lazy Select to run; without it no child would be destroyed.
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
