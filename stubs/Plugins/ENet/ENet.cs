// Stands in for the ENet C# binding: P/Invoke over Debian's libenet7 (libenet.so.7, ENet 1.3.17).
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>The event kinds of enet_host_service; callers use both the C names and the short ones.</summary>
public enum ENetEventType
{
	NONE = 0,
	CONNECT = 1,
	DISCONNECT = 2,
	RECEIVE = 3,
	ENET_EVENT_TYPE_NONE = NONE,
	ENET_EVENT_TYPE_CONNECT = CONNECT,
	ENET_EVENT_TYPE_DISCONNECT = DISCONNECT,
	ENET_EVENT_TYPE_RECEIVE = RECEIVE,
}

[Flags]
public enum ENetPacketFlags : uint
{
	None = 0,
	Reliable = 1 << 0,
	Unsequenced = 1 << 1,
	UnreliableFragment = 1 << 3,
}

/// <summary>
/// One serviced event. A received packet's bytes are copied out and the native packet is freed
/// before the event is handed over, so <see cref="packet"/> is plain managed data.
/// </summary>
public struct ENetEvent
{
	public ENetEventType type;
	public ENetPeer peer;
	public byte[] packet;
}

/// <summary>A connection to a remote host, as a pointer into the library's peer table.</summary>
public sealed class ENetPeer
{
	// Offsets in ENetPeer (enet.h 1.3.17) on LP64 targets: the same on x86_64 and arm64.
	private const int PACKET_LOSS_OFFSET = 132;
	private const int ROUND_TRIP_TIME_OFFSET = 200;

	public readonly IntPtr native;

	internal ENetPeer(IntPtr native)
	{
		this.native = native;
	}

	/// <summary>Mean round trip time of reliable packets, in milliseconds.</summary>
	public int roundTripTime { get { return Marshal.ReadInt32(native, ROUND_TRIP_TIME_OFFSET); } }

	/// <summary>Mean packet loss of reliable packets, scaled so 65536 means all of them.</summary>
	public uint packetLoss { get { return (uint)Marshal.ReadInt32(native, PACKET_LOSS_OFFSET); } }

	/// <summary>Queues a copy of data on the channel; false when the peer cannot take it.</summary>
	public bool Send(byte channel, byte[] data, ENetPacketFlags flags)
	{
		IntPtr packet = ENet.enet_packet_create(data, (UIntPtr)data.Length, (uint)flags);
		if (ENet.enet_peer_send(native, channel, packet) < 0)
		{
			ENet.enet_packet_destroy(packet);
			return false;
		}
		return true;
	}

	/// <summary>Asks the peer to disconnect; a DISCONNECT event follows once it agrees.</summary>
	public void Disconnect(uint data = 0)
	{
		ENet.enet_peer_disconnect(native, data);
	}

	/// <summary>Drops the peer at once without telling the remote side or raising an event.</summary>
	public void Reset()
	{
		ENet.enet_peer_reset(native);
	}
}

/// <summary>A local endpoint: a client host (no address) or a server bound to an address.</summary>
public sealed class ENetHost : IDisposable
{
	private IntPtr _native;

	private ENetHost(IntPtr native)
	{
		_native = native;
	}

	/// <summary>A host that accepts no incoming connections, for connecting out.</summary>
	public static ENetHost CreateClient(int peerCount, int channelLimit)
	{
		return Create(IntPtr.Zero, peerCount, channelLimit);
	}

	/// <summary>A host listening on address:port (a dotted IP or a host name).</summary>
	public static ENetHost CreateServer(string address, ushort port, int peerCount, int channelLimit)
	{
		ENet.Initialize();
		ENet.NativeAddress addr = ENet.MakeAddress(address, port);
		IntPtr addrPtr = Marshal.AllocHGlobal(Marshal.SizeOf<ENet.NativeAddress>());
		try
		{
			Marshal.StructureToPtr(addr, addrPtr, false);
			return Create(addrPtr, peerCount, channelLimit);
		}
		finally
		{
			Marshal.FreeHGlobal(addrPtr);
		}
	}

	private static ENetHost Create(IntPtr address, int peerCount, int channelLimit)
	{
		ENet.Initialize();
		IntPtr host = ENet.enet_host_create(address, (UIntPtr)peerCount, (UIntPtr)channelLimit, 0, 0);
		if (host == IntPtr.Zero)
		{
			throw new InvalidOperationException("enet_host_create failed");
		}
		return new ENetHost(host);
	}

