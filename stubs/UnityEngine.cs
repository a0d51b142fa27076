// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, TMPro): only the members the scripts
// call, a scene of GameObjects, a player loop run by Engine.Frame and Unity's null; no rendering,
// physics or sound output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Engine
    {
        internal static List<GameObject> escena = new List<GameObject>();
        static readonly string[] fases = { "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI" };

        // One frame of the player loop: each phase walks a copy of the active objects' enabled
        // behaviours, so what a phase creates or enables joins from the next phase.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            GUILayout.pantalla.Clear();
            // FixedUpdate runs exactly once per frame here, with the frame's delta. Unity runs it
            // on its own fixed timestep, zero or more times per frame.
            foreach (string fase in fases)
                foreach (MonoBehaviour b in escena.Where(g => g.activeSelf).SelectMany(g => g.componentes.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList())
                {
                    if (b.destruido)
                        continue;
                    if (!b.iniciado)
                    {
                        b.iniciado = true;
                        b.Chamar("Start");
                    }
                    if (fase != "Start")
                        b.Chamar(fase);
                }
        }

        public static void Clear()
        {
            escena.ToList().ForEach(Object.Destroy);
            Input.ejes.Clear();
            Input.botones.Clear();
            GUILayout.pantalla.Clear();
            GUILayout.clic = GUILayout.texto = null;
            Time.time = Time.deltaTime = 0;
            Application.platform = Application.propia;
        }
    }

    public class Object
    {
        internal bool destruido;
        public virtual string name { get; set; }

        // Unity's null: a destroyed object equals null and is false.
        public static bool operator ==(Object a, Object b) => a is null || a.destruido ? b is null || b.destruido : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object b && this == b;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o)
        {
            // Destruction is immediate: the object leaves the scene and reads as null at once.
            // Unity delays it until after the current frame's update loop.
            o.destruido = true;
            if (o is GameObject g)
            {
                Engine.escena.Remove(g);
                g.componentes.ForEach(c => c.destruido = true);
            }
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copia = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copia.activo = false;
            copia.transform.position = position;
            copia.transform.rotation = rotation;
            // Only [SerializeField] fields are copied, no child objects are cloned, and the clone
            // is always activated. Unity also copies public serializable fields and the whole
            // hierarchy, and keeps the original's active state.
            foreach (Component c in original.componentes.Where(c => !(c is Transform)))
            {
                Component novo = copia.Engadir(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.IsDefined(typeof(SerializeField)))
                        f.SetValue(novo, f.GetValue(c));
            }
            copia.SetActive(true);
            return copia;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> componentes = new List<Component>();
        internal bool activo = true;
        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf => activo;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Engadir(typeof(Transform));
            Engine.escena.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)Engadir(typeof(T));

        // Awake runs as the component is added to an active object, even when it is disabled.
        internal Component Engadir(Type tipo)
        {
            Component c = (Component)Activator.CreateInstance(tipo);
            c.gameObject = this;
            componentes.Add(c);
            if (activo)
                Espertar(c);
            return c;
        }

        static void Espertar(Component c)
        {
            if (c is MonoBehaviour b && !b.esperto)
            {
                b.esperto = true;
                b.Chamar("Awake");
            }
        }

        public void SetActive(bool value)
        {
            activo = value;
            if (value)
                componentes.ToList().ForEach(Espertar);
        }

        public T GetComponent<T>() => componentes.OfType<T>().FirstOrDefault();
        public bool CompareTag(string t) => tag == t;
        public static GameObject FindGameObjectWithTag(string t) => Engine.escena.FirstOrDefault(g => g.activo && g.tag == t);
        public static GameObject Find(string n) => Engine.escena.FirstOrDefault(g => g.activo && g.name == n);

        public void SendMessage(string methodName, object value)
        {
            // A message that no behaviour handles is dropped silently. Unity's SendMessage logs an
            // error by default when there is no receiver.
            foreach (MonoBehaviour b in componentes.OfType<MonoBehaviour>().ToList())
                b.Chamar(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class MonoBehaviour : Component
    {
        public bool enabled = true;
        internal bool esperto, iniciado;

        // Calls the script's method by name, private or not, as Unity does.
        internal void Chamar(string metodo, params object[] args) =>
            GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args.Length > 0 ? args : null, null);
    }

    // Positions are world positions: a parent only groups its children for Find.
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;
        public Vector3 forward => rotation * Vector3.forward;
        public void Translate(Vector3 translation) => position = position + rotation * translation;
        public Transform Find(string n) => Engine.escena.Select(g => g.transform).FirstOrDefault(t => t.parent == this && t.name == n);

        public void LookAt(Vector3 worldPosition)
        {
            N.Vector3 f = N.Vector3.Normalize((worldPosition - position).n), r = N.Vector3.Normalize(N.Vector3.Cross(N.Vector3.UnitY, f)), u = N.Vector3.Cross(f, r);
            rotation = new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 n => new N.Vector3(x, y, z);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.n * d);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    // Y up; Euler angles in degrees, applied Z, then X, then Y.
    public struct Quaternion
    {
        internal N.Quaternion q;
        internal Quaternion(N.Quaternion q) { this.q = q; }
        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) => new Vector3(N.Vector3.Transform(v.n, a.q));
        public static Quaternion Euler(Vector3 euler) => new Quaternion(Xiro(N.Vector3.UnitY, euler.y) * Xiro(N.Vector3.UnitX, euler.x) * Xiro(N.Vector3.UnitZ, euler.z));
        static N.Quaternion Xiro(N.Vector3 eixo, float graos) => N.Quaternion.CreateFromAxisAngle(eixo, graos * MathF.PI / 180);
        static float Graos(float radians) => (radians * 180 / MathF.PI + 360) % 360;

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
                return new Vector3(Graos(MathF.Asin(Math.Clamp(-f.y, -1, 1))), Graos(MathF.Atan2(f.x, f.z)), Graos(MathF.Atan2(r.y, u.y)));
            }
        }
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are ignored and nothing is stored, unlike Unity's Rect.
        /// </summary>
        public Rect(float x, float y, float width, float height) { }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        internal static RuntimePlatform propia = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// platform is settable here so a scene can act as another platform. Unity's
        /// Application.platform is read-only.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = propia;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Axes and mouse buttons are held by the start, as keys would be.
    public static class Input
    {
        internal static Dictionary<string, float> ejes = new Dictionary<string, float>();
        internal static HashSet<int> botones = new HashSet<int>();
        /// <summary>
        /// The set value is returned at once, without the smoothing Unity applies to keyboard axes.
        /// </summary>
        public static float GetAxis(string axisName) => ejes.GetValueOrDefault(axisName);
        public static bool GetMouseButton(int button) => botones.Contains(button);
        public static void PonerEje(string nombre, float valor) => ejes[nombre] = valor;

        public static void PonerRaton(int boton, bool pulsado)
        {
            if (pulsado)
                botones.Add(boton);
            else
                botones.Remove(boton);
        }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUILayoutOption { }

    // Records what each OnGUI draws; a click or typed text set by the start is taken once.
    public static class GUILayout
    {
        public static List<string> pantalla = new List<string>();
        internal static string clic, texto;
        public static void Pulsar(string etiqueta) => clic = etiqueta;
        public static void Escribir(string valor) => texto = valor;
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static void Label(string text) => pantalla.Add(text);

        public static string TextField(string text, GUIStyle style)
        {
            text = texto ?? text;
            texto = null;
            pantalla.Add("[" + text + "]");
            return text;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            pantalla.Add("<" + text + ">");
            if (text != clic)
                return false;
            clic = null;
            return true;
        }
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// MovePosition and MoveRotation set the transform at once. In Unity they take effect at
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => this.position = position;
        public void MoveRotation(Quaternion rot) => rotation = rot;
    }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    // A blank clip: only its length.
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        float fin = -1;
        public AudioClip clip;
        public bool isPlaying => Time.time < fin;
        public void Play() => fin = Time.time + clip.length;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Button : MonoBehaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
