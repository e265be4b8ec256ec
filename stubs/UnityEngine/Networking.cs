// Stand-in for the Unity engine (shared/STANDIN.md), not Unity's code: the old UNet API with host, server
// and client in one process and no transport. Commands and client RPCs run in place, as on a host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { }

    public class NetworkBehaviour : MonoBehaviour
    {
        static readonly Dictionary<Type, (FieldInfo field, MethodInfo hook)[]> syncVars = new Dictionary<Type, (FieldInfo, MethodInfo)[]>();
        internal bool localPlayer;
        object[] synced;

        public bool isServer => NetworkServer.active;
        public bool isLocalPlayer => localPlayer;

        // The end of a frame: each [SyncVar] whose value changed since the frame before calls its hook with the new value.
        internal static void Sync()
        {
            foreach (var b in FindObjectsOfType<NetworkBehaviour>())
            {
                if (!syncVars.TryGetValue(b.GetType(), out var vars))
                    syncVars[b.GetType()] = vars = Fields(b.GetType()).ToArray();
                var now = vars.Select(v => v.field.GetValue(b)).ToArray();
                for (int i = 0; b.synced != null && i < vars.Length; i++)
                    if (!Equals(now[i], b.synced[i]) && vars[i].hook != null) World.Invoke(vars[i].hook, b, new[] { now[i] });
                b.synced = now;
            }
        }

        static IEnumerable<(FieldInfo, MethodInfo)> Fields(Type type)
        {
            for (var t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetCustomAttribute<SyncVarAttribute>() is SyncVarAttribute sync)
                        yield return (f, sync.hook == null ? null : t.GetMethod(sync.hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
        }
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }

        // The object already exists on this host: there is no client elsewhere to send it to.
        public static void Spawn(GameObject obj) { }
    }

    public class NetworkClient
    {
        public static bool active { get; internal set; }
    }

    public class NetworkStartPosition : MonoBehaviour { }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public int maxConnections = 4;
        public GameObject playerPrefab;
        public string onlineScene;
        public string offlineScene;

        public int numPlayers { get; private set; }

        void Awake() => singleton = this;

        // Server and local client: the online scene opens and the player prefab spawns at a start position as the local player.
        public void StartHost()
        {
            StartServer();
            NetworkClient.active = true;
            var starts = FindObjectsOfType<NetworkStartPosition>();
            var at = starts[Random.Range(0, starts.Length)].transform;
            var player = Instantiate(playerPrefab, at.position, at.rotation);
            foreach (var b in player.GetComponentsInChildren<NetworkBehaviour>()) b.localPlayer = true;
            numPlayers++;
        }

        public void StartServer()
        {
            NetworkServer.active = true;
            SceneManager.LoadScene(onlineScene);
        }

        // Keeps the address and port: there is no server to reach.
        public void StartClient() => NetworkClient.active = true;

        public void StopHost()
        {
            NetworkServer.active = false;
            StopClient();
        }

        public void StopClient()
        {
            NetworkClient.active = false;
            SceneManager.LoadScene(offlineScene);
        }
    }
}
