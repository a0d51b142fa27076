/*
 * Holds the speed and turn input that ControlarPlayer reads. On mobile, UI callbacks set these
 * values from a slider and buttons. On Windows and Linux players, Update builds them from the
 * Vertical and Horizontal axes once the race has started.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlUIPlayer : MonoBehaviour
{
    private bool plataformamobil;
    [SerializeField] private int velRotacionDESKTOP;
    [SerializeField] private Slider slider;
    private bool _botonPulsado;
    private int _velRotacion;
    private float _velocidad;
    public float velocidad { get { return _velocidad; } }
    public bool botonPulsado { get { return _botonPulsado; } }
    public int velRotacion { get { return _velRotacion; } }
    public void ControlSlider()
    {
        _velocidad = slider.value;
    }
    public void ControlBoton(int valor)
    {
        // Any nonzero value counts as pressed, and its sign and size become the turn rate; 0
        // releases the button.
        _botonPulsado = valor == 0 ? false : true;
        _velRotacion = valor;
    }
    private void Start()
    {
        if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            plataformamobil = false;
        }
        else
        {
            plataformamobil = true;
        }
    }
    private void Update()
    {
        // Death or race end zeroes speed and the slider on every platform, before the start check.
        if (GameController.Instance.xogadorMorto || GameController.Instance.endGame)
        {
            _velocidad=0;
            slider.value = 0;
        }
        else if (!GameController.Instance.startGame)
        {
            return;
        }
        else if (plataformamobil)
        {
            return;
        }
        else
        {
            // Desktop speed accumulates, so holding Vertical fully for one second adds about 1,
            // and that speed stays after release.
            _velocidad += Input.GetAxis("Vertical") * Time.deltaTime;

            if (Input.GetAxis("Horizontal") != 0)
            {
                _botonPulsado = true;
                _velRotacion = (int)(Input.GetAxis("Horizontal") * velRotacionDESKTOP);
            }
            else
            {
                _botonPulsado = false;
            }
        }
    }
}
