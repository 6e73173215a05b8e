/*
 * Starts the program from Unity's Awake. It installs a log hook that ends the process on errors
 * and checks the fixed-step and struct-size assumptions. It then runs the command given after
 * "--", which is the game, the tests or the padding inspection. For the game it reloads and
 * rewrites the settings file, builds the world, input, network and sync objects, and moves scene
 * props into the world. Each fixed step handles the save, load and network-switch keys, then
 * advances the network, input, world and sync in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;
using UnityEngine;

public class SystemHolder : MonoBehaviour
{
    /// <summary>
    /// Set once in Awake, where the assert expects only one holder per run.
    /// </summary>
    public static SystemHolder instance = null;

    /// <summary>
    /// Serializes fatal-log handling so that errors logged from two threads at once don't
    /// interleave their output before the process ends.
    /// </summary>
    private static object mutex = new object();

    public Material[] pipeColors;
    public int colorIndex;

    public World world;
    public SystemSync syncer;
    NetworkManager networkManager;
    public InputActionManager inputActionManager;

    [HideInInspector]
    public GameObject freeListObject;
    [HideInInspector]
    public GameObject liveListObject;
    [HideInInspector]
    public FirstPersonController playerObject;

    public NetUid playerId;
    private string serverAddress;

    private void loadDefaultSettings()
    {
        playerId = new NetUid(Guid.NewGuid());
    }

    /// <summary>
    /// Each read has its own try, so a missing file, a missing key or a wrong type keeps the value
    /// set earlier, such as the default player id.
    /// </summary>
    private void loadSettings()
    {
        var settings = new Dictionary<string, object>();

        try
        {
            settings = Json.Parse<Dictionary<string, object>>(System.IO.File.ReadAllText(settingsFilePath), JsonOptions.None);
        }
        catch {}

        try
        {
            playerId = new NetUid((string) settings["playerId"]);
        }
        catch { }

        try
        {
            serverAddress = (string) settings["serverAddress"];
        }
        catch { }
    }

    /// <summary>
    /// Writing the settings back right after loading persists a freshly generated player id, so
    /// later runs reuse it.
    /// </summary>
    private void saveSettings()
    {
        var settings = new Dictionary<string, object>();
        settings["playerId"] = playerId.ToString();
        if (serverAddress != null)
            settings["serverAddress"] = serverAddress;

        System.IO.Directory.CreateDirectory(profileFolder);
        System.IO.File.WriteAllText(settingsFilePath, Json.Format(settings, JsonOptions.None));
    }

    /// <summary>
    /// Runs on any thread. Only exceptions, asserts and errors reach the lock, which logs them and
    /// ends the process with exit code 1.
    /// </summary>
    static void logMessageReceivedThreadedCallback(string logEntry, string stackTrace, LogType logType)
    {
        if (logType != LogType.Exception &&
            logType != LogType.Assert &&
            logType != LogType.Error)
            return;

        lock (mutex)
        {
            Debug.Log("FATAL ERRROR");
            Debug.Log(logEntry + "\n" + stackTrace);
            Console.Out.Flush();
            Console.Error.Flush();
            NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 1);
        }
    }

    /// <summary>
    /// Editor runs use a separate profile folder, so they don't share settings or saves with built
    /// runs.
    /// </summary>
    static string profileFolder => System.IO.Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), (Application.isEditor) ? "PipeGameInEditor" : "PipeGame");
    static string saveFilePath => System.IO.Path.Join(profileFolder, "save.bin");
    static string settingsFilePath => System.IO.Path.Join(profileFolder, "settings.json");

    void Awake()
    {
        SUtil.DebugAssert(instance == null, "");
        instance = this;
        Application.logMessageReceivedThreaded += logMessageReceivedThreadedCallback;
        Debug.Log("SYSTEM HOLDER AWAKE");

        doAsserts();
        SystemInit.init();

        string cmd = "run_game";
        string[] extraArgs = new string[0];
        {
            string[] args = Environment.GetCommandLineArgs();
            // Takes the word after "--" as the command and the rest as extra args: for game --
            // run_tests a b, i is 1 and TakeLast(5 - 1 - 2) yields a and b.
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] == "--")
                {
                    cmd = args[i+1];
                    extraArgs = args.TakeLast(args.Length - i - 2).ToArray();
                    break;
                }
            }
        }

        // Only run_game returns and leaves the game running; the tool commands finish
        // synchronously, then end the process with code 0.
        if (cmd == "run_game")
        {
            initGame();
            return;
        }
        else if (cmd == "run_tests")
            Tests.testsMain(extraArgs); 
        else if (cmd == "inspect_padding")
            InspectPaddingMain.inspectPaddingMain(extraArgs);
        else
            throw new Exception("bad args");

        Debug.Log("EXIT SUCCESS");
        NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 0);
    }

    void initGame()
    {
        Application.targetFrameRate = 60;
        // Defaults are set first, so loadSettings only overrides the values the file actually
        // holds.
        loadDefaultSettings();
        loadSettings();
        saveSettings();
        Debug.Log("player id: " + playerId.ToString());

        freeListObject = new GameObject();
        freeListObject.name = "FreeList";
        liveListObject = new GameObject();
        liveListObject.name = "LiveList";
        playerObject = GameObject.FindObjectOfType<FirstPersonController>();
        SUtil.ReleaseAssert(playerObject != null, "");

        world = new World();
        inputActionManager = new InputActionManager();
        networkManager = new SingleplayerNetworkManager();
        syncer = new SystemSync(world);
        syncer.movePropsFromSceneToSystem(world);

        Application.exitCancellationToken.Register(() =>
        {
            if (networkManager != null)
                networkManager.Dispose();
        });
    }

    void FixedUpdate()
    {
        InputFixed.update();

        if (InputFixed.GetKeyDown(KeyCode.Y))
        {
            Debug.Log("Saving to save file");
            System.IO.Directory.CreateDirectory(profileFolder);
            System.IO.File.WriteAllBytes(saveFilePath, world.save());
        }

        if (InputFixed.GetKeyDown(KeyCode.U) && System.IO.File.Exists(saveFilePath))
        {
            Debug.Log("Loading save file");
            byte[] input = System.IO.File.ReadAllBytes(saveFilePath);
            world.load(input);

            // After a load, the local player is found by id among the player slots and teleported
            // to the saved pose; if no slot matches, the player stays where it is.
            for (int i = 0; i < PlayerSlots.COUNT; ++i)
            {
                PlayerData data = world.data.players.get(i);
                if (data.id == playerId)
                {
                    playerObject.teleport(data.position, data.rotation);
                    break;
                }
            }
        }

        if (InputFixed.GetKeyDown(KeyCode.H))
        {
            // For each of the H, J, K and L keys, the current manager is disposed before it is
            // replaced.
            networkManager.Dispose();
            networkManager = new Server();
        }

        if (InputFixed.GetKeyDown(KeyCode.J))
        {
            networkManager.Dispose();
            // J and K connect to the saved server address when one was loaded, and otherwise to a
            // fixed fallback host.
            networkManager = new Client(serverAddress ?? "game-host.example");
        }

        if (InputFixed.GetKeyDown(KeyCode.K))
        {
            networkManager.Dispose();
            networkManager = new Client(serverAddress ?? "203.0.113.10");
        }

        if (InputFixed.GetKeyDown(KeyCode.L))
        {
            networkManager.Dispose();
            networkManager = new SingleplayerNetworkManager();
        }

        networkManager.update(world, inputActionManager);
        InputActionManager.apply(world, inputActionManager.inputActions);

        world.update();
        syncer.sync(world);
    }

    unsafe void doAsserts()
    {
        // Requires a 60 Hz fixed step: a fixedDeltaTime of 1/60 gives 60 within 0.001. The two
        // struct sizes are pinned to 40 and 200 bytes.
        SUtil.ReleaseAssert(Math.Abs(60f - 1.0f / Time.fixedDeltaTime) < 0.001f, "");
        SUtil.ReleaseAssertEqual(sizeof(PlayerData), 40);
        SUtil.ReleaseAssertEqual(sizeof(ClientToServerPacket), 200);
        SUtil.ReleaseAssert(true, "");
    }
}
