/*
 * Connects a Unity client to a Socket.IO server and converts between typed C# models and the JSON
 * strings the server exchanges. The client calls Connect once to build the socket and attach a
 * listener for each receive command. Incoming payloads are parsed with Json.NET and, in most
 * listeners, handed to the Unity main thread through the captured SynchronizationContext. There
 * they raise a public static Action field that scenes subscribe to. Outgoing requests fill a model
 * with the token and user id learned from the server's connect and login replies, serialize it,
 * and pass it to Emit. So the token and myUid fields tie the receive side to the send side, and
 * requests sent before those replies carry no token.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quobject.SocketIoClientDotNet.Client;
using Newtonsoft.Json;
using System.Threading;
using System.Collections.Immutable;

namespace TorraRex
{
    /// <summary>
    /// Singleton MonoBehaviour that owns the one Socket.IO connection. Commands are socket event
    /// names made of decimal strings. Most receive constants repeat a send constant plus 100:
    /// CMD_GET_WORLD_LST "12" pairs with CMD_PUT_WORLD_LST "112", and CMD_SEND_CHR_CMP_AVATAR "250"
    /// pairs with CMD_RECEIVE_CHR_CMP_AVATAR "350". The handlers are public static delegate fields,
    /// not events. Any script can therefore replace every subscriber by assigning with = instead of
    /// +=. They also outlive this component, so subscribers should remove themselves when they are
    /// destroyed.
    /// </summary>
    public class CommunicationManager : SingletonMonoBehaviour<CommunicationManager>
    {
        #region Command

        // Send用
        // ログイン(ユーザIDとパス)
        private const string CMD_LOGIN = "1";
        // ログイン(ワールドのログイン)
        private const string CMD_LOGIN_WORLD = "2";
        // ログインしていない場合用ログイン（それでも名前が欲しい）
        private const string CMD_LOGIN_GUEST = "4";
        //クライアントの最新バージョンを問い合わせする
        private const string CMD_GET_VER = "5";
        //ユーザ一覧を問い合わせする
        private const string CMD_GET_USER_LST = "11";
        //ワールド一覧を問い合わせする
        private const string CMD_GET_WORLD_LST = "12";
        //ワールド内ユーザ一覧を問い合わせする
        private const string CMD_GET_WORLD_USER_LST = "13";
        //メッセージ履歴を問い合わせする
        private const string CMD_GET_MSG_LST = "14";
        //アバター一覧を問い合わせする
        private const string CMD_GET_AVATAR_LST = "15";
        //アイテム一覧を問い合わせする
        private const string CMD_GET_ITEM_LST = "16";
        //ワールド内アイテム一覧を問い合わせする
        private const string CMD_GET_WORLD_ITEM_LST = "17";
        //自分用KeyValue保存
        private const string CMD_SAVE_KEY_VALUE = "21";
        //自分用KeyValue取得
        private const string CMD_GET_KEY_VALUE = "22";
        //自分用KeyValue削除
        private const string CMD_DELETE_KEY_VALUE = "23";
        //ワールド用KeyValue保存
        private const string CMD_SAVE_WORLD_KEY_VALUE = "24";
        //ワールド用KeyValue取得
        private const string CMD_GET_WORLD_KEY_VALUE = "25";
        //ワールド用KeyValue削除
        private const string CMD_DELETE_WORLD_KEY_VALUE = "26";
        //ワールドにテキストを送信する
        private const string CMD_SEND_TXT = "31";
        //ワールドにメッセージを送信する
        private const string CMD_SEND_MSG = "32";
        //ワールドにアニメーションを送信する
        private const string CMD_SEND_ANIME = "33";
        //ワールドに他ユーザにアバター交換を送信する
        private const string CMD_SEND_CHANGE_AVATAR = "34";
        //ワールドにキャラを合体させるアバター交換を送信する
        private const string CMD_SEND_CHR_CMP_AVATAR = "250";
        //ユーザ用KeyValueを保存する
        private const string CMD_SAVE_USER_KEY_VALUE = "51";
        //ユーザ用KeyValueを取得する
        private const string CMD_GET_USER_KEY_VALUE = "52";
        //ユーザ用KeyValueを削除する
        private const string CMD_DELETE_USER_KEY_VALUE = "53";
        //グローバルKeyValueを保存する
        private const string CMD_SAVE_GLOBAL_KEY_VALUE = "54";
        //グローバルKeyValueを取得する
        private const string CMD_GET_GLOBAL_KEY_VALUE = "55";
        //グローバルKeyValueを削除する
        private const string CMD_DELETE_GLOBAL_KEY_VALUE = "56";
        //ワールドアイテムを保存する
        private const string CMD_SAVE_WORLD_ITEM = "57";
        //ワールドアイテムを更新する（移動させる）
        private const string CMD_MOVE_WORLD_ITEM = "58";
        //ワールドアイテムを削除する
        private const string CMD_DELETE_WORLD_ITEM = "59";
        //ワールドにログアウトを要求する
        private const string CMD_LOGOUT_WORLD = "92";
        //アバター位置設定
        private const string CMD_SET_POSITION = "201";
        //アバター回転設定
        private const string CMD_SET_ROTATION = "202";
        //アバタｰ大きさ設定
        private const string CMD_SET_SCALE = "203";
        //アバター位置取得
        private const string CMD_GET_POSITION = "204";
        //アバター回転取得
        private const string CMD_GET_ROTATION = "205";
        //アバタｰ大きさ取得
        private const string CMD_GET_SCALE = "206";
        //アバター位置保存
        private const string CMD_SAVE_POSITION = "207";
        //アバター回転保存
        private const string CMD_SAVE_ROTATION = "208";
        //アバタｰ大きさ保存
        private const string CMD_SAVE_SCALE = "209";
        // お気に入り保存する
        private const string CMD_SAVE_FAVORITE = "210";
        // お気に入り取得する
        private const string CMD_GET_FAVORITE_LST = "211";
        // お気に入り削除する
        private const string CMD_DELETE_FAVORITE = "212";

        //切手記録
        private const string CMD_SAVE_BC_CERT = "221";
        //バスポート記録
        private const string CMD_GET_BC_CERT_LST = "222";
        //バスポート削除
        private const string CMD_DELETE_BC_CERT = "223";
        //バスポートを見る
        private const string CMD_GET_BC_DATA = "224";
        //自分のプロフィールを見る
        private const string CMD_GET_PF_DATA = "225";
        // 接続URLを通知する
        private const string CMD_GET_WCALL_URL = "230";
        // ウェブコール接続しない
        private const string CMD_SEND_WCALL_CANCEL = "233";
        
        // Recieve用
        //サーバからのメッセージ
        private const string CMD_CONNECTED = "100";
        //ログインされたときのメッセージ
        private const string CMD_LOGINED = "101";
        //ワールドにログインされたときのメッセージ
        private const string CMD_WORLD_LOGINED = "102";
        //ワールドにログインなしにアクセスしてきた人が入退場したときのメッセージ  
        private const string CMD_WORLD_IN_OUT = "103";
        //クライアントのバージョンを送る
        private const string CMD_PUT_VER = "105";
        //ユーザ一覧を送る
        private const string CMD_PUT_USER_LST = "111";
        //ワールド一覧を送る
        private const string CMD_PUT_WORLD_LST = "112";
        //ワールド内ユーザ一覧を送る
        private const string CMD_PUT_WORLD_USER_LST = "113";
        //メッセージ履歴を送る
        private const string CMD_PUT_MSG_LST = "114";
        //アバター一覧を送る
        private const string CMD_PUT_AVATAR_LST = "115";
        //アイテム一覧を送る
        private const string CMD_PUT_ITEM_LST = "116";
        //ワールド内アイテム一覧を送る
        private const string CMD_PUT_WORLD_ITEM_LST = "117";
        //自分用KeyValueを送る
        private const string CMD_PUT_KEY_VALUE = "122";
        //ワールド用KeyValueを送る
        private const string CMD_PUT_WORLD_KEY_VALUE = "125";
        //テキストを受け取る
        private const string CMD_RECEIVE_TXT = "131";
        //メッセージを受け取る
        private const string CMD_RECEIVE_MSG = "132";
        //アニメーションを受け取る
        private const string CMD_RECEIVE_ANIME = "133";
        //アバター交換を受け取る
        private const string CMD_RECEIVE_CHANGE_AVATAR = "134";
        //キャラを合体させるアバター交換を受け取る
        private const string CMD_RECEIVE_CHR_CMP_AVATAR = "350";
        //ユーザ用KeyValueを送る
        private const string CMD_SAVED_USER_KEY_VALUE = "151";
        /// <summary>
        /// Receive command whose listener deserializes a PutUserKeyValueStatusModel and passes its
        /// list to OnRecieveUserKeyValueEventHandler on the main thread.
        /// </summary>
        private const string CMD_PUT_USER_KEY_VALUE = "152";
        //ユーザ用KeyValueの削除が完了した
        private const string CMD_DELETED_USER_KEY_VALUE = "153";
        //グローバルKeyValueの保存が完了した
        private const string CMD_SAVED_GLOBAL_KEY_VALUE = "154";
        //グローバルKeyValueを送る
        private const string CMD_PUT_GLOBAL_KEY_VALUE = "155";
        //グローバルKeyValueの削除が完了した
        private const string CMD_DELETED_GLOBAL_KEY_VALUE = "156";
        //ワールドアイテムの保存が完了した
        private const string CMD_SAVED_WORLD_ITEM = "157";
        //ワールドアイテムの移動が完了した
        private const string CMD_MOVED_WORLD_ITEM = "158";
        //ワールドアイテムの削除が完了した
        private const string CMD_DELETED_WORLD_ITEM = "159";
        // ワールドからログアウトした
        private const string CMD_LOGOUTED_WORLD = "192";
        //アバター位置の更新を受け取る
        private const string CMD_CHANGE_POSITION = "301";
        //アバター回転の更新を受け取る
        private const string CMD_CHANGE_ROTATION = "302";
        //アバタｰ大きさの更新を受け取る
        private const string CMD_CHANGE_SCALE = "303";
        //アバター位置を受け取る
        private const string CMD_PUT_POSITION = "304"; 
        //アバター回転を受け取る
        private const string CMD_PUT_ROTATION = "305";
        //アバタｰ大きさを受け取る
        private const string CMD_PUT_SCALE = "306";
        // リストの受取り
        private const string CMD_PUT_FAVORITE_LST = "311";
        //BCORTの保存結果を受け取る
        private const string CMD_REPLY_BC_CERT = "321";
        //BCORTリストを受け取る
        private const string CMD_PUT_BC_CERT_LST = "322";
        //BCORTリストを受け取る
        private const string CMD_PUT_BC_DATA = "324";
        //自分のプロフィールを受け取る
        private const string CMD_PUT_PF_DATA = "325";
        //ウェブコールのＵＲＬを受け取る
        private const string CMD_PUT_WCALL_URL = "330";
        //ウェブコール要求を受け取る
        private const string CMD_REQ_WCALL_URL = "331";
        // 自分のウェブコール状態を送る
        private const string CMD_PUT_AVAILABLE = "333";

        // エラーメッセージ(ログイン認証失敗)
        private const string CMD_ERR_LOGIN = "998";
        // メッセージ
        private const string CMD_INFO = "999";
        #endregion
        // エラーメッセージ受信ハンドラ
        public static Action<ErrorLoginStatusModel> OnErrorLoginEventHandler;
        // メッセージ受信ハンドラ
        public static Action<CommandInfoStatusModel> OnCommandInfoEventHandler;
        // 接続通知受信ハンドラ
        public static Action OnConnectCompleteEventHandler;
        // ログイン通知受信ハンドラ(ユーザID)
        public static Action<int> OnLoginCompleteEventHandler;
        // ワールドログイン通知受信ハンドラ
        public static Action OnWorldLoginedEventHandler; 
        // ワールド内のユーザ情報追加ハンドラ
        public static Action<WorldInOutStatusModel> OnAddWorldUserInfoEventHandler;
        // ワールド内のユーザ情報削除ハンドラ
        public static Action<WorldInOutStatusModel> OnRemoveWorldUserInfoEventHandler;
        // アプリバージョン受信ハンドラ
        public static Action<PutVersionStatusModel> OnRecieveVersionEventHandler;
        // ユーザ一覧受信ハンドラ
        public static Action<UserListStatusModel> OnCompleteGetUserInfoEventHandler;
        // ワールド一覧受信ハンドラ
        public static Action<WorldListStatusModel> OnCompleteGetWorldListEventHandler;
        // ワールド内ユーザ一覧い受信ハンドラ
        public static Action<WorldUserListStatusModel> OnCompleteGetWorldUserListEventHandler;
        //メッセージ履歴受信
        public static Action<MessageListStatusModel> OnRecieveChatHistoryEventHandler;
        //アバター一覧受信
        public static Action<List<AvatarModelInfo>> OnRecieveAvatarListEventHandler;
        //アイテム一覧受信
        public static Action<PutItemListStatusModel> OnRecieveItemListEventHandler;
        // 削除ワールドアイテム受信
        public static Action<DeletedWorldItemStatusModel> OnDeletedWorldItemEventHandler;
        //ワールド内アイテム一覧受信
        public static Action<WorldItem[]> OnRecieveWorldItemListEventHandler;
        //自分用KeyValue受信
        public static Action<List<MyKeyValue>[]> OnRecieveKeyValueEventHandler;
        //ワールド用KeyValue受信
        public static Action<List<WorldKeyValue>[]> OnRecieveWorldKeyValueEventHandler;
        //テキスト受信
        public static Action<string> OnRecieveTextEventHandler;
        /// メッセージ受信通知  
        public static Action<string, string, string> OnAddChatMessageEventHandler;
        //アニメーション受信
        public static Action<int, string> OnPlayAnimationEventHandler;
        //アバター交換受信
        public static Action<int, string> OnChangeOtherAvatarEventHandler;
        //ユーザ用KeyValue受信
        public static Action<List<UserKeyValue>[]> OnRecieveUserKeyValueEventHandler;

        // 削除ユーザKeyValue受信ハンドラ
        public static Action<DeletedUserKeyValueStatusModel> OnRecieveDeletedUserKeyValueEventHandler;
        //グローバルKeyValueの保存が完了したイベント
        public static Action<SavedGlobalKeyValueStatusModel> OnRecieveSavedGlobalKeyValueEventHandler;
        //グローバルKeyValue受信
        public static Action<List<GlobalKeyValue>[]> OnRecieveGlobalKeyValueEventHandler;
        // 削除グローバルKeyValue受信ハンドラ
        public static Action<DeletedGlobalKeyValueStatusModel> OnDeletedGlobalKeyValueEventHandler;
        // 保存ワールドアイテム受信ハンドラ
        public static Action<SavedWorldItemStatusModel> OnSavedWorldItemEventHandler;
        // 移動ワールドアイテム受信ハンドラ
        public static Action<MovedWorldItemStatusModel> OnMovedWorldItemEventHandler;
        // ワールドからログアウト通知受信ハンドラ
        public static Action OnLogoutWorldServerEventHandler;

        //アバター位置変更
        public static Action<int, float, float, float> OnChangeAvatarPositionEventHandler;
        //アバター回転変更
        public static Action<int, float, float, float> OnChangeAvatarRotationEventHandler;
        //アバター大きさ変更
        public static Action<int, float, float, float> OnChangeAvatarScaleEventHandler;
        // お気に入り受信
        public static Action<List<SWFavorite>> OnGetFavoriteListEventHandler;
        //切手記録の保存結果を受け取る
        public static Action<ReplyBcCretStatusModel> OnReplyBcCretEventHandler;
        //切手記録の一覧を受け取る
        public static Action<List<BcCrestInfo>> OnPutBcCretListEventHandler;
        //バスポートリストを受け取る
        public static Action<PutBcDataStatusModel> OnPutBcDataEventHandler;
        //自分のプロフィールを受け取る
        public static Action<PutPfDataStatusModel> OnPutPfDataEventHandler;
        //接続を確立するURLが通知される
        public static Action<PutWebCallURLStatusModel> OnPutWebCallURLEventHandler;
        //ウェブコール要求が通知される
        public static Action<RequestWebCallURLStatusModel> OnRequestWebCallURLEventHandler;
        
        // ソケット未接続
        public static Action OnSocketConnectErrorEventHandler;
        // ソケット切断
        public static Action OnSocketDisconnectEventHandler;

        // ウェブコールを設定する
        public static Action<PutAvailableStatusModel> OnPutAvailableEventHandler;
        // 合体アバター情報を受け取る
        public static Action<RecieveCharCmpAvatarStatusModel> OnRecieveCharCmpAvatarEventHandler;

        // 初期化完了
        private bool isInitComplete = false;
        //ソケットの通信状態
        private bool socketConnectionStatus = false;

        //ソケット
        protected Socket socket;
      
        //ユーザトークン
        private string token;
        //ユーザID
        private int myUid;

        //クライアントバージョン
        private int version;


        //サーバに接続する
        public void Connect()
        {
          // Builds a socket only when none exists, so a second Connect while one is alive does
          // nothing. After a drop or error the old socket stays assigned, so a new connection
          // needs Close first, which nulls the field, and then Connect.
          if (socket == null) {
            // Options are built fully before IO.Socket is called, because the library reads them
            // when it creates the socket.
            var options = new Quobject.SocketIoClientDotNet.Client.IO.Options();
            options.Timeout = 3000; // タイムアウトは3秒に設定
            // With automatic reconnection off, recovery after a disconnect is left to the caller
            // through Close and Connect. The reconnect listeners further down only log and clear
            // the status flag.
            options.Reconnection = false;
            // False means the server's TLS certificate is checked as usual when the URL uses
            // https.
            options.IgnoreServerCertificateValidation = false;
            // The socket connects once every handler below is attached (see the end of the try block).
            options.AutoConnect = false;
            // ForceNew asks the library for a fresh manager instead of reusing a cached one for
            // the same URL. Without it, a Connect after Close could pick up the earlier
            // connection's state.
            options.ForceNew = true;

            // WebSocket is listed first and Polling second.
            options.Transports = ImmutableList.Create<string>(Quobject.EngineIoClientDotNet.Client.Transports.WebSocket.NAME, Quobject.EngineIoClientDotNet.Client.Transports.Polling.NAME);
            options.Transports = options.Transports ?? ImmutableList<string>.Empty.Add(Quobject.EngineIoClientDotNet.Client.Transports.Polling.NAME).Add(Quobject.EngineIoClientDotNet.Client.Transports.WebSocket.NAME);

            // Everything that can fail while building the socket sits inside this try, so a bad
            // URL leaves socket null rather than half-configured.
            try {
              // Captured on the thread that calls Connect. Every posted lambda later runs on that
              // context, so Connect must be called from the Unity main thread. Unity objects and
              // UI touched by subscribers can then be used safely, even though the socket library
              // raises its callbacks on its own threads.
              SynchronizationContext mainThreadContext = SynchronizationContext.Current;
              // The server address comes from the WORLD_SERVER_URL environment variable when it is
              // set, and from the fixed fallback URL otherwise. IO.Socket only creates the socket
              // here; it does not connect yet, because AutoConnect is off.
              socket = IO.Socket(Environment.GetEnvironmentVariable("WORLD_SERVER_URL") ?? "https://ws1.realm-server.example/", options);
              // The only place socketConnectionStatus becomes true. It raises no delegate; callers
              // learn of readiness through OnConnectCompleteEventHandler when the server's
              // CMD_CONNECTED message arrives.
              socket.On(Socket.EVENT_CONNECT, () => {
                Debug.Log("Socket.EVENT_CONNECT");
                socketConnectionStatus = true;
              });

              // Login failure reply. The payload is parsed on the socket thread, and only the
              // delegate call is moved to the main thread. modelData is captured by the lambda and
              // is passed on even if deserialization returned null.
              socket.On(CMD_ERR_LOGIN, (data) => {
                Debug.Log($"{nameof(CMD_ERR_LOGIN)}: " + data);
                var json = data.ToString();
                var modelData = JsonConvert.DeserializeObject<ErrorLoginStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnErrorLoginEventHandler != null) OnErrorLoginEventHandler(modelData);
                }, null);
              });
              // Generic informational reply from the server, raised as a CommandInfoStatusModel
              // with the same parse-then-post pattern as the login error.
              socket.On(CMD_INFO, (data) => {
                Debug.Log($"{nameof(CMD_INFO)}: " + data);
                var json = data.ToString();
                var modelData = JsonConvert.DeserializeObject<CommandInfoStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnCommandInfoEventHandler != null) OnCommandInfoEventHandler(modelData);
                }, null);
              });


              // First application message after the transport connects. It supplies the token and
              // user id that request methods copy into every model, so requests sent before it
              // arrives carry a null token and a user id of 0.
              socket.On(CMD_CONNECTED, (data) => {
                Debug.Log($"{nameof(CMD_CONNECTED)}");
                var json = data.ToString();
                var value = JsonConvert.DeserializeObject<ConnectedStatusModel>(json);
                // A JSON body of null deserializes to null. In that case token and myUid keep
                // their old values and no completion delegate fires.
                if (value != null) {
                  Debug.Log("Token: " + value.Token);
                  
                  // Written on the socket thread and read by request methods on the main thread. A
                  // later CMD_LOGINED reply overwrites both values.
                  token = value.Token;
                  myUid = value.Uid;

                  mainThreadContext.Post(state => {
                    if (OnConnectCompleteEventHandler != null) OnConnectCompleteEventHandler();
                  }, null);
                }
              });
              // ログイン通知受信
              socket.On(CMD_LOGINED, (data) => {
                // Login reply for Login or LoginGuest. It replaces the token and user id from
                // CMD_CONNECTED with the ones the server assigns to the logged-in account.
                Debug.Log($"{nameof(CMD_LOGINED)}: " + data);
                var json = data.ToString();
                var value = JsonConvert.DeserializeObject<UserLoginStatusModel>(json);

                // サーバの情報確認
                if (value != null) {
                  Debug.Log("Token: " + value.Token);
                  
                  token = value.Token;
                  myUid = value.Uid;
                  // Stored from the login reply. No method shown here reads it back.
                  version = value.Version;

                  // The lambda reads myUid when it runs on the main thread, not when it is posted.
                  // The uid passed to subscribers is the field's value at that moment. The data
                  // argument is passed as Post state but the lambda does not use it.
                  mainThreadContext.Post(state => {
                    if (OnLoginCompleteEventHandler != null) OnLoginCompleteEventHandler(myUid);
                  }, data);
                  Debug.Log("通信初期情報取得完了！");
                }
              });
              // ワールドログイン通知受信
              socket.On(CMD_WORLD_LOGINED, (data) => {
                // Carries no parsed payload. Subscribers only learn that the world login in
                // LoginWorld was accepted.
                Debug.Log($"{nameof(CMD_WORLD_LOGINED)}: " + data);
                mainThreadContext.Post(state => {
                  if (OnWorldLoginedEventHandler != null) OnWorldLoginedEventHandler();
                }, data);
              });
              

              // ワールド内入退場通知受信
              socket.On(CMD_WORLD_IN_OUT, (data) => {
                Debug.Log($"{nameof(CMD_WORLD_IN_OUT)}: " + data);
                var json = data.ToString();
                // Json.NET settings for reading. NullValueHandling.Ignore keeps a model's default
                // when a JSON property is null. MissingMemberHandling.Ignore lets unknown
                // properties pass without an exception. DateTimeZoneHandling.Local converts parsed
                // dates to local time. DateFormatHandling and Formatting only affect writing JSON,
                // so they do nothing during this deserialization. The same block is repeated in
                // the list listeners below.
                var settings = new JsonSerializerSettings {
                  NullValueHandling = NullValueHandling.Ignore,
                  MissingMemberHandling = MissingMemberHandling.Ignore,
                  DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                  Formatting = Formatting.Indented,
                  DateTimeZoneHandling = DateTimeZoneHandling.Local,
                };
                
                var modelData = JsonConvert.DeserializeObject<WorldInOutStatusModel>(json,settings);
                // ログインしてきた人以外（自分以外に通知するため）
                if (modelData != null && myUid != modelData.Uid) {
                  // Only reached when the entry is for another user, because the enclosing
                  // condition drops messages whose Uid equals myUid. For example, with myUid 7, a
                  // message with Uid 7 is ignored. A message with Uid 9 and IsExist true goes to
                  // OnAddWorldUserInfoEventHandler. Uid 9 with IsExist false goes to
                  // OnRemoveWorldUserInfoEventHandler.
                  mainThreadContext.Post(state => {
                    // フラグを使い入室退室イベントを呼び出す。
                    if (modelData.IsExist) {
                      if (OnAddWorldUserInfoEventHandler != null) {
                        OnAddWorldUserInfoEventHandler(modelData); 
                      }
                    } else {
                      if (OnRemoveWorldUserInfoEventHandler != null) {
                        OnRemoveWorldUserInfoEventHandler(modelData); 
                      }
                    }
                    
                  }, data);
                }
              });
              // アプリケーションバージョン通知受信（サーバから通知の要求送信リザルト）
              socket.On(CMD_PUT_VER, (data) => {
                // Reply to GetAppVersion, posted to the main thread only when the body parses to a
                // non-null model.
                Debug.Log($"{nameof(CMD_PUT_VER)}: " + data);
                var json = data.ToString();
                var modelData = JsonConvert.DeserializeObject<PutVersionStatusModel>(json);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnRecieveVersionEventHandler != null) OnRecieveVersionEventHandler(modelData);
                  }, data);
                }
              });
              // ユーザ一覧取得通知受信
              socket.On(CMD_PUT_USER_LST, (data) => {
                // Reply to GetUserList. The whole UserListStatusModel is passed on, not only its
                // list.
                Debug.Log($"{nameof(CMD_PUT_USER_LST)}: " + data);
                var json = data.ToString();
                var modelData = JsonConvert.DeserializeObject<UserListStatusModel>(json);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnCompleteGetUserInfoEventHandler != null) OnCompleteGetUserInfoEventHandler(modelData);
                  }, data);
                }
              });
              // ワールド一覧取得通知受信
              socket.On(CMD_PUT_WORLD_LST, (data) => {
                Debug.Log($"{nameof(CMD_PUT_WORLD_LST)}: " + data);
                var json = data.ToString();
                
                // World list dates go through the local-time conversion set here, so subscribers
                // see them in the device's time zone.
                var settings = new JsonSerializerSettings {
                  NullValueHandling = NullValueHandling.Ignore,
                  MissingMemberHandling = MissingMemberHandling.Ignore,
                  DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                  Formatting = Formatting.Indented,
                  DateTimeZoneHandling = DateTimeZoneHandling.Local,
                };
                
                var modelData = JsonConvert.DeserializeObject<WorldListStatusModel>(json, settings);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnCompleteGetWorldListEventHandler != null) OnCompleteGetWorldListEventHandler(modelData);
                  }, data);
                }
              });
              // ワールド内ユーザ一覧取得通知受信
              socket.On(CMD_PUT_WORLD_USER_LST, (data) => {
                // Reply to GetWorldUserList for the world whose id was sent, parsed with the same
                // tolerant reading settings.
                Debug.Log($"{nameof(CMD_PUT_WORLD_USER_LST)}: " + data);
                var json = data.ToString();
                var settings = new JsonSerializerSettings {
                  NullValueHandling = NullValueHandling.Ignore,
                  MissingMemberHandling = MissingMemberHandling.Ignore,
                  DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                  Formatting = Formatting.Indented,
                  DateTimeZoneHandling = DateTimeZoneHandling.Local,
                };
                
                var modelData = JsonConvert.DeserializeObject<WorldUserListStatusModel>(json, settings);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnCompleteGetWorldUserListEventHandler != null) OnCompleteGetWorldUserListEventHandler(modelData);
                  }, data);
                }
              });

              // チャットヒストリー通知受信
              socket.On(CMD_PUT_MSG_LST, (data) => {
                // Reply to GetMessageList. It holds whichever page the request asked for.
                Debug.Log($"{nameof(CMD_PUT_MSG_LST)}: " + data);
                var json = data.ToString();
                var modelData = JsonConvert.DeserializeObject<MessageListStatusModel>(json);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnRecieveChatHistoryEventHandler != null) OnRecieveChatHistoryEventHandler(modelData);
                  }, data);
                }
              });
              // アバター一覧通知受信
              socket.On(CMD_PUT_AVATAR_LST, (data) => {
                Debug.Log($"{nameof(CMD_PUT_AVATAR_LST)}: " + data);
                var json = data.ToString();
                var settings = new JsonSerializerSettings {
                  NullValueHandling = NullValueHandling.Ignore,
                  MissingMemberHandling = MissingMemberHandling.Ignore,
                  DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                  Formatting = Formatting.Indented,
                  DateTimeZoneHandling = DateTimeZoneHandling.Local,
                };
                
                // Parsed as PutAvatarListStatusModel, but subscribers receive only its list field
                // as List<AvatarModelInfo>.
                var modelData = JsonConvert.DeserializeObject<PutAvatarListStatusModel>(json, settings);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnRecieveAvatarListEventHandler != null) OnRecieveAvatarListEventHandler(modelData.list);
                  }, data);
                }
              });
              // アイテム一覧通知受信
              socket.On(CMD_PUT_ITEM_LST, (data) => {
                Debug.Log($"{nameof(CMD_PUT_ITEM_LST)}: " + data);
                var json = data.ToString();
                var settings = new JsonSerializerSettings {
                  NullValueHandling = NullValueHandling.Ignore,
                  MissingMemberHandling = MissingMemberHandling.Ignore,
                  DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                  Formatting = Formatting.Indented,
                  DateTimeZoneHandling = DateTimeZoneHandling.Local,
                };
                
                // Reply to GetItemList, passed on as the whole model rather than just its list.
                var modelData = JsonConvert.DeserializeObject<PutItemListStatusModel>(json, settings);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnRecieveItemListEventHandler != null) OnRecieveItemListEventHandler(modelData);
                  }, data);
                }
              });
              // ワールド内アイテム一覧通知受信
              socket.On(CMD_PUT_WORLD_ITEM_LST, (data) => {
                Debug.Log($"{nameof(CMD_PUT_WORLD_ITEM_LST)}: " + data);
                var json = data.ToString();
                var settings = new JsonSerializerSettings {
                  NullValueHandling = NullValueHandling.Ignore,
                  MissingMemberHandling = MissingMemberHandling.Ignore,
                  DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                  Formatting = Formatting.Indented,
                  DateTimeZoneHandling = DateTimeZoneHandling.Local,
                };
                
                // Subscribers receive modelData.list, a WorldItem array, not the wrapper model.
                var modelData = JsonConvert.DeserializeObject<PutWorldItemListStatusModel>(json, settings);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnRecieveWorldItemListEventHandler != null) OnRecieveWorldItemListEventHandler(modelData.list);
                  }, data);
                }
              });
              // アバター交換通知受信
              socket.On(CMD_RECEIVE_CHANGE_AVATAR, (data) => {
                Debug.Log($"{nameof(CMD_RECEIVE_CHANGE_AVATAR)}: " + data);
                var json = data.ToString();
                // The model is split into two arguments: from_uid is the user who changed avatar,
                // and aid is the avatar id sent with SendChangeAvatar.
                var modelData = JsonConvert.DeserializeObject<RecieveChangeAvatarListStatusModel>(json);
                if (modelData != null) {
                  mainThreadContext.Post(state => {
                    if (OnChangeOtherAvatarEventHandler != null) OnChangeOtherAvatarEventHandler(modelData.from_uid, modelData.aid);
                  }, data);
                }
              });
              
              // 自分用KeyValue通知受信
              socket.On(CMD_PUT_KEY_VALUE, (data) => {
                 // The delegate is called directly inside the socket callback rather than through
                 // mainThreadContext.Post. Subscribers therefore run on whatever thread the
                 // library uses for this event.
                 Debug.Log($"{nameof(CMD_PUT_KEY_VALUE)}: " + data);
                 var json = data.ToString();
                 var modelData = JsonConvert.DeserializeObject<PutKeyValueStatusModel>(json);
                 if (modelData != null) {
                   if (OnRecieveKeyValueEventHandler != null) OnRecieveKeyValueEventHandler(modelData.list);
                 }
              });

              // ワールド用KeyValue通知受信
              socket.On(CMD_PUT_WORLD_KEY_VALUE, (data) => {
                Debug.Log($"{nameof(CMD_PUT_WORLD_KEY_VALUE)}: " + data);
                var json = data.ToString();
                // The delegate is called directly in the socket callback, like the personal
                // key-value reply, with no post to the main thread.
                var modelData = JsonConvert.DeserializeObject<PutWorldKeyValueStatusModel>(json);
                if (modelData != null) {
                  if (OnRecieveWorldKeyValueEventHandler != null) OnRecieveWorldKeyValueEventHandler(modelData.list);
                }
              });
              // テキスト受信
              socket.On(CMD_RECEIVE_TXT, (data) => {
                Debug.Log($"{nameof(CMD_RECEIVE_TXT)}: " + data);
                var json = data.ToString();
                // The delegate is called directly in the socket callback and receives only the
                // Data string of the parsed model.
                var modelData = JsonConvert.DeserializeObject<RecieveTxtStatusModel>(json);
                if (modelData != null) {
                  if (OnRecieveTextEventHandler != null) OnRecieveTextEventHandler(modelData.Data);
                }
              });
              // メッセージ受信
              socket.On(CMD_RECEIVE_MSG, (data) => {
                Debug.Log($"{nameof(CMD_RECEIVE_MSG)}: " + data);
                var json = data.ToString();
                // This listener has no null check on modelData before the post. The three strings
                // passed on are user name, message text and Ctime, in that order.
                var modelData = JsonConvert.DeserializeObject<RecieveMsgStatusModel>(json);

                mainThreadContext.Post(state => {
                  if (OnAddChatMessageEventHandler != null) OnAddChatMessageEventHandler(modelData.UserName, modelData.Message, modelData.Ctime);
                }, data);
              });
              // アニメーション受信
              socket.On(CMD_RECEIVE_ANIME, (data) => {
                Debug.Log($"{nameof(CMD_RECEIVE_ANIME)}: " + data);
                var json = data.ToString();
                // FromUid and text are passed as the (int, string) pair that
                // OnPlayAnimationEventHandler expects. text holds the name sent by SendAnime.
                var modelData = JsonConvert.DeserializeObject<RecieveAnimeStatusModel>(json);

                mainThreadContext.Post(state => {
                  if (OnPlayAnimationEventHandler != null) OnPlayAnimationEventHandler(modelData.FromUid, modelData.text);
                }, data);
              });

              // Save acknowledgements for user key-values are only logged. No delegate is raised.
              socket.On(CMD_SAVED_USER_KEY_VALUE, (data) => {
                  Debug.Log($"{nameof(CMD_SAVED_USER_KEY_VALUE)}: " + data);
              });

              // ユーザ用KeyValue通知受信
              socket.On(CMD_PUT_USER_KEY_VALUE, (data) => {
                Debug.Log($"{nameof(CMD_PUT_USER_KEY_VALUE)}: " + data);
                var json = data.ToString();
                // Subscribers receive only modelData.list, an array of lists of UserKeyValue.
                var modelData = JsonConvert.DeserializeObject<PutUserKeyValueStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnRecieveUserKeyValueEventHandler != null) OnRecieveUserKeyValueEventHandler(modelData.list);
                }, data);
              });
              // 削除ユーザKeyValue通知受信
              socket.On(CMD_DELETED_USER_KEY_VALUE, (data) => {
                Debug.Log($"{nameof(CMD_DELETED_USER_KEY_VALUE)}: " + data);
                var json = data.ToString();
                // The whole DeletedUserKeyValueStatusModel is handed to subscribers, so they see
                // whatever fields the server returns for the deletion.
                var modelData = JsonConvert.DeserializeObject<DeletedUserKeyValueStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnRecieveDeletedUserKeyValueEventHandler != null) OnRecieveDeletedUserKeyValueEventHandler(modelData);
                }, data);
              });

              //グローバルKeyValueの保存が完了した
              socket.On(CMD_SAVED_GLOBAL_KEY_VALUE, (data) => {
                // This log line is labelled with CMD_SAVED_USER_KEY_VALUE's name even though it
                // handles the save-completed reply for global key-values.
                Debug.Log($"{nameof(CMD_SAVED_USER_KEY_VALUE)}: " + data);
                var json = data.ToString();
                // Save acknowledgement for global key-values, raised on the main thread as a
                // SavedGlobalKeyValueStatusModel.
                var modelData = JsonConvert.DeserializeObject<SavedGlobalKeyValueStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnRecieveSavedGlobalKeyValueEventHandler != null) OnRecieveSavedGlobalKeyValueEventHandler(modelData);
                }, data);
              });
            
              // グローバルKeyValue通知受信
              socket.On(CMD_PUT_GLOBAL_KEY_VALUE, (data) => {
                Debug.Log($"{nameof(CMD_PUT_GLOBAL_KEY_VALUE)}: " + data);
                var json = data.ToString();
                // Like the user key-value reply, only the list is passed on, as an array of
                // List<GlobalKeyValue>.
                var modelData = JsonConvert.DeserializeObject<PutGlobalKeyValueStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnRecieveGlobalKeyValueEventHandler != null) OnRecieveGlobalKeyValueEventHandler(modelData.list);
                }, data);
              });
              // 削除グローバルKeyValue通知受信
              socket.On(CMD_DELETED_GLOBAL_KEY_VALUE, (data) => {
                Debug.Log($"{nameof(CMD_DELETED_GLOBAL_KEY_VALUE)}: " + data);
                var json = data.ToString();
                var modelData = JsonConvert.DeserializeObject<DeletedGlobalKeyValueStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnDeletedGlobalKeyValueEventHandler != null) OnDeletedGlobalKeyValueEventHandler(modelData);
                }, data);
              });
              // 保存ワールドアイテム通知受信
              socket.On(CMD_SAVED_WORLD_ITEM, (data) => {
                Debug.Log($"{nameof(CMD_SAVED_WORLD_ITEM)}: " + data);
                var json = data.ToString();
                // Acknowledgement for SaveWorldItem, raised on the main thread with the whole
                // model.
                var modelData = JsonConvert.DeserializeObject<SavedWorldItemStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnSavedWorldItemEventHandler != null) OnSavedWorldItemEventHandler(modelData);
                }, data);
              });
              // 移動ワールドアイテム通知受信
              socket.On(CMD_MOVED_WORLD_ITEM, (data) => {
                Debug.Log($"{nameof(CMD_MOVED_WORLD_ITEM)}: " + data);
                var json = data.ToString();
                // Acknowledgement for MoveWorldItem, raised on the main thread with the whole
                // model.
                var modelData = JsonConvert.DeserializeObject<MovedWorldItemStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnMovedWorldItemEventHandler != null) OnMovedWorldItemEventHandler(modelData);
                }, data);
              });
              // 削除ワールドアイテム通知受信
              socket.On(CMD_DELETED_WORLD_ITEM, (data) => {
                Debug.Log($"{nameof(CMD_DELETED_WORLD_ITEM)}: " + data);
                var json = data.ToString();
                // Acknowledgement for DeleteWorldItem, raised on the main thread with the whole
                // model.
                var modelData = JsonConvert.DeserializeObject<DeletedWorldItemStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnDeletedWorldItemEventHandler != null) OnDeletedWorldItemEventHandler(modelData);
                }, data);
              });
              // ワールドからログアウト通知受信
              socket.On(CMD_LOGOUTED_WORLD, (data) => {
                // Reply to LogoutWorld. It carries no parsed payload, only the notification.
                Debug.Log($"{nameof(CMD_LOGOUTED_WORLD)}: " + data);
                mainThreadContext.Post(state => {
                  if (OnLogoutWorldServerEventHandler != null) OnLogoutWorldServerEventHandler();
                }, data);
              });
              // アバター位置変更情報受信
              socket.On(CMD_CHANGE_POSITION, (data) => {
                Debug.Log($"{nameof(CMD_CHANGE_POSITION)}: " + data);
                var json = data.ToString();
                // Pushed position change from the server. It shares
                // OnChangeAvatarPositionEventHandler with the CMD_PUT_POSITION reply, so
                // subscribers cannot tell a pushed update from a requested one.
                var modelData = JsonConvert.DeserializeObject<ChangePositionStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnChangeAvatarPositionEventHandler != null) OnChangeAvatarPositionEventHandler(modelData.Uid, modelData.x, modelData.y, modelData.z);
                }, data);
              });
              // アバター回転変更情報受信
              socket.On(CMD_CHANGE_ROTATION, (data) => {
                Debug.Log($"{nameof(CMD_CHANGE_ROTATION)}: " + data);
                var json = data.ToString();
                // Pushed rotation change. It is routed to the same delegate as CMD_PUT_ROTATION.
                var modelData = JsonConvert.DeserializeObject<ChangeRotationStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnChangeAvatarRotationEventHandler != null) OnChangeAvatarRotationEventHandler(modelData.Uid, modelData.x, modelData.y, modelData.z);
                }, data);
              });
              // アバター大きさ変更情報受信
              socket.On(CMD_CHANGE_SCALE, (data) => {
                Debug.Log($"{nameof(CMD_CHANGE_SCALE)}: " + data);
                var json = data.ToString();
                // Pushed scale change. It is routed to the same delegate as CMD_PUT_SCALE.
                var modelData = JsonConvert.DeserializeObject<ChangeScaleStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnChangeAvatarScaleEventHandler != null) OnChangeAvatarScaleEventHandler(modelData.Uid, modelData.x, modelData.y, modelData.z);
                }, data);
              });
              // アバター位置受信
              socket.On(CMD_PUT_POSITION, (data) => {
                Debug.Log($"{nameof(CMD_PUT_POSITION)}: " + data);
                var json = data.ToString();
                // Reply to GetPosition. Uid and x, y, z are unpacked into the four arguments of
                // the shared position delegate.
                var modelData = JsonConvert.DeserializeObject<PutPositionStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnChangeAvatarPositionEventHandler != null) OnChangeAvatarPositionEventHandler(modelData.Uid, modelData.x, modelData.y, modelData.z);
                }, data);
              });
              // アバター回転受信
              socket.On(CMD_PUT_ROTATION, (data) => {
                Debug.Log($"{nameof(CMD_PUT_ROTATION)}: " + data);
                var json = data.ToString();
                // Reply to GetRotation, unpacked the same way into the shared rotation delegate.
                var modelData = JsonConvert.DeserializeObject<PutRotationStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnChangeAvatarRotationEventHandler != null) OnChangeAvatarRotationEventHandler(modelData.Uid, modelData.x, modelData.y, modelData.z);
                }, data);
              });
              // アバター大きさ受信
              socket.On(CMD_PUT_SCALE, (data) => {
                Debug.Log($"{nameof(CMD_PUT_SCALE)}: " + data);
                var json = data.ToString();
                // Reply to GetScale, unpacked the same way into the shared scale delegate.
                var modelData = JsonConvert.DeserializeObject<PutScaleStatusModel>(json);
                mainThreadContext.Post(state =>
                {
                  if (OnChangeAvatarScaleEventHandler != null) OnChangeAvatarScaleEventHandler(modelData.Uid, modelData.x, modelData.y, modelData.z);
                }, data);
              });
              // お気に入り一覧受信
              socket.On(CMD_PUT_FAVORITE_LST, (data) => {
                Debug.Log($"{nameof(CMD_PUT_FAVORITE_LST)}: " + data);
                var json = data.ToString();
                // Reply to GetFavoriteList. Subscribers receive only the List<SWFavorite> inside
                // the model.
                var modelData = JsonConvert.DeserializeObject<PutFavoriteListStatusModel>(json);

                mainThreadContext.Post(state =>
                {
                  if (OnGetFavoriteListEventHandler != null) OnGetFavoriteListEventHandler(modelData.list);
                }, data);
              });

              //切手記録の保存結果を受け取る
              socket.On(CMD_REPLY_BC_CERT, data =>
              {
                Debug.Log($"{nameof(CMD_REPLY_BC_CERT)}: " + data);
                var json = data.ToString();
                // Reply to SaveBcCERT, passed on whole.
                var modelData = JsonConvert.DeserializeObject<ReplyBcCretStatusModel>(json);

                mainThreadContext.Post(state =>
                {
                  if (OnReplyBcCretEventHandler != null) OnReplyBcCretEventHandler(modelData);
                }, data);
              });
            
              //切手帳データの一覧を受け取る
              socket.On(CMD_PUT_BC_CERT_LST, data =>
              {
                Debug.Log($"{nameof(CMD_PUT_BC_CERT_LST)}: " + data);
                var json = data.ToString();
                // Reply to GetBcCERTList. Only its list of BcCrestInfo reaches subscribers.
                var modelData = JsonConvert.DeserializeObject<PutBcCrestListStatusModel>(json);

                mainThreadContext.Post(state =>
                {
                  if (OnPutBcCretListEventHandler != null) OnPutBcCretListEventHandler(modelData.list);
                }, data);
              });
            
              //他ユーザのバスポートを受け取る
              socket.On(CMD_PUT_BC_DATA, data =>
              {
                Debug.Log($"{nameof(CMD_PUT_BC_DATA)}: " + data);
                var json = data.ToString();
                // Reply to GetBcData for the user id that was requested.
                var modelData = JsonConvert.DeserializeObject<PutBcDataStatusModel>(json);

                mainThreadContext.Post(state =>
                {
                  if (OnPutBcDataEventHandler != null) OnPutBcDataEventHandler(modelData);
                }, data);
              });

              //プロフィールを取得する
              socket.On(CMD_PUT_PF_DATA, data =>
              {
                Debug.Log($"{nameof(CMD_PUT_PF_DATA)}: " + data);
                var json = data.ToString();
                // Reply to GetPfData.
                var modelData = JsonConvert.DeserializeObject<PutPfDataStatusModel>(json);

                mainThreadContext.Post(state =>
                {
                  if (OnPutPfDataEventHandler != null) OnPutPfDataEventHandler(modelData);
                }, data);
              });
              //ウェブコールのURLを受け取る
              socket.On(CMD_PUT_WCALL_URL, (data) => {
                Debug.Log($"{nameof(CMD_PUT_WCALL_URL)}: " + data);
                var json = data.ToString();
                // Reply to GetWebCallURL, raised on the main thread with the whole model.
                var modelData = JsonConvert.DeserializeObject<PutWebCallURLStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnPutWebCallURLEventHandler != null) OnPutWebCallURLEventHandler(modelData);
                }, data);
              });
              //ウェブコール要求を受け取る
              socket.On(CMD_REQ_WCALL_URL, (data) => {
                Debug.Log($"{nameof(CMD_REQ_WCALL_URL)}: " + data);
                var json = data.ToString();
                // Request coming from another user rather than a reply to this client, raised
                // through OnRequestWebCallURLEventHandler.
                var modelData = JsonConvert.DeserializeObject<RequestWebCallURLStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnRequestWebCallURLEventHandler != null) OnRequestWebCallURLEventHandler(modelData);
                }, data);
              });
                
              //ウェブコールの状態を変更する
              socket.On(CMD_PUT_AVAILABLE, (data) => {
                Debug.Log($"{nameof(CMD_PUT_AVAILABLE)}: " + data);
                var json = data.ToString();
                // Web call availability pushed by the server, raised through
                // OnPutAvailableEventHandler.
                var modelData = JsonConvert.DeserializeObject<PutAvailableStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnPutAvailableEventHandler != null) OnPutAvailableEventHandler(modelData);
                }, data);
              });
                
              //合体アバターを受け取る
              socket.On(CMD_RECEIVE_CHR_CMP_AVATAR, (data) => {
                Debug.Log($"{nameof(CMD_RECEIVE_CHR_CMP_AVATAR)}: " + data);
                var json = data.ToString();
                // Reply to the combine-avatar command sent by SendChrCmpAvatar, passed on whole.
                var modelData = JsonConvert.DeserializeObject<RecieveCharCmpAvatarStatusModel>(json);
                mainThreadContext.Post(state => {
                  if (OnRecieveCharCmpAvatarEventHandler != null) OnRecieveCharCmpAvatarEventHandler(modelData);
                }, data);
              });
              
              // 接続エラー
              socket.On(Socket.EVENT_CONNECT_ERROR, data=> {
                // Raised when the transport cannot reach the server. The flag is cleared so that
                // isConnected and LogoutWorld see the failure, and subscribers are told on the
                // main thread.
                Debug.Log("SOCKET CONNECT ERROR: " + data.ToString());
                
                socketConnectionStatus = false;
                
                mainThreadContext.Post(state => {
                  if (OnSocketConnectErrorEventHandler != null) OnSocketConnectErrorEventHandler();
                }, null);
                
              });
              
              // Unlike a connect error, a timeout only clears the flag and logs. No delegate is
              // raised, so screens waiting on OnSocketConnectErrorEventHandler are not told of it.
              socket.On(Socket.EVENT_CONNECT_TIMEOUT, data=> {
                Debug.Log("SOCKET CONNECT TIMEOUT: " + data.ToString());
                
                socketConnectionStatus = false;
              });
              
              // ソケットの切断
              socket.On(Socket.EVENT_DISCONNECT, (data)=> {
                // Clears the connection flag and notifies subscribers on the main thread. The
                // socket field itself stays set, so request methods still pass their null check
                // and Connect will not rebuild until Close is called.
                Debug.Log("SOCKET DISCONNECT: " + data.ToString());
                
                socketConnectionStatus = false;
                
                mainThreadContext.Post(state => {
                  if (OnSocketDisconnectEventHandler != null) OnSocketDisconnectEventHandler();
                }, null);
              });

              // サーバーからエラーが通知されるとき
              socket.On(Socket.EVENT_ERROR, data => {
                // Only logs and clears the flag. No delegate is raised.
                Debug.Log("SOCKET ERROR: " + data.ToString());
                socketConnectionStatus = false;
              });

              // サーバーからメッセージが通知されるとき
              socket.On(Socket.EVENT_MESSAGE, data => {
                // Plain socket message events are only logged.
                Debug.Log("SOCKET MESSAGE: " + data.ToString());
              });

              // 再接続成功時
              socket.On(Socket.EVENT_RECONNECT, data => {
                // The reconnect listeners from here on clear the flag and log but raise nothing.
                // Even the successful reconnect sets the flag to false, so only EVENT_CONNECT
                // makes isConnected true again.
                Debug.Log("SOCKET RECONNECT: " + data.ToString());
                socketConnectionStatus = false;
              });

              // 再接続試行中
              socket.On(Socket.EVENT_RECONNECT_ATTEMPT, data => {
                Debug.Log("SOCKET RECONNECT ATTEMPT: " + data.ToString());
                socketConnectionStatus = false;
              });

              // 再接続時にエラー発生
              socket.On(Socket.EVENT_RECONNECT_ERROR, data => {
                Debug.Log("SOCKET RECONNECT ERROR: " + data.ToString());
                socketConnectionStatus = false;
              });

              // 再接続に失敗したとき
              socket.On(Socket.EVENT_RECONNECT_FAILED, data => {
                Debug.Log("SOCKET RECONNECT FAILED: " + data.ToString());
                socketConnectionStatus = false;
              });

              // 再接続を開始したとき
              socket.On(Socket.EVENT_RECONNECTING, data => {
                Debug.Log("SOCKET RECONNECTING: " + data.ToString());
                socketConnectionStatus = false;
              });

              // Starts the connection only after all listeners are attached. Events that arrive
              // right after connecting, such as CMD_CONNECTED, therefore already have a listener.
              socket.Connect();
            } catch (UriFormatException) {
              // When IO.Socket rejects the URL, the assignment to socket never happens and the
              // field stays null. Every request method then does nothing, and a later Connect
              // tries again.
              socketConnectionStatus = false;
            }
          }
        }

        // ログイン
        public void Login(string myMailAddress, string myPassword)
        {
          // Sends the account login. The result arrives asynchronously as CMD_LOGINED, or as
          // CMD_ERR_LOGIN on failure, not as a return value.
          Debug.Log("Login");
            if (socket != null) {
                UserLoginModel param = new UserLoginModel();
                param.Mail = myMailAddress;
                param.Password = myPassword;
                // CoName and Platform are fixed for every login, so the server always sees this
                // client as the Unity platform.
                param.CoName = "sherpa";
                param.Platform = SWPlatform.UNITY;
                
              // DefaultValueHandling.Ignore leaves out every property equal to its type's default,
              // such as null or 0. A null mail or password is therefore omitted rather than sent
              // as null.
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented , new JsonSerializerSettings
              {
                DefaultValueHandling=DefaultValueHandling.Ignore
              });
              Emit(CMD_LOGIN, json);
            }
        }

        // ワールドにログイン
        public void LoginWorld(int worldId)
        {
          // Joins a world using the token and uid from the last CMD_CONNECTED or CMD_LOGINED
          // reply. Success is reported as CMD_WORLD_LOGINED.
          Debug.Log("LoginWorld");
            if (socket != null) {
              LoginWorldModel param = new LoginWorldModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Wid = worldId;
              var setting = new JsonSerializerSettings
              {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              // The writing settings used by the request methods from here on share the same
              // effects. Formatting.Indented makes multi-line JSON, and NullValueHandling.Ignore
              // leaves out null properties such as a token not yet received. MissingMemberHandling
              // has no effect on serialization.
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_LOGIN_WORLD, json);
            }
        }
        
        // ログイン
        public void LoginGuest(int uid, string userName)
        {
          Debug.Log("LoginGuest");
          if (socket != null) {
            LoginGuestModel param = new LoginGuestModel();
            param.CoName = "sherpa";
            param.Platform = SWPlatform.UNITY;
            // -1 means no known user id, and it is sent as an empty string. Any other value
            // becomes its decimal text, for example 42 becomes "42". The empty string is not null,
            // so NullValueHandling.Ignore still writes it.
            if (uid == -1) {
              param.Uid = "";
            } else {
              param.Uid = uid.ToString();
            }
            param.UserName = userName;
            // No token is sent in guest login. The server answers on CMD_LOGINED, and the token
            // from that reply is then used for later requests.
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_LOGIN_GUEST, json);
          }
        }

        // アプリケーションのバージョン取得    
        public void GetAppVersion()
        {
          Debug.Log("GetAppVersion");
          if (socket != null) {
            // Sends only the token. The reply comes back on CMD_PUT_VER.
            GetVersionModel param = new GetVersionModel();
            param.Token = this.token;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_GET_VER, json);
          }
        }

        // ユーザ一覧取得
        public void GetUserList()
        {
            if (socket != null) {
              // Token and Uid are the identity pair that nearly every request below sends. Both
              // come from fields set by the connect and login listeners.
              UserListModel param = new UserListModel();
              param.Token = this.token;
              param.Uid = myUid;
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_USER_LST, json);
            }
        }

        // ワールド一覧取得
        public void GetWorldList()
        {
            if (socket != null) {
              // The reply arrives on CMD_PUT_WORLD_LST and is raised through
              // OnCompleteGetWorldListEventHandler.
              WorldListModel param = new WorldListModel();
              param.Token = this.token;
              param.Uid = myUid;
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_WORLD_LST, json);
            }
        }

        // ワールド内ユーザ一覧取得
        public void GetWorldUserList(int worldId) {
            if (socket != null) {
              // Wid selects the world whose users are listed. The reply arrives on
              // CMD_PUT_WORLD_USER_LST.
              WorldUserListModel param = new WorldUserListModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Wid = worldId;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_WORLD_USER_LST, json);
            }
        }
        
        // メッセージ履歴取得
        public void GetMessageList(int worldId, int page, int pageSize)
        {
          Debug.Log("GetMessageList");
            if (socket != null) {
              // page and pageSize are passed through unchanged, with no range check. Their
              // meaning, for example whether pages start at 0 or 1, is decided by the server.
              MessageListModel param = new MessageListModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.Page = page;
              param.PageSize = pageSize;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_MSG_LST, json);
            }
        }

        // アバタ一覧取得
        public void GetAvatarList() {
          Debug.Log("GetAvatarList");
            if (socket != null) {
              // The reply arrives on CMD_PUT_AVATAR_LST, and subscribers receive only the avatar
              // list.
              GetAvatarListModel param = new GetAvatarListModel();
              param.Token = this.token;
              param.Uid = myUid;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_AVATAR_LST, json);
            }
        }

        // アイテム一覧取得
        public void GetItemList() {
          Debug.Log("GetItemList");
            if (socket != null) {
              // The reply arrives on CMD_PUT_ITEM_LST.
              GetItemListModel param = new GetItemListModel();
              param.Token = this.token;
              param.Uid = myUid;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_ITEM_LST, json);
            }
        }

        //  ワールド内アイテム一覧取得
        public void GetWorldItemList(int worldId) {
          Debug.Log("GetWorldItemList");
            if (socket != null) {
              // The reply arrives on CMD_PUT_WORLD_ITEM_LST as a WorldItem array.
              GetWorldItemListModel param = new GetWorldItemListModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_WORLD_ITEM_LST, json);
            }
        }

        //  保存
        public void SaveKeyValue() {
          Debug.Log("SaveKeyValue");
            if (socket != null) {
              // Takes no arguments, so each call saves the same key and value set below.
              SaveKeyValueModel param = new SaveKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              // Key1 is written as a literal here and in GetKeyValue and DeleteKeyValue, so the
              // three methods act on the same personal entry.
              param.Key1 = "Test";
              param.Value = "OK";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SAVE_KEY_VALUE, json);
            }
        }

        //  取得
        public void GetKeyValue() {
          Debug.Log("GetKeyValue");
            if (socket != null) {
              GetKeyValueModel param = new GetKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Key1 = "Test";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_KEY_VALUE, json);
            }
        }

        //  削除
        public void DeleteKeyValue() {
          Debug.Log("DeleteKeyValue");
            if (socket != null) {
              DeleteKeyValueModel param = new DeleteKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Key1 = "Test";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_DELETE_KEY_VALUE, json);
            }
        }

        //  保存
        public void SaveWorldKeyValue(int worldId) {
          Debug.Log("SaveWorldKeyValue");
            if (socket != null) {
              // The world-scoped version also uses literal key and value strings. Only the world
              // id varies between calls.
              SaveWorldKeyValueModel param = new SaveWorldKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.Key1 = "WorldTest";
              param.Value = "World OK";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SAVE_WORLD_KEY_VALUE, json);
            }
        }

        //  取得
        public void GetWorldKeyValue(int worldId) {
          Debug.Log("GetWorldKeyValue");
            if (socket != null) {
              GetWorldKeyValueModel param = new GetWorldKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.Key1 = "WorldTest";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_WORLD_KEY_VALUE, json);
            }
        }

        //  削除するキー
        public void DeleteworldKeyValue(int worldId) {
          Debug.Log("DeleteWorldKeyValue");
            if (socket != null) {
              // The key "WorldTest" matches the one in SaveWorldKeyValue and GetWorldKeyValue.
              DeleteWorldKeyValueModel param = new DeleteWorldKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.Key1 = "WorldTest";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_DELETE_WORLD_KEY_VALUE, json);
            }
        }

        // テキスト送信
        public void SendTxt(int worldId, string message)
        {
          Debug.Log("SendText");
          if (socket != null) {
            // Sends free text to a world. The delivered text raises OnRecieveTextEventHandler on
            // receivers through CMD_RECEIVE_TXT.
            SendTxtModel param = new SendTxtModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.WorldId = worldId;
            param.Text = message;
            // ExceptMe is true here, as in SendAnime and SendChangeAvatar, while SendMsg and
            // SendChrCmpAvatar set it false.
            param.ExceptMe = true;
              
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SEND_TXT, json);
          }
        }
        
        // メッセージ送信
        public void SendMsg(int worldId, string message)
        {
          Debug.Log("SendMsg");
          if (socket != null) {
            SendMsgModel param = new SendMsgModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.WorldId = worldId;
            // CondUid is always 0 in this method, and ExceptMe is false. Delivered messages raise
            // OnAddChatMessageEventHandler through CMD_RECEIVE_MSG.
            param.CondUid = 0;
            param.Msg = message;
            param.ExceptMe = false;

            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SEND_MSG, json);
          }
        }

        // アニメーションの送信        
        public void SendAnime(int worldId, string name)
        {
          Debug.Log("SendAnime");
          if (socket != null) {
            SendAnimeModel param = new SendAnimeModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.WorldId = worldId;
            // The animation name travels in the Text field. On receipt it comes back as the text
            // argument of OnPlayAnimationEventHandler.
            param.Text = name;
            param.ExceptMe = true;

            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SEND_ANIME, json);
          }
        }

        // アバタ交換の送信        
        public void SendChangeAvatar(int worldId, string aid)
        {
          Debug.Log("SendChangeAvatar");
          if (socket != null) {
            SendChangeAvatarModel param = new SendChangeAvatarModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.WorldId = worldId;
            // The avatar id is a string here, and it arrives as the aid string in
            // OnChangeOtherAvatarEventHandler.
            param.Aid = aid;
            param.ExceptMe = true;

            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SEND_CHANGE_AVATAR, json);
          }
        }

        // ユーザ用KeyValueの保存
        public void SaveUserKeyValue() {
          Debug.Log("SaveUserKeyValue");
            if (socket != null) {
              SaveUserKeyValueModel param = new SaveUserKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              // CondUid is set to the caller's own uid, so the entry saved is the caller's user
              // key-value. Q is fixed at 0 and Key2 is an empty string, which is still written
              // because it is not null.
              param.CondUid = myUid;
              param.Q = 0;
              param.Key1 = "User Test";
              param.Key2 = "";
              param.Value = "User OK";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SAVE_USER_KEY_VALUE, json);
            }
        }

        // ユーザ用KeyValueの取得
        public void GetUserKeyValue() {
          Debug.Log("GetUserKeyValue");
            if (socket != null) {
              GetUserKeyValueModel param = new GetUserKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.CondUid = myUid;
              // The same Key1, Key2 and CondUid as SaveUserKeyValue, so this reads back that
              // entry.
              param.Key1 = "User Test";
              param.Key2 = "";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_USER_KEY_VALUE, json);
            }
        }

        // ユーザ用KeyValueの削除
        public void DeleteUserKeyValue() {
          Debug.Log("DeleteUserKeyValue");
            if (socket != null) {
              // No CondUid is set here, so the model's own default goes out unless it is null.
              DeleteUserKeyValueModel param = new DeleteUserKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Q = 0;
              param.Key1 = "User Test";
              param.Key2 = "";

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_DELETE_USER_KEY_VALUE, json);
            }
        }

        // グローバルKeyValueの保存
        public void SaveGlobalKeyValue() {
          Debug.Log("SaveGlobalKeyValue");
            if (socket != null) {
              // Global key-values use three keys. Key2 and Key3 are empty strings, and Q is 0.
              SaveGlobalKeyValueModel param = new SaveGlobalKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Q = 0;
              param.Key1 = "Global Test";
              param.Key2 = "";
              param.Key3 = "";
              param.Value = "Global OK";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SAVE_GLOBAL_KEY_VALUE, json);
            }
        }

        // グローバルKeyValueの取得
        public void GetGlobalKeyValue() {
          Debug.Log("GetGlobalKeyValue");
            if (socket != null) {
              GetGlobalKeyValueModel param = new GetGlobalKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Key1 = "Global Test";
              param.Key2 = "";
              param.Key3 = "";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_GLOBAL_KEY_VALUE, json);
            }
        }
        // グローバルKeyValueの削除
        public void DeleteGlobalKeyValue() {
          Debug.Log("DeleteGlobalKeyValue");
            if (socket != null) {
              DeleteGlobalKeyValueModel param = new DeleteGlobalKeyValueModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.Q = 0;
              param.Key1 = "Global Test";
              param.Key2 = "";
              param.Key3 = "";
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_DELETE_GLOBAL_KEY_VALUE, json);
            }
        }
        
        // ワールドアイテムの保存
        public void SaveWorldItem(int wid, int iid, float x, float y, float z, float rx, float ry, float rz) {
          Debug.Log("SaveWorldItem");
          if (socket != null) {
            // Saving a new world item uses the item id iid, while move and delete take wiid. Q is
            // fixed at 0 here. Position and rotation are sent as six separate floats, such as x
            // 1.5, y 0, z -2 and ry 90 for a quarter turn.
            SaveWorldItemModel param = new SaveWorldItemModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.Wid = wid;
            param.Iid = iid;
            param.Q = 0;
            param.X = x;
            param.Y = y;
            param.Z = z;
            param.Rx = rx;
            param.Ry = ry;
            param.Rz = rz;

            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SAVE_WORLD_ITEM, json);
          }
        }

        //ワールドアイテムの変更
        public void MoveWorldItem(int wid, int wiid, int q, float x, float y, float z, float rx, float ry, float rz) {
          Debug.Log("MoveWorldItem");
          if (socket != null) {
            // Unlike SaveWorldItem, the caller supplies wiid and q. The reply comes back on
            // CMD_MOVED_WORLD_ITEM.
            MoveWorldItemModel param = new MoveWorldItemModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.Wid = wid;
            param.Wiid = wiid;
            param.Q = q;
            param.X = x;
            param.Y = y;
            param.Z = z;
            param.Rx = rx;
            param.Ry = ry;
            param.Rz = rz;

            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_MOVE_WORLD_ITEM, json);
          }
        }

        //  ワールドアイテムの削除
        public void DeleteWorldItem(int wid, int wiid, int q) {
          Debug.Log("DeleteWorldItem");
          if (socket != null) {
            // Needs the same wiid and q pair as MoveWorldItem. The reply arrives on
            // CMD_DELETED_WORLD_ITEM.
            DeleteWorldItemModel param = new DeleteWorldItemModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.Wid = wid;
            param.Wiid = wiid;
            param.Q = q;

            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_DELETE_WORLD_ITEM, json);
          }
        }
        
        // ワールドからログアウトする
        public void LogoutWorld(int worldId)
        {
          Debug.Log("LogoutWorld");

            // The only request that also requires socketConnectionStatus. After a disconnect,
            // error or timeout has cleared the flag, the logout is silently not sent and
            // OnLogoutWorldServerEventHandler will not fire.
            if (socket != null && socketConnectionStatus) {
              LogoutWorldModel param = new LogoutWorldModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_LOGOUT_WORLD, json);
            }
        }

        //  アバター位置変更
        public void ChangePosition(int uid, int worldId, float x, float y, float z) {
          Debug.Log("ChangePosition");
            if (socket != null) {
              ChangePositionModel param = new ChangePositionModel();
              param.Token = this.token;
              // The request always carries myUid as Uid, so it changes the caller's own avatar.
              // Replies from the server come back through OnChangeAvatarPositionEventHandler.
              param.Uid = myUid;
              param.WorldId = worldId;
              param.x = x;
              param.y = y;
              param.z = z;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SET_POSITION, json);
            }
        }

        //  アバター回転変更
        public void ChangeRotation(int uid, int worldId, float x, float y, float z) {
          Debug.Log("ChangeRotation");
            if (socket != null) {
              // Same shape as ChangePosition. The x, y, z values are sent exactly as given, with
              // no unit conversion.
              ChangeRotationModel param = new ChangeRotationModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.x = x;
              param.y = y;
              param.z = z;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SET_ROTATION, json);
            }
        }
        //  アバター大きさ変更
        public void ChangeScale(int uid, int worldId, float x, float y, float z) {
          Debug.Log("ChangeScale");
            if (socket != null) {
              // Same shape as ChangePosition. For example, 1, 1, 1 sends the scale unchanged along
              // each axis.
              ChangeScaleModel param = new ChangeScaleModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.x = x;
              param.y = y;
              param.z = z;
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SET_SCALE, json);
            }
        }

        //  アバター位置取得
        public void GetPosition(int uid, int worldId, int condUid) {
          Debug.Log("GetPosition");
            if (socket != null) {
              // CondUid names the user whose position is asked for. The answer arrives on
              // CMD_PUT_POSITION and shares the delegate used for pushed changes.
              GetPositionModel param = new GetPositionModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.CondUid = condUid;
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_POSITION, json);
            }
         }

        //  アバター回転取得
        public void GetRotation(int uid, int worldId, int condUid) {
          Debug.Log("GetRotation");
          if (socket != null) {
            // Rotation counterpart of GetPosition, answered on CMD_PUT_ROTATION.
            GetRotationModel param = new GetRotationModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.WorldId = worldId;
            param.CondUid = condUid;
            
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);

            Emit(CMD_GET_ROTATION, json);
          }
        }
        //  アバター大きさ取得
        public void GetScale(int uid, int worldId, int condUid) {
          Debug.Log("GetScale");
            if (socket != null) {
              // Scale counterpart of GetPosition, answered on CMD_PUT_SCALE.
              GetScaleModel param = new GetScaleModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.CondUid = condUid;
              
              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_GET_SCALE, json);
            }
        }

        //  アバター位置保存
        public void SavePosition(int uid, int worldId, float x, float y, float z) {
          Debug.Log("SavePosition");
          if (socket != null) {
            // The Save variants send the same fields as the Change variants but use commands 207
            // to 209, so they are separate requests on the wire.
            SavePositionModel param = new SavePositionModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.WorldId = worldId;
            param.x = x;
            param.y = y;
            param.z = z;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SAVE_POSITION, json);
          }
        }

        //  アバター回転保存
        public void SaveRotation(int uid, int worldId, float x, float y, float z) {
          Debug.Log("SaveRotation");
            if (socket != null) {
              SaveRotationModel param = new SaveRotationModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.x = x;
              param.y = y;
              param.z = z;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SAVE_ROTATION, json);
            }
        }
        //  アバター大きさ保存
        public void SaveScale(int uid, int worldId, float x, float y, float z) {
          Debug.Log("SaveScale");
            if (socket != null) {
              SaveScaleModel param = new SaveScaleModel();
              param.Token = this.token;
              param.Uid = myUid;
              param.WorldId = worldId;
              param.x = x;
              param.y = y;
              param.z = z;

              var setting = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
              };
              string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
              Emit(CMD_SAVE_SCALE, json);
            }
        }

        //  お気に入り保存
        public void SaveFavorite(int worldId, string favoriteName, float x, float y, float z, float rx, float ry, float rz) {
          Debug.Log("SaveFavorite");
          if (socket != null) {
            // A favorite is identified by world id plus favoriteName, and DeleteFavorite uses the
            // same pair. It stores a position and rotation as six floats.
            SaveFavoriteModel param = new SaveFavoriteModel();
            param.Token = token;
            param.Uid = myUid;
            param.WorldId = worldId;
            param.FavoriteName = favoriteName;
            param.X = x;
            param.Y = y;
            param.Z = z;
            param.Rx = rx;
            param.Ry = ry;
            param.Rz = rz;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SAVE_FAVORITE, json);
          }
        }

        //  お気に入り取得
        public void GetFavoriteList(int worldId) {
          Debug.Log("GetFavoriteList");
          if (socket != null) {
            // The reply arrives on CMD_PUT_FAVORITE_LST as a List<SWFavorite>.
            GetFavoriteListModel param = new GetFavoriteListModel();
            param.Token = token;
            param.Uid = myUid;
            param.WorldId = worldId;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_GET_FAVORITE_LST, json);
          }
        }

        //  お気に入り削除
        public void DeleteFavorite(int worldId, string favoriteName) {
          Debug.Log("DeleteFavorite");
          if (socket != null) {
            // favoriteName must match the name used in SaveFavorite for the same world.
            DeleteFavoriteModel param = new DeleteFavoriteModel();
            param.Token = token;
            param.Uid = myUid;
            param.WorldId = worldId;
            param.FavoriteName = favoriteName;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_DELETE_FAVORITE, json);
          }
        }

        /// <summary>
        /// Sends a record about user toUid with the integer authed passed through unchanged. The
        /// result returns on CMD_REPLY_BC_CERT.
        /// </summary>
        public void SaveBcCERT(int toUid, int authed)
        {
          Debug.Log("SaveBcCERT");
          if (socket != null) {
            SaveBcCERTModel param = new SaveBcCERTModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.ToUid = toUid;
            param.Authed = authed;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SAVE_BC_CERT, json);
          }
        }

        //  切手記録一覧の取得
        public void GetBcCERTList()
        {
          Debug.Log("GetBcCERTList");
          if (socket != null) {
            // Asks for the caller's own list. It arrives on CMD_PUT_BC_CERT_LST.
            GetBcCERTListModel param = new GetBcCERTListModel();
            param.Token = this.token;
            param.Uid = myUid;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_GET_BC_CERT_LST, json);
          }
        }

        //  切手削除
        public void DeleteBcCERT(int to_uid) {
          Debug.Log("DeleteBcCERT");
          if (socket != null) {
            // to_uid picks which record of the caller's list is removed.
            DeleteBcCERTModel param = new DeleteBcCERTModel();
            param.Token = token;
            param.Uid = myUid;
            param.ToUid = to_uid;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_DELETE_BC_CERT, json);
          }
        }

        //  バスポートを見る
        public void GetBcData(int to_uid) {
          Debug.Log("GetBcData");
          if (socket != null) {
            // The reply arrives on CMD_PUT_BC_DATA for the user given by to_uid.
            GetBcDataModel param = new GetBcDataModel();
            param.Token = token;
            param.Uid = myUid;
            param.ToUid = to_uid;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_GET_BC_DATA, json);
          }
        }

        //  自分のプロフィールを見る
        public void GetPfData(int to_uid)
        {
          Debug.Log("GetPfData");
          if (socket != null) {
            // Sends to_uid as given, so the profile returned on CMD_PUT_PF_DATA is the one for
            // that id.
            GetPfDataModel param = new GetPfDataModel();
            param.Token = token;
            param.Uid = myUid;
            param.ToUid = to_uid;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_GET_PF_DATA, json);
          }
        }
        
        // 接続先を確立する
        public void GetWebCallURL(int to_uid) {
          Debug.Log("GetWebCallURL");
          if (socket != null) {
            // Asks the server for a web call URL to reach to_uid. The answer arrives on
            // CMD_PUT_WCALL_URL.
            GetWCallURLModel param = new GetWCallURLModel();
            param.Token = token;
            param.Uid = myUid;
            param.ToUid = to_uid;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_GET_WCALL_URL, json);
          }
        }

        // ウェブコール接続を無効にする
        public void SendWebCallCancel(int to_uid) {
          Debug.Log("SendWebCallCancel");
          if (socket != null) {
            // Tells the server that the call with to_uid will not be joined.
            SendWebCallCancelModel param = new SendWebCallCancelModel();
            param.Token = token;
            param.Uid = myUid;
            param.ToUid = to_uid;
            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SEND_WCALL_CANCEL, json);
          }
        }
        
        //  アバター合体の送信        
        public void SendChrCmpAvatar(int worldId, int cond)
        {
          Debug.Log("SendChrCmpAvatar");
          if (socket != null) {
            // cond is passed through as Cond unchanged. ExceptMe is false, so the sender is not
            // asked to be left out of delivery.
            SendChrCmpAvatarModel param = new SendChrCmpAvatarModel();
            param.Token = this.token;
            param.Uid = myUid;
            param.WorldId = worldId;
            param.Cond = cond;
            param.ExceptMe = false;

            var setting = new JsonSerializerSettings {
              NullValueHandling = NullValueHandling.Ignore,
              MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            string json = JsonConvert.SerializeObject(param, Newtonsoft.Json.Formatting.Indented, setting);
            Emit(CMD_SEND_CHR_CMP_AVATAR, json);
          }
        }

        /// <summary>
        /// Emit is public and uses socket with no null check. Calling it after Close throws. Only
        /// the command is logged, since payloads carry the token and, on login, the password.
        /// </summary>
        public void Emit(string command, string json)
        {
            // Logs only the command name.
            Debug.Log(command);
            // Sends the JSON as a single string argument, not as an object. The server receives
            // text it must parse itself, and every request method above goes through this one
            // call.
            socket.Emit(command, json);
        }

        // サーバとの接続を終了する
        public void Close() {
            // Calling Close more than once is harmless: the null check makes later calls do
            // nothing. Setting the field to null is what lets a following Connect build a new
            // socket.
            if (socket != null) {
                socket.Disconnect();
                // Every request method checks this field, so after Close they all do nothing until
                // Connect runs again. Emit has no such check.
                socket = null;
            }
        }

        /// <summary>
        /// Reflects only the flag written by the socket listeners. It is true after EVENT_CONNECT
        /// until an error, timeout, disconnect or reconnect listener clears it, and Close does not
        /// reset it itself.
        /// </summary>
        public bool isConnected {
            get { return this.socketConnectionStatus; }
        }
        
        #region Monobehaviar Methods
        private bool connectFirstTime = true;
        
        /// <summary>
        /// Disconnects when the component is destroyed. The static handler fields are not cleared
        /// and keep their subscribers.
        /// </summary>
        void OnDestroy()
        {
            Close();
        }

        /// <summary>
        /// Unity calls this before OnDestroy when the app quits, so Close runs here first and the
        /// later call from OnDestroy finds socket already null.
        /// </summary>
        void OnApplicationQuit()
        {
            Close();
        }
        
        #endregion
    }
}
