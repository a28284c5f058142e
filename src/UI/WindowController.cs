/*
 * Static helpers that build and remove UI windows under the shared ALLCanvas object. Most creators
 * pass WindowManager.Create a flag that is true only when the static UIMode is VR, so one call
 * site serves both window variants. VROnOff switches between VR and Desktop, moves ALLCanvas,
 * clears its children and rebuilds the main windows. Paged selection grids for worlds, avatars and
 * items fill a panel with buttons from ImageInfo lists. Dialogs, alerts and progress bars are
 * described as ItemData lists whose island numbers group title, text and buttons. Windows are
 * found and removed by name, where a window named X lives under an object named XCanvas.
 */
using System.Collections.Generic;
using System.Linq;


using UnityEngine;
using DG.Tweening;
using UniRx;
using UnityEngine.UI;
using Vuplex.WebView;

namespace TorraRex.UI
{
  public class WindowController : MonoBehaviour
  {
    enum Mode
    {
      Desktop,
      iPad,
      iPhone,
      android,
      VR
    }

    /// <summary>
    /// A static enum field starts at its first member, so the mode is Desktop until VROnOff changes
    /// it; no other code in this class assigns it.
    /// </summary>
    static Mode UIMode;
    private void Awake()
    {
    }

    public static void VROnOff()
    {
      var ALLCanvas = GameObject.Find("ALLCanvas");
      var Player = GameObject.Find("Player"); 

      if(UIMode != Mode.VR)
      {
        UIMode = Mode.VR;
        // Parenting to Player makes the canvas move with the player; the offset is 0.77 up and
        // 0.78 along the player's local z axis.
        ALLCanvas.transform.parent = Player.transform;
        ALLCanvas.transform.localPosition = new Vector3(0f, 0.77f, 0.78f);
        ALLCanvas.transform.Rotate(0f, 180, 0f);
      }else{         
        UIMode = Mode.Desktop;
        // With no parent, localPosition is the world position, so the canvas returns to the scene
        // origin.
        ALLCanvas.transform.parent = null;
        ALLCanvas.transform.localPosition = new Vector3(0f, 0f, 0f);
        ALLCanvas.transform.Rotate(0f, 180, 0f);
      }
      // Unity's Destroy is deferred to the end of the frame, so the old windows still exist while
      // MainWindowsCreate builds the new set in the same frame.
      foreach (Transform n in ALLCanvas.transform)
      {
       Destroy(n.gameObject);
      }
      MainWindowsCreate();
    }

    /// <summary>
    /// Each Create overload forwards to WindowManager.Create, passing true only in VR mode.
    /// </summary>
    public static void Create(string name)
    {
      if(UIMode == Mode.VR)
        WindowManager.Create(name, true);
      else
        WindowManager.Create(name, false);
    }

    public static void Create(string name, List<ItemData> itemDatas)
    {
      if(UIMode == Mode.VR)
        WindowManager.Create(name, itemDatas, true);
      else
        WindowManager.Create(name, itemDatas, false);
    }

    public static void Create(string LayoutName, string JsonName)
    {
      if(UIMode == Mode.VR)
        WindowManager.Create(LayoutName, JsonName, true);
      else
        WindowManager.Create(LayoutName, JsonName, false);
    }

