// The game's scenes and prefabs as the Unity editor would hold them, built from the project's classes:
// blank art, plain playable inspector values. Prefabs lie under an inactive "assets" object, so that they
// never run and Instantiate makes active copies of them.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

static class Scenes
{
    public static void Menu()
    {
        var manager = Obj("NetworkManager").AddComponent<NetworkManager_custom>();
        manager.onlineScene = "online";
        manager.offlineScene = "menu";
        var assets = Obj("assets", manager.transform);
        assets.SetActive(false);
        manager.playerPrefab = Player(assets.transform);
        manager.ipText = Obj("ip").AddComponent<Text>();
        Obj("optionsInterface");
        var menu = Obj("menu").AddComponent<menuButtonsActions>();
        Button("play", menu.onPlayClick);
        Button("connect", menu.onConnectClick);
        Button("options", menu.onOptionsClick);
        Button("server", menu.onStartServerClick);
        Button("quit", menu.onQuitClick);
    }

    public static void Online()
    {
    }

    static GameObject Player(Transform assets)
    {
        return Obj("player", assets, tag: "Player");
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged", int layer = 0)
    {
        var g = new GameObject(name) { tag = tag, layer = layer };
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static Button Button(string name, UnityAction handler, Transform parent = null)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        button.onClick.AddListener(handler);
        return button;
    }

    // What the inspector sets on a private [SerializeField].
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
