namespace TorraRex
{
    /// <summary>
    /// Modes are compared as plain strings. SWAvatar sends transform changes to the server only
    /// while SWInputManager reports PLAYER_MOVE, so other modes pause those updates.
    /// </summary>
    public class InputMode
    {
        /// <summary>
        /// キャラクターの移動モード
        /// User from Player moving (In the default setting, move on the XZ plane)
        /// </summary>
        public const string PLAYER_MOVE = "player_move";
        /// <summary>
        /// マップ上を移動するモード（カメラ移動？
        /// Map Move Mode
        /// </summary>
        public const string MAP_MOVE = "map_move";
        /// <summary>
        /// クリックすると自動移動するモード？
        /// Auto Move Mode
        /// </summary>
        public const string AUTO_MOVE = "auto_move";
        /// <summary>
        /// 移動を行わないモード
        /// No Move Mode
        /// </summary>
        public const string NO_MOVE = "no_move";
        /// <summary>
        /// マウスを2D空間に貼る
        /// WorldItem Putting Mode.
        /// </summary>
        public const string PUT_WORLD_ITEM = "put_world_item";
        /// <summary>
        /// マウスを3D空間に貼る
        /// WorldItem Editing Mode
        /// </summary>
        public const string EDIT_WORLD_ITEM = "edit_world_item";
    }
}
