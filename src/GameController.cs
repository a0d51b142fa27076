/*
 * Singleton race state. The host counts cuentaAtras down and shares it through a server-written
 * network variable, and every instance starts the race when that value reaches 0. XogadorMorto
 * pauses the local race for an on-screen three-second countdown. finXogo shows the winner and
 * resets the lap texts, and five seconds later the start countdown is rearmed.
 */
using MLAPI;
using MLAPI.Messaging;
using MLAPI.NetworkVariable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameController : NetworkBehaviour
{
    public NetworkVariableInt cuentaAtrasRed = new NetworkVariableInt(new NetworkVariableSettings
    {
        WritePermission = NetworkVariablePermission.ServerOnly,
        ReadPermission = NetworkVariablePermission.Everyone
    });
    [SerializeField] public  Text [] voltas;
    [SerializeField] private TextMeshProUGUI TextCuentaAtras;
    [SerializeField] private Slider slider;
    [SerializeField] private Button[] botones;
    public float cuentaAtras;
    /// <summary>
    /// Copy of the inspector value, restored when a race ends so the next start counts from it
    /// again.
    /// </summary>
    private float cuentaAtrasInicial;
    public bool endGame;
    private static GameController _instance;
    private float cuentaAtrasMuerto;
    public bool xogadorMorto;
    private bool _startGame;
    public static GameController Instance { get { return _instance; } }
    public bool startGame { get { return _startGame; } }
    private void Start()
    {
        cuentaAtrasInicial = cuentaAtras;
        // Desktop builds hide the touch buttons and slider; keyboard input in ControlUIPlayer
        // replaces them.
        if (Application.platform == RuntimePlatform.WindowsPlayer|| Application.platform == RuntimePlatform.LinuxPlayer)
        {
            botones[0].gameObject.SetActive(false);
            botones[1].gameObject.SetActive(false);
            slider.gameObject.SetActive(false);
        }
    }
    void Awake()
    {
        // A second instance destroys its whole GameObject, so the first one stays the Instance.
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
    }

    public void finXogo(string nomeGañador)
    {
        //mostrar texto ^^ Gañador
        TextCuentaAtras.text = "Xogador P" + nomeGañador + " GAÑOU!!!";
        TextCuentaAtras.enabled = true;
        endGame = true;
        cuentaAtrasMuerto = 5;
        // Every lap text is set to 2, the starting lap count for the next race.
        foreach (Text volta in voltas)
            volta.text = "2";
    }
    public void XogadorMorto()
    {
        cuentaAtrasMuerto = 3;
        _startGame = false;
        TextCuentaAtras.enabled = true;
        xogadorMorto = true;
        
    }
    [ClientRpc(Delivery =RpcDelivery.Unreliable)]
    private void ActualizarCuentaAtrasClientRpc()
    {
        cuentaAtrasRed.Value = (int)cuentaAtras;
    }
    private void Update()
    {
        if (endGame)
        {
            cuentaAtrasMuerto -= Time.deltaTime;
            if (cuentaAtrasMuerto <= 0)
            {
                _startGame = false;
                endGame = false;
                cuentaAtras = cuentaAtrasInicial;
            }

            return;
        }

        if (xogadorMorto)
        {
            cuentaAtrasMuerto -= Time.deltaTime;
            // Truncates, so 2.7 seconds left shows 2, and 0 shows during the last second.
            TextCuentaAtras.text = ( (int)cuentaAtrasMuerto).ToString();
            if (cuentaAtrasMuerto <= 0)
            {
                cuentaAtrasMuerto = 0;
                //agochar texto hasmorto
                xogadorMorto = false;
                _startGame = true;
                TextCuentaAtras.enabled = false;
            }
            return;
        }
        if (startGame)
            return;

        if (IsHost)
        {
            cuentaAtras -= Time.deltaTime;
            // Casting truncates: an initial 3.5 shows 3, 2 and 1, then reaches 0 after 2.5
            // seconds, once the value drops below 1.
            cuentaAtrasRed.Value = (int)cuentaAtras;
        }
        TextCuentaAtras.text = cuentaAtrasRed.Value.ToString();
        // Clients read the host's value, so everyone starts together; startGame then skips this
        // branch.
        if (cuentaAtrasRed.Value == 0)
        {
            TextCuentaAtras.enabled = false;
            _startGame = true;
        }
    }
}
