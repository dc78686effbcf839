/*
 * Server-bound packet carrying a Steam auth ticket and a connection number. The layout is the
 * connection, the ticket length, then one byte per ticket byte. On execution the server submits
 * the ticket with the client's IP to Steam game server authentication, records the result, and
 * grants the starting currency.
 */
using NORTERIX;
using System.Collections.Generic;
using System.Net.Sockets;
using Steamworks;
using Assets.Code.Libaries.Generic;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;

public class LoginConfirmationPacket : PacketForServer
{
    int connection;
    byte[] token;
    public LoginConfirmationPacket(){}
    public LoginConfirmationPacket(byte[] token, int connection)
    {
        this.token = token;
        this.connection = connection;
    }

    protected override int GetOpCode()
    {
        return 4;
    }

    protected override void enSerialize(ByteStream bytestream)
    {
        bytestream.AddInt(connection);
        bytestream.AddInt(token.Length);
        for (int i = 0; i < token.Length; ++i)
        {
            bytestream.AddByte(token[i]);
        }
    }

    protected override void deSerialize(ByteStream bytestream)
    {
        connection = bytestream.GetInt();
        // The length read here decides how many bytes follow, so it must match what enSerialize
        // wrote.
        int length = bytestream.GetInt();
        var received = new List<byte>();
        for (int i = 0; i < length; ++i)
        {
            received.Add((byte)bytestream.GetByte());
        }
        token = received.ToArray();

    }

    public override void Execute(Client client)
    {
        if (client != null)
        {
            CSteamID s = client.SteamID;
            // The client's IP is passed as the 32-bit form from Client.intIP.
            var b = SteamGameServer.SendUserConnectAndAuthenticate(client.intIP, token, (uint)token.Length, out s);
            client.ConfirmedBySteam = b;
            // Starting currency is StartingPoints times 30, e.g. 10 gives 300; it is granted
            // whether or not Steam confirmed, and the setter sends it to the player.
            client.Currency = (int)(JsonMonoSingleton<ServerSettings, ServerSettings.B, ServerSettings.S, ServerSettings.I, ServerSettings.F>.Instance[ServerSettings.F.StartingPoints] * 30.0f);
        }
    }
}
