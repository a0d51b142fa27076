/*
 * Start-up menu that guesses this machine's IPv4 address and shows it in an editable field with
 * Host and Client buttons until networking starts. The host accepts at most three connections and
 * gives each one a player prefab chosen by join order.
 */
using MLAPI;
using MLAPI.Transports.UNET;
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using UnityEngine;

public class CreandoRedServidor : MonoBehaviour
{
    string ipservidor = "127.0.0.1";
    void Start()
    {
        // The last IPv4 unicast address found on any interface wins; if none is found, the
        // loopback default stays.
        foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
        {

            foreach (UnicastIPAddressInformation addr in netInterface.GetIPProperties().UnicastAddresses)
            {

                if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                    ipservidor = addr.Address.ToString();

            }

        }
    }

    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10, 10, 500, 500));
        if (!NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer)
        {
            GUIStyle guista = new GUIStyle();
            guista.fontSize = 30;
            // A client connects to whatever this field holds, so the host's address is typed here.
            ipservidor = GUILayout.TextField(ipservidor, guista);
            StartButtons();

        }

        GUILayout.EndArea();
    }

    void StartButtons()
    {
        if (GUILayout.Button("Host", GUILayout.Height(200)))
        {

            // Registered before StartHost so the host's own connection also goes through the
            // check.
            NetworkManager.Singleton.ConnectionApprovalCallback += ApprovalCheck;
            NetworkManager.Singleton.StartHost();

        }

        if (GUILayout.Button("Client", GUILayout.Height(200)))
        {
          
            gameObject.GetComponent<UNetTransport>().ConnectAddress = ipservidor;
            NetworkManager.Singleton.StartClient();
        }
    }
    void ColocarPlayerInicio()
    {
        if (NetworkManager.Singleton.ConnectedClients.TryGetValue(NetworkManager.Singleton.LocalClientId, out var networkedClient))
        {
            var player = networkedClient.PlayerObject.GetComponent<ControlarPlayer>();
        }
    }
    void ApprovalCheck(byte[] arg1, ulong arg2, NetworkManager.ConnectionApprovedDelegate callback)
    {
        // A fourth connection is refused.
        if (NetworkManager.Singleton.ConnectedClients.Values.Count >= 3)
        {
            callback(false, null, false, null, null);
            return;
        }

        // The prefab is picked by how many clients are already connected: the host, with none yet,
        // gets index 0, the next client index 1, then index 2.
        arg2 = MLAPI.Spawning.NetworkSpawnManager.GetPrefabHashFromIndex(NetworkManager.Singleton.ConnectedClients.Values.Count);


        // Approves the connection and creates the player from that prefab at the origin;
        // ControlarPlayer.Awake then moves it to its start slot.
        callback(true, arg2, true, Vector3.zero, Quaternion.identity);
    }

    static void StatusLabels()
    {
        var mode = NetworkManager.Singleton.IsHost ?
            "Host" : NetworkManager.Singleton.IsServer ? "Server" : "Client";

        GUILayout.Label("Num Clientes: " + NetworkManager.Singleton.ConnectedClients.Values.Count);
        GUILayout.Label("Transport: " +
            NetworkManager.Singleton.NetworkConfig.NetworkTransport.GetType().Name);
        GUILayout.Label("Mode: " + mode);


    }

}
