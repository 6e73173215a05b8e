/*
 * Hosts the game over TCP on PORT. Each update it accepts waiting connections and reads whole
 * client packets, writing each sender's player state into its slot and appending its input actions
 * to the shared list. It then drops closed clients and empties their slots, and sends every client
 * the full world save. The host's own player is written after the client packets, so the snapshot
 * carries it too. A snapshot is a 4-byte length followed by the save bytes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using UnityEngine;

public unsafe class Server : NetworkManager
{
    TcpListener listener;
    List<Connection> clients = new List<Connection>();

    public Server()
    {
        // IPAddress.Any listens on all local interfaces; Start throws a SocketException if the
        // port is already bound.
        listener = new TcpListener(IPAddress.Any, PORT);
        listener.Start();
        Debug.Log("server listening on port " + PORT);
    }

    public override void update(World world, InputActionManager inputActionManager)
    {
        // Pending doesn't block, so accepting stops as soon as no connection is waiting.
        while (listener.Pending())
        {
            clients.Add(new Connection(listener.AcceptSocket()));
            Debug.Log("client connected");
        }

        foreach (Connection client in clients)
        {
            client.receive();
            // Drains every complete packet buffered this update; the loop ends when next gives
            // null.
            for (byte[] frame; (frame = client.next(sizeof(ClientToServerPacket))) != null;)
            {
                ClientToServerPacket packet = MemoryMarshal.Read<ClientToServerPacket>(frame);
                // Kept on the connection so the disconnect step below can empty this player's
                // slot.
                client.playerId = packet.player.id;
                writePlayer(world, packet.player.id, packet.player);
                // Only actionCount actions are read, each ACTION_SIZE bytes after the previous
                // one, and copied by value into the shared list.
                for (int i = 0; i < packet.actionCount; ++i)
                    inputActionManager.inputActions.Add(*(InputAction*)(packet.actions + i * ClientToServerPacket.ACTION_SIZE));
            }
        }

        // FindAll returns a separate list, so removing from clients inside this loop is allowed.
        foreach (Connection client in clients.FindAll(c => c.closed))
        {
            Debug.Log("client disconnected");
            // A default PlayerData holds the empty NetUid, which marks the slot as free.
            writePlayer(world, client.playerId, default);
            client.socket.Close();
            clients.Remove(client);
        }

        writePlayer(world, SystemHolder.instance.playerId, localPlayer());

        byte[] save = world.save();
        // Example: a 1000-byte save gives a 1004-byte snapshot whose first 4 bytes hold 1000 in
        // the machine's byte order.
        byte[] snapshot = new byte[4 + save.Length];
        BitConverter.TryWriteBytes(snapshot, save.Length);
        save.CopyTo(snapshot, 4);
        foreach (Connection client in clients)
            client.send(client.sending ? default : snapshot); // a slow client skips snapshots
    }

    public override void Dispose()
    {
        foreach (Connection client in clients)
            client.socket.Close();
        listener.Stop();
    }
}
