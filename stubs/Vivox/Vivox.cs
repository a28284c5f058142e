// Stand-in for the Vivox Unity SDK (VivoxUnity, token-based API): login and channel sessions without a network. State
// changes and callbacks are queued and delivered by Client.RunOnce, as the SDK does; participants come from a
// process-wide registry of who joined which channel, so a client sees itself (and any other login of this process).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace VivoxUnity
{
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
    }

    public enum LoginState
    {
        LoggedOut,
        LoggingIn,
        LoggedIn,
        LoggingOut,
    }

    public enum ChannelType
    {
        Echo,
        NonPositional,
        Positional,
    }

    public class VivoxConfig
    {
    }

    public class AccountId : IEquatable<AccountId>
    {
        public AccountId(string issuer, string name, string domain)
        {
            Issuer = issuer;
            Name = name;
            Domain = domain;
        }

        public string Issuer { get; }
        public string Name { get; }
        public string Domain { get; }

        public bool Equals(AccountId other) => other is not null && ToString() == other.ToString();
        public override bool Equals(object obj) => Equals(obj as AccountId);
        public override int GetHashCode() => ToString().GetHashCode();
        public override string ToString() => "sip:." + Issuer + "." + Name + ".@" + Domain;
    }

    public class ChannelId : IEquatable<ChannelId>
    {
        public ChannelId(string issuer, string name, string domain, ChannelType type = ChannelType.NonPositional, object properties = null)
        {
            Issuer = issuer;
            Name = name;
            Domain = domain;
            Type = type;
            Properties = properties;
        }

        public string Issuer { get; }
        public string Name { get; }
        public string Domain { get; }
        public ChannelType Type { get; }
        public object Properties { get; }

        public bool Equals(ChannelId other) => other is not null && ToString() == other.ToString();
        public override bool Equals(object obj) => Equals(obj as ChannelId);
        public override int GetHashCode() => ToString().GetHashCode();
        public override string ToString() => "sip:confctl-" + "edg"[(int)Type] + "-" + Issuer + "." + Name + "@" + Domain;
    }

    public class KeyEventArg<TK> : EventArgs
    {
        public KeyEventArg(TK key) => Key = key;

        public TK Key { get; }
    }

    public class ValueEventArg<TK, TV> : EventArgs
    {
        public ValueEventArg(TK key, TV value, string propertyName)
        {
            Key = key;
            Value = value;
            PropertyName = propertyName;
        }

        public TK Key { get; }
        public TV Value { get; }
        public string PropertyName { get; }
    }

    /// The participants of a channel. (The SDK calls this VivoxUnity.IReadOnlyDictionary; here the event sender is a
    /// System.Collections.Generic.IReadOnlyDictionary, which is what the client casts it to.)
    public interface IParticipantMap<TK, TV> : IEnumerable<TV>
    {
        event EventHandler<KeyEventArg<TK>> AfterKeyAdded;
        event EventHandler<KeyEventArg<TK>> BeforeKeyRemoved;
        event EventHandler<ValueEventArg<TK, TV>> AfterValueUpdated;
    }

    public interface IParticipant
    {
        string Key { get; }
        AccountId Account { get; }
        IChannelSession ParentChannelSession { get; }
        bool IsSelf { get; }
        bool SpeechDetected { get; }
        bool LocalMute { get; set; }
    }

    public interface IChannelSession : INotifyPropertyChanged
    {
        ChannelId Key { get; }
        IParticipantMap<string, IParticipant> Participants { get; }
        ConnectionState AudioState { get; }
        ConnectionState TextState { get; }
        IAsyncResult BeginConnect(bool connectAudio, bool connectText, bool switchTransmission, string accessToken, AsyncCallback callback);
        void EndConnect(IAsyncResult result);
        IAsyncResult Disconnect(AsyncCallback callback = null);
        string GetConnectToken(string tokenSigningKey, TimeSpan tokenExpirationDuration);
        void Set3DPosition(Vector3 speakerPos, Vector3 listenerPos, Vector3 listenerAtOrient, Vector3 listenerUpOrient);
    }

    public interface ILoginSession : INotifyPropertyChanged
    {
        AccountId Key { get; }
        LoginState State { get; }
        IAsyncResult BeginLogin(Uri server, string accessToken, AsyncCallback callback);
        void EndLogin(IAsyncResult result);
        string GetLoginToken(string tokenSigningKey, TimeSpan tokenExpirationDuration);
        IChannelSession GetChannelSession(ChannelId channelId);
        void Logout();
    }

    public interface IAudioDevices
    {
        bool Muted { get; set; }
        int VolumeAdjustment { get; set; }
        IAsyncResult BeginRefresh(AsyncCallback cb);
    }

    public sealed class Client
    {
        static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
        readonly Dictionary<AccountId, LoginSession> logins = new Dictionary<AccountId, LoginSession>();

        public bool Initialized { get; private set; }
        public IAudioDevices AudioInputDevices { get; } = new AudioDevices("input");
        public IAudioDevices AudioOutputDevices { get; } = new AudioDevices("output");

        public void Initialize(VivoxConfig config = null) => Initialized = true;

        public void Uninitialize()
        {
            foreach (var login in logins.Values.ToList())
            {
                login.Logout();
            }
            logins.Clear();
            Initialized = false;
        }

        public ILoginSession GetLoginSession(AccountId accountId)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Client is not initialized");
            }
            return logins.TryGetValue(accountId, out var login) ? login : logins[accountId] = new LoginSession(accountId);
        }

        /// Delivers the callbacks and state changes queued before this call; what they queue waits for the next call.
        public static void RunOnce()
        {
            for (int n = pending.Count; n > 0 && pending.TryDequeue(out var action); n--)
            {
                action();
            }
        }

        internal static void Queue(Action action) => pending.Enqueue(action);

        /// <summary>
        /// The signing key is never passed in, so the token is a plain string of kind, subject and
        /// expiry in Unix seconds; the SDK's GetLoginToken and GetConnectToken return a JWT signed
        /// with that key.
        /// </summary>
        internal static string Token(string kind, object subject, TimeSpan expiration) =>
            "stand-in-" + kind + "-token:" + subject + ":" + DateTimeOffset.UtcNow.Add(expiration).ToUnixTimeSeconds();
    }

    sealed class AsyncResult : IAsyncResult
    {
        readonly ManualResetEvent done = new ManualResetEvent(false);

        public AsyncResult(object state) => AsyncState = state;

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle => done;
        public bool CompletedSynchronously => false;
        public bool IsCompleted { get; private set; }
        public Exception Error { get; private set; }

        /// Completes the operation and calls its callback.
        public void Complete(AsyncCallback callback, Exception error = null)
        {
            Error = error;
            IsCompleted = true;
            done.Set();
            callback?.Invoke(this);
        }

        public static void End(IAsyncResult result)
        {
            if (result is AsyncResult r && r.Error != null)
            {
                throw r.Error;
            }
        }
    }

    /// Keeps mute and volume, and prints each change (the console stands in for the speaker and the mic).
    sealed class AudioDevices : IAudioDevices
    {
        readonly string name;
        bool muted;
        int volume;

        public AudioDevices(string name) => this.name = name;

        public bool Muted
        {
            get => muted;
            set { muted = value; Debug.Log("Vivox " + name + " muted " + value); }
        }

        public int VolumeAdjustment
        {
            get => volume;
            set { volume = value; Debug.Log("Vivox " + name + " volume " + value); }
        }

        public IAsyncResult BeginRefresh(AsyncCallback cb)
        {
            var result = new AsyncResult(null);
            Client.Queue(() => result.Complete(cb));
            return result;
        }
    }

    abstract class Notifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Changed(string property) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    sealed class LoginSession : Notifier, ILoginSession
    {
        readonly Dictionary<ChannelId, ChannelSession> channels = new Dictionary<ChannelId, ChannelSession>();

        public LoginSession(AccountId key) => Key = key;

        public AccountId Key { get; }
        public LoginState State { get; private set; }

        void Set(LoginState state)
        {
            State = state;
            Changed(nameof(State));
        }

        public IAsyncResult BeginLogin(Uri server, string accessToken, AsyncCallback callback)
        {
            if (State != LoginState.LoggedOut)
            {
                throw new InvalidOperationException("LoginSession is " + State);
            }
            // The server and access token are never checked, so the result always completes
            // without an error and EndLogin does not throw; with the SDK, a failed login makes
            // EndLogin throw.
            var result = new AsyncResult(null);
            State = LoginState.LoggingIn;
            Client.Queue(() =>
            {
                Changed(nameof(State));
                result.Complete(callback);
                Client.Queue(() => Set(LoginState.LoggedIn));
            });
            return result;
        }

        public void EndLogin(IAsyncResult result) => AsyncResult.End(result);

        public string GetLoginToken(string tokenSigningKey, TimeSpan tokenExpirationDuration) => Client.Token("login", Key, tokenExpirationDuration);

        public IChannelSession GetChannelSession(ChannelId channelId) =>
            channels.TryGetValue(channelId, out var channel) ? channel : channels[channelId] = new ChannelSession(this, channelId);

        public void Logout()
        {
            if (State == LoginState.LoggedOut || State == LoginState.LoggingOut)
            {
                return;
            }
            foreach (var channel in channels.Values)
            {
                channel.Disconnect();
            }
            State = LoginState.LoggingOut;
            Client.Queue(() =>
            {
                Changed(nameof(State));
                Client.Queue(() => Set(LoginState.LoggedOut));
            });
        }
    }

    sealed class Participant : IParticipant
    {
        bool localMute;

        public Participant(ChannelSession channel, AccountId account, bool isSelf)
        {
            ParentChannelSession = channel;
            Account = account;
            IsSelf = isSelf;
        }

        public string Key => Account.ToString();
        public AccountId Account { get; }
        public IChannelSession ParentChannelSession { get; }
        public bool IsSelf { get; }
        /// <summary>
        /// Always false here; in the SDK it follows whether the participant is heard speaking, and
        /// its changes are raised through AfterValueUpdated.
        /// </summary>
        public bool SpeechDetected => false;

        public bool LocalMute
        {
            get => localMute;
            set
            {
                if (localMute != value)
                {
                    localMute = value;
                    ((ChannelSession)ParentChannelSession).Map.Updated(this, nameof(LocalMute));
                }
            }
        }
    }

    sealed class ParticipantMap : IParticipantMap<string, IParticipant>, IReadOnlyDictionary<string, IParticipant>
    {
        readonly Dictionary<string, IParticipant> items = new Dictionary<string, IParticipant>();

        public event EventHandler<KeyEventArg<string>> AfterKeyAdded;
        public event EventHandler<KeyEventArg<string>> BeforeKeyRemoved;
        public event EventHandler<ValueEventArg<string, IParticipant>> AfterValueUpdated;

        public void Add(IParticipant participant)
        {
            if (items.TryAdd(participant.Key, participant))
            {
                AfterKeyAdded?.Invoke(this, new KeyEventArg<string>(participant.Key));
            }
        }

        public void Remove(string key)
        {
            if (items.ContainsKey(key))
            {
                BeforeKeyRemoved?.Invoke(this, new KeyEventArg<string>(key));
                items.Remove(key);
            }
        }

        public void Updated(IParticipant participant, string property) =>
            AfterValueUpdated?.Invoke(this, new ValueEventArg<string, IParticipant>(participant.Key, participant, property));

        public IParticipant this[string key] => items[key];
        public IEnumerable<string> Keys => items.Keys;
        public IEnumerable<IParticipant> Values => items.Values;
        public int Count => items.Count;
        public bool ContainsKey(string key) => items.ContainsKey(key);
        public bool TryGetValue(string key, out IParticipant value) => items.TryGetValue(key, out value);
        public IEnumerator<IParticipant> GetEnumerator() => items.Values.ToList().GetEnumerator();
        IEnumerator<KeyValuePair<string, IParticipant>> IEnumerable<KeyValuePair<string, IParticipant>>.GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// Connect: AudioState / TextState go Connecting (and the callback runs) on the next RunOnce, Connected on the one
    /// after, when the channel's participants (self first) are added. Disconnect mirrors it, removing them.
    sealed class ChannelSession : Notifier, IChannelSession
    {
        static readonly Dictionary<ChannelId, List<ChannelSession>> joined = new Dictionary<ChannelId, List<ChannelSession>>();
        readonly LoginSession login;
        bool audio, text;

        public ChannelSession(LoginSession login, ChannelId key)
        {
            this.login = login;
            Key = key;
        }

        public ChannelId Key { get; }
        public ParticipantMap Map { get; } = new ParticipantMap();
        public IParticipantMap<string, IParticipant> Participants => Map;
        public ConnectionState AudioState { get; private set; }
        public ConnectionState TextState { get; private set; }
        public (Vector3 speaker, Vector3 listener, Vector3 at, Vector3 up) Position { get; private set; }

        void Set(ConnectionState state)
        {
            if (audio)
            {
                AudioState = state;
                Changed(nameof(AudioState));
            }
            if (text)
            {
                TextState = state;
                Changed(nameof(TextState));
            }
        }

        public IAsyncResult BeginConnect(bool connectAudio, bool connectText, bool switchTransmission, string accessToken, AsyncCallback callback)
        {
            if (login.State != LoginState.LoggedIn || AudioState != ConnectionState.Disconnected || TextState != ConnectionState.Disconnected)
            {
                throw new InvalidOperationException("cannot connect: login " + login.State + ", audio " + AudioState + ", text " + TextState);
            }
            // switchTransmission and accessToken are not used; in the SDK, switchTransmission
            // moves the login's voice transmission to this channel, and a bad token fails the
            // connect.
            audio = connectAudio;
            text = connectText;
            var result = new AsyncResult(null);
            Client.Queue(() =>
            {
                Set(ConnectionState.Connecting);
                result.Complete(callback);
                Client.Queue(() =>
                {
                    Set(ConnectionState.Connected);
                    Join();
                });
            });
            return result;
        }

        public void EndConnect(IAsyncResult result) => AsyncResult.End(result);

        public IAsyncResult Disconnect(AsyncCallback callback = null)
        {
            var result = new AsyncResult(null);
            Client.Queue(() =>
            {
                Set(ConnectionState.Disconnecting);
                result.Complete(callback);
                Client.Queue(() =>
                {
                    Leave();
                    Set(ConnectionState.Disconnected);
                    audio = text = false;
                });
            });
            return result;
        }

        public string GetConnectToken(string tokenSigningKey, TimeSpan tokenExpirationDuration) =>
            Client.Token("join", login.Key + ">" + Key, tokenExpirationDuration);

        public void Set3DPosition(Vector3 speakerPos, Vector3 listenerPos, Vector3 listenerAtOrient, Vector3 listenerUpOrient)
        {
            if (Key.Type != ChannelType.Positional)
            {
                throw new InvalidOperationException("Set3DPosition needs a positional channel");
            }
            if (Position != (speakerPos, listenerPos, listenerAtOrient, listenerUpOrient))
            {
                Debug.Log("Vivox 3D position " + Key.Name + " speaker " + speakerPos + " listener " + listenerPos);
            }
            Position = (speakerPos, listenerPos, listenerAtOrient, listenerUpOrient);
        }

        void Join()
        {
            List<ChannelSession> others;
            lock (joined)
            {
                if (!joined.TryGetValue(Key, out var list))
                {
                    joined[Key] = list = new List<ChannelSession>();
                }
                if (list.Contains(this))
                {
                    return;
                }
                others = list.ToList();
                list.Add(this);
            }
            Map.Add(new Participant(this, login.Key, true));
            foreach (var other in others)
            {
                Map.Add(new Participant(this, other.login.Key, false));
                other.Map.Add(new Participant(other, login.Key, false));
            }
        }

        void Leave()
        {
            List<ChannelSession> others;
            lock (joined)
            {
                if (!joined.TryGetValue(Key, out var list) || !list.Remove(this))
                {
                    return;
                }
                others = list.ToList();
            }
            foreach (var other in others)
            {
                other.Map.Remove(login.Key.ToString());
            }
            foreach (var key in Map.Keys.ToList())
            {
                Map.Remove(key);
            }
        }
    }
}
