/*
 * Connects to a server over TCP when constructed, then on each update writes the local player into
 * the world, sends the queued input actions together with the player state in one fixed-size
 * packet, and replaces the world with the newest frame received. If the connection failed or has
 * closed, only the local player write happens.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

public unsafe class Client : NetworkManager
{
    TcpClient tcp = new TcpClient();
    Connection connection;

    public Client(string host)
    {
        try
        {
            // Waits at most three seconds; on timeout or error connection stays null and update
            // does no network work.
            if (!tcp.ConnectAsync(host, PORT).Wait(3000))
                throw new TimeoutException("timed out");
            tcp.NoDelay = true;
            connection = new Connection(tcp.Client);
            Debug.Log("connected to " + host);
        }
        catch (Exception e)
        {
            Debug.Log("could not connect to " + host + ": " + e.GetBaseException().Message);
        }
    }

    public override void update(World world, InputActionManager inputActionManager)
    {
        writePlayer(world, SystemHolder.instance.playerId, localPlayer());
        if (connection == null || connection.closed)
            return;

        // the queued actions go to the server instead of being applied here
        List<InputAction> actions = inputActionManager.inputActions;
        ClientToServerPacket packet = new ClientToServerPacket { player = localPlayer() };
        // At most MAX_ACTIONS go out per update; the rest stay queued for the next one.
        packet.actionCount = Math.Min(actions.Count, ClientToServerPacket.MAX_ACTIONS);
        for (int i = 0; i < packet.actionCount; ++i)
            *(InputAction*)(packet.actions + i * ClientToServerPacket.ACTION_SIZE) = actions[i];
        actions.RemoveRange(0, packet.actionCount);
        connection.send(new ReadOnlySpan<byte>(&packet, sizeof(ClientToServerPacket)));

        connection.receive();
        byte[] newest = null;
        // Every received frame is drained, but only the last one is loaded and older ones are
        // dropped.
        for (byte[] frame; (frame = connection.next()) != null;)
            newest = frame;
        if (newest != null)
            world.load(newest);

        if (connection.closed)
            Debug.Log("disconnected from server");
    }

    public override void Dispose()
    {
        tcp.Close();
    }
}
