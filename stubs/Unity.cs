// Stand-in for UnityEngine, Mirror and MEC (the game's engine, network layer and coroutines):
// only what IXLABEX calls, doing it plainly on background threads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static float Distance(Vector3 a, Vector3 b) =>
            (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { lock (random) return random.Next(min, max); }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
    }

    public class GameObject
    {
        public readonly Transform transform = new Transform();
        public bool activeSelf = true;
        private readonly List<object> components = new List<object>();
        /// <summary>
        /// Takes a ready-made component and only stores it in a list, unlike Unity's
        /// AddComponent&lt;T&gt;(), which takes no argument and creates the component itself.
        /// </summary>
        public T AddComponent<T>(T component) { components.Add(component); return component; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }
}

namespace Mirror
{
    public struct ObjectDestroyMessage { public uint netId; }

    public class NetworkConnection
    {
        public string address;
        public readonly List<object> Sent = new List<object>();
        public NetworkConnection(string address) { this.address = address; }
        /// <summary>
        /// Only records the message in Sent and ignores the channel, where Mirror would send it to
        /// the client.
        /// </summary>
        public void Send<T>(T message, int channelId = 0) { lock (Sent) Sent.Add(message); }
    }

    public class NetworkIdentity
    {
        private static int next;
        public readonly uint netId = (uint)Interlocked.Increment(ref next);
        public UnityEngine.GameObject gameObject;
        public NetworkConnection connectionToClient;
    }

    public static class NetworkServer
    {
        /// <summary>
        /// Only marks the object inactive and tells no client, unlike Mirror, which destroys the
        /// object on the server and on every client.
        /// </summary>
        public static void Destroy(UnityEngine.GameObject obj) => obj.activeSelf = false;

        // Spawns the object anew on that client, with its current scale (called by reflection, as the game's is private).
        private static void SendSpawnMessage(NetworkIdentity identity, NetworkConnection conn) =>
            conn.Send(identity.gameObject.transform.localScale);
    }
}

namespace MEC
{
    public enum Segment { Update, FixedUpdate, LateUpdate }

    public struct CoroutineHandle
    {
        public readonly int Id;
        public CoroutineHandle(int id) { Id = id; }
    }

    public static class Timing
    {
        private static int next;
        private static readonly HashSet<int> running = new HashSet<int>();

        public static float WaitForSeconds(float seconds) => seconds;

        // Each coroutine steps on its own background thread; a yielded value is the wait before its next step.
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment = Segment.Update)
        {
            var handle = new CoroutineHandle(Interlocked.Increment(ref next));
            lock (running) running.Add(handle.Id);
            new Thread(() =>
            {
                try
                {
                    while (IsRunning(handle) && coroutine.MoveNext())
                        if (coroutine.Current > 0) Thread.Sleep((int)(coroutine.Current * 1000));
                }
                catch (Exception e)
                {
                    Exiled.API.Features.Log.Error("MEC coroutine: " + e);
                }
                finally
                {
                    lock (running) running.Remove(handle.Id);
                }
            }) { IsBackground = true }.Start();
            return handle;
        }

        public static CoroutineHandle CallDelayed(float delay, Action action) => RunCoroutine(Delayed(delay, action));

        private static IEnumerator<float> Delayed(float delay, Action action)
        {
            yield return delay;
            action();
        }

        public static bool IsRunning(CoroutineHandle handle) { lock (running) return running.Contains(handle.Id); }

        public static int KillCoroutines(params CoroutineHandle[] handles)
        {
            lock (running) return handles.Count(h => running.Remove(h.Id));
        }
    }
}
