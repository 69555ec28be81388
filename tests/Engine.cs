using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh player: no objects, time zero, PlayerPrefs in a new folder.</summary>
public abstract class PlayerTest : IDisposable
{
    public static readonly string DataPath = FindDataPath();

    protected PlayerTest()
    {
        Host.Reset();
        string persistent = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Host.Configure(DataPath, persistent);
    }

    public virtual void Dispose()
    {
        Host.Reset();
    }

    static string FindDataPath([CallerFilePath] string source = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(source)), "002_DataStatics");
    }
}
