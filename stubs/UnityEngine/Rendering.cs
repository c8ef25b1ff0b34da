// Stand-in for the Unity engine: rendering pieces kept as plain state (materials, meshes, renderers, lights, particles); drawing does nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			// An unknown name creates and caches a new Shader here, whereas Unity's Shader.Find
			// returns null when no shader has that name.
			if (!_shaders.TryGetValue(name, out s)) _shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// The string is taken as a shader name here, while Unity's constructor of this form takes
		/// shader source code.
		/// </summary>
		public Material(string contents) { shader = Shader.Find(contents); }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> p in source._properties) _properties[p.Key] = p.Value;
		}
		public int passCount { get { return 1; } }
		public bool SetPass(int pass) { return true; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// True only for properties already set on this material, whereas Unity checks the
		/// properties the shader declares.
		/// </summary>
		public bool HasProperty(string propertyName) { return _properties.ContainsKey(propertyName); }
		T Get<T>(string key, T fallback) { object v; return _properties.TryGetValue(key, out v) ? (T)v : fallback; }
		public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetColor(string propertyName, Color value) { _properties[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture value) { _properties[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetVector(string propertyName, Vector4 value) { _properties[propertyName] = value; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		public int width, height;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// SetPixel stores nothing and GetPixel always returns clear, unlike Unity, where pixels
		/// written to a readable texture are read back.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public Color GetPixel(int x, int y) { return Color.clear; }
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;
		[SerializeField] List<SubMesh> _subMeshes = new List<SubMesh> { new SubMesh() };

		[Serializable]
		class SubMesh
		{
			public int[] indices = new int[0];
			public MeshTopology topology;
		}

		public int vertexCount { get { return vertices.Length; } }
		public int subMeshCount
		{
			get { return _subMeshes.Count; }
			set { while (_subMeshes.Count < value) _subMeshes.Add(new SubMesh()); if (value < _subMeshes.Count) _subMeshes.RemoveRange(value, _subMeshes.Count - value); }
		}
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (SubMesh s in _subMeshes) if (s.topology == MeshTopology.Triangles) all.AddRange(s.indices);
				return all.ToArray();
			}
			set { subMeshCount = 1; SetIndices(value, MeshTopology.Triangles, 0); }
		}
		public int[] GetTriangles(int submesh) { return _subMeshes[submesh].topology == MeshTopology.Triangles ? GetIndices(submesh) : new int[0]; }
		public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh); }
		public int[] GetIndices(int submesh) { return (int[])_subMeshes[submesh].indices.Clone(); }
		public MeshTopology GetTopology(int submesh) { return _subMeshes[submesh].topology; }
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			_subMeshes[submesh].indices = (int[])indices.Clone();
			_subMeshes[submesh].topology = topology;
		}
		public void Clear()
		{
			vertices = normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = uv2 = new Vector2[0];
			colors = new Color[0];
			_subMeshes = new List<SubMesh> { new SubMesh() };
		}
		/// <summary>
		/// Empty here, so normals stay as assigned, whereas Unity computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { }
		public void RecalculateBounds()
		{
			bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in vertices) bounds.Encapsulate(v);
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh _sharedMesh;
		Mesh _mesh;
		public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; _mesh = null; } }
		public Mesh mesh
		{
			get { if (_mesh == null && _sharedMesh != null) _sharedMesh = _mesh = (Mesh)Serializer.CloneAsset(_sharedMesh); return _mesh; }
			set { _sharedMesh = _mesh = value; }
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool _enabled = true;
		[SerializeField] Material[] _sharedMaterials = new Material[0];
		Material[] _materials;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		internal override bool IsEnabled { get { return _enabled; } }
		public bool isVisible { get { return _enabled && gameObject.activeInHierarchy; } }
		public bool isPartOfStaticBatch { get { return false; } }
		/// <summary>
		/// A zero-size box at the transform's position, whereas Unity gives the world bounds of the
		/// rendered geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Material sharedMaterial
		{
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
		public Material[] sharedMaterials { get { return (Material[])_sharedMaterials.Clone(); } set { _sharedMaterials = (Material[])value.Clone(); _materials = null; } }
		// Per-renderer copies of the shared materials, made on first use (a blank one when the renderer has none).
		public Material[] materials
		{
			get
			{
				if (_materials == null)
				{
					if (_sharedMaterials.Length == 0) _sharedMaterials = new[] { new Material("Default") { name = "Default-Diffuse" } };
					_materials = new Material[_sharedMaterials.Length];
					for (int i = 0; i < _materials.Length; i++)
						_materials[i] = _sharedMaterials[i] == null ? null : new Material(_sharedMaterials[i]) { name = _sharedMaterials[i].name + " (Instance)" };
					_sharedMaterials = (Material[])_materials.Clone();
				}
				return (Material[])_materials.Clone();
			}
			set { _sharedMaterials = (Material[])value.Clone(); _materials = (Material[])value.Clone(); }
		}
		public Material material { get { return materials[0]; } set { materials = new[] { value }; } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public void BakeMesh(Mesh mesh)
		{
			if (sharedMesh == null) return;
			mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
			mesh.normals = (Vector3[])sharedMesh.normals.Clone();
			// Copies the unskinned shared mesh, while Unity bakes the current skinned pose.
			mesh.triangles = sharedMesh.triangles;
		}
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2 }

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
	}

	public sealed class Projector : Behaviour
	{
		public Material material;
		public float nearClipPlane = 0.1f;
		public float farClipPlane = 100f;
		public float fieldOfView = 60f;
		public float aspectRatio = 1f;
		public bool orthographic;
		public float orthographicSize = 10f;
	}

	public sealed class ParticleSystem : Component
	{
		public float playbackSpeed = 1f;
		public bool playOnAwake = true;
		public bool loop = true;
		bool _playing;
		public bool isPlaying { get { return _playing; } }
		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
		/// <summary>
		/// Pause acts like Stop here, whereas in Unity a paused system keeps its particles and
		/// reports isPaused.
		/// </summary>
		public void Pause() { _playing = false; }
		public void Clear() { }
		internal override void OnEngineEnable(bool enabled) { _playing = enabled && playOnAwake; }
	}

	public static class GL
	{
		public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void Color(Color c) { }
		public static void TexCoord2(float x, float y) { }
	}

	public static class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation, int materialIndex) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
		public FontStyle fontStyle;
		public bool wordWrap;
	}

	public static class GUI
	{
		public static Color color { get; set; }
		public static Color backgroundColor { get; set; }
		public static Color contentColor { get; set; }
		/// <summary>
		/// Text is appended to Engine.GuiTexts instead of being drawn, and Box skips empty text
		/// while Label records it.
		/// </summary>
		public static void Label(Rect position, string text) { Engine.GuiTexts.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Engine.GuiTexts.Add(text); }
		public static void Box(Rect position, string text) { if (text.Length > 0) Engine.GuiTexts.Add(text); }
		/// <summary>
		/// Always false here, so no button ever reports a click, unlike Unity, which returns true
		/// on the frame it is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
	}
}
