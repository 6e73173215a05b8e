/*
 * Network glue. It holds a fixed-size packet layout for one player's state plus raw input action
 * bytes, and a base class whose update runs against the world and the input action manager. It
 * also has helpers that capture the local player and store a player in the world's slot table, and
 * a buffered non-blocking socket wrapper for subclasses. The single-player variant only trims the
 * player table down to the local player.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Size pins the struct at 200 bytes; actions holds MAX_ACTIONS slots of ACTION_SIZE bytes each,
/// 144 bytes in all.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 200)]
public unsafe struct ClientToServerPacket
{
    public const int MAX_ACTIONS = 4;
    public const int ACTION_SIZE = 36; // sizeof(InputAction)

    public PlayerData player;
    public int actionCount;
    public fixed byte actions[MAX_ACTIONS * ACTION_SIZE];
}

public abstract class NetworkManager
{
    public const int PORT = 27960;

    public abstract void update(World world, InputActionManager inputActionManager);
    public virtual void Dispose() {}

    public static PlayerData localPlayer()
    {
        Transform t = SystemHolder.instance.playerObject.transform;
        return new PlayerData { id = SystemHolder.instance.playerId, position = t.position, rotation = t.eulerAngles };
    }

    // writes into the slot holding id, else into the first empty slot
    public static void writePlayer(World world, NetUid id, PlayerData data)
    {
        // One pass both looks for the id and remembers the first empty slot, and a match wins even
        // if an empty slot came earlier. If the id is absent and every slot is taken, slot stays
        // -1 and the data is dropped.
        int slot = -1;
        for (int i = 0; i < PlayerSlots.COUNT; ++i)
        {
            NetUid slotId = world.data.players.get(i).id;
            if (slotId == id) { slot = i; break; }
            if (slot == -1 && slotId == default(NetUid)) slot = i;
        }
        if (slot != -1)
            world.data.players.set(slot, data);
    }

    // a non-blocking socket with a receive and a send buffer
    protected class Connection
    {
        public Socket socket;
        public bool closed;
        public NetUid playerId;
        byte[] received = new byte[1024];
        int start, end;
        byte[] unsent = new byte[1024];
        int unsentCount;

        public Connection(Socket socket)
        {
            this.socket = socket;
            socket.Blocking = false;
        }

        public bool sending => unsentCount > 0;

        public void receive()
        {
            // The unread bytes from start to end move to the front first, so the buffer grows only
            // when unread data fills it.
            Buffer.BlockCopy(received, start, received, 0, end -= start);
            start = 0;
            while (true)
            {
                // The buffer doubles when full so each read has room, and reading goes on until
                // the socket would block.
                if (end == received.Length)
                    Array.Resize(ref received, received.Length * 2);
                int n = socket.Receive(received, end, received.Length - end, SocketFlags.None, out SocketError error);
                if (error == SocketError.WouldBlock)
                    return;
                // On a stream socket, a successful zero-byte read means the peer has shut down its
                // side.
                if (error != SocketError.Success || n == 0)
                {
                    closed = true;
                    return;
                }
                end += n;
            }
        }

        // the next whole received frame: size bytes, or (size < 0) an int length and that many bytes; null if not all here yet
        public byte[] next(int size = -1)
        {
            int head = size < 0 ? 4 : 0;
            if (end - start < head)
                return null;
            if (size < 0)
                size = BitConverter.ToInt32(received, start);
            if (end - start < head + size)
                return null;
            // Example: with size -1 and the first four bytes holding 10, a frame needs 14 buffered
            // bytes and returns the 10 bytes after the prefix.
            byte[] frame = received[(start + head)..(start + head + size)];
            start += head + size;
            return frame;
        }

        // queues bytes and sends what the socket takes now
        public void send(ReadOnlySpan<byte> bytes)
        {
            if (unsentCount + bytes.Length > unsent.Length)
                Array.Resize(ref unsent, Math.Max(unsent.Length * 2, unsentCount + bytes.Length));
            bytes.CopyTo(unsent.AsSpan(unsentCount));
            unsentCount += bytes.Length;
            int n = socket.Send(unsent, 0, unsentCount, SocketFlags.None, out SocketError error);
            if (error != SocketError.Success && error != SocketError.WouldBlock)
                closed = true;
            // The sent prefix is dropped and the rest shifted to the front, to go out on a later
            // send call.
            Buffer.BlockCopy(unsent, n, unsent, 0, unsentCount -= n);
        }
    }
}

public class SingleplayerNetworkManager : NetworkManager
{
    public override void update(World world, InputActionManager inputActionManager)
    {
        // single player: nobody else is in the world
        for (int i = 0; i < PlayerSlots.COUNT; ++i)
            if (world.data.players.get(i).id != SystemHolder.instance.playerId)
                world.data.players.set(i, default);
        writePlayer(world, SystemHolder.instance.playerId, localPlayer());
    }
}
