using System;
using System.IO;
using UnityEngine;

/// <summary>A test with the game server stand-in on a free port and the game's server address pointed at it.</summary>
public abstract class ServerTest : EngineTest
{
    protected const string Portal = "https://app-portal.example";
    protected readonly GameServer Server;
    protected readonly string RegistrationsFile;

    protected ServerTest()
    {
        RegistrationsFile = Path.Combine(DataPath, "registrations.txt");
        Server = GameServer.Start(0, RegistrationsFile);
        Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", Portal + "=" + Server.Url);
    }

    public override void Dispose()
    {
        Server.Dispose();
        Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", null);
        base.Dispose();
    }
}

/// <summary>Runs coroutines for tests, as any scene script would.</summary>
public class CoroutineRunner : MonoBehaviour { }
