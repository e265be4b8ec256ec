/*
 * Each test starts a fresh Play session, drives the menu with text commands (clicks, keys, typed
 * text, frame waits), then checks the "name: value" lines of the "show" screen and scene objects
 * looked up by name. Some tests add a second player by instantiating the network player prefab, so
 * that one player's ready state no longer stands for every player.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Defaults to "playerID 1", the name the first spawned player carries; GameObject.Find returns
    /// null when nothing has that name, so the GetComponent call then throws.
    /// </summary>
    static PlayerManager Player(string name = "playerID 1") => GameObject.Find(name).GetComponent<PlayerManager>();

    [Fact]
    public void PlayHostsAndSpawnsTheLocalPlayer()
    {
        var play = new Play();
        // The two waited frames let hosting and the player spawn finish before the screen is read.
        string screen = play.Do("click play", "wait 2", "show");
        Assert.Contains("network: host localhost port 7777", screen);
        // Only the prefix is matched, because the spawn position is not fixed.
        Assert.Contains("Player playerID 1 at (", screen);
        Assert.True(Player().isLocalPlayer);
        Assert.NotNull(GameObject.Find("gameStateManager"));
    }

    [Fact]
    public void ConnectStartsAClientForTheTypedAddress()
    {
        var play = new Play();
        play.Do("type 127.0.0.1", "click connect");
        // Show returns only the text after "network: ", so the mode, address and port must match
        // exactly.
        Assert.Equal("client 127.0.0.1 port 7777", play.Show("network"));
    }

    [Fact]
    public void ServerOpensTheOnlineSceneWithNoPlayer()
    {
        var play = new Play();
        string screen = play.Do("click server", "wait 2", "show");
        Assert.Contains("network: server localhost port 7777", screen);
        // The trailing space keeps this to player lines, so a dedicated server has spawned nobody.
        Assert.DoesNotContain("Player ", screen);
        Assert.NotNull(GameObject.Find("publicServerInfo"));
        // The menu object "play" is gone once the online scene has loaded.
        Assert.Null(GameObject.Find("play"));
    }

    [Fact]
    public void SetUpGivesTheServerValuesAndShowsOnlyTheLocalPlayersView()
    {
        var play = new Play();
        play.Do("click play");
        // Instantiated before the wait, so the set-up for both players runs in the same frames.
        var remote = Object.Instantiate(NetworkManager.singleton.playerPrefab);
        play.Do("wait 2");
        var local = Player();
        int d = 0, r = 0, s = 0;
        // Fills the three weapon levels through ref; the tuple then checks HP, those levels and
        // upgrade points together.
        local.getWeaponStatus(ref d, ref r, ref s);
        Assert.Equal((100f, 1, 1, 1, 0), (local.getCurrentHP, d, r, s, local.GetUpgradePoints));
        Assert.False(local.playerBody.enabled);
        Assert.True(local.playerCamera.enabled && local.playerUICamera.enabled && local.listener.enabled);
        Assert.True(local.GetComponentInChildren<playerLook>().enabled && local.GetComponentInChildren<gunController>().enabled);
        Assert.True(local.cellPhone.activeSelf && local.clientGUI.activeSelf && local.onWeaponGUI.activeSelf);

        var other = remote.GetComponent<PlayerManager>();
        // The added copy takes the same name, so it is read through its own reference rather than
        // through Player().
        Assert.Equal("playerID 1", other.name);
        Assert.True(other.playerBody.enabled);
        // A non-local player keeps only its body; camera, listener, phone and GUI all stay off.
        Assert.False(other.playerCamera.enabled || other.listener.enabled || other.cellPhone.activeSelf || other.clientGUI.activeSelf);
    }

    [Fact]
    public void ReadyTogglesAndTheGameWaitsForEveryPlayer()
    {
        var play = new Play();
        play.Do("click play", "wait 1");
        // Before readying, the hp line shows the ready state and both target lines show
        // placeholders.
        Assert.Equal(("NOT READY!", "Press R to set!", "-----"), (play.Show("hp"), play.Show("target"), play.Show("target hp")));
        // A second, unready player means one R press is not enough to start the game.
        Object.Instantiate(NetworkManager.singleton.playerPrefab);
        play.Do("key R", "wait 2");
        Assert.Equal("READY!", play.Show("hp"));
        Assert.False(GameObject.Find("gameStateManager").GetComponent<gameStateManager>().HasGameStarted);
        // R toggles, so a second press clears the ready flag.
        play.Do("key R", "wait 1");
        Assert.Equal("NOT READY!", play.Show("hp"));
    }

    [Fact]
    public void DisconnectFromThePhoneBringsTheMenuBack()
    {
        var play = new Play();
        // Escape opens the phone, which holds the disconnect button.
        play.Do("click play", "key R", "key Escape", "click disconnect");
        string screen = play.Do("show");
        Assert.Contains("network: off", screen);
        Assert.DoesNotContain("Player ", screen);
        Assert.NotNull(GameObject.Find("play"));
        // Hosting again gives the new player the name "playerID 1" again.
        play.Do("click play", "wait 1");
        Assert.Equal("playerID 1", Player().name);
    }

    [Fact]
    public void GameStartsOnceEveryPlayerIsReady()
    {
        var play = new Play();
        // With a single player, its own ready starts the game within the two frames.
        play.Do("click play", "key R", "wait 2");
        Assert.True(GameObject.Find("gameStateManager").GetComponent<gameStateManager>().HasGameStarted);
        Assert.True(Player().getGameHasStarted);
        Assert.Equal(("100", "-----"), (play.Show("hp"), play.Show("target")));
        Assert.Equal(1, NetworkManager.singleton.maxConnections);
    }

    [Fact]
    public void ToyBoxOpensWithTheGame()
    {
        var play = new Play();
        play.Do("click play", "wait 2");
        var toyBox = GameObject.Find("toyBox").GetComponent<toyBoxController>();
        // Both the controller's flag and the animator's "isOpen" bool must agree, before and after
        // the start.
        Assert.False(toyBox.getIsOpenState || toyBox._toyBoxAnimator.GetBool("isOpen"));
        play.Do("key R", "wait 2");
        Assert.True(toyBox.getIsOpenState && toyBox._toyBoxAnimator.GetBool("isOpen"));
    }
}
