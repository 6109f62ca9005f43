// Stand-in for the Unity engine, TextMesh Pro and WebRTC.
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        public GameObject gameObject;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class GameObject
    {
        readonly List<MonoBehaviour> components = new();

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName)
        {
            // A method that no component has is skipped silently, whereas Unity's SendMessage logs
            // an error by default when nothing receives it.
            foreach (var component in components) component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        }
    }

    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}

namespace TMPro { public class TextMeshProUGUI : UnityEngine.MonoBehaviour { public string text; } }

namespace Unity.WebRTC { public class RTCPeerConnection { } }
