using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new flight scene with the add-ons of the plugin, as the game's loader does,
/// in the test output as its game folder, and reads what they log.
/// </summary>
public abstract class FlightTest
{
    protected readonly StringWriter log = new StringWriter();
    protected readonly FlightScene scene;

    protected FlightTest()
    {
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        scene = new FlightScene(new[] { typeof(newCamRot).Assembly }, "Kerbal");
        Console.SetOut(log);
    }

    protected void Run(params string[] commands)
    {
        foreach (var command in commands) scene.Command(command);
    }

    protected int Logged(string text) => log.ToString().Split(text).Length - 1;
    protected Vessel vessel => FlightGlobals.ActiveVessel;
    protected Transform camera => Camera.main.transform;
    protected Vector3 offset => camera.position - vessel.transform.position;
}
