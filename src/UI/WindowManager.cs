/*
 * Builds UI windows from layout prefabs and item lists, and finds the built items again by name. A
 * Create overload turns JSON entries from Resources into ItemData values or takes a ready list.
 * CreateWindow or CreateWindowVR then puts a canvas and the layout prefab under a shared root
 * named ALLCanvas and calls ItemCreate for each item. ItemCreate places each item prefab under
 * <block>/island<n>/Panel of the window held in the static window field and wires toggle and
 * button events to the item's methods. The lookup methods rely on that fixed hierarchy: window,
 * block, island, Panel, item.
 */
using TorraRex.Img;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
namespace TorraRex.UI
{
    public class WindowManager : MonoBehaviour
    {
        /// <summary>
        /// The window created most recently; ItemCreate parents items under it, so CreateWindow or
        /// CreateWindowVR must set it first, and each new window replaces it.
        /// </summary>
        static GameObject window;

        /// <summary>
        /// Uses name both for the data asset json/&lt;name&gt; and for the layout prefab
        /// UI/Layout/&lt;name&gt;; a missing asset makes the cast yield null and the .text access
        /// throw.
        /// </summary>
        public static void Create(string name, bool VR = false)
        {

            var itemDatas = JsonUtility.FromJson<WindowLayout>((Resources.Load("json/" + name) as TextAsset).text).layoutitemDatas.Select(x =>
              {
                  // The temporary GameObject exists only to hold an ItemData component; Destroy is
                  // deferred to the end of the frame, so the values can still be read when the
                  // list is passed on in this same call.
                  GameObject gameObject = new GameObject();

                  ItemData itemData = gameObject.AddComponent<ItemData>();
                  itemData.name = x.name;
                  itemData.window = x.window;
                  itemData.island = x.island;
                  itemData.block = x.block;
                  itemData.index = x.index;
                  itemData.title = x.title;
                  itemData.num = x.num;
                  // An empty processName falls back to the item name, and that name selects the
                  // methods looked up below.
                  if (x.processName == "")
                  {
                      itemData.processName = x.name;
                  }
                  else
                  {
                      itemData.processName = x.processName;
                  }

                  itemData.ToggleGroupName = x.ToggleGroupName;
                  itemData.image = Resources.Load<Sprite>("image/" + x.image);
                  // An empty toggle graphic name reuses the item's main image.
                  if (x.ToggleGraphicimage != "")
                  {
                      itemData.ToggleGraphicimage = Resources.Load<Sprite>("image/" + x.ToggleGraphicimage);

                  }
                  else if (x.ToggleGraphicimage == null)
                  {
                      itemData.ToggleGraphicimage = Resources.Load<Sprite>("image/" + x.image);
                  }
                  else
                  {
                      itemData.ToggleGraphicimage = Resources.Load<Sprite>("image/" + x.image);
                  }
                  itemData.type = Resources.Load("UI/SWParts/" + x.type) as GameObject;

                  // Methods are copied only for processes known to UIMethodsController; ItemCreate
                  // later calls index 0 for toggle-on and button clicks and index 1 for
                  // toggle-off.
                  if (UIMethodsController.ProcessCheck(itemData.processName))
                   {
                      var itemdata=  UIMethodsController.GetItemdata(itemData.processName);
                      for (int i = 0; i < itemdata.methods.Count; i++)
                      {
                          itemData.methods.Add(itemdata.methods[i]);
                      }
                   }
             

                  UnityEngine.Object.Destroy(gameObject);
                  return itemData;
              }

              ).ToList();
            if ((!VR))
            {

                CreateWindow(name, itemDatas);

            }
            else
            {
                CreateWindowVR(name, itemDatas);
            }
        }
        /// <summary>
        /// Builds a window from an already prepared ItemData list, skipping the JSON step.
        /// </summary>
        public static void Create(string name, List<ItemData> itemDatas, bool VR = false)
        {
            if ((!VR))
            {
                CreateWindow(name, itemDatas);

            }
            else
            {
                CreateWindowVR(name, itemDatas);
            }
        }

