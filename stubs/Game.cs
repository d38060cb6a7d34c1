// Plain stand-in for the game and its mod loader: the members the mod calls, holding the values
// the host sets and the mod reads and writes. No flight model.
using System;
using UnityEngine;

public class VTOLMOD : MonoBehaviour
{
    public virtual void ModLoaded() { }
}

public enum VTOLScenes { ReadyRoom, Akutan, CustomMapBase }

public static class VTOLAPI
{
    // Raised by the host; the mod adds its handlers.
    public static Action<VTOLScenes> SceneLoaded;
    public static Action MissionReloaded;
    public static GameObject playersVehicle;
    public static GameObject GetPlayersVehicleGameObject() => playersVehicle;
}

public class VTMapManager
{
    public static VTMapManager fetch;
    public bool scenarioReady;
}

public class FlightSceneManager
{
    public static FlightSceneManager instance;
    public bool switchingScene;
}

public class Actor : Component
{
    public Vector3 velocity;
    public Vector3 position => transform.position;
}

public class FuelTank : Component { }

public class RefuelPort : Component
{
    public FuelTank fuelTank;
    public bool open;
}

public class RefuelPlane : Component
{
    public Actor actor;
    public Transform refuelPositionTransform;
}

public class VRThrottle : Component
{
    public float throttle;
    public void RemoteSetThrottle(float throttle) => this.throttle = throttle;
}

public class PID
{
    const float fixedStep = 0.02f; // the engine's physics step
    public float kp, ki, kd, iMin, iMax;
    float integral, lastCurrent;
    bool evaluated;

    public PID(float kp, float ki, float kd, float iMin, float iMax)
    {
        this.kp = kp; this.ki = ki; this.kd = kd; this.iMin = iMin; this.iMax = iMax;
    }

    // P and I act on the error target - current; D on the rate of current, so a negative kd damps.
    public float Evaluate(float current, float target, bool useIntegral, bool useDerivative, bool clampIntegral)
    {
        float error = target - current;
        integral += error * fixedStep;
        if (clampIntegral) integral = Mathf.Clamp(integral, iMin, iMax);
        float rate = evaluated ? (current - lastCurrent) / fixedStep : 0;
        evaluated = true;
        lastCurrent = current;
        return kp * error + (useIntegral ? ki * integral : 0) + (useDerivative ? kd * rate : 0);
    }
}

public class AutoPilot : Behaviour
{
    public enum SteerModes { Stable, Altitude }
    public PID throttlePID;
    public SteerModes steerMode;
    public float inputLimiter;
    public Vector3 targetPosition;
}

public class JetEngine
{
    public float autoABThreshold;
}

public class FlightInfo
{
    public float airspeed;
}

public class VTOLAutoPilot : Component
{
    public AutoPilot autoPilot;
    public JetEngine[] engines;
    public FlightInfo flightInfo;
    public void AllOff() => autoPilot.enabled = false;
}
