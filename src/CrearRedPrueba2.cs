/*
 * Test menu with Host, Client and Server buttons that turns into a status readout once networking
 * starts. Its approval callback spreads players along +Z and calls
 * MoverSphera2.InicializarPosicion on the last listed client.
 */
using MLAPI;
using MLAPI.Transports.UNET;
using UnityEngine;


public class CrearRedPrueba2 : MonoBehaviour
{
    void OnGUI()
    {

        GUILayout.BeginArea(new Rect(10, 10, 300, 300));
        if (!NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer)
        {
            StartButtons();
        }
        else
        {
            StatusLabels();
        }

        GUILayout.EndArea();
    }

    void StartButtons()
    {

        

        if (GUILayout.Button("Host"))
        {
            //Server && CLient
            
            NetworkManager.Singleton.ConnectionApprovalCallback += ApprovalCheck;
            NetworkManager.Singleton.StartHost();

        }

        if (GUILayout.Button("Client"))
        {
            //Cliente
            NetworkManager.Singleton.StartClient();


        }

        if (GUILayout.Button("Server"))
        {
            //Servidor
            NetworkManager.Singleton.StartServer();
        }
    }
    void ApprovalCheck(byte[] arg1, ulong arg2, NetworkManager.ConnectionApprovedDelegate callback)
    {

        // The prefab is chosen by how many clients are already connected.
        arg2 = MLAPI.Spawning.NetworkSpawnManager.GetPrefabHashFromIndex(NetworkManager.Singleton.ConnectedClients.Values.Count);

        // Each existing connection adds one unit along +Z, so a third connection, with 2 already
        // connected, spawns at (0, 0, 2).
        callback(true, arg2, true, Vector3.forward * NetworkManager.Singleton.ConnectedClients.Values.Count, Quaternion.identity);
        // Takes the last entry of the client list and, if it has a MoverSphera2, moves it to one
        // unit per connection minus one; with 2 connected that is (0, 0, 1).
        MoverSphera2 player = NetworkManager.Singleton.ConnectedClientsList[NetworkManager.Singleton.ConnectedClients.Values.Count - 1].PlayerObject.GetComponent<MoverSphera2>();
        if (player)
        {
            Debug.Log("Actualizando posicion: " + player.name);
            player.InicializarPosicion(Vector3.forward * (NetworkManager.Singleton.ConnectedClients.Values.Count - 1));
        }
    }

    static void StatusLabels()
    {
        // Host is checked first, since a host is also a server.
        var mode = NetworkManager.Singleton.IsHost ?
            "Host" : NetworkManager.Singleton.IsServer ? "Server" : "Client";

        GUILayout.Label("Num Clientes" + NetworkManager.Singleton.ConnectedClients.Values.Count);
        GUILayout.Label("Transport: " +
            NetworkManager.Singleton.NetworkConfig.NetworkTransport.GetType().Name);
        GUILayout.Label("Mode: " + mode);

    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



}
