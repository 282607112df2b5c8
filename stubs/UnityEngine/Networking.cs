// Stand-in for UnityEngine.Networking (UNet) on one local host: the server is active and its own client
// is too. NetworkServer.Spawn gives an object's NetworkIdentity a net id; NetworkWriter and NetworkReader
// really serialise into a byte buffer, so OnSerialize/OnDeserialize pairs round-trip; messages sent to
// all clients reach the handlers registered on the local client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Imitates UNet on a single host where server and client are always active. Spawn numbers
    /// objects in one shared table, and readers look objects up there by net id. NetworkWriter and
    /// NetworkReader share one binary layout, so serialise pairs round-trip. Messages go straight
    /// to the handlers registered on the receiving side.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }

    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        readonly uint id;
        public NetworkInstanceId(uint value) { id = value; }
        public uint Value => id;
        public bool IsEmpty() => id == 0;
        public static NetworkInstanceId Invalid => new NetworkInstanceId(uint.MaxValue);
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.id == b.id;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.id != b.id;
        public bool Equals(NetworkInstanceId other) => id == other.id;
        public override bool Equals(object o) => o is NetworkInstanceId n && n.id == id;
        public override int GetHashCode() => (int)id;
        public override string ToString() => id.ToString();
    }

    public struct NetworkHash128
    {
        /// <summary>
        /// The text is ignored and the default hash is returned, which IsValid always reports as
        /// invalid. UNet parses the text as hex.
        /// </summary>
        public static NetworkHash128 Parse(string text) => default;
        public bool IsValid() => false;
    }

    public class NetworkConnection
    {
        public int connectionId;
        public bool isReady = true;
        /// <summary>
        /// The message goes to the server's own handlers, not to a client's. In UNet, Send on this
        /// connection goes to the client at the other end.
        /// </summary>
        public bool Send(short msgType, MessageBase msg) { NetworkServer.Deliver(msgType, msg, this); return true; }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { var m = new TMsg(); m.Deserialize(reader); return m; }
        public void ReadMessage<TMsg>(TMsg msg) where TMsg : MessageBase => msg.Deserialize(reader);
    }
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;
        public NetworkWriter() { w = new BinaryWriter(stream, Encoding.UTF8, true); }
        public short Position => (short)stream.Position;
        public byte[] ToArray() => stream.ToArray();
        public byte[] AsArray() => stream.ToArray();
        public void SeekZero() => stream.Position = 0;

        public void Write(bool value) => w.Write(value);
        public void Write(byte value) => w.Write(value);
        public void Write(sbyte value) => w.Write(value);
        public void Write(short value) => w.Write(value);
        public void Write(ushort value) => w.Write(value);
        public void Write(int value) => w.Write(value);
        public void Write(uint value) => w.Write(value);
        public void Write(long value) => w.Write(value);
        public void Write(ulong value) => w.Write(value);
        public void Write(float value) => w.Write(value);
        public void Write(double value) => w.Write(value);
        public void Write(char value) => w.Write(value);
        /// <summary>
        /// Writes a bool flag, then a length-prefixed string, and null reads back as null. This
        /// layout only pairs with this stub's ReadString, not with UNet's wire format.
        /// </summary>
        public void Write(string value) { Write(value != null); if (value != null) w.Write(value); }
        public void Write(byte[] buffer, int count) => w.Write(buffer, 0, count);
        public void Write(byte[] buffer, int offset, int count) => w.Write(buffer, offset, count);
        public void WriteBytesAndSize(byte[] buffer, int count) { WritePackedUInt32((uint)count); w.Write(buffer, 0, count); }
        public void Write(Vector2 value) { Write(value.x); Write(value.y); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Vector4 value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
        public void Write(Color32 value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
        /// <summary>Writes the net id of the object's NetworkIdentity (0 for null or an object without one).</summary>
        public void Write(GameObject value)
        {
            NetworkIdentity id = value ? value.GetComponent<NetworkIdentity>() : null;
            Write(id ? id.netId : default);
        }
        public void Write(Transform value) => Write(value ? value.gameObject : null);
        public void Write(NetworkIdentity value) => Write(value ? value.gameObject : null);
        public void Write(MessageBase msg) => msg.Serialize(this);

        /// <summary>Seven bits a byte, low bits first; the high bit says another byte follows.</summary>
        public void WritePackedUInt32(uint value) => WritePackedUInt64(value);
        public void WritePackedUInt64(ulong value)
        {
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                if (value != 0) b |= 0x80;
                w.Write(b);
            } while (value != 0);
        }
    }

    public class NetworkReader
    {
        readonly MemoryStream stream;
        readonly BinaryReader r;
        public NetworkReader() : this(Array.Empty<byte>()) { }
        public NetworkReader(byte[] buffer) { stream = new MemoryStream(buffer, false); r = new BinaryReader(stream, Encoding.UTF8, true); }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }
        public uint Position => (uint)stream.Position;
        public int Length => (int)stream.Length;
        public void SeekZero() => stream.Position = 0;

        public bool ReadBoolean() => r.ReadBoolean();
        public byte ReadByte() => r.ReadByte();
        public sbyte ReadSByte() => r.ReadSByte();
        public short ReadInt16() => r.ReadInt16();
        public ushort ReadUInt16() => r.ReadUInt16();
        public int ReadInt32() => r.ReadInt32();
        public uint ReadUInt32() => r.ReadUInt32();
        public long ReadInt64() => r.ReadInt64();
        public ulong ReadUInt64() => r.ReadUInt64();
        public float ReadSingle() => r.ReadSingle();
        public double ReadDouble() => r.ReadDouble();
        public char ReadChar() => r.ReadChar();
        public string ReadString() => r.ReadBoolean() ? r.ReadString() : null;
        public byte[] ReadBytes(int count) => r.ReadBytes(count);
        public byte[] ReadBytesAndSize() => r.ReadBytes((int)ReadPackedUInt32());
        public Vector2 ReadVector2() => new Vector2(ReadSingle(), ReadSingle());
        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        public Vector4 ReadVector4() => new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Color ReadColor() => new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Color32 ReadColor32() => new Color32(ReadByte(), ReadByte(), ReadByte(), ReadByte());
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public GameObject ReadGameObject() => ClientScene.FindLocalObject(ReadNetworkId());
        public Transform ReadTransform() => ReadGameObject()?.transform;
        public NetworkIdentity ReadNetworkIdentity() => ReadGameObject()?.GetComponent<NetworkIdentity>();
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { var m = new TMsg(); m.Deserialize(this); return m; }

        public uint ReadPackedUInt32() => (uint)ReadPackedUInt64();
        public ulong ReadPackedUInt64()
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = r.ReadByte();
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }
    }

    /// <summary>Gives a spawned object its net id; the id is cleared on a new copy (Awake).</summary>
    public sealed class NetworkIdentity : MonoBehaviour
    {
        internal NetworkInstanceId instanceId;
        public bool serverOnly;
        public bool localPlayerAuthority;
        public NetworkInstanceId netId => instanceId;
        public bool isServer => NetworkServer.active;
        public bool isClient => NetworkClient.active;
        public bool hasAuthority => NetworkServer.active;
        public bool isLocalPlayer => false;
        public NetworkConnection connectionToClient => NetworkServer.localConnection;
        public NetworkConnection clientAuthorityOwner => null;
        public NetworkHash128 assetId => default;
        void Awake() => instanceId = default;
        void OnDestroy() => NetworkServer.Forget(this);
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public uint syncVarDirtyBits { get; private set; }
        public bool syncVarHookGuard { get; set; }
        public NetworkIdentity networkIdentity => GetComponent<NetworkIdentity>();
        public NetworkInstanceId netId => networkIdentity ? networkIdentity.netId : default;
        public bool isServer => NetworkServer.active;
        public bool isClient => NetworkClient.active;
        public bool hasAuthority => NetworkServer.active;
        public bool localPlayerAuthority => networkIdentity && networkIdentity.localPlayerAuthority;
        public bool isLocalPlayer => false;
        public NetworkConnection connectionToClient => NetworkServer.localConnection;
        public NetworkConnection connectionToServer => NetworkServer.localConnection;
        public short playerControllerId => -1;

        public void SetDirtyBit(uint dirtyBit) => syncVarDirtyBits |= dirtyBit;
        public void ClearAllDirtyBits() => syncVarDirtyBits = 0;
        /// <summary>Sets the field and marks the bit dirty when the value changes.</summary>
        public void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
            SetDirtyBit(dirtyBit);
            fieldValue = value;
        }
        public void SetSyncVarGameObject(GameObject newGameObject, ref GameObject gameObjectField, uint dirtyBit, ref NetworkInstanceId netIdField)
        {
            NetworkIdentity identity = newGameObject ? newGameObject.GetComponent<NetworkIdentity>() : null;
            NetworkInstanceId newNetId = identity ? identity.netId : default;
            if (newNetId != netIdField || !ReferenceEquals(newGameObject, gameObjectField)) SetDirtyBit(dirtyBit);
            gameObjectField = newGameObject;
            netIdField = newNetId;
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
        public virtual void PreStartClient() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnNetworkDestroy() { }
        public virtual int GetNetworkChannel() => 0;
        public virtual float GetNetworkSendInterval() => 0.1f;
    }

    public static class NetworkServer
    {
        static uint nextNetId;
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> spawned = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public static readonly NetworkConnection localConnection = new NetworkConnection();

        /// <summary>
        /// This is always true, even before anything has been started. In UNet the server is active
        /// only once it has been started.
        /// </summary>
        public static bool active => true;
        public static bool localClientActive => true;
        public static bool dontListen => true;
        public static List<NetworkConnection> connections => new List<NetworkConnection> { localConnection };
        /// <summary>
        /// Builds a new dictionary of live objects on every call, so changes made to it reach
        /// nothing. UNet hands out its own table of spawned objects.
        /// </summary>
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects => spawned.Where(p => p.Value).ToDictionary(p => p.Key, p => p.Value);

        /// <summary>
        /// Gives the object's NetworkIdentity a net id, then calls OnStartServer and (the host's own
        /// client) OnStartClient on its NetworkBehaviours. An object without a NetworkIdentity is not spawned.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            if (!obj) return;
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (!identity)
            {
                Debug.LogError("SpawnObject " + obj.name + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj.name);
                return;
            }
            if (!identity.netId.IsEmpty() && spawned.ContainsKey(identity.netId)) return;
            identity.instanceId = new NetworkInstanceId(++nextNetId);
            spawned[identity.netId] = identity;
            NetworkBehaviour[] behaviours = obj.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in behaviours) b.OnStartServer();
            foreach (NetworkBehaviour b in behaviours) b.OnStartClient();
        }
        /// <summary>
        /// Both overloads ignore the owner, spawn as Spawn does and always return true. UNet gives
        /// that client authority and returns false when it cannot.
        /// </summary>
        public static bool SpawnWithClientAuthority(GameObject obj, GameObject player) { Spawn(obj); return true; }
        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn) { Spawn(obj); return true; }
        public static void Destroy(GameObject obj)
        {
            if (!obj) return;
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity) foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.OnNetworkDestroy();
            if (identity) Forget(identity);
            Object.Destroy(obj);
        }
        public static void UnSpawn(GameObject obj) { NetworkIdentity identity = obj ? obj.GetComponent<NetworkIdentity>() : null; if (identity) Forget(identity); }
        internal static void Forget(NetworkIdentity identity)
        {
            if (!identity.netId.IsEmpty() && spawned.TryGetValue(identity.netId, out NetworkIdentity known) && ReferenceEquals(known, identity)) spawned.Remove(identity.netId);
        }
        public static GameObject FindLocalObject(NetworkInstanceId netId)
            => !netId.IsEmpty() && spawned.TryGetValue(netId, out NetworkIdentity identity) && identity ? identity.gameObject : null;

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
        public static void UnregisterHandler(short msgType) => handlers.Remove(msgType);
        /// <summary>The host's own client is the only client: its handler receives the message.</summary>
        public static bool SendToAll(short msgType, MessageBase msg) { NetworkClient.Deliver(msgType, msg, localConnection); return true; }
        /// <summary>
        /// channelId is ignored, whereas UNet sends on the given channel.
        /// </summary>
        public static bool SendByChannelToAll(short msgType, MessageBase msg, int channelId) => SendToAll(msgType, msg);
        public static bool SendToReady(GameObject contextObj, short msgType, MessageBase msg) => SendToAll(msgType, msg);
        /// <summary>
        /// connectionId is ignored. The host's own client is the only target, so its handler gets
        /// the message whichever connection is named.
        /// </summary>
        public static void SendToClient(int connectionId, short msgType, MessageBase msg) => SendToAll(msgType, msg);
        internal static void Deliver(short msgType, MessageBase msg, NetworkConnection from) => Dispatch(handlers, msgType, msg, from);

        internal static void Dispatch(Dictionary<short, NetworkMessageDelegate> table, short msgType, MessageBase msg, NetworkConnection conn)
        {
            if (!table.TryGetValue(msgType, out NetworkMessageDelegate handler)) return;
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            handler(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(writer) });
        }
        /// <summary>Forgets every spawned object (between tests).</summary>
        public static void Reset() { spawned.Clear(); nextNetId = 0; }
    }

    public class NetworkClient
    {
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly NetworkClient local = new NetworkClient();
        public static bool active => true;
        public static List<NetworkClient> allClients => new List<NetworkClient> { local };
        public NetworkConnection connection => NetworkServer.localConnection;
        public bool isConnected => true;
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
        public void UnregisterHandler(short msgType) => handlers.Remove(msgType);
        /// <summary>Sends to the server, which is this host.</summary>
        public bool Send(short msgType, MessageBase msg) { NetworkServer.Deliver(msgType, msg, NetworkServer.localConnection); return true; }
        internal static void Deliver(short msgType, MessageBase msg, NetworkConnection from) => NetworkServer.Dispatch(handlers, msgType, msg, from);
    }

    public static class ClientScene
    {
        public static bool ready => true;
        public static NetworkConnection readyConnection => NetworkServer.localConnection;
        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkServer.FindLocalObject(netId);
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects => NetworkServer.objects;
    }
}