        /// <summary>
        /// Lets layout and data differ: Create("Main", "MainItems") reads json/MainItems but
        /// instantiates UI/Layout/Main; entries are mapped the same way as in the single-name
        /// overload.
        /// </summary>
        public static void Create(string LayoutName, string JsonName, bool VR = false)
        {

            var itemDatas = JsonUtility.FromJson<WindowLayout>((Resources.Load("json/" + JsonName) as TextAsset).text).layoutitemDatas.Select(x =>
            {
                GameObject gameObject = new GameObject();

                ItemData itemData = gameObject.AddComponent<ItemData>();
                itemData.name = x.name;
                itemData.window = x.window;
                itemData.island = x.island;
                itemData.block = x.block;
                itemData.index = x.index;
                itemData.title = x.title;
                itemData.num = x.num;
                if (x.processName == "")
                {
                    itemData.processName = x.name;
                }
                else
                {
                    itemData.processName = x.processName;
                }

                itemData.ToggleGroupName = x.ToggleGroupName;
                itemData.image = Resources.Load<Sprite>("image/" + x.image);
                Debug.Log(x.ToggleGraphicimage);
                if (x.ToggleGraphicimage != "")
                {
                    itemData.ToggleGraphicimage = Resources.Load<Sprite>("image/" + x.ToggleGraphicimage);
             
                
                 }
                else
                {
                    itemData.ToggleGraphicimage = Resources.Load<Sprite>("image/" + x.image);
               
                }
                itemData.type = Resources.Load("UI/SWParts/" + x.type) as GameObject;

                if (UIMethodsController.ProcessCheck(itemData.processName))
                {
                    var itemdata = UIMethodsController.GetItemdata(itemData.processName);
                    for (int i = 0; i < itemdata.methods.Count; i++)
                    {
                        itemData.methods.Add(itemdata.methods[i]);
                    }
                }


                UnityEngine.Object.Destroy(gameObject);
                return itemData;
            }

              ).ToList();
            if ((!VR))
            {

                CreateWindow(LayoutName, itemDatas);

            }
            else
            {
                CreateWindowVR(LayoutName, itemDatas);
            }
        }
        /// <summary>
        /// Creates the root as a bare GameObject when absent, then finds it again so both paths use
        /// the same reference.
        /// </summary>
        static void CreateWindow(string name, List<ItemData> itemDatas)
        {

            if (!GameObject.Find("ALLCanvas"))
            {
                var Canvas = new GameObject();
                Canvas.name = "ALLCanvas";
            }

            var CanvasParent = GameObject.Find("ALLCanvas");
            //親キャンバス取得
            // Each window gets its own canvas under the root, named "<name>Canvas".
            Canvas cs = GameObject.Instantiate(Resources.Load("UI/Layout/Canvas") as GameObject, CanvasParent.transform).GetComponent<Canvas>();
            cs.gameObject.name = name + "Canvas";
            // The layout prefab UI/Layout/<name> must contain the block/island/Panel paths that
            // the item entries refer to.
            window = GameObject.Instantiate(Resources.Load("UI/Layout/" + name)
            as GameObject, cs.gameObject.transform);
            window.name = name;

            // ToList forces the lazy Select to run so every item is created; OrderBy is stable, so
            // entries sharing an index keep their list order.
            itemDatas.OrderBy(x => x.index).Select(x =>
            {
                ItemCreate(x);
                return x;
            }).ToList();


        }
        /// <summary>
        /// VR variant: the CurvedCanvas prefab is scaled to 0.0003, so a 1000-unit-wide layout
        /// spans 0.3 units relative to ALLCanvas, and the layout prefab must carry a
        /// VRUISetPosition component.
        /// </summary>
        static void CreateWindowVR(string name, List<ItemData> itemDatas)
        {

            if (!GameObject.Find("ALLCanvas"))
            {
                var Canvas = new GameObject();
                Canvas.name = "ALLCanvas";
            }

            var CanvasParent = GameObject.Find("ALLCanvas");
            //親キャンバス取得
            Canvas cs = GameObject.Instantiate(Resources.Load("UI/Layout/CurvedCanvas") as GameObject, CanvasParent.transform).GetComponent<Canvas>();
            cs.transform.localScale = new Vector3(0.0003f, 0.0003f, 0.0003f);
            cs.transform.localPosition = new Vector3(0f, 0f, 0f);
            cs.gameObject.name = name + "Canvas";
            window = GameObject.Instantiate(Resources.Load("UI/Layout/" + name)
            as GameObject, cs.gameObject.transform);
            window.transform.localPosition = new Vector3(0f, 0f, 0f);
            window.GetComponent<VRUISetPosition>().SetPosition();
            window.name = name;

            itemDatas.OrderBy(x => x.index).Select(x =>
            {
                ItemCreate(x);
                return x;
            }).ToList();


        }
            /// <summary>
            /// Example: block "Left" and island 2 give the parent path Left/island2/Panel. The item
            /// prefab must carry its own ItemData, which receives the copied values, and its window
            /// field is set from the actual window name rather than from the entry.
            /// </summary>
            public static GameObject ItemCreate(ItemData item)
            {
                var itemObject = GameObject.Instantiate(item.type,
                         window.transform.Find(item.block + "/island" + item.island + "/Panel"));

                itemObject.name = item.name;
                var itemdata = itemObject.GetComponent<ItemData>();
                itemdata.name = item.name;
                itemdata.block = item.block;
                itemdata.island = item.island;
                itemdata.window = window.name;
                itemdata.ToggleGroupName = item.ToggleGroupName;
                itemdata.processName = item.processName;
                itemdata.num = item.num;
                itemdata.url = item.url;
                itemdata.ToggleGraphicimage = item.ToggleGraphicimage;
                if (itemObject.GetComponent<Image>())
                {
                    itemObject.GetComponent<Image>().sprite = item.image;

                }

                // Toggles show ToggleGraphicimage on their child named graphic, or the main image
                // when none was loaded.
                if (itemObject.GetComponent<Toggle>())
                {
                    var graph = itemObject.transform.Find("graphic");
                    if (item.ToggleGraphicimage == null)
                    {
                        graph.GetComponent<Image>().sprite = item.image;

                    }
                    else
                    {

                        graph.GetComponent<Image>().sprite = item.ToggleGraphicimage;



                    }
                    var toggle = itemObject.GetComponent<Toggle>();



                    if (item.ToggleGroupName != null)
                    {

                        // The group is looked up as a child of the island (the item's parent is
                        // Panel, whose parent is the island), and that child must hold a
                        // ToggleGroup.
                        toggle.group = itemObject.transform.parent.parent.Find(item.ToggleGroupName).GetComponent<ToggleGroup>();

                    }


                    if (UIMethodsController.ProcessCheck(item.processName))
                    {
                        // OnValueChangedAsObservable emits the current value on subscription;
                        // Skip(1) drops that value so methods run only on real changes.
                        toggle.OnValueChangedAsObservable().Skip(1).Subscribe(x =>
                        {
                                if (toggle.isOn)
                            {
                                item.methods[0].Invoke(item);



                            }
                            else
                            {
                                item.methods[1].Invoke(item);
                            }

                        });
                    }



                }
                else
                if (itemObject.GetComponent<Button>())


                 if (UIMethodsController.ProcessCheck(item.processName))

                {
                    // Buttons are wired only when the object is not a Toggle and only for known
                    // processes; each click calls methods[0] with the item.
                    itemObject.GetComponent<Button>().OnClickAsObservable().Subscribe(x =>
                    {

                        item.methods[0].Invoke(item);


                    });
                }


                // A child named Text, if present, shows the item's title.
                if (itemObject.transform.Find("Text"))
                {
                    itemObject.transform.Find("Text").GetComponent<Text>().text = item.title;
                }

                return itemObject;

            }


