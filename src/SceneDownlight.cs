/*
 * Darkens the whole screen after the camera renders, then redraws chosen objects and flat round
 * spots (pastilles) at their original brightness so they stand out. Update eases _ratio down
 * toward 0.5 while Enable is set and back up to 1 when it is cleared, and it also advances
 * pastille fades. OnPostRender does nothing unless _enable is true. When it runs, it multiplies
 * the frame by _ratio with a full-screen quad, then draws pastilles and highlighted meshes with a
 * blend that scales them by 1/_ratio, undoing the darkening on them. Callers register objects and
 * pastilles through the Add and Remove methods, and AddIgnored excludes individual renderers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SceneDownlight : MonoBehaviour
{
	private Material _materialDownLight;
	private Material _materialHighLight;
	private Material _materialHighLightWithTexture;
	
	/// <summary>
	/// _ratio is the screen brightness factor: 1 leaves the screen untouched and 0.5 is the darkest
	/// Update allows. At _ratioSpeed of 0.5 per second, a full fade between 1 and 0.5 takes one
	/// second.
	/// </summary>
	private bool _ratioDown = true;
	private float _ratio = 1;
	private float _ratioSpeed = 0.5f;
	
	/// <summary>
	/// The alpha is the factor the down-light pass multiplies the screen by (Blend Zero SrcAlpha).
	/// For example, 0.5 halves every pixel.
	/// </summary>
	private Color ColorDownLight { get { return new Color(0,0,0,_ratio); } }
	/// <summary>
	/// The alpha is 1/_ratio - 1, so the white highlight blend (DstColor SrcAlpha) gives dst*(1 +
	/// alpha) = dst/_ratio. At _ratio 0.5 the alpha is 1, and each darkened pixel is doubled back
	/// to its original value.
	/// </summary>
	private Color ColorHighLight { get { return new Color(1,1,1,(1.0f/_ratio)-1.0f); } }
	
	private bool _enable;
	public bool Enable
	{
		get { return _enable; }
		// Setting false does not clear _enable; it only reverses the fade. Update clears _enable
		// once _ratio climbs back to 1.
		set { if(value) _enable = true; _ratioDown = value; }
	}
	
	/// <summary>
	/// _ignoredObjects is checked against each renderer's own GameObject, so a child of a
	/// highlighted object can be excluded.
	/// </summary>
	private HashSet<GameObject> _highlightedObjects = new HashSet<GameObject>();
	private HashSet<GameObject> _ignoredObjects = new HashSet<GameObject>();
	
	
	/// <summary>
	/// Scratch mesh reused for every skinned renderer: each draw bakes into it and renders it
	/// before the next bake.
	/// </summary>
	private Mesh _meshForSkinnedMesh;
	
	private Mesh _meshForLitPastille;
	private Texture2D _textureForPastille;
	
	
	
	/// <summary>
	/// Handle for one spot. Its transform places, scales and orients the unit quad in world space.
	/// </summary>
	public class Pastille
	{
		public Matrix4x4 transform = new Matrix4x4();
	}
	
	/// <summary>
	/// Fade state for one pastille. ratio moves by speed per second, and Update returns true once
	/// it reaches 1 when fading in or 0 when fading out. At speed 1.5, a fade from 1 to 0 ends
	/// after about 0.67 s.
	/// </summary>
	private class HighlightedUpdateInfo
	{
		public bool fadingIn = false;
		public float speed = 1.5f;
		public float ratio = 1;
		
		public bool Update(float dt)
		{
			if(fadingIn)
			{
				ratio += dt*speed;
			}else{
				ratio -= dt*speed;
			}
			if(ratio >= 1 || ratio <= 0) return true;
			return false;
		}
	}
	
	private HashSet<Pastille> _highlightedPastilles = new HashSet<Pastille>();
	
	/// <summary>
	/// Pastilles in the middle of a fade. A pastille is never in this dictionary and in
	/// _highlightedPastilles at the same time.
	/// </summary>
	private Dictionary<Pastille, HighlightedUpdateInfo> _updatingHighlightedPastilles = new Dictionary<Pastille, HighlightedUpdateInfo>();
	
	void Awake()
	{
		_meshForSkinnedMesh = new Mesh();
		_meshForLitPastille = new Mesh();
		// Unit quad in the XZ plane, centred on the origin and facing +Y.
		_meshForLitPastille.vertices = new Vector3[4]{
			new Vector3(-0.5f, 0, -0.5f), new Vector3( 0.5f, 0, -0.5f), 
			new Vector3( 0.5f, 0,  0.5f), new Vector3(-0.5f, 0,  0.5f)
		};
		_meshForLitPastille.normals = new Vector3[4]{
			new Vector3(0,1,0), new Vector3(0,1,0), 
			new Vector3(0,1,0), new Vector3(0,1,0)
		};
		_meshForLitPastille.uv = new Vector2[4]{
			new Vector3(0,0), new Vector3(1,0),
			new Vector3(1,1), new Vector3(0,1)
		};
		_meshForLitPastille.triangles = new int[2*3]{3,1,0, 2,1,3};
		
		
		// Builds a 32x32 round alpha mask where alpha = 1 - (d²/r²)², clamped to [0,1], with r =
		// 15.2 pixels. Example: a pixel half the radius from the centre gets 1 - 0.25² = 0.9375. A
		// pixel at or beyond the radius gets 0.
		int   resolution = 32;
		float falloff = 2.0f;
		
		_textureForPastille = new Texture2D(resolution,resolution,TextureFormat.ARGB32,true);
		Vector2 tMiddle = new Vector2(resolution*0.5f, resolution*0.5f);
		float   radius = resolution*0.5f*.95f;
		float   rSqr = 1.0f/(radius*radius);
		Vector2 pCur = new Vector2();
		for (int y = 0; y < resolution; y++)
		{
			for (int x = 0; x < resolution; x++)
			{
				pCur.x = x+0.5f;
				pCur.y = y+0.5f;
				Vector2 d = tMiddle - pCur;
				float dSqr = d.sqrMagnitude;
				float a = Mathf.Clamp01(1.0f-Mathf.Pow(dSqr*rSqr, falloff));
				_textureForPastille.SetPixel(x,y,new Color(1,1,1,a));
			}
		}
		// Uploads the pixels and mip levels, then makes the texture non-readable, so SetPixel
		// cannot be used on it afterwards.
		_textureForPastille.Apply(true,true);
		
		
		// Full-screen darkening pass: it ignores depth and keeps dst * _Color.a.
		_materialDownLight = new Material(
@"Shader ""Hidden/SetAlpha1""{
	Properties
	{
		_Color (""Main Color"", Color) = (0,0,0,0.5)
	}
	SubShader
	{
		Pass
		{
			ZTest Always
			Cull Off
			ZWrite Off
			Blend Zero SrcAlpha
			Color [_Color]
			ColorMask RGB
			AlphaTest Off
			Lighting Off
			Fog { Mode Off }
		}
	}
}");

		// Highlight pass for opaque meshes. It is depth-tested with a small offset toward the
		// camera, so it wins against the surface already drawn, and is blended as dst*(colour +
		// alpha).
		_materialHighLight = new Material(
@"Shader ""Hidden/SetAlpha2""{
	Properties
	{
		_Color (""Main Color"", Color) = (1,1,1,1)
	}
	SubShader
	{
		Pass
		{
			ZTest LEqual
			Offset 0,-1
			Cull Back
			ZWrite On
			Color [_Color]
			Blend DstColor SrcAlpha
			ColorMask RGB
			AlphaTest Off
			Lighting Off
			Fog { Mode Off }    	
		}
	}
}");
	
		_materialHighLightWithTexture = new Material(
@"Shader ""Hidden/SetAlpha3""{
	Properties
	{
		_Color (""Main Color"", Color) = (1,1,1,1)
		_MainTex (""Base (RGB)"", 2D) = ""white"" {}
	}
	SubShader
	{
		Pass
		{
			ZTest LEqual
			Offset 0,-1
			Cull Back
			ZWrite On
			Color [_Color]
			Blend DstColor SrcAlpha
			ColorMask RGB
			AlphaTest Off
			Lighting Off
			Fog { Mode Off }
			SetTexture [_MainTex]
			{
				combine primary * texture
			}    	
		}
	}
}");
	
		// Textured variant whose alpha is the colour alpha times the texture alpha, so the
		// brightening follows the pastille mask or a material's texture.
		_materialHighLightWithTexture = new Material(
@"Shader ""Hidden/SetAlpha3""{
	Properties
	{
		_Color (""Main Color"", Color) = (1,1,1,1)
		_MainTex (""Base (RGB)"", 2D) = ""white"" {}
	}
	SubShader
	{
		Pass
		{
			ZTest LEqual
			Offset 0,-1
			Cull Back
			ZWrite On
			Color [_Color]
			Blend DstColor SrcAlpha
			ColorMask RGB
			AlphaTest Off
			Lighting Off
			Fog { Mode Off }
			SetTexture [_MainTex]
			{
				constantColor (0,0,0,0)
				combine primary, primary * texture
			}    	
		}
	}
}");
	}
		
	void Update()
	{
		if(_enable)
		{
			if(_ratioDown)
			{
				// Clamped so darkening stops at 0.5; while Enable stays true, _ratio remains
				// there.
				_ratio = Mathf.Clamp(_ratio - _ratioSpeed*Time.deltaTime, 0.5f, 1);
			}else{
				// Rising branch: once _ratio is back at 1, drawing stops because _enable is
				// cleared.
				_ratio += _ratioSpeed*Time.deltaTime;
				if(_ratio >= 1)
				{
					_ratio = 1;
					_enable = false;
				}
			}
		}
		
		float dt = Time.deltaTime;
		
		// ToList snapshots the finished entries so the dictionary can be modified inside the loop.
		// Because Where calls Update, every fading entry advances once per frame. Finished
		// fade-ins become permanent, and finished fade-outs are dropped.
		foreach(var kv in _updatingHighlightedPastilles.Where(p=>p.Value.Update(dt)).ToList())
		{
			_updatingHighlightedPastilles.Remove(kv.Key);
			if(kv.Value.fadingIn)
			{
				_highlightedPastilles.Add(kv.Key);
			}
		}
	}
	
	void OnPostRender()
	{
		// While disabled, nothing is drawn, but pastille fades still advance in Update.
		if(!_enable) return;
		
		
		GL.PushMatrix();
        // Orthographic 0..1 space, so the quad below covers the whole viewport.
        GL.LoadOrtho();
	 
		_materialDownLight.SetColor("_Color",ColorDownLight);
		for (var i = 0; i < _materialDownLight.passCount; ++i)
		{
			_materialDownLight.SetPass(i);
			GL.Begin(GL.QUADS);
			GL.Vertex3(0,0,0.1f);
			GL.Vertex3(1,0,0.1f);
			GL.Vertex3(1,1,0.1f);
			GL.Vertex3(0,1,0.1f);
			GL.End();
		}
		 
 
        GL.PopMatrix();

		
		
		
		// Must be set again each frame, because DisplayMesh(mesh, mat, ...) overwrites this shared
		// material's colour and texture when drawing objects.
		_materialHighLightWithTexture.SetColor("_Color",ColorHighLight);
		_materialHighLightWithTexture.SetTexture ("_MainTex", _textureForPastille);
		


		foreach(Pastille p in _highlightedPastilles)
		{
			DisplayMesh(p);
		}
		
		foreach(KeyValuePair<Pastille,HighlightedUpdateInfo> kv in _updatingHighlightedPastilles)
		{
			Pastille p = kv.Key;
			// Fading pastilles scale the highlight alpha. For example, a fade ratio of 0.5 at
			// _ratio 0.5 gives alpha 0.5, a brightening of 1.5 instead of 2. SetColor comes before
			// the SetPass call in DisplayMesh, which applies it.
			Color col = ColorHighLight;
			col.a *= kv.Value.ratio;
			_materialHighLightWithTexture.SetColor("_Color",col);
			DisplayMesh(p);
		}
		
		
		_materialHighLight.SetColor("_Color",ColorHighLight);

		// Every MeshFilter and SkinnedMeshRenderer under each highlighted object is redrawn, and
		// each one is checked separately for active, enabled and ignored.
		foreach(GameObject go in _highlightedObjects)
		{
			foreach(MeshFilter mf in go.GetComponentsInChildren<MeshFilter>())
			{
				DisplayMeshFilter(mf);
			}
			foreach(SkinnedMeshRenderer smr in go.GetComponentsInChildren<SkinnedMeshRenderer>())
			{
				DisplaySkinnedMesh(smr);
			}
		}
	}
	
	/// <summary>
	/// Skips inactive, disabled or ignored renderers, and draws the baked pose at the renderer's
	/// position and rotation.
	/// </summary>
	private void DisplaySkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
	{
		if(skinnedMeshRenderer.gameObject.activeInHierarchy && skinnedMeshRenderer.enabled && !_ignoredObjects.Contains(skinnedMeshRenderer.gameObject))
		{
			skinnedMeshRenderer.BakeMesh(_meshForSkinnedMesh);
		 	for (var i = 0; i < _materialHighLight.passCount; ++i)
			{
				_materialHighLight.SetPass(i);
				
				Graphics.DrawMeshNow(_meshForSkinnedMesh, skinnedMeshRenderer.transform.position, skinnedMeshRenderer.transform.rotation);
			}
		}
	}
	
	private void DisplayMeshFilter(MeshFilter meshFilter)
	{
		// Also requires an enabled MeshRenderer on the same object.
		if(meshFilter.gameObject.activeInHierarchy && meshFilter.GetComponent<MeshRenderer>() != null && meshFilter.renderer.enabled && !_ignoredObjects.Contains(meshFilter.gameObject))
		{
			// A statically batched renderer needs its original mesh from a component implementing
			// IMeshExposer. The first such component with a non-null mesh is drawn, and if none is
			// found, an error is logged.
			if(!meshFilter.renderer.isPartOfStaticBatch)
			{
				DisplayMesh(meshFilter.mesh,meshFilter.GetComponent<MeshRenderer>().material, meshFilter.transform.localToWorldMatrix);
			}else {
				foreach(Component c in meshFilter.GetComponents<Component>()) 
				{
					if( c != null && c is IMeshExposer && ((IMeshExposer)c).OriginalMesh != null ) {
						DisplayMesh(((IMeshExposer)c).OriginalMesh,meshFilter.transform.localToWorldMatrix);
						return;
					}
				}
				
				ValbezoDebug.LogError("[SceneDownlight] You are trying to highlight a static mesh! Please add a StaticMeshExposer script on it!");
			}
		}
	}
	
	private void DisplayMesh(Mesh mesh, Matrix4x4 transformation)
	{
	 	for (var i = 0; i < _materialHighLight.passCount; ++i)
		{
			_materialHighLight.SetPass(i);
			Graphics.DrawMeshNow(mesh, transformation);
		}
	}
	
	/// <summary>
	/// Materials queued at 2450 or later use the textured highlight with their own _MainTex, so
	/// transparent parts of the texture stay dark. Other materials use the plain pass.
	/// </summary>
	private void DisplayMesh(Mesh mesh, Material mat, Matrix4x4 transformation)
	{
		Material highlightMaterial;
		if(mat.renderQueue >= 2450)
		{
			highlightMaterial = _materialHighLightWithTexture;
			_materialHighLightWithTexture.SetColor("_Color",Color.white);
			_materialHighLightWithTexture.SetTexture ("_MainTex", mat.GetTexture("_MainTex"));
		}else{
			highlightMaterial = _materialHighLight;
		}
		
	 	for (var i = 0; i < highlightMaterial.passCount; ++i)
		{
			highlightMaterial.SetPass(i);
			Graphics.DrawMeshNow(mesh, transformation);
		}
	}
	
	
	private void DisplayMesh(Pastille p)
	{
		for (var i = 0; i < _materialHighLightWithTexture.passCount; ++i)
		{
			_materialHighLightWithTexture.SetPass(i);
			Graphics.DrawMeshNow(_meshForLitPastille, p.transform);
		}
	}
	
	public void AddHighlighted(GameObject go)
	{
		_highlightedObjects.Add(go);
	}
	
	public void RemoveHighlighted(GameObject go)
	{
		_highlightedObjects.Remove(go);
	}
	
	public void AddIgnored(GameObject go)
	{
		_ignoredObjects.Add(go);
	}
	
	
	
	/// <summary>
	/// New pastilles appear at once at full highlight. Callers set transform on the returned
	/// handle.
	/// </summary>
	public Pastille AddPastille()
	{
		Pastille p = new Pastille();
		_highlightedPastilles.Add(p);
		return p;
	}
	
	public void RemovePastille(Pastille p)
	{
		_highlightedPastilles.Remove(p);
	}
	
	/// <summary>
	/// Moves a pastille into a fade from 1 to 0 instead of removing it at once. A second call for
	/// the same pastille before its fade ends makes Dictionary.Add throw.
	/// </summary>
	public void RemovePastilleWithFade(Pastille p)
	{
		_highlightedPastilles.Remove(p);
		
		HighlightedUpdateInfo info = new HighlightedUpdateInfo();
		info.fadingIn = false;
		info.ratio = 1;
		info.speed = 1.5f;
		
		_updatingHighlightedPastilles.Add(p,info);
	}
}
