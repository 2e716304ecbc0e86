using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does, then runs it frame by frame with typed input.
static class Play
{
    /// <summary>
    /// Holds the console output from the latest Start on.
    /// </summary>
    public static StringWriter Log;

    public static GameSystem Start(bool intro = false, bool edit = false)
    {
        // The writer is set before the scene starts so loading messages are caught, and each Start
        // gets a fresh one so no test sees another's log.
        Console.SetOut(Log = new StringWriter());
        Scenes.Start(intro, edit);
        // Three frames let the scene's start-up run before the test looks at it.
        Frames(3);
        return GameSystem.Instance;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    public static void Press(string button, int frames = 1)
    {
        // The press is given before the frames run, so the first frame sees it.
        Input.Press(button);
        Frames(frames);
    }

    // Runs frames until the condition holds, at most the given number.
    public static bool Until(Func<bool> condition, int frames)
    {
        // The condition is checked before each frame and once more at the end. If it holds at
        // once, no frame runs, and with 0 frames this is just a check.
        for (int i = 0; i < frames && !condition(); i++)
            Engine.Frame();
        return condition();
    }

    public static GameObject Player => GameObject.Find("player");
    public static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// Sets y to 0 and z to the given value as well as x.
    /// </summary>
    public static void Put(GameObject g, float x, float z = 0) => g.transform.position = new Vector3(x, 0, z);
    public static Mesh MeshOf(GameObject g) => g.GetComponent<MeshFilter>().sharedMesh;
    public static Mesh Frame(string sheet, string frame) => GameSystem.Instance.GetFrameMesh(sheet, frame).getMesh();
    public static int Containers => GameSystem.Instance.lifeBar.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("c_"));
    /// <summary>
    /// Reads a private instance field by reflection. A wrong name makes GetField return null, and
    /// the call then throws.
    /// </summary>
    public static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    // Whether an object of that name stands within 3 units of x along the level.
    public static bool Near(string name, float x) => UnityEngine.Object.FindObjectsOfType(typeof(GameObject))
        .Cast<GameObject>().Any(g => g.name == name && Math.Abs(g.transform.position.x - x) < 3);
}
