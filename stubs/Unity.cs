// Stand-in for the Unity engine.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static void Destroy(Object obj)
        {
            SendMessage(obj, "OnDestroy");
        }

        internal static void SendMessage(Object obj, string name)
        {
            obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(obj, null);
        }
    }

    public class Component : Object
    {
    }

    public class MonoBehaviour : Component
    {
        private static List<IEnumerator> waiting = new List<IEnumerator>();

        // Runs the routine to its first yield; the rest waits for the frames to end.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add(routine);
            }

            return new Coroutine();
        }

        // Ends a frame: each waiting coroutine goes on to its next yield.
        public static void EndFrame()
        {
            List<IEnumerator> resumed = waiting;
            waiting = new List<IEnumerator>();
            foreach (IEnumerator routine in resumed)
            {
                if (routine.MoveNext())
                {
                    waiting.Add(routine);
                }
            }
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class GameObject : Object
    {
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            SendMessage(component, "Awake");
            return component;
        }
    }
}