	/// <summary>Starts connecting; a CONNECT (or, on failure, DISCONNECT) event follows.</summary>
	public ENetPeer Connect(string address, ushort port, int channelCount, uint data = 0)
	{
		ENet.NativeAddress addr = ENet.MakeAddress(address, port);
		IntPtr peer = ENet.enet_host_connect(_native, ref addr, (UIntPtr)channelCount, data);
		return peer == IntPtr.Zero ? null : new ENetPeer(peer);
	}

	/// <summary>
	/// Sends queued packets and waits up to timeoutMs for one event. Returns true with the event
	/// when one happened.
	/// </summary>
	public bool Service(int timeoutMs, out ENetEvent e)
	{
		e = default(ENetEvent);
		ENet.NativeEvent native;
		int result = ENet.enet_host_service(_native, out native, (uint)timeoutMs);
		if (result <= 0)
		{
			return false;
		}

		e.type = (ENetEventType)native.type;
		e.peer = native.peer == IntPtr.Zero ? null : new ENetPeer(native.peer);
		if (native.packet != IntPtr.Zero)
		{
			ENet.NativePacket packet = Marshal.PtrToStructure<ENet.NativePacket>(native.packet);
			e.packet = new byte[(int)packet.dataLength];
			Marshal.Copy(packet.data, e.packet, 0, e.packet.Length);
			ENet.enet_packet_destroy(native.packet);
		}
		return true;
	}

	public void Flush()
	{
		ENet.enet_host_flush(_native);
	}

	public void Dispose()
	{
		if (_native != IntPtr.Zero)
		{
			ENet.enet_host_destroy(_native);
			_native = IntPtr.Zero;
		}
	}
}

/// <summary>The library calls.</summary>
public static class ENet
{
	private const string LIB = "libenet.so.7";
	private static bool _initialized;
	private static readonly object _sync = new object();

	/// <summary>Initializes the library once per process.</summary>
	public static void Initialize()
	{
		lock (_sync)
		{
			if (!_initialized)
			{
				if (enet_initialize() != 0)
				{
					throw new InvalidOperationException("enet_initialize failed");
				}
				_initialized = true;
			}
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeAddress
	{
		public uint host;
		public ushort port;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeEvent
	{
		public int type;
		public IntPtr peer;
		public byte channelID;
		public uint data;
		public IntPtr packet;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct NativePacket
	{
		public UIntPtr referenceCount;
		public uint flags;
		public IntPtr data;
		public UIntPtr dataLength;
	}

	internal static NativeAddress MakeAddress(string address, ushort port)
	{
		NativeAddress addr = new NativeAddress();
		addr.port = port;
		if (enet_address_set_host(ref addr, Encoding.ASCII.GetBytes(address + "\0")) != 0)
		{
			throw new ArgumentException("cannot resolve " + address);
		}
		return addr;
	}

	[DllImport(LIB)] internal static extern int enet_initialize();
	[DllImport(LIB)] internal static extern int enet_address_set_host(ref NativeAddress address, byte[] hostName);
	[DllImport(LIB)] internal static extern IntPtr enet_host_create(IntPtr address, UIntPtr peerCount, UIntPtr channelLimit, uint incomingBandwidth, uint outgoingBandwidth);
	[DllImport(LIB)] internal static extern void enet_host_destroy(IntPtr host);
	[DllImport(LIB)] internal static extern IntPtr enet_host_connect(IntPtr host, ref NativeAddress address, UIntPtr channelCount, uint data);
	[DllImport(LIB)] internal static extern int enet_host_service(IntPtr host, out NativeEvent e, uint timeout);
	[DllImport(LIB)] internal static extern void enet_host_flush(IntPtr host);
	[DllImport(LIB)] internal static extern IntPtr enet_packet_create(byte[] data, UIntPtr dataLength, uint flags);
	[DllImport(LIB)] internal static extern void enet_packet_destroy(IntPtr packet);
	[DllImport(LIB)] internal static extern int enet_peer_send(IntPtr peer, byte channelID, IntPtr packet);
	[DllImport(LIB)] internal static extern void enet_peer_disconnect(IntPtr peer, uint data);
	[DllImport(LIB)] internal static extern void enet_peer_reset(IntPtr peer);
}
