using System.Net.Sockets;
using Assets.Code.GameLogic.Net;
using UnityEngine;

namespace Assets.Code.Libaries.NORTERIXUnity.Net
{
    /// <summary>
    /// Base of a game server component. Start creates the ConnectionManager that turns accepted
    /// sockets into clients through GetFreeServerClient and AddClient.
    /// </summary>
    public abstract class aServer : MonoBehaviour
    {
        protected ConnectionManager ConnectionManager;

        protected virtual void Start()
        {
            ConnectionManager = new ConnectionManager(this);
        }

        protected virtual void FixedUpdate()
        {
        }

        public abstract void Remove(Client client);

        public abstract aClient GetFreeServerClient(Socket newConnection);

        public abstract void AddClient(aClient client);
    }
}
