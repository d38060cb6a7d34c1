// Plays the host's part on the stand-ins of stubs/: the game sets a flight scene up, its mod loader
// loads the mod, the game raises its events and the engine runs the frames.
using System;
using UnityEngine;

public static class Host
{
    // The player's jet with its autopilot, tank and refuelling port, and the throttle; the scenario isn't ready yet.
    public static RefuelPort FlightScene()
    {
        var jet = VTOLAPI.playersVehicle = new GameObject("Player jet");
        jet.AddComponent<Actor>().velocity = new Vector3(0, 0, 200);
        var vtolAutoPilot = jet.AddComponent<VTOLAutoPilot>();
        vtolAutoPilot.autoPilot = jet.AddComponent<AutoPilot>();
        vtolAutoPilot.autoPilot.throttlePID = new PID(0.1f, 0.5f, 0, -1, 1);
        vtolAutoPilot.engines = new[] { new JetEngine { autoABThreshold = 0.75f } };
        vtolAutoPilot.flightInfo = new FlightInfo { airspeed = 200 };
        new GameObject("Throttle").AddComponent<VRThrottle>();
        var port = new GameObject("Refuel port").AddComponent<RefuelPort>();
        port.fuelTank = jet.AddComponent<FuelTank>();
        port.transform.position = new Vector3(0, 1, 0);
        VTMapManager.fetch = new VTMapManager();
        FlightSceneManager.instance = new FlightSceneManager();
        return port;
    }

    // A tanker flying level at the jet's speed, with its refuelling point at the given place.
    public static void Tanker(string name, Vector3 refuelPosition)
    {
        var tanker = new GameObject(name).AddComponent<RefuelPlane>();
        tanker.actor = tanker.gameObject.AddComponent<Actor>();
        tanker.actor.velocity = new Vector3(0, 0, 200);
        tanker.refuelPositionTransform = new GameObject("Refuel position").transform;
        tanker.refuelPositionTransform.position = refuelPosition;
    }

    // The mod loader's part.
    public static void LoadMod() => new GameObject("AutoRefuel").AddComponent<AutoRefuel.AutoRefuel>().ModLoaded();

    static void Main()
    {
        RefuelPort port = FlightScene();
        Tanker("Tanker", new Vector3(0, 11, 30));
        AutoPilot autoPilot = VTOLAPI.playersVehicle.GetComponent<AutoPilot>();
        VRThrottle throttle = GameObject.FindObjectsOfType<VRThrottle>()[0];
        LoadMod();
        VTOLAPI.SceneLoaded(VTOLScenes.Akutan);
        MonoBehaviour.RunFrames(1);
        Console.WriteLine("Scenario ready.");
        VTMapManager.fetch.scenarioReady = true;
        MonoBehaviour.RunFrames(1);

        port.open = true;
        for (int frame = 1; frame <= 3; frame++)
        {
            MonoBehaviour.RunFrames(1);
            Console.WriteLine($"Frame {frame}: autopilot enabled {autoPilot.enabled}, target {autoPilot.targetPosition}, throttle {throttle.throttle:F3}");
        }
        port.open = false;
        MonoBehaviour.RunFrames(1);
        Console.WriteLine($"Port closed: autopilot enabled {autoPilot.enabled}");
    }
}
