// Stand-in for the Unity engine: the parts of it that the mod and the stand-in game call.
using System;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public static class Input
    {
        // The mouse buttons that the host holds down, by Unity's numbers (0 left, 1 right).
        public static readonly bool[] mouseButtons = new bool[3];

        public static bool GetMouseButton(int button) => mouseButtons[button];
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
