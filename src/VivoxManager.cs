/*
 * Drives Vivox voice chat for one user and one world channel at a time, and reports progress
 * through the static events. Start creates and initializes the client, and Update pumps it every
 * frame. LoginUser starts a login, and the LoggedIn state sets loginFlag. ConnectChannel then
 * needs that flag and joins a positional channel named after the world number. The Connected audio
 * state sets roominFlag, and from then on Update raises the 3D position event every 0.3 s. The
 * leave methods disconnect sessions from channelSessionList. A LoggedOut state reported while
 * still subscribed resets the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VivoxUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Rewired;

namespace TorraRex
{
    public class VivoxManager : SingletonMonoBehaviour<VivoxManager>
    {
        public static System.Action OnCompleteLoginVivoxEventHandler;     // ログインチャンネル接続完了時の通知用イベント
        public static System.Action OnCompleteJoinChannelEventHandler;    // ワールドチャンネル参加完了時の通知用イベント
        public static System.Action OnCompleteLeaveChannelEventHandler;   // ワールドチャンネル退室完了時の通知用イベント
        public static System.Action<int, bool> OnAfterValueUpdatedEventHandler;   // 音声検知の通知用イベント
        public static System.Action OnUpdate3DPositionEventHandler;       // 3D音声の位置更新を通知するイベント

        // VIVOXサーバー情報
        private string _tokenDomain = "vdx5.vivox.com";
        /// <summary>
        /// The issuer goes into every AccountId and ChannelId built here, and the key signs the
        /// login and connect tokens locally through GetLoginToken and GetConnectToken.
        /// </summary>
        private string _tokenIssuer = "YOUR_TOKEN_ISSUER";
        private string _tokenKey = "YOUR_TOKEN_KEY";
        /// <summary>
        /// Tokens are valid for 90 seconds after they are made, so each one is generated right
        /// before the Begin call that uses it.
        /// </summary>
        private TimeSpan _tokenExpiration = TimeSpan.FromSeconds(90);
        /// <summary>
        /// Stays null until Start runs, so LoginUser must not be called before then.
        /// </summary>
        private Uri _serverUri;

        // 音声チャットに必要な情報
        private AccountId accountId;
        private Client _client;       // クライアント
        private ILoginSession loginSession;     // ログインチャットチャンネルセッション

        /// <summary>
        /// Keyed by channel id; ConnectChannel sets the entry, so connecting to the same world id
        /// again, e.g. after a failed connect, replaces it.
        /// </summary>
        private Dictionary<ChannelId, IChannelSession> channelSessionList;  // ワールドチャンネルセッションのリスト
        /// <summary>
        /// Holds the id from the latest ConnectChannel. Update3DPosition and
        /// LeaveCurrentWorldChannel act on this channel only.
        /// </summary>
        private ChannelId worldChannelId;   // ワールドチャンネルのID

        // 状態フラグ
        private bool loginFlag;         // ログイン状態
        /// <summary>
        /// Becomes true only when the channel's audio state reaches Connected, and false again at
        /// Disconnecting. While it is true, ConnectChannel does nothing.
        /// </summary>
        private bool roominFlag;        // ワールドチャンネル入室済みフラグ
        /// <summary>
        /// Only ConnectChannel sets this, and it sets it to true.
        /// </summary>
        private bool channel3D;           // 3D音声の使用フラグ
        /// <summary>
        /// Starts at 0, so the first position tick fires on the first frame after joining, and
        /// the next ones 0.3 s after the one before.
        /// </summary>
        private float _nextPosUpdate;

        // Start is called before the first frame update
        void Start()
        {
            _serverUri = new Uri("https://vdx5.www.vivox.com/api2");

            // ConnectChannel and both leave methods index this dictionary, so they also assume
            // Start has run.
            channelSessionList = new Dictionary<ChannelId, IChannelSession>();

            VivoxConfig vivoxConfig = new VivoxConfig();
            _client = new Client();
            // The client is set up once here. OnLoggedOut uninitializes it and initializes it
            // again.
            _client.Initialize(vivoxConfig);
        }

        // Update is called once per frame
        void Update()
        {
            // Processes the SDK's pending work each frame. Login and connect callbacks and the
            // PropertyChanged events below are delivered through this pump.
            Client.RunOnce();

            // ワールドの入室が完了していて、3D音声が有効な場合は音声情報を更新
            if (loginFlag && roominFlag && channel3D)
            {
                // Ticks are spaced 0.3 s from the last one.
                if(Time.time > _nextPosUpdate)
                {
                    // The event is invoked without a null check, so a handler must be subscribed
                    // before the first tick. Handlers are expected to call Update3DPosition.
                    OnUpdate3DPositionEventHandler();
                    // The next time is counted from the frame that fired. For example, a tick at
                    // 10.0 s makes the next one fire on the first frame after 10.3 s, so gaps are
                    // 0.3 s plus up to one frame.
                    _nextPosUpdate = Time.time + 0.3f;
                }
            }
        }


        /// <summary>
        /// 音声の位置を更新する
        /// </summary>
        public void Update3DPosition(Transform listener, Transform speaker)
        {
            // The session is looked up each call from the current worldChannelId, so positions
            // always go to the most recently connected world.
            var channelSession = loginSession.GetChannelSession(worldChannelId);

            if (channelSession != null)
            {
                // The speaker's position comes first, then the listener's position and its forward
                // and up axes for orientation.
                channelSession.Set3DPosition(speaker.position, listener.position, listener.forward, listener.up);
            }
        }

        // ログインチャンネルにログインする
        // ログイン後は常にログインチャンネル内で待機状態
        public void LoginUser(int uid)
        {
            // ログインチャンネル（音声通話するユーザー内で使われているログインチャンネル）に入る
            accountId = new AccountId(_tokenIssuer, uid.ToString(), _tokenDomain);

            // The account name is the uid as text. SourceOnAfterValueUpdated relies on this when
            // it parses names back to ints.
            loginSession = _client.GetLoginSession(accountId);

            // Subscribing before BeginLogin ensures that the LoggingIn and LoggedIn states from
            // this login reach the handler.
            loginSession.PropertyChanged += onLoginSessionPropertyChanged;

            loginSession.BeginLogin(_serverUri, loginSession.GetLoginToken(_tokenKey, _tokenExpiration), ar =>
            {
                // EndLogin rethrows a failed login. The handler is then removed, so loginFlag
                // stays false and ConnectChannel keeps refusing.
                try { loginSession.EndLogin(ar); } catch (Exception)
                {
                    // Unsubscribe functions
                    loginSession.PropertyChanged -= onLoginSessionPropertyChanged;
                    return;
                }
            });
        }

        /// <summary>
        /// Reacts only to changes of the "State" property. All other property names fall through to
        /// default.
        /// </summary>
        private void onLoginSessionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "State":
                    var status = (sender as ILoginSession).State;
                    switch (status)
                    {
                        case LoginState.LoggedIn:
                            Debug.Log("■　LoggedIn");
                            // The flag is set before the event is raised, so a handler can call
                            // ConnectChannel straight away and pass its loginFlag check.
                            loginFlag = true;
                            // ログイン完了を通知
                            OnCompleteLoginVivoxEventHandler();
                            break;
                        case LoginState.LoggingIn:
                            Debug.Log("■　LoggingIn");
                            break;
                        case LoginState.LoggedOut:
                            Debug.Log("■■　LoggedOut");
                            loginFlag = false;
                            // LogOut unsubscribes and OnLoggedOut uninitializes the client and
                            // initializes it again, so a new login after this finds it ready.
                            OnLoggedOut();
                            break;
                        case LoginState.LoggingOut:
                            Debug.Log("■　LoggingOut");
                            // Clearing the flag as logout starts makes ConnectChannel and
                            // DisconnectChannel refuse during the logout.
                            loginFlag = false;
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The handler is removed before Logout. A logout started here therefore never reaches
        /// OnLoggedOut; that path runs only for LoggedOut states reported while still subscribed.
        /// </summary>
        public void LogOut()
        {
            Debug.Log("■ Logout");
            if (loginSession != null)
            {
                loginSession.PropertyChanged -= onLoginSessionPropertyChanged;
                loginSession.Logout();
                loginFlag = false;
            }
        }

        private void OnLoggedOut()
        {
            LogOut();
            if (_client != null)
            {
                _client.Uninitialize();
                _client.Initialize(new VivoxConfig());
            }
        }


        // 特定のワールドチャンネルに接続する
        public void ConnectChannel(int worldNo)
        {
            Debug.Log("■ ConnectChannel");
            // Joins only when logged in and not already in a channel. In any other state the call
            // does nothing and raises no event.
            if (loginSession != null && loginFlag && !roominFlag)
            {
                // A positional channel gives the 3D audio that Set3DPosition feeds. The channel
                // name is the world number as text.
                worldChannelId = new ChannelId(_tokenIssuer, worldNo.ToString(), _tokenDomain, ChannelType.Positional, null);
                channel3D = true;
                IChannelSession channelSession = loginSession.GetChannelSession(worldChannelId);

                channelSessionList[worldChannelId] = channelSession;

                // subscribe to text & audio event handlers
                channelSession.PropertyChanged += SourceOnChannelPropertyChanged;
                // The participant handlers are removed in DisconnectChannel. The PropertyChanged
                // handler is removed only when the audio state reaches Disconnected.
                channelSession.Participants.AfterKeyAdded += SourceOnAfterKeyAdded;
                channelSession.Participants.BeforeKeyRemoved += SourceOnBeforeKeyRemoved;
                channelSession.Participants.AfterValueUpdated += SourceOnAfterValueUpdated;
                // The arguments connect audio, leave text off and switch transmission to this
                // channel. The token is made here because it lives for 90 s.
                channelSession.BeginConnect(true, false, true, channelSession.GetConnectToken(_tokenKey, _tokenExpiration), ar => {
                    // A failed connect is swallowed. roominFlag stays false, so ConnectChannel can
                    // be called again, and its entry replaces the old one.
                    try { channelSession.EndConnect(ar); } catch(Exception)
                    {
                        return;
                    }
                });
            }
        }

        private void SourceOnChannelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var channelSession = (IChannelSession)sender;
            if (propertyChangedEventArgs.PropertyName == "AudioState")
            {
                Debug.Log(">>> Audio State: " + channelSession.AudioState);

                switch (channelSession.AudioState)
                {
                    case ConnectionState.Connecting:
                        Debug.Log("Audio connecting in " + channelSession.Key.Name);
                        break;

                    case ConnectionState.Connected:
                        Debug.Log("Audio connected in " + channelSession.Key.Name);
                        // roominFlag is set before the event so handlers see isRoomIn as true. It
                        // also starts the 3D position ticks in Update.
                        roominFlag = true;
                        OnCompleteJoinChannelEventHandler();
                        break;

                    case ConnectionState.Disconnecting:
                        Debug.Log("Audio disconnecting in " + channelSession.Key.Name);
                        roominFlag = false;
                        break;

                    case ConnectionState.Disconnected:
                        Debug.Log("Audio disconnected in " + channelSession.Key.Name);
                        // Unsubscribe audio event handler
                        channelSession.PropertyChanged -= SourceOnChannelPropertyChanged;
                        OnCompleteLeaveChannelEventHandler();
                        break;
                }
            }
            if (propertyChangedEventArgs.PropertyName == "TextState")
            {

                Debug.Log(">>> Text State: " + channelSession.TextState);

                switch (channelSession.TextState)
                {
                    case ConnectionState.Connecting:
                        Debug.Log("Text connecting in " + channelSession.Key.Name);
                        break;

                    case ConnectionState.Connected:
                        Debug.Log("Text connected in " + channelSession.Key.Name);
                        break;

                    case ConnectionState.Disconnecting:
                        Debug.Log("Text disconnecting in " + channelSession.Key.Name);
                        break;

                    case ConnectionState.Disconnected:
                        Debug.Log("Text disconnected in " + channelSession.Key.Name);
                        break;
                }
            }
        }


        // スピーカー追加
        private void SourceOnAfterKeyAdded(object sender, KeyEventArg<string> keyEventArg)
        {
            var source = ((IReadOnlyDictionary<string, IParticipant>)sender)[keyEventArg.Key];
            var username = source.Account.Name;
            var channelname = source.ParentChannelSession.Key;
        }

        // スピーカー退出
        private void SourceOnBeforeKeyRemoved(object sender, KeyEventArg<string> keyEventArg)
        {
            var source = ((IReadOnlyDictionary<string, IParticipant>)sender)[keyEventArg.Key];
            var username = source.Account.Name;
            var channelname = source.ParentChannelSession.Key;
        }

        // 音声処理状態
        private void SourceOnAfterValueUpdated(object sender, ValueEventArg<string, IParticipant> valueEventArg)
        {
            var username = valueEventArg.Value.Account.Name;
            var channelname = valueEventArg.Value.ParentChannelSession.Key;

            var prop = valueEventArg.PropertyName;
            // The user's own speech is not reported. Only other participants' "SpeechDetected"
            // changes raise the event.
            if ((valueEventArg.Value.IsSelf == false))
            {
                // 誰が話しているかのステートが送られてくる
                if (prop == "SpeechDetected")    // 発話の検知
                {
                    // The name is parsed back to the uid set in LoginUser. A name that is not a
                    // number makes int.Parse throw FormatException.
                    OnAfterValueUpdatedEventHandler(int.Parse(username), valueEventArg.Value.SpeechDetected);
                }
            }
        }

        // ワールド入室前になどに使う　既存ワールドから退室
        // 現在の一つのワールドチャンネルから退室する
        public void LeaveCurrentWorldChannel()
        {
            Debug.Log("■ Leave One Channel");
            // The entry is removed even when DisconnectChannel did nothing because its guard
            // failed.
            DisconnectChannel(worldChannelId);
            channelSessionList.Remove(worldChannelId);
        }

        // アプリ終了前などに使う　全ワールドチャンネルから退室
        public void LeaveAllChannel()
        {
            Debug.Log("■ Leave All Channel");
            // DisconnectChannel does not change the dictionary, so enumerating it here is allowed.
            // Clear runs only after the loop.
            foreach (var t in channelSessionList)
            {
                DisconnectChannel(t.Key);
            }
            channelSessionList.Clear();
        }

        private void DisconnectChannel(ChannelId channelIdToLeave)
        {
            // Acts only while logged in and in a channel. Otherwise the session is neither
            // disconnected nor unsubscribed.
            if(loginSession != null && loginFlag && roominFlag)
            {
                // The indexer throws KeyNotFoundException when the id has no entry.
                var channelSession = channelSessionList[channelIdToLeave];

                if (channelSession != null)
                {
                    // Participant handlers are removed at once. The PropertyChanged handler stays
                    // until the Disconnected state arrives, so OnCompleteLeaveChannelEventHandler
                    // still fires.
                    channelSession.Disconnect();
                    channelSession.Participants.AfterKeyAdded -= SourceOnAfterKeyAdded;
                    channelSession.Participants.BeforeKeyRemoved -= SourceOnBeforeKeyRemoved;
                    channelSession.Participants.AfterValueUpdated -= SourceOnAfterValueUpdated;
                }
            }
        }

        // チャンネルに接続済みか確認する関数
        public bool isRoomIn()
        {
            // True from the Connected audio state until Disconnecting.
            return roominFlag;
        }

        // マイクを切る、つなげる関数
        public void SetMicrophoneMute(bool flag)
        {
            // Mutes the local input device itself, so it applies to every channel this client
            // transmits to.
            _client.AudioInputDevices.Muted = flag;
        }

        // 他者のマイクを止める
        public void SetOtherUserMute(string username, ChannelId channel, bool mute)
        {
            //対象のユーザーを探す
            var speakerUser = _client.GetLoginSession(accountId).GetChannelSession(channel).Participants.FirstOrDefault(p => p.Account.Name == username);
            //対象ユーザーの状態を検索
            if (speakerUser != null)
            {
                // LocalMute changes only what this client hears from that participant.
                speakerUser.LocalMute = mute;    //対象ユーザーのミュート変更
            }
        }

        // プレイヤースピーカーの音量変更
        public void SetPlayerVolume(float value)
        {
            // Maps 0..1 to -50..0. For example, 0 gives -50, 0.5 gives -25 and 1 gives 0. The int
            // cast truncates toward zero, so 0.33 gives -33.5 and then -33.
            SetVolume(_client.AudioOutputDevices, (int)(-50 + 50 * value));
        }

        // 音量変更
        private void SetVolume(IAudioDevices devices, int value)
        {
            //システムからオーディオデバイス情報を取ってくる
            devices.BeginRefresh(result =>
            {
                // The volume is applied only once the device refresh completes, inside its
                // callback.
                devices.VolumeAdjustment = value;
            });
        }

        private void OnApplicationQuit()
        {
            Debug.Log("■ OnApplicationQuit");
            if (_client != null)
            {
                // The client is released on quit. Sessions are not logged out here first.
                _client.Uninitialize();
            }
        }
    }
}
