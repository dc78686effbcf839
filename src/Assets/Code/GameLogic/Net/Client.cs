/*
 * Server-side state for one connected player, wrapping its socket in a ConnectionHandler that
 * reads incoming packets and flushes outgoing ones. Initialize must run first, because Read, Send,
 * AddPacket and IsConnected all go through the handler it creates. Outgoing packets queue through
 * AddPacket, and the Currency setter queues one itself.
 */
using System.Collections.Generic;
using NORTERIX;
using System.Net.Sockets;
using System.Net;
using UnityEngine;
using System;
using Steamworks;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Libaries.NORTERIXUnity.Net;
using Assets.Code.Libaries.Generic;
using Assets.Code.GameLogic.UI.Server;


namespace Assets.Code.GameLogic.Net
{
    public class Client : aClient
    {
        public string PlayerName { get; set; }
        public bool HasLoadedMap { get; set; }
        public CSteamID SteamID { get; set; }
        public string IP { get; set; }
        public IPEndPoint UDP_POINT { get; set; }

        NORTERIX.ConnectionHandler ConnectionHandler;

        private int _currency = 0;
        public bool IsConnected
        {
            get { return ConnectionHandler.IsAlive(); }
        }
        public int Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                // Every assignment sends a CurrencyChange to this player, even when the value is
                // the same.
                AddPacket(new CurrencyChange() { NewValue = value });
            }
        }
        public LivingEntity Fish;
        /// <summary>
        /// Converts the stored IP string on each read, for the Steam auth call.
        /// </summary>
        public uint intIP { get { return NORTERIX.SteamUtils.GetUIntIP32(IP); } }
        public bool ConfirmedBySteam { get; set; }

        public override void Initialize(Socket newConnection)
        {
            ConnectionHandler = new ConnectionHandler(newConnection, new ClientPacketExecturor(this));
            // The IP string is taken from the socket's remote end point here.
            IP = (newConnection.RemoteEndPoint as IPEndPoint).Address.ToString();
        }

        public void Read()
        {
            ConnectionHandler.ReadAndExecute();
        }

        public void Send()
        {
            try
            {
                ConnectionHandler.FlushOutPackets();
            }
            catch (SocketException e)
            {
                // On a socket failure, logging and removal from the server are queued with
                // RunOnUnity.RunFrame rather than done inline.
                RunOnUnity.RunFrame(() =>
                {
                    Debug.LogException(e);
                    Server.Remove(this);
                });
            }
        }

        public long Ping { get; set; }

        public string Version { get; set; }
        public void AddPacket(PacketForPlayer packet)
        {
            ConnectionHandler.SendPacket(packet);
        }
    }
}
