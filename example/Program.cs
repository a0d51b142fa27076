/*
 * Main builds one scene with Cargar from the command-line arguments, then passes each line read
 * from standard input to Ejecutar and writes back the text it returns. Cargar resets the shared
 * engine state and sets up a NetworkManager with its transport. It then adds either the sphere
 * test objects or, through CrearCarreira, the full race scene, and runs one frame. CrearCarreira
 * keeps the UI pieces in static fields that Ejecutar and Ver read later, so Cargar must run before
 * commands such as slider, boton or ver.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using MLAPI;
using MLAPI.Connection;
using MLAPI.Transports.UNET;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the Unity editor's part: builds the race scene (or the test scene with "prueba"), runs the
/// player loop at 50 frames a second and turns typed lines into the player's input.
/// </summary>
public class Program
{
    const float paso = 0.02f;
    static Slider slider;
    static Button[] botones;
    static Text[] voltas;
    static TextMeshProUGUI textoCuentaAtras;
    static ControlUIPlayer controlUI;
    /// <summary>
    /// Only CrearCarreira or the prueba branch sets these, and Cargar never clears them. Ver tests
    /// controlUI and sphera3 with Unity's null, so a reference left from a scene that Engine.Clear
    /// destroyed reads as absent.
    /// </summary>
    static MoverSphera3 sphera3;

    public static void Main(string[] args)
    {
        Cargar(args);
        string linea;
        while ((linea = Console.ReadLine()) != null)
            Console.Write(Ejecutar(linea));
    }

    /// <summary>
    /// Builds the scene that the arguments name, as a .unity scene would hold it, and runs one frame.
    /// </summary>
    public static void Cargar(params string[] args)
    {
        // Destroys every object of an earlier scene and resets input, GUI, time and platform, so
        // each repeated call starts from the same state.
        Engine.Clear();
        foreach (string arg in args)
            if (Enum.TryParse(arg, out RuntimePlatform plataforma))
                Application.platform = plataforma;
        GameObject red = new GameObject("NetworkManager");
        // The object is active, so AddComponent runs NetworkManager's Awake at once and Singleton
        // points at this manager before anything looks it up.
        NetworkManager manager = red.AddComponent<NetworkManager>();
        manager.NetworkConfig.NetworkTransport = red.AddComponent<UNetTransport>();
        if (args.Contains("prueba"))
        {
            red.AddComponent<CrearRedPrueba2>();
            // Prefab returns an inactive object, so the sphere script gets no Awake and no frames
            // until a clone is instantiated, and Find skips it.
            GameObject sphera = Prefab("Sphera");
            sphera.AddComponent<MoverSphera2>();
            // CrearRedPrueba2 picks the prefab by the number of clients: one entry for each player.
            manager.NetworkConfig.NetworkPrefabs.AddRange(new[] { sphera, sphera, sphera });
            sphera3 = new GameObject("Sphera3").AddComponent<MoverSphera3>();
        }
        else
        {
            CrearCarreira(red, manager);
        }
        // This first frame runs Start on each enabled behaviour and then one OnGUI, so a ver right
        // after Cargar already shows what the scene draws.
        Engine.Frame(paso);
    }

    static void CrearCarreira(GameObject red, NetworkManager manager)
    {
        red.AddComponent<CreandoRedServidor>();
        GameObject camara = Obxecto("Main Camera", "MainCamera");
        camara.AddComponent<Camera>();
        camara.AddComponent<CamaraFollowPlayer>();
        slider = new GameObject("Slider").AddComponent<Slider>();
        botones = new[] { new GameObject("BotonEsquerda").AddComponent<Button>(), new GameObject("BotonDereita").AddComponent<Button>() };
        textoCuentaAtras = new GameObject("CuentaAtras").AddComponent<TextMeshProUGUI>();
        voltas = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            voltas[i] = new GameObject("Voltas" + (i + 1)).AddComponent<Text>();
            voltas[i].text = "2";
        }
        // Campos runs after AddComponent, so the component's Awake has already run when these
        // fields are set.
        controlUI = Campos(Obxecto("ControlPlayer", "ControlPlayer").AddComponent<ControlUIPlayer>(), ("slider", slider), ("velRotacionDESKTOP", 100));
        // GameController starts disabled, so Engine.Frame gives it no Start or updates until
        // something enables it.
        Campos(Obxecto("GameController", "GameController").AddComponent<GameController>(), ("voltas", voltas), ("TextCuentaAtras", textoCuentaAtras),
            ("slider", slider), ("botones", botones), ("cuentaAtras", 3f)).enabled = false;
        // Start slots lie on z = 0 at x = 2, 4 and 6. For i = 0, 2 * 0 + 2 = 2 is the slot the
        // host's car gets.
        Transform saida = Obxecto("PosicionesSaida", "PosicionesSaida").transform;
        for (int i = 0; i < 3; i++)
        {
            Transform pos = new GameObject("PosPlayer" + (i + 1)).transform;
            pos.parent = saida;
            pos.position = new Vector3(2 * i + 2, 0, 0);
        }
        Obxecto("Meta", "Meta").AddComponent<Collider>();
        Obxecto("Caida", "Caida");
        Obxecto("CaidaAudio", "CaidaAudio");
        // Each clip lasts 1 second, so an AudioSource that plays one reports isPlaying for the
        // next second of frames.
        AudioClip[] audios = { new AudioClip { name = "caida", length = 1 }, new AudioClip { name = "choque", length = 1 } };
        for (int i = 1; i <= 3; i++)
        {
            GameObject coche = Prefab("Coche" + i);
            coche.AddComponent<Rigidbody>();
            coche.AddComponent<AudioSource>();
            Campos(coche.AddComponent<ControlarPlayer>(), ("audios", audios));
            manager.NetworkConfig.NetworkPrefabs.Add(coche);
        }
    }

    static GameObject Obxecto(string nome, string etiqueta) => new GameObject(nome) { tag = etiqueta };

    static GameObject Prefab(string nome)
    {
        GameObject prefab = new GameObject(nome);
        prefab.SetActive(false);
        prefab.AddComponent<NetworkObject>();
        return prefab;
    }

    // Sets serialized fields, private ones too, as Unity's scene loading does.
    static T Campos<T>(T componente, params (string, object)[] campos)
    {
        // Fields are looked up on the static type T, private ones included. A name T doesn't
        // declare makes GetField return null, and SetValue then throws a NullReferenceException.
        foreach ((string nome, object valor) in campos)
            typeof(T).GetField(nome, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(componente, valor);
        return componente;
    }

    /// <summary>
    /// Runs one typed command and returns what it prints.
    /// </summary>
    public static string Ejecutar(string linea)
    {
        // Arguments are split on single spaces, so a missing argument surfaces as an
        // IndexOutOfRangeException caught below. An empty line gives p[0] == "" and reaches the
        // default case.
        string[] p = linea.Trim().Split(' ');
        try
        {
            switch (p[0])
            {
                case "pulsar":
                    // Pulsar only records the label. The frame that follows lets the OnGUI button
                    // with that label return true once.
                    GUILayout.Pulsar(p[1]);
                    Engine.Frame(paso);
                    break;
                case "escribir":
                    GUILayout.Escribir(p[1]);
                    Engine.Frame(paso);
                    break;
                case "eje":
                    Input.PonerEje(p[1], Numero(p[2]));
                    break;
                case "raton":
                    Input.PonerRaton(0, p[1] == "1");
                    break;
                case "slider":
                    slider.value = Numero(p[1]);
                    controlUI.ControlSlider();
                    break;
                case "boton":
                    controlUI.ControlBoton(int.Parse(p[1]));
                    break;
                case "conectar":
                    NetworkManager.Singleton.ConnectClient();
                    break;
                case "choque":
                case "salir":
                    // The other object is found by tag first, then by name: choque Caida finds the
                    // Caida-tagged object and choque 1 finds the car named 1. If neither matches,
                    // the Collision carries a null gameObject.
                    CocheLocal().SendMessage(p[0] == "choque" ? "OnCollisionEnter" : "OnCollisionExit", new Collision { gameObject = GameObject.FindGameObjectWithTag(p[1]) ?? GameObject.Find(p[1]) });
                    break;
                case "meta":
                    CocheLocal().SendMessage("OnTriggerEnter", GameObject.FindGameObjectWithTag("Meta").GetComponent<Collider>());
                    break;
                case "esperar":
                    // Seconds become whole frames by rounding: esperar 0.5 gives Math.Round(0.5 /
                    // 0.02) = 25 frames, and a value under 0.01 runs none.
                    for (int i = (int)Math.Round(Numero(p[1]) / paso); i > 0; i--)
                        Engine.Frame(paso);
                    break;
                case "ver":
                    return Ver();
                default:
                    return "Comando descoñecido: " + linea + "\n";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException || e is System.Collections.Generic.KeyNotFoundException)
        {
            return "Non se pode: " + linea + " (" + e.Message + ")\n";
        }
        return "";
    }

    static float Numero(string texto) => float.Parse(texto, CultureInfo.InvariantCulture);

    static GameObject CocheLocal() => NetworkManager.Singleton.ConnectedClients[NetworkManager.Singleton.LocalClientId].PlayerObject.gameObject;

    static string Ver()
    {
        NetworkManager manager = NetworkManager.Singleton;
        StringBuilder s = new StringBuilder();
        s.AppendLine("GUI: " + string.Join(" ", GUILayout.pantalla));
        s.AppendLine("Mode: " + (manager.IsHost ? "Host" : manager.IsServer ? "Server" : manager.IsClient ? "Client" : "-") + "; clientes: " + manager.ConnectedClients.Count
            + "; ConnectAddress: " + manager.GetComponent<UNetTransport>().ConnectAddress);
        if (controlUI)
        {
            if (textoCuentaAtras.enabled)
                s.AppendLine("Conta: " + textoCuentaAtras.text);
            s.AppendLine("Voltas: " + string.Join(" ", voltas.Select(v => v.text)));
            s.AppendLine("Agochados: " + string.Join(" ", new Component[] { slider, botones[0], botones[1] }.Where(c => !c.gameObject.activeSelf).Select(c => c.name)));
            // TryGetValue keeps ver working before the local client exists. son is then null and
            // no sound line is printed.
            AudioSource son = manager.ConnectedClients.TryGetValue(manager.LocalClientId, out NetworkClient local) ? local.PlayerObject.GetComponent<AudioSource>() : null;
            if (son && son.isPlaying)
                s.AppendLine("Son: " + son.clip.name);
        }
        foreach (NetworkClient cliente in manager.ConnectedClientsList)
            s.AppendLine("Xogador " + cliente.PlayerObject.name + ": posición " + cliente.PlayerObject.transform.position + ", rotación " + cliente.PlayerObject.transform.rotation.eulerAngles);
        if (Camera.main)
            s.AppendLine("Cámara: " + Camera.main.transform.position);
        if (sphera3)
            s.AppendLine("Sphera3: " + sphera3.transform.position);
        return s.ToString();
    }
}
