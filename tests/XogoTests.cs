/*
 * xUnit tests rebuild a scene with Program.Cargar and run commands through Program.Ejecutar via
 * Ordes. They then check the printed ver report, or reach objects through GameObject.Find, the
 * NetworkManager and GameController singletons, and reflection on ControlarPlayer's private
 * methods. Every wait advances the shared clock in 0.02 s frames, so the times in the command
 * strings set how many frames each behaviour gets. Several tests call Cargar twice to compare
 * platforms or roles, relying on it clearing the previous scene.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using MLAPI;
using MLAPI.Transports.UNET;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene through the start and drives it with the commands a player types.
public class XogoTests
{
    /// <summary>
    /// Slot PosPlayer1: x = 2 * 0 + 2 with y = z = 0.
    /// </summary>
    static readonly Vector3 saida1 = new Vector3(2, 0, 0);

    /// <summary>
    /// Lines run in order and their outputs are concatenated, so a rejected command shows up in the
    /// returned text instead of failing the test.
    /// </summary>
    static string Ordes(string ordes) => string.Concat(ordes.Split('\n').Select(Program.Ejecutar));
    static Transform Coche(string nome) => GameObject.Find(nome).transform;
    static GameController Xogo => GameController.Instance;
    // Calls a car's private method, as the player loop or an RPC would.
    static void Chamar(string coche, string metodo, params object[] args) =>
        typeof(ControlarPlayer).GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Coche(coche).GetComponent<ControlarPlayer>(), args);
    static ControlUIPlayer Controis => GameObject.FindGameObjectWithTag("ControlPlayer").GetComponent<ControlUIPlayer>();

    static void Preto(Vector3 esperado, Vector3 real)
    {
        Assert.True(Math.Abs(esperado.x - real.x) + Math.Abs(esperado.y - real.y) + Math.Abs(esperado.z - real.z) < 0.01f, esperado + " != " + real);
    }

    [Fact]
    public void MenuMostraEnderezoEBotonsAtaHost()
    {
        Program.Cargar();
        string ip = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Select(a => a.Address.ToString()).LastOrDefault() ?? "127.0.0.1";
        Assert.Contains("GUI: [" + ip + "] <Host> <Client>\n", Ordes("ver"));
        // After Host is pressed, the next frame draws nothing, so the GUI line is empty.
        Assert.Contains("GUI: \n", Ordes("pulsar Host\nesperar 0.02\nver"));
    }

    [Fact]
    public void HostCreaCoche0NaPrimeiraSaida()
    {
        Program.Cargar();
        Assert.False(Xogo.enabled);
        Ordes("pulsar Host");
        NetworkObject coche = NetworkManager.Singleton.ConnectedClients[0].PlayerObject;
        Assert.Equal("0", coche.name);
        Assert.Equal(saida1, coche.transform.position);
        Assert.True(Xogo.enabled);
    }

    [Fact]
    public void ConexionsRecibenCoche2ECoche3EUnhaCuartaNon()
    {
        Program.Cargar();
        // The host's own client plus three conectar make four requests; only three are admitted,
        // one per Coche prefab.
        Ordes("pulsar Host\nconectar\nconectar\nconectar\nesperar 0.1");
        Assert.Equal(3, NetworkManager.Singleton.ConnectedClients.Count);
        Assert.Equal(new Vector3(4, 0, 0), Coche("1").position);
        Assert.Equal(new Vector3(6, 0, 0), Coche("2").position);
        // Writing the car's Position network variable directly moves it by the next frame.
        Coche("2").GetComponent<ControlarPlayer>().Position.Value = new Vector3(6, 0, 3);
        Ordes("esperar 0.02");
        Assert.Equal(new Vector3(6, 0, 3), Coche("2").position);
    }

    [Fact]
    public void ClienteUsaEnderezoEscrito()
    {
        Program.Cargar();
        Ordes("escribir 127.0.0.5\npulsar Client");
        Assert.Equal("127.0.0.5", NetworkManager.Singleton.GetComponent<UNetTransport>().ConnectAddress);
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
    }

    [Fact]
    public void HostContaTresSegundosEArrinca()
    {
        Program.Cargar();
        Assert.Contains("Conta: 2\n", Ordes("pulsar Host\nesperar 0.5\nver"));
        Assert.Equal(2, Xogo.cuentaAtrasRed.Value);
        Assert.False(Xogo.startGame);
        Assert.DoesNotContain("Conta", Ordes("esperar 2\nver"));
        Assert.True(Xogo.startGame);
    }

    [Fact]
    public void TecladoAceleraEXiraSoPorRibaDe025()
    {
        Program.Cargar();
        // esperar 3 lets the countdown finish; the 0.2 s that follows is 10 frames of full
        // throttle and steering.
        Ordes("pulsar Host\nesperar 3\neje Horizontal 1\neje Vertical 1\nesperar 0.2");
        Transform coche = Coche("0");
        Assert.Equal(saida1.x, coche.position.x);
        Assert.InRange(coche.position.z, 0.01f, 0.05f);
        Assert.Equal(0, coche.rotation.eulerAngles.y);
        Ordes("esperar 0.5");
        Assert.InRange(coche.rotation.eulerAngles.y, 40, 50);
        Assert.Equal(coche.position, coche.GetComponent<ControlarPlayer>().Position.Value);
        Assert.Equal(coche.rotation.eulerAngles, coche.GetComponent<ControlarPlayer>().Rotation.Value);
    }

    [Fact]
    public void ControisEnPantallaNoMobilEAgochadosNoEscritorio()
    {
        Program.Cargar("Android");
        string ver = Ordes("pulsar Host\nesperar 3\neje Vertical 1\nslider 1\nboton -50\nesperar 1\nver");
        Assert.Equal(1, Controis.velocidad);
        Assert.Equal(-50, Controis.velRotacion);
        // A rotation of -50 for 1 s gives -50 degrees of yaw, which eulerAngles reports as (-50 +
        // 360) % 360 = 310.
        Preto(new Vector3(0, 310, 0), Coche("0").rotation.eulerAngles);
        Assert.Contains("Agochados: \n", ver);
        // Without Android, Cargar returns to the machine's own platform, where the slider and both
        // buttons are hidden.
        Program.Cargar();
        Assert.Contains("Agochados: Slider BotonEsquerda BotonDereita\n", Ordes("pulsar Host\nesperar 0.02\nver"));
    }

    [Fact]
    public void MetaQuitaVoltasEGañaQuenChegaA0()
    {
        Program.Cargar();
        Assert.Contains("Voltas: 1 2 2\n", Ordes("pulsar Host\nconectar\nesperar 3.5\nslider 1\nmeta\nver"));
        Chamar("1", "NotificarCambioVueltaClientRpc", "1");
        string fin = Ordes("esperar 1.1\nmeta\nslider 1\nesperar 4.5\nver");
        Assert.Contains("Conta: Xogador P0 GAÑOU!!!\nVoltas: 2 2 2\n", fin);
        Assert.True(Xogo.endGame);
        Assert.Equal(0, Controis.velocidad);
        Assert.Equal(saida1, Coche("0").position);
        // After the race the owner of car 1 re-runs Awake each step, as its FixedUpdate does.
        Chamar("1", "Awake");
        Assert.Equal(new Vector3(4, 0, 0), Coche("1").position);
        Assert.Contains("Conta: 2\n", Ordes("esperar 0.6\nver"));
        Assert.False(Xogo.startGame || Xogo.endGame);
    }

    [Fact]
    public void CaidaVolveASaidaEParaTresSegundos()
    {
        Program.Cargar("Android");
        Assert.Contains("Conta: 2\n", Ordes("pulsar Host\nesperar 3\nslider 1\nesperar 1\nchoque Caida\nesperar 0.5\nver"));
        Assert.Equal(0, Controis.velocidad);
        Assert.Equal(0, GameObject.Find("Slider").GetComponent<Slider>().value);
        Ordes("slider 1\nesperar 1");
        Assert.Equal(saida1, Coche("0").position);
        Assert.DoesNotContain("Conta", Ordes("esperar 1.6\nslider 1\nesperar 0.5\nver"));
        Assert.True(Coche("0").position.z > 0.4f);
    }

    [Fact]
    public void SonDeChoqueSenReiniciarEDeCaida()
    {
        Program.Cargar();
        Ordes("pulsar Host\nconectar");
        Assert.DoesNotContain("Son:", Ordes("choque Meta\nver"));
        Assert.Contains("Son: choque\n", Ordes("choque 1\nver"));
        // The first 1 s choque clip ends at 1.0 s. A restart at 0.5 s would keep it playing until
        // 1.5 s, so silence at 1.1 s shows the second hit did not restart it.
        Assert.DoesNotContain("Son:", Ordes("esperar 0.5\nchoque 1\nesperar 0.6\nver"));
        Assert.Contains("Son: caida\n", Ordes("salir CaidaAudio\nver"));
    }

    [Fact]
    public void CamaraDetrasEEnRibaDoCoche()
    {
        Program.Cargar();
        Ordes("pulsar Host\nesperar 3\nslider 1\neje Horizontal 0.9\nesperar 1");
        Transform coche = Coche("0"), camara = Camera.main.transform;
        Assert.True(coche.rotation.eulerAngles.y > 80);
        Preto(coche.position - coche.forward * 2 + Vector3.up * 0.6f, camara.position);
        // The camera is 2 behind and 0.6 above the car, so it stands sqrt(2² + 0.6²) = sqrt(4.36)
        // away and faces the car.
        Preto(coche.position - camara.position, camara.forward * MathF.Sqrt(4.36f));
    }

    [Fact]
    public void EscenaDeProbaColocaSpherasEMostraModo()
    {
        Program.Cargar("prueba");
        string ver = Ordes("pulsar Host\nconectar\nesperar 0.02\nver");
        Assert.Contains("GUI: Num Clientes2 Transport: UNetTransport Mode: Host\n", ver);
        Assert.Contains("Xogador Sphera(Clone): posición (0.00, 0.00, 0.00)", ver);
        // The host's sphere sits at z = 0 and the next client's at z = 1.
        Assert.Contains("Xogador Sphera(Clone): posición (0.00, 0.00, 1.00)", ver);
        Program.Cargar("prueba");
        Assert.Contains("GUI: Num Clientes0 Transport: UNetTransport Mode: Server\n", Ordes("pulsar Server\nesperar 0.02\nver"));
    }

    [Fact]
    public void Sphera3AvanzaMentresORatoEstaPulsado()
    {
        Program.Cargar("prueba");
        // Held for one second and released for one, Sphera3 ends at z = 1: it advances only while
        // the mouse is down.
        Assert.Contains("Sphera3: (0.00, 0.00, 1.00)", Ordes("raton 1\nesperar 1\nraton 0\nesperar 1\nver"));
        GameObject.Find("Sphera3").transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        // Turned 90 degrees about Y, forward becomes +x, so another held second adds 1 to x.
        Assert.Contains("Sphera3: (1.00, 0.00, 1.00)", Ordes("raton 1\nesperar 1\nver"));
    }

    [Fact]
    public void VoltaSoTrasUnSegundoEAvanzando()
    {
        Program.Cargar();
        // Crossing the finish with slider 0 or -1 counts no lap.
        Assert.Contains("Voltas: 2 2 2\n", Ordes("pulsar Host\nesperar 3.5\nslider 0\nmeta\nslider -1\nmeta\nver"));
        // The first meta with slider 1 counts; the second, only 0.9 s later, does not.
        Assert.Contains("Voltas: 1 2 2\n", Ordes("slider 1\nmeta\nesperar 0.9\nmeta\nver"));
    }

    [Fact]
    public void InformeDeVoltaDoutroNomeIgnorase()
    {
        Program.Cargar();
        Ordes("pulsar Host\nconectar");
        // Lap reports naming 1 and 3, sent through car 0, change no counter.
        Chamar("0", "NotificarCambioVueltaServerRpc", "1");
        Chamar("0", "NotificarCambioVueltaClientRpc", "3");
        Assert.Contains("Voltas: 2 2 2\n", Ordes("ver"));
    }
}
