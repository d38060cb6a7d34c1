// Plain stand-in for the Unity engine: the members the mod calls, holding the values the host sets,
// and the engine's frame that runs coroutines and FixedUpdate. No physics, rendering or rotations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : this;
        public static Vector3 Project(Vector3 vector, Vector3 onNormal) => onNormal.normalized * Dot(vector, onNormal.normalized);
        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) => vector - Project(vector, planeNormal);
        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength) => vector.magnitude > maxLength ? vector.normalized * maxLength : vector;
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Debug
    {
        public static void Log(string message) => Console.WriteLine(message);
    }

    public class Object
    {
        static readonly List<Object> scene = new List<Object>();
        public string name;
        public Object() { scene.Add(this); }
        public static T[] FindObjectsOfType<T>() => scene.OfType<T>().ToArray();

        // Empties the scene and stops its coroutines, as a scene change does.
        public static void ClearScene() { scene.Clear(); MonoBehaviour.running.Clear(); }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }
        public T AddComponent<T>() where T : Component, new() => new T { gameObject = this, name = name };
        public T GetComponent<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject == this);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    // Axes are set by the host: up and forward, right following from them as in the engine.
    public class Transform : Component
    {
        public Vector3 position, up = new Vector3(0, 1, 0), forward = new Vector3(0, 0, 1);
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 offset = point - position;
            var right = new Vector3(up.y * forward.z - up.z * forward.y, up.z * forward.x - up.x * forward.z, up.x * forward.y - up.y * forward.x);
            return new Vector3(Vector3.Dot(offset, right), Vector3.Dot(offset, up), Vector3.Dot(offset, forward));
        }
    }

    public class Behaviour : Component
    {
        public bool enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<IEnumerator> running = new List<IEnumerator>();

        // Runs the named method as a coroutine: its first step now, one more each frame.
        public void StartCoroutine(string methodName)
        {
            var routine = (IEnumerator)GetType().GetMethod(methodName, Methods).Invoke(this, null);
            if (routine.MoveNext()) running.Add(routine);
        }

        // The engine's frames: each steps the running coroutines, then calls every behaviour's FixedUpdate.
        public static void RunFrames(int count)
        {
            for (int frame = 0; frame < count; frame++)
            {
                running.RemoveAll(routine => !routine.MoveNext());
                foreach (var behaviour in FindObjectsOfType<MonoBehaviour>())
                    behaviour.GetType().GetMethod("FixedUpdate", Methods)?.Invoke(behaviour, null);
            }
        }
    }
}
