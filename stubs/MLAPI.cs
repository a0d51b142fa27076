// Stand-in for Unity's MLAPI networking package: one process and no network. The host or server
// approves the connection requests that ConnectClient stands for and spawns their player objects;
// a prefab's hash is its index in NetworkConfig.NetworkPrefabs; RPCs run where they are called.
using System;
using System.Collections.Generic;
using MLAPI.Connection;
using MLAPI.Transports;
using UnityEngine;

namespace MLAPI
{
    public class NetworkManager : MonoBehaviour
    {
        public delegate void ConnectionApprovedDelegate(bool createPlayerObject, ulong? playerPrefabHash, bool approved, Vector3? position, Quaternion? rotation);

        public static NetworkManager Singleton { get; private set; }
        public Action<byte[], ulong, ConnectionApprovedDelegate> ConnectionApprovalCallback;
        public NetworkConfig NetworkConfig = new NetworkConfig();
        public Dictionary<ulong, NetworkClient> ConnectedClients = new Dictionary<ulong, NetworkClient>();
        public List<NetworkClient> ConnectedClientsList = new List<NetworkClient>();
        /// <summary>
        /// LocalClientId is never assigned here, so it stays 0 in every role. In MLAPI a connecting
        /// client is given its own id.
        /// </summary>
        public ulong LocalClientId { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        ulong seguinteId;

        void Awake() => Singleton = this;
        public void StartServer() => IsServer = true;
        /// <summary>
        /// Only IsClient is set: no connection request goes out and no client is added. MLAPI's
        /// StartClient instead connects through the transport.
        /// </summary>
        public void StartClient() => IsClient = true;

        public void StartHost()
        {
            IsServer = IsClient = true;
            ConnectClient();
        }

        // A client's connection request reaching the server; the host's own client comes this way too.
        public void ConnectClient()
        {
            if (!IsServer)
                return;
            ulong id = seguinteId++;
            (ConnectionApprovalCallback ?? ((datos, clientId, aprobar) => aprobar(true, null, true, null, null)))(new byte[0], id, (crear, hash, aprobado, posicion, rotacion) =>
            {
                if (!aprobado)
                    return;
                NetworkClient cliente = new NetworkClient { ClientId = id };
                ConnectedClients[id] = cliente;
                ConnectedClientsList.Add(cliente);
                if (crear)
                {
                    GameObject xogador = Instantiate(NetworkConfig.NetworkPrefabs[(int)(hash ?? 0)], posicion ?? Vector3.zero, rotacion ?? Quaternion.identity);
                    cliente.PlayerObject = xogador.GetComponent<NetworkObject>();
                    cliente.PlayerObject.OwnerClientId = id;
                }
            });
        }
    }

    public class NetworkConfig
    {
        public NetworkTransport NetworkTransport;
        public List<GameObject> NetworkPrefabs = new List<GameObject>();
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsHost => NetworkManager.Singleton.IsHost;
        public bool IsClient => NetworkManager.Singleton.IsClient;
        public bool IsOwner => NetworkObject.OwnerClientId == NetworkManager.Singleton.LocalClientId;
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
    }
}

namespace MLAPI.Connection
{
    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }
}

namespace MLAPI.Spawning
{
    public static class NetworkSpawnManager
    {
        public static ulong GetPrefabHashFromIndex(int index) => (ulong)index;
    }
}

namespace MLAPI.Transports
{
    public abstract class NetworkTransport : MonoBehaviour { }
}

namespace MLAPI.Transports.UNET
{
    public class UNetTransport : NetworkTransport
    {
        public string ConnectAddress = "127.0.0.1";
    }
}

namespace MLAPI.Messaging
{
    public enum RpcDelivery { Reliable, Unreliable }

    public class ServerRpcAttribute : Attribute
    {
        public RpcDelivery Delivery;
    }

    public class ClientRpcAttribute : Attribute
    {
        public RpcDelivery Delivery;
    }
}

namespace MLAPI.NetworkVariable
{
    public enum NetworkVariablePermission { Everyone, ServerOnly, OwnerOnly }

    public class NetworkVariableSettings
    {
        public NetworkVariablePermission WritePermission, ReadPermission;
    }

    // Settings are kept, not enforced: there is no other process to keep out.
    public class NetworkVariable<T>
    {
        public NetworkVariableSettings Settings;
        /// <summary>
        /// Value is a plain field here, so setting it raises no OnValueChanged event, unlike
        /// MLAPI's Value property.
        /// </summary>
        public T Value;
        public NetworkVariable(NetworkVariableSettings settings) { Settings = settings; }
    }

    public class NetworkVariableVector3 : NetworkVariable<Vector3>
    {
        public NetworkVariableVector3(NetworkVariableSettings settings) : base(settings) { }
    }

    public class NetworkVariableInt : NetworkVariable<int>
    {
        public NetworkVariableInt(NetworkVariableSettings settings) : base(settings) { }
    }
}

namespace MLAPI.Serialization
{
    public interface INetworkSerializable { }
}
