/*
 * Moves and syncs one racer. The owning client drives its Rigidbody from ControlUIPlayer input and
 * publishes position and rotation in LateUpdate, and every other copy applies those values in
 * FixedUpdate. Awake places the body at a start slot picked from the object's name, and hitting a
 * "Caida" object sends it back there and starts GameController's death countdown. Crossing "Meta"
 * goes through a server RPC and then a client RPC that lowers that player's lap text and ends the
 * race at zero.
 */
using MLAPI;
using MLAPI.Messaging;
using MLAPI.NetworkVariable;
using MLAPI.Serialization;
using UnityEngine;

public class ControlarPlayer : NetworkBehaviour
{
    [SerializeField] private AudioClip[] audios;
    /// <summary>
    /// Position and Rotation (Euler angles) are written only by the owner; other copies place their
    /// body from them in FixedUpdate's else branch.
    /// </summary>
    public NetworkVariableVector3 Position = new NetworkVariableVector3(new NetworkVariableSettings
    {
        WritePermission = NetworkVariablePermission.OwnerOnly,
        ReadPermission = NetworkVariablePermission.Everyone
    });
    public NetworkVariableVector3 Rotation = new NetworkVariableVector3(new NetworkVariableSettings
    {
        WritePermission = NetworkVariablePermission.OwnerOnly,
        ReadPermission = NetworkVariablePermission.Everyone
    });
    private Vector3 temp = Vector3.zero;
    /// <summary>
    /// Seconds since the last counted lap or reset; a lap counts only after at least one second, so
    /// re-entering the trigger sooner adds nothing.
    /// </summary>
    private float tempoDesdeMeta;
    private Rigidbody rb;
    private float rotacion;
    private ControlUIPlayer controlUIPlayer;
    private string posName;
    private void Awake()
    {
        

        // Spawned prefab names containing 1, 2 or 3 pick a start slot and are renamed to "0", "1"
        // or "2". Once a slot is picked the checks are skipped, so re-running Awake keeps both.
        if(posName == null && gameObject.name.IndexOf("1") >= 0)
        {
            posName = "PosPlayer1";
            gameObject.name = "0";
        }
        if (posName == null && gameObject.name.IndexOf("2") >= 0)
        {
            posName = "PosPlayer2";
            gameObject.name = "1";
        }
        if (posName == null && gameObject.name.IndexOf("3") >= 0)
        {
            posName = "PosPlayer3";
            gameObject.name = "2";
        }
        rb = GetComponent<Rigidbody>();
        // Needs objects tagged ControlPlayer and PosicionesSaida, with a child named by posName,
        // or these lookups throw.
        controlUIPlayer = GameObject.FindGameObjectWithTag("ControlPlayer").GetComponent<ControlUIPlayer>();
        rb.MoveRotation(GameObject.FindGameObjectWithTag("PosicionesSaida").transform.Find(posName).rotation);
        Position.Value = transform.position = GameObject.FindGameObjectWithTag("PosicionesSaida").transform.Find(posName).position;
       Rotation.Value = GameObject.FindGameObjectWithTag("PosicionesSaida").transform.Find(posName).rotation.eulerAngles;
        transform.rotation = GameObject.FindGameObjectWithTag("PosicionesSaida").transform.Find(posName).rotation;
        GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().enabled = true;

    }
    
    public void InicializarPosicion(Vector3 pos)
    {
        
        transform.position = pos;
        Position.Value = pos;
        rb.position = pos;
    }
    private void Start()
    {
        Camera.main.GetComponent<CamaraFollowPlayer>().FollowPlayer();
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Hitting an object whose name parses as an integer, such as another renamed player, plays
        // the second clip unless a sound is already playing.
        if (int.TryParse(collision.gameObject.name, out int i) && !GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().clip = audios[1];
                GetComponent<AudioSource>().Play();
        }
        if (collision.gameObject.CompareTag("Caida"))
        {

            // Back to the start slot; tempoDesdeMeta is reset so the next Meta crossing needs
            // another second.
            Position.Value = transform.position = GameObject.FindGameObjectWithTag("PosicionesSaida").transform.Find(posName).position;
            Rotation.Value = GameObject.FindGameObjectWithTag("PosicionesSaida").transform.Find(posName).rotation.eulerAngles;
            rb.rotation = GameObject.FindGameObjectWithTag("PosicionesSaida").transform.Find(posName).rotation;
            GameController.Instance.XogadorMorto();
            tempoDesdeMeta = 0;
        }
       
    }
    
    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("CaidaAudio"))
        {
                 GetComponent<AudioSource>().clip = audios[0];
                 GetComponent<AudioSource>().Play();
            
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (IsClient && IsOwner)
        {
            // Counts only while speed is positive, so reversing through the line takes no lap.
            if (other.CompareTag("Meta") && tempoDesdeMeta >= 1f && controlUIPlayer.velocidad > 0)
            {
                NotificarCambioVueltaServerRpc(gameObject.name);
                tempoDesdeMeta = 0;
            }
        }
    }
    [ServerRpc(Delivery = RpcDelivery.Reliable)]
    private void NotificarCambioVueltaServerRpc(string playername)
    {
        if (playername != gameObject.name)
            return;
        NotificarCambioVueltaClientRpc(gameObject.name);
    }
    [ClientRpc(Delivery = RpcDelivery.Reliable)]
    private void NotificarCambioVueltaClientRpc(string playername)
    {
        //UI
        if (!int.TryParse(playername, out int indice) || indice < 0 || indice >= GameController.Instance.voltas.Length)
            return;
        // Lap texts hold laps remaining: player "1" showing "2" drops to "1", and reaching 0
        // declares the winner.
        int voltas=int.Parse(GameController.Instance.voltas[indice].text)-1;
        GameController.Instance.voltas[indice].text = voltas.ToString();
        if (voltas == 0)
        {
            GameController.Instance.finXogo(gameObject.name);
        }
    }
    private void FixedUpdate()
    {
        if (IsClient && IsOwner && GameController.Instance.endGame)
        {
            // While the race is over, the owner is held at its start slot every physics step.
            Awake();
            return;
        }


        if (IsClient && IsOwner && GameController.Instance.startGame && ! GameController.Instance.xogadorMorto)
        {
            
            tempoDesdeMeta += Time.deltaTime;
            // Speed 4 at a 0.02 s step moves the body 0.08 units along its facing.
            temp = rb.transform.forward * controlUIPlayer.velocidad * Time.deltaTime;
            rb.MovePosition(rb.transform.position + temp);

            // Turning needs a speed magnitude above 0.25; a rate of 90 at a 0.02 s step turns 1.8
            // degrees.
            if (Mathf.Abs(controlUIPlayer.velocidad) > 0.25f)
            {
                if (controlUIPlayer.botonPulsado)
                    rotacion = controlUIPlayer.velRotacion * Time.deltaTime;
                else
                    rotacion = 0;

                temp.Set(0, rotacion, 0);
                Quaternion turn = Quaternion.Euler(temp);
                rb.MoveRotation(rb.rotation * turn);
            }
        }
        else
        {
            // Non-owners, and the owner before the start or while dead, take the last synced
            // values.
            rb.position = Position.Value;
            rb.rotation = Quaternion.Euler(Rotation.Value);
        }

        
    }
    private void LateUpdate()
    {

        if (IsClient && IsOwner)
        {
            // Written after all movement so other copies get this frame's pose.
            Position.Value = rb.transform.position;
            Rotation.Value = rb.rotation.eulerAngles;
        }
        
    }
}