    /// <summary>
    /// Phone and Android share the MainWindowPhone layout but load different JSON names. VR builds
    /// only MainWindow_VR, with no R_window. Any other mode, Desktop included, falls to the last
    /// branch.
    /// </summary>
    public static void MainWindowsCreate()
    {
      if(UIMode == Mode.iPad)
      {
        WindowManager.Create("MainWindow","MainWindowiPad",false);
        WindowManager.Create("R_window", false);
      }else if(UIMode == Mode.iPhone)
      {
        WindowManager.Create("MainWindowPhone","MainWindowiPhone",false);
        WindowManager.Create("R_window", false);
      }else if(UIMode == Mode.android)
      {
        WindowManager.Create("MainWindowPhone","MainWindowAndroid",false);
        WindowManager.Create("R_window", false);
      }else if (UIMode == Mode.VR)
      {
        WindowManager.Create("MainWindow_VR", true);       
      }else{
        WindowManager.Create("MainWindow",false);
        WindowManager.Create("R_window", false);
      }
    }
    /// <summary>
    /// Pages are 1-based with nine buttons each, counted after the entry whose id equals wid is
    /// removed; for page 2 the code skips 9 and takes items 10 to 18. int.Parse throws on a
    /// non-numeric id. Select is lazy, so the final ToList is what makes the lambdas run. The
    /// lambdas contain no await, so each one runs to completion synchronously.
    /// </summary>
    public static void GetWorldSelectGameObjects(Transform panel, List<TorraRex.Img.ImageInfo> data, int page, int wid)
    {
      List<GameObject> gameObjects = new List<GameObject> ();
      data
      .Where(x => !(int.Parse(x.id) == wid))
      .Skip((page - 1) * 9)
      .Take(9)
      .Select(async x => {
        var ButtonT = Resources.Load("UI/SWParts/Button_WS570x423") as GameObject;
        var Button = GameObject.Instantiate(ButtonT, panel);
        gameObjects.Add(Button);
        Button.name = x.id;
        Button.transform.Find("Text").GetComponent<Text>().text = x.name;
        // On click, the code resets the next world number to 0 and logs out. It then clears every
        // canvas, logs into the chosen world and removes both the desktop and VR selection
        // canvases. A BackGround window is added only outside VR. Clearing gameObjects empties the
        // list but destroys nothing.
        Button.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
          UserManager.SetMyNextWorldNo(0);
          WorldController.Instance.LogoutWorld();
          AllCanvasDelete();
          WorldController.Instance.LoginWorld(int.Parse(x.id));
          DeleteWindow("WorldSelectCanvas");
          DeleteWindow("WorldSelect_VRCanvas");
          if(UIMode != Mode.VR)
          {
            WindowManager.Create("BackGround", false);                
          }
          gameObjects.Clear();                    
        });
        Button.transform.Find("Mask/Image").GetComponent<RawImage>().texture = x.rawImage;
      }).ToList();
    }
    /// <summary>
    /// Old buttons are queued for destruction before the new page is built; because Destroy is
    /// deferred, both sets briefly share the panel.
    /// </summary>
    public static void WorldSelectPageChange(List<TorraRex.Img.ImageInfo> data, int page, int wid)
    {
      var panel = GameObject.Find("WS_R").transform.Find("island0/Panel");
      WindowItemClear(panel.gameObject);
      GetWorldSelectGameObjects(panel, data, page, wid); 
    }

    public static void AvatarSelectPageChange(List<TorraRex.Img.ImageInfo> data, int page)
    {
      // The panel is found by path under AS_R; GameObject.Find returns null if AS_R is absent, and
      // the .transform access then throws.
      Transform panel = GameObject.Find("AS_R").transform.Find("island0/Panel");
      WindowItemClear(panel.gameObject);
      GetAvatarSelectGameObjects(panel, data, page); 
    }

    /// <summary>
    /// Six buttons per 1-based page; page 3 skips 12 entries and shows entries 13 to 18. A page
    /// past the end produces no buttons.
    /// </summary>
    public static void GetAvatarSelectGameObjects(Transform panel, List<TorraRex.Img.ImageInfo> data, int page)
    {
      List<GameObject> gameObjects = new List<GameObject> ();
      data
      .Skip((page - 1) * 6)
      .Take(6)
      .Select(async x => {
        var ButtonT = Resources.Load("UI/SWParts/Button_WS570x650") as GameObject;
        var Button = GameObject.Instantiate(ButtonT, panel);
        gameObjects.Add(Button);
        Button.name = x.id;
        Button.transform.Find("Text").GetComponent<Text>().text = x.name;
        Button.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
          x.id.Replace("d", "");
          UserManager.GetMyUID();
          Debug.Log(x.id);
          // The avatar is chosen by the entry's id string, and the selection window closes after
          // the change is requested.
          AvatarController.Instance.ChangePlayerAvatar(x.id);
          DeleteWindow("AvatarSelectCanvas");
          gameObjects.Clear();
        });
        Button.transform.Find("Mask/Image").GetComponent<RawImage>().texture = x.rawImage;
      }).ToList();
    }
    
    public static void ItemSelectPageChange(List<TorraRex.Img.ImageInfo> data, int page)
    {
      var panel = GameObject.Find("IS_R").transform.Find("island0/Panel");
      WindowItemClear(panel.gameObject);
      GetItemSelectGameObjects(panel, data, page); 
    }

    /// <summary>
    /// Uses the same six-per-page paging as the avatar grid. A click records the item id, which
    /// int.Parse requires to be numeric. It then puts input into world-item placement mode and
    /// closes the selection window.
    /// </summary>
    public static void GetItemSelectGameObjects(Transform panel, List<TorraRex.Img.ImageInfo> data, int page)
    {
      List<GameObject> gameObjects = new List<GameObject> ();
      data
      .Skip((page - 1) * 6)
      .Take(6)
      .Select(async x => {
        var ButtonT = Resources.Load("UI/SWParts/Button_WS570x650") as GameObject;
        var Button = GameObject.Instantiate(ButtonT, panel);
        gameObjects.Add(Button);
        Button.name = x.id;
        Button.transform.Find("Text").GetComponent<Text>().text = x.name;
        Button.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
          x.id.Replace("d", "");
          UserManager.GetMyUID();
          Debug.Log(x.id);
          ItemManager.SetCurrentItemID(int.Parse(x.id));
          SWInputManager.SetInputMode(InputMode.PUT_WORLD_ITEM);
          DeleteWindow("ItemSelectCanvas");
          gameObjects.Clear();
        });
        Button.transform.Find("Mask/Image").GetComponent<RawImage>().texture = x.rawImage;
      }).ToList();

    }
   


    /// <summary>
    /// Each button is added only when ProcessCheck accepts its process name, so a dialog can end up
    /// with zero, one or two buttons. The button ItemData comes from GetItemdata, and then its
    /// name, block, fixed label and island are overwritten. Island 0 holds the title, island 1 the
    /// info text and island 2 the buttons.
    /// </summary>
    public static void DialogCreate(string title,string info,string processName0,string processName1)
    {
      List<ItemData> itemDatas = new List<ItemData>();
      if(UIMethodsController.ProcessCheck(processName0)){
        ItemData itemData0 = UIMethodsController.GetItemdata(processName0);
        itemData0.name = processName0;
        itemData0.block = "Dialog";
        itemData0.title = "OK";
        itemData0.island = 2;
        itemData0.type = Resources.Load("UI/SWParts/Button400ｘ80white") as GameObject;
        itemDatas.Add(itemData0);
      }
      if(UIMethodsController.ProcessCheck(processName1)){
        ItemData itemData1 = UIMethodsController.GetItemdata(processName1);
        itemData1.name = processName1;
        itemData1.block = "Dialog";
        // The second button's fixed label is the Japanese word for Cancel, and the first reads OK.
        itemData1.title = "キャンセル";
        itemData1.island = 2;
        itemData1.type = Resources.Load("UI/SWParts/Button400ｘ80white") as GameObject;
        itemDatas.Add(itemData1);
      }
  
      ItemData itemData = ItemData.Create();
      itemData.name = "DialogWindow_is0_titel";
      itemData.block = "Dialog";
      itemData.island = 0;
      itemData.type = Resources.Load("UI/SWParts/Text700x80centerWhite") as GameObject;
      itemData.title = title;
      itemDatas.Add(itemData);

      ItemData itemData2 = ItemData.Create();
      itemData2.name = "DialogWindow_is1_info";
      itemData2.block = "Dialog";
      itemData2.island = 1;
      itemData2.type = Resources.Load("UI/SWParts/Text1200x150centerWhite") as GameObject;
      itemData2.title = info;
      itemDatas.Add(itemData2);

      if(UIMode == Mode.VR)
        WindowManager.Create("DialogWindow", itemDatas, true);
      else
        WindowManager.Create("DialogWindow", itemDatas, false);

    }

    /// <summary>
    /// The single-button form of the dialog above, with one OK button bound to processName0.
    /// </summary>
    public static void DialogCreate(string title,string info,string processName0)
    {
      List<ItemData> itemDatas = new List<ItemData>();
      if(UIMethodsController.ProcessCheck(processName0)){
        ItemData itemData0 = UIMethodsController.GetItemdata(processName0);
        itemData0.name = processName0;
        itemData0.block = "Dialog";
        itemData0.title = "OK";
        itemData0.island = 2;
        itemData0.type = Resources.Load("UI/SWParts/Button400ｘ80white") as GameObject;
        itemDatas.Add(itemData0);
      }
  
      ItemData itemData = ItemData.Create();
      itemData.name = "DialogWindow_is0_titel";
      itemData.block = "Dialog";
      itemData.island = 0;
      itemData.type = Resources.Load("UI/SWParts/Text700x80centerWhite") as GameObject;
      itemData.title = title;
      itemDatas.Add(itemData);

      ItemData itemData2 = ItemData.Create();
      itemData2.name = "DialogWindow_is1_info";
      itemData2.block = "Dialog";
      itemData2.island = 1;
      itemData2.type = Resources.Load("UI/SWParts/Text1200x150centerWhite") as GameObject;
      itemData2.title = info;
      itemDatas.Add(itemData2);

      if(UIMode == Mode.VR)
        WindowManager.Create("DialogWindow", itemDatas, true);
      else
        WindowManager.Create("DialogWindow", itemDatas, false);

    }

    /// <summary>
    /// Like the fixed-label forms, except that the labels come from the model: processName0 gets
    /// leftbuttonName and processName1 gets rightbuttonName. Both buttons also carry
    /// createDialogItemDataName in str.
    /// </summary>
    public static void DialogCreate(DialogModel dialogModel)
    {
      List<ItemData> itemDatas = new List<ItemData>();
      if(UIMethodsController.ProcessCheck(dialogModel.processName0)){
        ItemData itemData0 = UIMethodsController.GetItemdata(dialogModel.processName0);
        itemData0.name = dialogModel.processName0;
        itemData0.block = "Dialog";
        itemData0.title = dialogModel.leftbuttonName;
        itemData0.island = 2;
        itemData0.type = Resources.Load("UI/SWParts/Button400ｘ80white") as GameObject;
        itemData0.str = dialogModel.createDialogItemDataName;
        itemDatas.Add(itemData0);
      }
      if(UIMethodsController.ProcessCheck(dialogModel.processName1)){
        ItemData itemData1 = UIMethodsController.GetItemdata(dialogModel.processName1);
        itemData1.name = dialogModel.processName1;
        itemData1.block = "Dialog";
        itemData1.title = dialogModel.rightbuttonName;
        itemData1.island = 2;
        itemData1.type = Resources.Load("UI/SWParts/Button400ｘ80white") as GameObject;
        itemData1.str = dialogModel.createDialogItemDataName;
        itemDatas.Add(itemData1);
      }
  
      ItemData itemData = ItemData.Create();
      itemData.name = "DialogWindow_is0_titel";
      itemData.block = "Dialog";
      itemData.island = 0;
      itemData.type = Resources.Load("UI/SWParts/Text700x80centerWhite") as GameObject;
      itemData.title = dialogModel.Title;
      itemDatas.Add(itemData);

      ItemData itemData2 = ItemData.Create();
      itemData2.name = "DialogWindow_is1_info";
      itemData2.block = "Dialog";
      itemData2.island = 1;
      itemData2.type = Resources.Load("UI/SWParts/Text1200x150centerWhite") as GameObject;
      itemData2.title = dialogModel.info;
      itemDatas.Add(itemData2);

      if(UIMode == Mode.VR)
        WindowManager.Create("DialogWindow", itemDatas, true);
      else
        WindowManager.Create("DialogWindow", itemDatas, false);

    }
        /// <summary>
        /// Arguments map to fields one for one, so callers must keep this positional order.
        /// </summary>
        public static DialogModel CreateDialogModel(string Title
                                                    ,string info
                                                    ,string processName0
                                                    ,string processName1
                                                    ,string leftbuttonName
                                                    ,string rightbuttonName
                                                    ,string createDialogItemDataName)
    {
      return new DialogModel{
                              Title = Title
                              ,info = info
                              ,processName0 = processName0
                              ,processName1 = processName1
                              ,leftbuttonName = leftbuttonName
                              ,rightbuttonName = rightbuttonName
                              ,createDialogItemDataName = createDialogItemDataName
                            };
    }

    /// <summary>
    /// Removes the window created as DialogWindow, following the XCanvas naming rule.
    /// </summary>
    public static void DialogDelete()
    {
      Destroy(GameObject.Find("DialogWindowCanvas"));
    }
    /// <summary>
    /// Any existing alert is removed first. The single text item gets block Alert and island 1 but
    /// no name.
    /// </summary>
    public static void AlertCreate(string info)
    {
      AlertDelete();
      List<ItemData> itemDatas = new List<ItemData>();
      ItemData itemData = ItemData.Create();
      itemData.block = "Alert";
      itemData.island = 1;
      itemData.title = info;
      itemData.type = Resources.Load("UI/SWParts/TextImage1200x100W") as GameObject;
      itemDatas.Add(itemData);
      if(UIMode == Mode.VR)
        WindowManager.Create("AlertWindow", itemDatas, true);
      else
        WindowManager.Create("AlertWindow", itemDatas, false);
    }

    public static void AlertDelete()
    {
      Destroy(GameObject.Find("AlertWindowCanvas"));
    }
    /// <summary>
    /// Removes any existing progress bar and alert before building a new one. The window holds a
    /// fixed Japanese title meaning processing on island 0, the caller's text on island 1 and a
    /// slider on island 2.
    /// </summary>
    public static void ProgressBarCreate(string info)
    {
      ProgressBarDelete();
      AlertDelete();
      List<ItemData> itemDatas = new List<ItemData>();
      ItemData itemData0 = ItemData.Create();
      itemData0.name = "ProgressBar_is0_titel";
      itemData0.block = "ProgressBar";
      itemData0.island = 0;
      itemData0.type = Resources.Load("UI/SWParts/Text700x80centerWhite") as GameObject;
      itemData0.title = "処理中";
      itemDatas.Add(itemData0);

      ItemData itemData1 = ItemData.Create();
      itemData1.name = "ProgressBar_is1_info";
      itemData1.block = "ProgressBar";
      itemData1.island = 1;
      itemData1.type = Resources.Load("UI/SWParts/Text700x80centerWhite") as GameObject;
      itemData1.title = info;
      itemDatas.Add(itemData1);

      ItemData itemData2 = ItemData.Create();
      // The name keeps is1 even though the item sits on island 2, and ProgressBarValueChange finds
      // the slider by this exact name in its path.
      itemData2.name = "ProgressBar_is1_ProgressBar";
      itemData2.block = "ProgressBar";
      itemData2.island = 2;
      itemData2.type = Resources.Load("UI/SWParts/ProgressBar") as GameObject;
      itemDatas.Add(itemData2);


      if(UIMode == Mode.VR)
        WindowManager.Create("ProgressBarWindow", itemDatas, true);
      else
        WindowManager.Create("ProgressBarWindow", itemDatas, false);
    }

    public static void ProgressBarValueChange(AsyncOperation asyncOperation)
    {
        // The full path ties this lookup to the window, block, island and item names set in
        // ProgressBarCreate. If the bar is absent, nothing happens.
        var g = GameObject.Find("ALLCanvas/ProgressBarWindowCanvas/ProgressBarWindow/ProgressBar/island2/Panel/ProgressBar_is1_ProgressBar");
        if(g != null){
          g.GetComponent<Slider>().value = asyncOperation.progress;
        }
    }

    /// <summary>
    /// Unity's Slider clamps the assigned value to its own minimum and maximum.
    /// </summary>
    public static void ProgressBarValueChange(float val)
    {
        var g = GameObject.Find("ALLCanvas/ProgressBarWindowCanvas/ProgressBarWindow/ProgressBar/island2/Panel/ProgressBar_is1_ProgressBar");
        if(g != null){
          g.GetComponent<Slider>().value = val;
        }
    }

    public static void ProgressBarDelete()
    {
      Destroy(GameObject.Find("ProgressBarWindowCanvas"));
    }

    /// <summary>
    /// The ItemData's window name plus Canvas gives the object to remove.
    /// </summary>
    public static void DeleteWindow(ItemData itemData)
    {
      Destroy(GameObject.Find(itemData.window + "Canvas"));
    }

    /// <summary>
    /// Takes the full object name, which callers in this file pass with the Canvas suffix.
    /// </summary>
    public static void DeleteWindow(string name)
    {
      Destroy(GameObject.Find(name));
    }

    /// <summary>
    /// Destroys only the children and keeps g itself, so the panel can be refilled.
    /// </summary>
    public static void WindowItemClear(GameObject g)
    {
        foreach (Transform n in g.transform)
        {
            Destroy(n.gameObject);
        }

    }

    /// <summary>
    /// Clears every window but keeps ALLCanvas. If ALLCanvas is not found, the .transform access
    /// throws.
    /// </summary>
    public static void AllCanvasDelete()
    {
        var g =  GameObject.Find("ALLCanvas");

        foreach (Transform n in g.transform)
        {
            Destroy(n.gameObject);
        }
    }

    /// <summary>
    /// Like AllCanvasDelete, but keeps MainWindow_VRCanvas, the VR main window that
    /// MainWindowsCreate builds.
    /// </summary>
    public static void VRMenuCanvasDelete()
    {
        var g =  GameObject.Find("ALLCanvas");

        foreach (Transform n in g.transform)
        {
            if(n.name != "MainWindow_VRCanvas")
              Destroy(n.gameObject);
        }
    }
  }

  /// <summary>
  /// Input for DialogCreate(DialogModel): processName0 and leftbuttonName describe the left button,
  /// and processName1 and rightbuttonName the right one.
  /// </summary>
  public class DialogModel
  {
    public string Title;
    public string info;
    public string processName0;
    public string processName1;

    public string leftbuttonName;
    public string rightbuttonName;
    public string createDialogItemDataName;
  }
}
