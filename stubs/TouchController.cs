// Stand-in for the touch controls library: axes and buttons that a host sets, as fingers on the
// screen would. A button is down or up only in the frame after the host pressed or released it.
using System.Collections.Generic;
using UnityEngine;

public class TouchController : MonoBehaviour
{
    private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    private readonly Dictionary<string, int> downFrames = new Dictionary<string, int>();
    private readonly Dictionary<string, int> upFrames = new Dictionary<string, int>();
    private readonly Dictionary<string, TouchControl> zones = new Dictionary<string, TouchControl>();
    private readonly List<TouchControl> sticks = new List<TouchControl>();

    public float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0f;
    public bool GetButtonDown(string name) => downFrames.TryGetValue(name, out int frame) && frame == Time.frameCount;
    public bool GetButtonUp(string name) => upFrames.TryGetValue(name, out int frame) && frame == Time.frameCount;

    public TouchControl GetZone(string name)
    {
        if (!zones.ContainsKey(name))
        {
            zones[name] = new TouchControl();
        }
        return zones[name];
    }

    public TouchControl GetStick(int index)
    {
        while (sticks.Count <= index)
        {
            sticks.Add(new TouchControl());
        }
        return sticks[index];
    }

    public void SetAxis(string name, float value) => axes[name] = value;
    public void PressButton(string name) => downFrames[name] = Time.frameCount + 1;
    public void ReleaseButton(string name) => upFrames[name] = Time.frameCount + 1;
}

/// <summary>A zone or stick on the screen; DisableGUI hides it.</summary>
public class TouchControl
{
    public bool hidden;

    public void DisableGUI() => hidden = true;
}
