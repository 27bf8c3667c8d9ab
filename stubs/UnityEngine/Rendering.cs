// Stand-in for the Unity engine (UnityEngine): cameras, renderers, materials, textures, sprites and meshes; they hold state and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
  public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }
  public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
  public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32 }
  public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf }

  internal struct Ray {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
  }

  public static class Screen {
    /// <summary>
    /// The screen stays 1280 x 720 until SetResolution stores new values (its fullscreen flag is
    /// ignored), while Unity reports the actual window or display size.
    /// </summary>
    public static int width { get; private set; } = 1280;
    public static int height { get; private set; } = 720;
    public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
  }

  public static class RenderSettings {
    public static Color fogColor { get; set; } = Color.gray;
    public static float fogDensity { get; set; } = 0.01f;
    public static float fogStartDistance { get; set; }
    public static float fogEndDistance { get; set; } = 300;
    public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
  }

  public static class Gizmos {
    public static Color color { get; set; } = Color.white;
    public static void DrawLine(Vector3 from, Vector3 to) { }
    public static void DrawRay(Vector3 from, Vector3 direction) { }
    public static void DrawSphere(Vector3 center, float radius) { }
  }

  public sealed class Shader : Object {
    static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
    static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
    public static Shader Find(string name) {
      // Any name yields a shader, made and cached on first request, whereas Unity returns null for
      // a shader it cannot find.
      if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
      return s;
    }
    public static int PropertyToID(string name) {
      if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count;
      return id;
    }
  }

  /// <summary>Keeps the properties set on it by id (Shader.PropertyToID); color is "_Color", mainTexture "_MainTex".</summary>
  public class Material : Object {
    readonly Dictionary<int, object> props = new Dictionary<int, object>();
    public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
    public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
    internal override Object cloneObject() => new Material(this);
    public Shader shader { get; set; }
    T get<T>(string name, T def) => get(Shader.PropertyToID(name), def);
    T get<T>(int id, T def) => props.TryGetValue(id, out var v) && v is T t ? t : def;
    void set(string name, object v) => props[Shader.PropertyToID(name)] = v;
    public Color color { get => get("_Color", Color.white); set => set("_Color", value); }
    public Texture mainTexture { get => get<Texture>("_MainTex", null); set => set("_MainTex", value); }
    public Vector2 mainTextureOffset { get => get("_MainTex_Offset", Vector2.zero); set => set("_MainTex_Offset", value); }
    public Vector2 mainTextureScale { get => get("_MainTex_Scale", Vector2.one); set => set("_MainTex_Scale", value); }
    public void SetFloat(string name, float v) => set(name, v);
    public void SetFloat(int id, float v) => props[id] = v;
    public float GetFloat(string name) => get(name, 0f);
    public float GetFloat(int id) => get(id, 0f);
    public void SetInt(string name, int v) => set(name, (float)v);
    public int GetInt(string name) => (int)get(name, 0f);
    public void SetColor(string name, Color v) => set(name, v);
    public void SetColor(int id, Color v) => props[id] = v;
    public void SetVector(int id, Vector4 v) => props[id] = v;
  }

  public sealed class MaterialPropertyBlock {
    internal readonly Dictionary<int, object> props = new Dictionary<int, object>();
    public void SetTexture(string name, Texture v) => props[Shader.PropertyToID(name)] = v;
  }

  public class Texture : Object {
    public virtual int width { get; set; }
    public virtual int height { get; set; }
  }

  public class Texture2D : Texture {
    Color[] pixels;
    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
    public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
      this.format = format;
      Resize(width, height);
    }
    public TextureFormat format { get; private set; }
    static Texture2D white;
    public static Texture2D whiteTexture => white ??= new Texture2D(4, 4) { name = "white" };
    public Color[] GetPixels() => (Color[])pixels.Clone();
    public void SetPixels(Color[] colors) => set(0, 0, width, height, colors);
    public Color32[] GetPixels32() => pixels.Select(c => (Color32)c).ToArray();
    public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
    void set(int x, int y, int w, int h, Color[] colors) {
      for (var j = 0; j < h; j++) for (var i = 0; i < w; i++) if (x + i < width && y + j < height) pixels[(y + j) * width + x + i] = colors[j * w + i];
    }
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    public bool Resize(int w, int h) { width = w; height = h; pixels = Enumerable.Repeat(Color.white, w * h).ToArray(); return true; }
    /// <summary>Copies pixels from the active render target; nothing renders here, so they come out black.</summary>
    public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) =>
      set(destX, destY, (int)source.width, (int)source.height, Enumerable.Repeat(Color.black, (int)(source.width * source.height)).ToArray());
    /// <summary>An 8-bit RGBA PNG of the pixels.</summary>
    public byte[] EncodeToPNG() {
      var raw = new byte[height * (width * 4 + 1)];
      for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++) {
          Color32 c = pixels[y * width + x];
          var o = (height - 1 - y) * (width * 4 + 1) + 1 + x * 4;
          raw[o] = c.r; raw[o + 1] = c.g; raw[o + 2] = c.b; raw[o + 3] = c.a;
        }
      var z = new MemoryStream();
      using (var s = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) s.Write(raw);
      var png = new MemoryStream();
      png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
      chunk(png, "IHDR", be((uint)width).Concat(be((uint)height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
      chunk(png, "IDAT", z.ToArray()); chunk(png, "IEND", new byte[0]);
      return png.ToArray();
    }
    static byte[] be(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    static void chunk(Stream s, string type, byte[] data) {
      var td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
      uint crc = 0xFFFFFFFF;
      foreach (var x in td) { crc ^= x; for (var k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
      s.Write(be((uint)data.Length)); s.Write(td); s.Write(be(~crc));
    }
  }

  public class RenderTexture : Texture {
    public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    public static RenderTexture active { get; set; }
    public void Release() { }
  }

  /// <summary>A rectangle of a texture; its bounds are in units (pixels / pixelsPerUnit) around the pivot.</summary>
  public sealed class Sprite : Object {
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    public float pixelsPerUnit { get; private set; } = 100;
    public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));
    public Vector2[] vertices { get { var b = bounds; return new[] { (Vector2)b.min, new Vector2(b.max.x, b.min.y), (Vector2)b.max, new Vector2(b.min.x, b.max.y) }; } }
    public ushort[] triangles => new ushort[] { 0, 3, 2, 2, 1, 0 };
    public Vector2[] uv {
      get {
        float w = texture != null && texture.width > 0 ? texture.width : 1, h = texture != null && texture.height > 0 ? texture.height : 1;
        return new[] { new Vector2(rect.xMin / w, rect.yMin / h), new Vector2(rect.xMax / w, rect.yMin / h), new Vector2(rect.xMax / w, rect.yMax / h), new Vector2(rect.xMin / w, rect.yMax / h) };
      }
    }
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
      new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
  }

  public class Mesh : Object {
    Vector3[] _vertices = new Vector3[0];
    int[] _triangles = new int[0];
    public Mesh() { name = ""; }
    public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
    public int vertexCount => _vertices.Length;
    public int[] triangles {
      get => (int[])_triangles.Clone();
      set { _triangles = (int[])value.Clone(); RecalculateBounds(); }
    }
    public Vector2[] uv { get; set; } = new Vector2[0];
    public Vector3[] normals { get; set; } = new Vector3[0];
    public Color[] colors { get; set; } = new Color[0];
    public Color32[] colors32 { get => colors.Select(c => (Color32)c).ToArray(); set => colors = value.Select(c => (Color)c).ToArray(); }
    public Bounds bounds { get; set; }
    public void Clear() {
      _vertices = new Vector3[0]; _triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; bounds = default;
    }
    public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
    public void RecalculateBounds() {
      var b = new Bounds(_vertices.FirstOrDefault(), Vector3.zero);
      foreach (var v in _vertices) b.Encapsulate(v);
      bounds = b;
    }
    /// <summary>Every vertex faces the camera (towards -z), as the flat 2D meshes here do.</summary>
    public void RecalculateNormals() => normals = _vertices.Select(_ => Vector3.back).ToArray();
  }

  public sealed class MeshFilter : Component {
    [NonSerialized] Mesh own;
    public Mesh sharedMesh { get; set; }
    /// <summary>This filter's own copy of the shared mesh, made on first use.</summary>
    public Mesh mesh {
      get { if (own == null || own != sharedMesh) sharedMesh = own = sharedMesh == null ? new Mesh() : Object.Instantiate(sharedMesh); return own; }
      set => sharedMesh = own = value;
    }
  }

  public class Renderer : Component {
    Material[] shared = new Material[0];
    [NonSerialized] bool instanced;
    [NonSerialized] MaterialPropertyBlock block;
    public bool enabled { get; set; } = true;
    public int sortingOrder { get; set; }
    public int sortingLayerID { get; set; }
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    public Material sharedMaterial { get => shared.FirstOrDefault(); set { shared = new[] { value }; instanced = false; } }
    public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])value.Clone(); instanced = false; } }
    public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
    /// <summary>This renderer's own copies of the shared materials, made on first use.</summary>
    public Material[] materials {
      get {
        if (!instanced) { shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
        return (Material[])shared.Clone();
      }
      set => sharedMaterials = value;
    }
    public void SetPropertyBlock(MaterialPropertyBlock properties) {
      block = new MaterialPropertyBlock();
      if (properties != null) foreach (var kv in properties.props) block.props[kv.Key] = kv.Value;
    }
  }

  public class MeshRenderer : Renderer {
    public override Bounds bounds {
      get {
        var m = GetComponent<MeshFilter>()?.sharedMesh;
        if (m == null) return base.bounds;
        var b = m.bounds; var r = new Bounds(transform.TransformPoint(b.center), Vector3.zero);
        // Only the four corners of the mesh bounds' middle z slice are transformed, so the result
        // takes depth only from rotation; an unrotated cube mesh gives a flat box, where Unity's
        // world bounds enclose the whole mesh box.
        foreach (var sx in new[] { -1, 1 }) foreach (var sy in new[] { -1, 1 })
          r.Encapsulate(transform.TransformPoint(b.center + Vector3.Scale(b.extents, new Vector3(sx, sy, 0))));
        return r;
      }
    }
  }

  public sealed class SpriteRenderer : Renderer {
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
    public bool flipX { get; set; }
    public bool flipY { get; set; }
    public override Bounds bounds {
      get {
        if (sprite == null) return base.bounds;
        var b = sprite.bounds; var s = transform.lossyScale;
        // The size is scaled but not rotated, so a sprite turned 45 degrees keeps its unturned
        // width and height, whereas Unity's world bounds grow to enclose the turned sprite.
        return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 1)));
      }
    }
  }

  public sealed class TrailRenderer : Renderer {
    public float startWidth { get; set; } = 1;
    public float endWidth { get; set; } = 1;
  }

  public sealed class Light : Behaviour {
    public Color color { get; set; } = Color.white;
    public float intensity { get; set; } = 1;
  }

  /// <summary>Maps between world and screen (Screen.width x Screen.height pixels) for an orthographic or perspective camera.</summary>
  public sealed class Camera : Behaviour {
    public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
    public static Camera[] allCameras =>
      Host.allObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
    /// <summary>
    /// A camera starts orthographic here, while a camera component added in Unity starts in
    /// perspective.
    /// </summary>
    public bool orthographic { get; set; } = true;
    public float orthographicSize { get; set; } = 5;
    public float fieldOfView { get; set; } = 60;
    public float farClipPlane { get; set; } = 1000;
    public float depth { get; set; }
    public int cullingMask { get; set; } = -1;
    public TransparencySortMode transparencySortMode { get; set; }
    public RenderTexture targetTexture { get; set; }
    public void Render() { }

    // Viewport space: (0,0) bottom left, (1,1) top right; z is the distance in front of the camera.
    float aspect => Screen.height == 0 ? 1 : (float)Screen.width / Screen.height;
    float halfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
    /// <summary>
    /// Width and height always come from Screen here, even with a targetTexture set, where Unity
    /// would use the texture's size.
    /// </summary>
    public Vector3 WorldToViewportPoint(Vector3 p) {
      var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
      var h = halfHeight(l.z); var w = h * aspect;
      return new Vector3(l.x / w / 2 + 0.5f, l.y / h / 2 + 0.5f, l.z);
    }
    public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
    public Vector3 ScreenToWorldPoint(Vector3 s) {
      var h = halfHeight(s.z); var w = h * aspect;
      return transform.position + transform.rotation * new Vector3((s.x / Screen.width - 0.5f) * 2 * w, (s.y / Screen.height - 0.5f) * 2 * h, s.z);
    }
    internal Ray ScreenPointToRay(Vector3 s) {
      var near = ScreenToWorldPoint(new Vector3(s.x, s.y, 0.3f));
      return new Ray(near, orthographic ? transform.forward : near - transform.position);
    }
  }
}
