// Stand-in for the Unity engine: rendering assets and components (no renderer draws anything),
// camera, colliders, animator, canvas and gizmos.
using System.Collections.Generic;

namespace UnityEngine;

public class Shader : Object
{
    static Dictionary<string, Shader> found = new Dictionary<string, Shader>();
    public Shader(string name) { this.name = name; }
    public static Shader Find(string name)
    {
        // Any name yields a shader here: one is made on the first request and cached for later
        // calls. Unity's Shader.Find instead returns null when no shader of that name exists.
        if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader(name);
        return s;
    }
}

public class Material : Object
{
    Dictionary<string, float> floats = new Dictionary<string, float>();
    Dictionary<string, Color> colors = new Dictionary<string, Color>();
    public Shader shader;
    public Material(Shader shader) { this.shader = shader; name = "New Material"; }
    public Material(Material source)
    {
        shader = source.shader;
        name = source.name;
        floats = new Dictionary<string, float>(source.floats);
        colors = new Dictionary<string, Color>(source.colors);
    }
    public void SetFloat(string property, float value) => floats[property] = value;
    public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0f;
    public void SetColor(string property, Color value) => colors[property] = value;
    public Color GetColor(string property) => colors.TryGetValue(property, out Color v) ? v : new Color(0, 0, 0, 0);
}

public class Sprite : Object
{
    public Sprite() { }
    public Sprite(string name) { this.name = name; }
}

public class Mesh : Object
{
    public Bounds bounds;
}

public class MeshFilter : Component
{
    public Mesh sharedMesh;
}

public class Renderer : Component
{
    public bool enabled = true;
    public Material sharedMaterial;
}
public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }
public class SpriteRenderer : Renderer
{
    public Sprite sprite;
}

public class Camera : Behaviour
{
    public float fieldOfView = 60f;
    public bool orthographic;
    public float orthographicSize = 5f;
}

public class Collider : Component
{
    public bool enabled = true;
}
public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;
}

public class Animator : Behaviour
{
    public float speed = 1f;
    /// <summary>Stand-in record: the last trigger set and how often each trigger was set.</summary>
    public string lastTrigger;
    public Dictionary<string, int> triggerCounts = new Dictionary<string, int>();
    public void SetTrigger(string name)
    {
        lastTrigger = name;
        triggerCounts[name] = triggerCounts.TryGetValue(name, out int n) ? n + 1 : 1;
    }
}

public class Canvas : Behaviour
{
    public int sortingOrder;
}

public static class Gizmos
{
    public static Color color;
    public static Matrix4x4 matrix = Matrix4x4.identity;
    /// <summary>
    /// Draws nothing in this stub, while Unity draws a wireframe box in the Scene view.
    /// </summary>
    public static void DrawWireCube(Vector3 center, Vector3 size) { }
}
