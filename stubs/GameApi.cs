// Stand-in for the game's API, which can't be had here: the members that the add-ons in src/ call,
// written from those calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public class KSPAddon : Attribute
{
    public enum Startup { Flight }
    public readonly Startup startup;
    /// <summary>
    /// The once argument is dropped here, while the game uses it to make the add-on only once.
    /// </summary>
    public KSPAddon(Startup startup, bool once) { this.startup = startup; }
}

[AttributeUsage(AttributeTargets.Field)]
public class KSPField : Attribute
{
    public bool isPersistant;
    public bool guiActive;
    public bool guiActiveEditor;
    public string guiName;
}

[AttributeUsage(AttributeTargets.Field)]
public class UI_FloatRange : Attribute
{
    public float minValue;
    public float maxValue;
    public float stepIncrement;
}

public class PartModule : MonoBehaviour
{
    public Part part;
}

public class Part : MonoBehaviour
{
    public float buoyancy = 1f;
}

public class KerbalEVA : PartModule
{
    public float stumbleThreshold;
    public float recoverThreshold;
    public float recoverTime;
}

public class Vessel : MonoBehaviour
{
    public string vesselName;
    public bool isEVA;
    public double altitude;
    public double atmDensity;
    public bool Landed;
    public bool Splashed;
    public CelestialBody mainBody;
    public Part rootPart;
}

public class CelestialBody
{
    public Vector3 position;
    public double Radius;
}

public struct Vector3d
{
    public double x, y, z;
    public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public static implicit operator Vector3d(Vector3 v) => new Vector3d(v.x, v.y, v.z);
    public static explicit operator Vector3(Vector3d v) => new Vector3(v.x, v.y, v.z);
    public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.x * d, a.y * d, a.z * d);
}

/// <summary>
/// getGeeForceAtPosition gives 9.81 at any distance, where the game's gravity falls off with
/// distance from the body.
/// </summary>
public static class FlightGlobals
{
    public static Vessel ActiveVessel;

    /// <summary>Gravity near the surface of the active vessel's body, pointing at its centre.</summary>
    public static Vector3 getGeeForceAtPosition(Vector3 pos) => (ActiveVessel.mainBody.position - pos).normalized * 9.81;
}

public static class HighLogic
{
    public static bool LoadedSceneIsFlight;
}

public class CameraManager
{
    public enum CameraMode { Flight, IVA, Internal }
    public static CameraManager Instance;
    public CameraMode currentCameraMode;
}

public class FlightCamera : MonoBehaviour
{
    public static FlightCamera fetch;
    public float orbitSensitivity = 0.5f;
    public float zoomScaleFactor = 1.2f;
    public float minDistance = 1f;
    public float maxDistance = 150000f;
}

public static class GameSettings
{
    public static readonly AxisBinding AXIS_MOUSEWHEEL = new AxisBinding();
}

public class AxisBinding
{
    public float GetAxis() => Input.GetAxis("Mouse ScrollWheel");
}

public enum ScreenMessageStyle { UPPER_CENTER }

public class ScreenMessage
{
    public readonly string message;
    /// <summary>
    /// Duration and style are dropped, and PostScreenMessage writes the text to the console instead
    /// of showing it on screen.
    /// </summary>
    public ScreenMessage(string message, float duration, ScreenMessageStyle style) { this.message = message; }
}

public static class ScreenMessages
{
    public static void PostScreenMessage(ScreenMessage message) => Console.WriteLine(message.message);
}

public class GameDatabase
{
    public static GameDatabase Instance;

    /// <summary>The models made so far, so that the host can show which are active.</summary>
    public readonly List<GameObject> models = new List<GameObject>();

    /// <summary>A new object when the model file url + ".mu" lies under GameData in the game folder, else null.</summary>
    public GameObject GetModel(string url)
    {
        if (!File.Exists(Path.Combine(Environment.CurrentDirectory, "GameData", url + ".mu"))) return null;
        var model = new GameObject(url);
        models.Add(model);
        return model;
    }
}