        /// <summary>
        /// Every Getitem overload returns a match only when exactly one item qualifies; zero or
        /// several give null, so adding more name parts narrows duplicates.
        /// </summary>
        public static GameObject Getitem(string name)
        {


            var list = GetItemObjects().Where(x=>x.name==name).ToList();

            if (list.Count == 1)
            {
               
                return  list[0];
            }
            return null;

        }
        public static GameObject Getitem(string islandname,string name)
        {


            // islandname is checked against the item's grandparent, the island above its Panel.
            var list = GetItemObjects().Where(x => x.name == name&&x.transform.parent.parent.name==islandname).ToList();
            Debug.Log(list.Count);
            if (list.Count == 1)
            {

                return list[0];
            }
            return null;

        }
        public static GameObject Getitem(string blockname,string islandname, string name)
        {


            var list = GetItemObjects().Where(x => x.name == name && x.transform.parent.parent.name == islandname && x.transform.parent.parent.parent.name==blockname).ToList();

            if (list.Count == 1)
            {

                return list[0];
            }
            return null;

        }
        public static GameObject Getitem(string windowname,string blockname, string islandname, string name)
        {


            // The window check is four levels up, so blocks must be direct children of the layout
            // prefab's root; two windows with the same block, island and item names are told apart
            // only here.
            var list = GetItemObjects().Where(x => x.name == name && x.transform.parent.parent.name == islandname   && x.transform.parent.parent.parent.name==blockname && x.transform.parent.parent.parent.parent.name == windowname).ToList();



            if (list.Count == 1)
            {

                return list[0];
            }
            return null;

        }
        /// <summary>
        /// 現段階で出ているUI要素を一括取得
        /// </summary>
        /// <returns></returns>
        public static List<GameObject> GetItemObjects()
        {

            // The match is by name: every object called Panel anywhere under ALLCanvas contributes
            // its direct children, and deeper children of items are not included.
            var all = GetAllChildren.GetAll(GameObject.Find("ALLCanvas"));
            var obj = new List<GameObject>();
            foreach (GameObject item in all)
            {
                if (item.name == "Panel")
                {
                    foreach (Transform me in item.transform)
                    {

                        obj.Add(me.gameObject);
                    }

                }
            }
            return obj;
        }
        /// <summary>
        /// 自分の親のアイランドを取得
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        public static GameObject GetMyitemIsland(GameObject g)
        {
            // Assumes g sits directly under a Panel inside an island, as ItemCreate places it.
            return g.transform.parent.parent.gameObject;
        }
        /// <summary>
        /// 自分の親ブロック取得
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        public static GameObject GetMyitemBlock(GameObject g)
        {
            return g.transform.parent.parent.parent.gameObject;
        }
        /// <summary>
        /// Example: GetIsland("Left", 2) matches an object named island2 whose direct parent is
        /// Left; as with Getitem, a result is returned only for a single match.
        /// </summary>
        public static GameObject GetIsland(string BlockName, int IslandNum)
        {
            var list= GetAllChildren.GetAll(GameObject.Find("ALLCanvas")).Where(
                                            x => x.name == "island" + IslandNum && x.transform.parent.name == BlockName).ToList(); 
            if(list.Count==1)

            {
                Debug.Log(list.Count);
                return list[0];
            }
            return null;


        }
        /// <summary>
        /// Matches the name anywhere under ALLCanvas, so a block name reused in another open
        /// window, or by any other object, makes this return null.
        /// </summary>
        public static GameObject GetBlock(string BlockName)
        {
            var list = GetAllChildren.GetAll(GameObject.Find("ALLCanvas")).Where(
                                            x => x.name == BlockName).ToList();
            if (list.Count == 1)

            {
                return list[0];
            }
            return null;
        }

    }
}
