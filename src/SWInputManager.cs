/*
 * Samples input on every frame into a new static model and keeps a static movement mode and
 * focused-UI name for other code to read. At start it adds an input controller component. On each
 * Update it builds a model from the first Rewired player's axes, its Jump button and any left
 * mouse click with its position, replacing the previous model. A second stream watches the
 * selected UI object: the chat input sets NO_MOVE, and any other selection or none sets
 * PLAYER_MOVE.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Rewired;
using TorraRex;
using TorraRex.SWinput;
using UnityEngine.EventSystems;

public class SWInputManager : MonoBehaviour
{
    private static string mode = InputMode.PLAYER_MOVE;//no_move,pointer_move
    private static string uifocus = "";
    public static SWInputModel sWInputModel;

    private void Start()
    {
        gameObject.AddComponent<SWInputController>();
        var rPlayer = ReInput.players.GetPlayer(0);
        
        this.UpdateAsObservable()
            .Subscribe(_ =>
            {
                // A new model each frame means the press flags, which are only true on the frame
                // of the press, never carry into the next frame.
                SWInputModel m = new SWInputModel();
                m.ReInputAxis = new Vector2(rPlayer.GetAxis("AxisX"), rPlayer.GetAxis("AxisY"));
                if (rPlayer.GetButtonDown("Jump")) m.ReInputButtonX = true;
                if (Input.GetMouseButtonDown(0))
                {
                    m.UnityClick = true;
                    m.InputPosition = Input.mousePosition;
                }

                sWInputModel = m;
            });
        
        //選択されているUiが変わったとき
        EventSystem.current.ObserveEveryValueChanged(x => x.currentSelectedGameObject)
            .Subscribe(x =>
            {
                Debug.Log("Focus: " + x);

                if (x == null)
                {
                    //フォーカスなしとき
                    SetInputMode(InputMode.PLAYER_MOVE);
                    // "nullobject" marks no focus, the same value CancelUIFocus writes.
                    uifocus = "nullobject";
                    return;
                }
                //フォーカスがあるとき
                uifocus = x.name;
                if (x.name == "Chat_is3_ChatInput")
                {
                    SetInputMode(InputMode.NO_MOVE);
                    return;
                }

                SetInputMode(InputMode.PLAYER_MOVE);
            });
    }

    public static string GetInputMode()
    {
        return mode;
    }

    public static void SetInputMode(string m)
    {
        mode = m;
    }

    public static string GetUIFocus()
    {
        return uifocus;
    }

    public static void CancelUIFocus()
    {
        // After the selection is cleared, the focus watcher sees null on a later frame and sets
        // PLAYER_MOVE.
        EventSystem.current.SetSelectedGameObject(null);
        uifocus = "nullobject";
    }
}
