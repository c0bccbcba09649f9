// Stand-in for the host's own part, what the game and Unity do around the add-ons: the loader, which
// adds every flight add-on of the plugin DLLs to a new GameObject, Unity's frame loop, and a flight
// scene with the home body, its sea floor, the flight camera and the active vessel. example/ and the
// tests both run the add-ons through it, with the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class FlightScene
{
    public readonly CelestialBody home = new CelestialBody { Radius = 600000 };
    public readonly GameObject seaFloor;
    public readonly GameObject cameraPivot;

    /// <summary>Every DLL under GameData in the game folder, loaded as the game loads its plugins.</summary>
    public static IEnumerable<Assembly> LoadPlugins() =>
        Directory.GetFiles("GameData", "*.dll", SearchOption.AllDirectories).Select(Path.GetFullPath).Select(Assembly.LoadFrom).ToList();

    /// <summary>Starts a flight with a kerbal on EVA at sea level and the add-ons of the plugins.</summary>
    public FlightScene(IEnumerable<Assembly> plugins, string kerbalName)
    {
        // The last flight's objects are destroyed, as at a flight's end in the game.
        foreach (var behaviour in GameObject.scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) Call(behaviour, "OnDestroy");
        GameObject.scene.Clear();
        Input.Clear();
        RenderSettings.fog = false;
        RenderSettings.fogColor = default;
        RenderSettings.fogDensity = 0;
        FlightGlobals.ActiveVessel = null;
        CameraManager.Instance = new CameraManager();
        GameDatabase.Instance = new GameDatabase();

        seaFloor = new GameObject("SeaFloor");
        seaFloor.AddComponent<BoxCollider>().size = new Vector3(1000, 100, 1000);
        SetFloor(-1000);
        Spawn(kerbalName, true);

        cameraPivot = new GameObject("FlightCameraPivot");
        var camera = new GameObject("FlightCamera");
        Camera.main = camera.AddComponent<Camera>();
        FlightCamera.fetch = camera.AddComponent<FlightCamera>();
        camera.transform.parent = cameraPivot.transform;
        camera.transform.localPosition = new Vector3(0, 0, -10);

        HighLogic.LoadedSceneIsFlight = true;
        foreach (var type in plugins.SelectMany(a => a.GetTypes()).Where(t => t.GetCustomAttribute<KSPAddon>()?.startup == KSPAddon.Startup.Flight))
            new GameObject(type.Name).AddComponent(type);
    }

    /// <summary>A new active vessel, upright where the active one is; the old one stays.</summary>
    public void Spawn(string name, bool eva)
    {
        var body = new GameObject(name);
        body.transform.position = FlightGlobals.ActiveVessel?.transform.position ?? new Vector3(0, home.Radius, 0);
        var vessel = body.AddComponent<Vessel>();
        vessel.vesselName = name;
        vessel.isEVA = eva;
        vessel.mainBody = home;
        vessel.rootPart = body.AddComponent<Part>();
        if (eva)
        {
            body.AddComponent<KerbalEVA>().part = vessel.rootPart;
            body.AddComponent<Rigidbody>().mass = 0.1f;
        }
        FlightGlobals.ActiveVessel = vessel;
    }

    public void SetAltitude(double altitude) { FlightGlobals.ActiveVessel.transform.position = new Vector3(0, home.Radius + altitude, 0); }

    /// <summary>Puts the sea floor's top at the given altitude.</summary>
    public void SetFloor(double altitude) { seaFloor.transform.position = new Vector3(0, home.Radius + altitude - 50, 0); }

    /// <summary>Unity's frame loop: Start once, then FixedUpdate, Update and LateUpdate of every active behaviour.</summary>
    public void RunFrames(int count)
    {
        for (int frame = 0; frame < count; frame++)
        {
            var vessel = FlightGlobals.ActiveVessel;
            vessel.altitude = Vector3.Distance(vessel.transform.position, home.position) - home.Radius;
            vessel.atmDensity = 1.225 * Math.Exp(-vessel.altitude / 5000);
            vessel.Splashed = vessel.altitude < 0;
            cameraPivot.transform.position = vessel.transform.position;

            var behaviours = GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var method in new[] { "FixedUpdate", "Update", "LateUpdate" })
                foreach (var behaviour in behaviours) Call(behaviour, method);
            Input.Clear();
        }
    }

    static void Call(MonoBehaviour behaviour, string method)
    {
        try
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
        catch (TargetInvocationException e)
        {
            Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
    }

    /// <summary>Plays one of the player's commands; "frames N" gives back the state line after them.</summary>
    public string Command(string line)
    {
        var words = line.Split(' ', 2);
        switch (words[0])
        {
            case "eva": Spawn(words[1], true); break;
            case "craft": Spawn(words[1], false); break;
            case "alt": SetAltitude(double.Parse(words[1])); break;
            case "floor": SetFloor(double.Parse(words[1])); break;
            case "key": Input.keysUp.Add(Enum.Parse<KeyCode>(words[1])); break;
            case "mouse":
                var moved = words[1].Split(' ');
                Input.mouseButtons.Add(1);
                Input.axes["Mouse X"] = float.Parse(moved[0]);
                Input.axes["Mouse Y"] = float.Parse(moved[1]);
                break;
            case "wheel": Input.axes["Mouse ScrollWheel"] = float.Parse(words[1]); break;
            case "view": CameraManager.Instance.currentCameraMode = Enum.Parse<CameraManager.CameraMode>(words[1]); break;
            case "frames": RunFrames(int.Parse(words[1])); return State();
            default: throw new FormatException(line);
        }
        return null;
    }

    public string State()
    {
        var vessel = FlightGlobals.ActiveVessel;
        var state = $"{vessel.vesselName}: alt {vessel.altitude:0.00} Landed {vessel.Landed} Splashed {vessel.Splashed}";
        var kerbal = vessel.GetComponent<KerbalEVA>();
        if (kerbal != null)
            state += $" | buoyancy {kerbal.part.buoyancy} mass {kerbal.GetComponent<Rigidbody>().mass}"
                + $" walk {kerbal.gameObject.components.Any(c => c.GetType().Name == "enableUWWalk")} force {kerbal.GetComponent<Rigidbody>().lastForce}";
        var camera = Camera.main.transform;
        var offset = camera.position - vessel.transform.position;
        state += $" | camera {offset} dist {offset.magnitude:0.00} alt {Vector3.Distance(camera.position, home.position) - home.Radius:0.00} parent {camera.parent?.gameObject.name}";
        state += " | layers [" + string.Join(" ", GameDatabase.Instance.models.Where(m => m.activeSelf).Select(m => m.name)) + "]";
        return state + $" | fog {(RenderSettings.fog ? "on" : "off")} {RenderSettings.fogColor} {RenderSettings.fogDensity}";
    }
}
