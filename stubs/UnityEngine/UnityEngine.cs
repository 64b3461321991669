// A plain stand-in for the Unity engine and the Android activity with its ad SDKs, which can't run
// here: only what SDKManager calls and what the host (the example or a test) needs to drive it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal virtual bool alive => true;

        /// <summary>
        /// Casts to GameObject, so passing a Component throws here, while Unity's DestroyImmediate
        /// also removes a single component.
        /// </summary>
        public static void DestroyImmediate(Object obj) => GameObject.live.Remove((GameObject)obj);

        // No scenes load here, so there is nothing to survive.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static implicit operator bool(Object exists) => exists != null && exists.alive;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
        }

        internal override bool alive => live.Contains(this);

        public static GameObject Find(string name) => live.Find(go => go.name == name);

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            _components.Add(component);
            Invoke(component, "Awake", null);
            return component;
        }

        /// <summary>
        /// A name no component has is skipped silently; Unity's default SendMessage logs an error
        /// when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in _components)
            {
                Invoke(component, methodName, value);
            }
        }

        private static void Invoke(Component component, string methodName, object value)
        {
            var method = component.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal override bool alive => gameObject.alive;
    }

    public class MonoBehaviour : Component
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform
    {
        Android,
        WindowsEditor
    }

    public static class Application
    {
        // The platform the host set: the Android player unless told otherwise.
        public static RuntimePlatform platform = RuntimePlatform.Android;

        public static void Quit() => Console.WriteLine("Application.Quit(): the player quits");
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        // The key the host set as down in this frame.
        public static KeyCode keyDown;

        /// <summary>
        /// True in every frame while the host leaves the key set, unlike Unity, which reports a
        /// press only in its frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) =>
            JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    // The activity: each call is printed with its arguments.
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args) =>
            Console.WriteLine(methodName + "(" + string.Join(", ", Array.ConvertAll(args, Format)) + ")");

        // Only getChannel is asked: the build channel, from CHANNEL, else default.
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return (T)(object)(Environment.GetEnvironmentVariable("CHANNEL") ?? "default");
        }

        private static string Format(object arg) => arg is string text ? "\"" + text + "\"" : arg.ToString();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();
    }
}
