// Stand-in for the EasyTouch asset (HedgehogTeam.EasyTouch): touch events raised for the
// fingers the host presses and releases.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HedgehogTeam.EasyTouch;

public class Gesture
{
    public Vector2 position;
    public int fingerIndex;
    public float pressure;
    public GameObject pickedObject;
}

public class EasyTouch
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public static event TouchStartHandler On_TouchStart;
    public static event TouchUpHandler On_TouchUp;
    static Dictionary<int, GameObject> picked = new Dictionary<int, GameObject>();

    /// <summary>Host side: a finger goes down at position on the picked object.</summary>
    public static void TouchDown(int finger, Vector2 position, GameObject pickedObject)
    {
        picked[finger] = pickedObject;
        Input.SetTouch(finger, position, true);
        Raise(On_TouchStart, new Gesture { position = position, fingerIndex = finger, pressure = 1f, pickedObject = pickedObject });
    }

    /// <summary>Host side: the finger is lifted at position. A screen without pressure sensing reports 1, as Unity's Touch.pressure does.</summary>
    public static void TouchUp(int finger, Vector2 position)
    {
        picked.Remove(finger, out GameObject pickedObject);
        Input.SetTouch(finger, position, false);
        Raise(On_TouchUp, new Gesture { position = position, fingerIndex = finger, pressure = 1f, pickedObject = pickedObject });
    }

    static void Raise(Delegate handlers, Gesture gesture)
    {
        if (handlers == null) return;
        foreach (Delegate h in handlers.GetInvocationList())
        {
            try { h.DynamicInvoke(gesture); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    internal static void Clear()
    {
        On_TouchStart = null;
        On_TouchUp = null;
        picked.Clear();
    }
}
