// Stand-in for the engine's rendering assets and renderers (Renderer, MeshRenderer, SpriteRenderer, Material, Shader,
// Texture, Texture2D, Sprite): they keep the values they are given and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;

public class Shader : Object
{
    static readonly Dictionary<string, int> ids = new();
    public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count + 1;
    /// <summary>
    /// This always returns a new shader that carries the name, so a name that matches no shader
    /// never gives null here, unlike the engine's Shader.Find, which returns null for a shader it
    /// cannot find.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
    readonly Dictionary<int, object> props = new();
    public Shader shader;
    public Material(Shader shader) { this.shader = shader; }
    public Material(Material source) { shader = source.shader; name = source.name; props = new(source.props); }
    // A property exists once it holds a value (the host gives a material the properties of its shader).
    public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
    public bool HasProperty(int id) => props.ContainsKey(id);
    T Get<T>(int id) => props.TryGetValue(id, out object v) && v is T t ? t : default;
    public void SetColor(string name, Color c) => SetColor(Shader.PropertyToID(name), c);
    public void SetColor(int id, Color c) => props[id] = c;
    public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
    public Color GetColor(int id) => Get<Color>(id);
    public void SetFloat(string name, float v) => SetFloat(Shader.PropertyToID(name), v);
    public void SetFloat(int id, float v) => props[id] = v;
    public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
    public float GetFloat(int id) => Get<float>(id);
    public void SetTexture(string name, Texture t) => SetTexture(Shader.PropertyToID(name), t);
    public void SetTexture(int id, Texture t) => props[id] = t;
    public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
    public Texture GetTexture(int id) => Get<Texture>(id);
}

public class Renderer : Component
{
    public bool enabled = true;
    public int sortingOrder;
    [SerializeField] Material[] m_Materials = new Material[0];
    [NonSerialized] bool instanced;
    public Material sharedMaterial { get => m_Materials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
    public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); instanced = false; } }
    // As in the engine, the first use of material(s) gives this renderer its own copies.
    public Material[] materials
    {
        get
        {
            if (!instanced) m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
            return (Material[])m_Materials.Clone();
        }
        set { m_Materials = (Material[])value.Clone(); instanced = true; }
    }
    public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }
}
public class MeshRenderer : Renderer { }
public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
}

public class Texture : Object
{
    public int width { get; set; }
    public int height { get; set; }
}
public class Texture2D : Texture
{
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

public class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    /// <summary>
    /// pixelsPerUnit is ignored and not kept, so this Sprite has no pixelsPerUnit to read back,
    /// unlike the engine's, which stores the value and uses it for the sprite's size in world
    /// units.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
        new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), name = texture?.name ?? "" };
}
