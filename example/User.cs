// Unity's part, for this project: what a user does on the phone, given to the frames as input.
using UnityEngine;

public static class User
{
    public static void Wait(float seconds) => PlayerLoop.Run(seconds);

    /// <summary>Where a world point shows on the screen, in pixels.</summary>
    public static Vector3 ScreenPoint(Vector3 world)
    {
        var viewport = Camera.main.WorldToViewportPoint(world);
        return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height);
    }

    /// <summary>Presses the mouse (or a finger) at a screen point for a frame, and lets go in the next.</summary>
    public static void Tap(Vector3 screen) => Drag(screen, screen);

    /// <summary>Holds the mouse down at each point for a frame, and lets go at the last one.</summary>
    public static void Drag(params Vector3[] screenPoints)
    {
        Input.SetMouseButton(0, true);
        for (int i = 0; i < screenPoints.Length; i++)
        {
            Input.mousePosition = screenPoints[i];
            if (i == screenPoints.Length - 1) Input.SetMouseButton(0, false);
            PlayerLoop.Step();
        }
        PlayerLoop.Step();
    }

    /// <summary>A finger put down at start, moved to end, held there for the seconds, then lifted.</summary>
    public static void Touch(Vector2 start, Vector2 end, float seconds)
    {
        Finger(start, TouchPhase.Began);
        PlayerLoop.Step();
        Finger(end, TouchPhase.Moved);
        PlayerLoop.Step();
        Finger(end, TouchPhase.Stationary);
        PlayerLoop.Run(seconds);
        Finger(end, TouchPhase.Ended);
        PlayerLoop.Step();
        Input.touches = new Touch[0];
        PlayerLoop.Step();
    }

    private static void Finger(Vector2 position, TouchPhase phase)
    {
        Input.touches = new[] { new Touch { position = position, phase = phase } };
        Input.mousePosition = position;
    }

    public static void Press(KeyCode key)
    {
        Input.PressKey(key);
        PlayerLoop.Step();
    }
}
