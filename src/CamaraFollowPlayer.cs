/*
 * Once FollowPlayer has been called, the camera is placed behind the local player's networked
 * object every frame and aimed at it.
 */
using MLAPI;
using UnityEngine;

public class CamaraFollowPlayer : MonoBehaviour
{
    private Camera camara;
    private NetworkObject networkplayer;
    private bool empezarASeguir;

    private void Awake()
    {
        camara = GetComponent<Camera>();
    }
    public void FollowPlayer()
    {
        networkplayer = NetworkManager.Singleton.ConnectedClients[NetworkManager.Singleton.LocalClientId].PlayerObject;
        empezarASeguir = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (empezarASeguir && networkplayer!=null)
        {

            // The camera sits 2 units behind the player along its facing and 0.6 up, so a player
            // at the origin facing +Z puts it at (0, 0.6, -2).
            camara.transform.position = networkplayer.transform.position - networkplayer.transform.forward * 2f + Vector3.up * 0.6f;
            camara.transform.LookAt(networkplayer.transform.position);
        }
    }
}
