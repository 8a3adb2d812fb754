// Stand-in for the Unity engine, which is not rebuilt here: only the members that the launcher's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour
    {
        // Runs the coroutine to its end at once, waiting where it yields a WaitForSeconds.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is WaitForSeconds wait)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait.seconds));
                }
            }
        }
    }

    public class GameObject
    {
        readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
        public bool activeSelf = true;

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : MonoBehaviour
        {
            return components.Find(c => c is T) as T;
        }

        public void SetActive(bool value) { activeSelf = value; }

        // Calls the method of that name, private ones too, on each component, as the engine calls Start.
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour component in components)
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            }
        }
    }

    public static class Screen
    {
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }
        public static void Quit() { Console.WriteLine("Launcher quits"); }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            MemoryStream stream = new MemoryStream();
            new DataContractJsonSerializer(obj.GetType()).WriteObject(stream, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            try
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
            }
            catch (Exception e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text
    {
        public string text;
    }

    public class Slider
    {
        public float value;
        public float maxValue;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandlerFile
    {
        public readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
    }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError }

        readonly string url;
        public DownloadHandlerFile downloadHandler;
        public Result result;

        public UnityWebRequest(string url, string method) { this.url = url; }

        // Downloads the URL (http:// or file://) into the handler's file before it returns.
        public object SendWebRequest()
        {
            try
            {
                new WebClient().DownloadFile(url, downloadHandler.path);
                result = Result.Success;
            }
            catch (Exception)
            {
                result = Result.ConnectionError;
            }
            return null;
        }

        // Holds nothing to release: the download is done and its file closed when SendWebRequest returns.
        public void Dispose() { }
    }
}
