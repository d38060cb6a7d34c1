/*
 * Checks the AutoRefuel mod through the host's own calls: each test builds a fresh flight scene,
 * loads the mod, then raises game events, flips scenario and port flags and runs frames. Results
 * are read back from the autopilot, the throttle and the console text the mod logs.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test sets an empty scene up through the example's host, loads the mod, and drives it only as the host does.
public class AutoRefuelTests
{
    /// <summary>
    /// Debug.Log writes to the console, so this writer captures every message the tests look for.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly RefuelPort port;
    readonly AutoPilot autoPilot;
    readonly VRThrottle throttle;

    public AutoRefuelTests()
    {
        // The scene list, the running coroutines and the event delegates are static, so they must
        // be emptied here. Otherwise an earlier test's objects, coroutines and handlers would
        // still run in this one.
        UnityEngine.Object.ClearScene();
        VTOLAPI.SceneLoaded = null;
        VTOLAPI.MissionReloaded = null;
        Console.SetOut(log);
        port = Host.FlightScene();
        autoPilot = VTOLAPI.playersVehicle.GetComponent<AutoPilot>();
        // After ClearScene, FlightScene has made the only throttle, so index 0 is the player's.
        throttle = GameObject.FindObjectsOfType<VRThrottle>()[0];
        Host.LoadMod();
    }

    /// <summary>
    /// Sets the scenario ready before raising the event, so one frame finishes the mod's scene
    /// setup; raising the event with no handler attached would throw.
    /// </summary>
    void LoadScene(VTOLScenes scene = VTOLScenes.Akutan)
    {
        VTMapManager.fetch.scenarioReady = true;
        VTOLAPI.SceneLoaded(scene);
        MonoBehaviour.RunFrames(1);
    }

    void OpenPort()
    {
        port.open = true;
        MonoBehaviour.RunFrames(1);
    }

    /// <summary>
    /// ReadyRoom is not a flight scene, so even the player's open port must leave the autopilot
    /// off.
    /// </summary>
    [Theory]
    [InlineData(VTOLScenes.Akutan, true)]
    [InlineData(VTOLScenes.CustomMapBase, true)]
    [InlineData(VTOLScenes.ReadyRoom, false)]
    public void SceneSetupWaitsForTheScenarioAndFindsThePlayersOwnPort(VTOLScenes scene, bool flightScene)
    {
        Host.Tanker("Tanker", new Vector3(0, 11, 30));
        var otherPort = new GameObject("Other port").AddComponent<RefuelPort>();
        otherPort.fuelTank = new GameObject("Other tank").AddComponent<FuelTank>();
        // A scene switch still in progress must hold the port search back, even with the scenario
        // ready.
        FlightSceneManager.instance.switchingScene = true;
        VTOLAPI.SceneLoaded(scene);
        MonoBehaviour.RunFrames(1);
        VTMapManager.fetch.scenarioReady = true;
        MonoBehaviour.RunFrames(1);
        Assert.DoesNotContain("Looking for fuel port.", log.ToString());

        FlightSceneManager.instance.switchingScene = false;
        VTMapManager.fetch.scenarioReady = false;
        MonoBehaviour.RunFrames(1);
        Assert.DoesNotContain("Looking for fuel port.", log.ToString());

        // Only with both conditions met does the search run. Opening a port whose tank is not on
        // the player's jet must then change nothing.
        VTMapManager.fetch.scenarioReady = true;
        MonoBehaviour.RunFrames(1);
        otherPort.open = true;
        MonoBehaviour.RunFrames(1);
        Assert.False(autoPilot.enabled);
        OpenPort();
        Assert.Equal(flightScene, autoPilot.enabled);
    }

    [Fact]
    public void MissionReloadFindsTheReloadedMissionsPort()
    {
        LoadScene();
        // Replaces the player's vehicle and port, as a reloaded mission does.
        RefuelPort reloadedPort = Host.FlightScene();
        VTMapManager.fetch.scenarioReady = true;
        VTOLAPI.MissionReloaded();
        MonoBehaviour.RunFrames(1);
        reloadedPort.open = true;
        MonoBehaviour.RunFrames(1);
        Assert.Contains("Auto-refueling started!", log.ToString());
    }

    [Fact]
    public void RefuellingStartRetunesTheThrottlePidAndFollowsTheNearestTanker()
    {
        // The nearest tanker is created neither first nor last, so picking by order would fail.
        Host.Tanker("Far tanker", new Vector3(0, 11, 300));
        Host.Tanker("Near tanker", new Vector3(0, 11, 30));
        Host.Tanker("Farther tanker", new Vector3(0, 11, 3000));
        LoadScene();
        OpenPort();
        PID pid = autoPilot.throttlePID;
        Assert.Equal(new[] { 0.2f, 2f, -0.15f, 0f, 0.25f }, new[] { pid.kp, pid.ki, pid.kd, pid.iMin, pid.iMax });
        Assert.Equal(AutoPilot.SteerModes.Altitude, autoPilot.steerMode);
        Assert.Contains("Refueling with Near tanker", log.ToString());
    }

    [Fact]
    public void RefuellingStartWithoutTankerDrivesNothing()
    {
        LoadScene();
        OpenPort();
        Assert.Contains("Found no refuel plane.", log.ToString());
        Assert.False(autoPilot.enabled);
    }

    [Fact]
    public void FormationStepTargetsAheadOfAndBelowTheTankerWithCappedOffsetAndSetsTheThrottle()
    {
        // The tanker is 10 units to the side of the port, and the jet is set far faster than its
        // 200.
        Host.Tanker("Tanker", port.transform.position + new Vector3(10, 0, 0));
        var flightInfo = VTOLAPI.playersVehicle.GetComponent<VTOLAutoPilot>().flightInfo;
        flightInfo.airspeed = 1000;
        LoadScene();
        OpenPort();
        Assert.True(autoPilot.enabled);
        Assert.Equal(1f, autoPilot.inputLimiter);
        Assert.Equal(new Vector3(25, 1 - 72, 500).ToString(), autoPilot.targetPosition.ToString());
        Assert.Equal(0f, throttle.throttle);

        // The next frame's throttle must come from the retuned PID.
        flightInfo.airspeed = 0;
        MonoBehaviour.RunFrames(1);
        Assert.Equal(0.749f, throttle.throttle, 5);
    }

    [Fact]
    public void RefuellingStopsWhenThePortCloses()
    {
        Host.Tanker("Tanker", new Vector3(0, 11, 30));
        LoadScene();
        OpenPort();
        port.open = false;
        MonoBehaviour.RunFrames(1);
        Assert.False(autoPilot.enabled);
        Assert.Contains("Auto-refueling ended!", log.ToString());
    }
}
