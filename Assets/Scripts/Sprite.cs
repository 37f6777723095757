/*
 * Renders one atlas region as a quad mesh on the object's MeshFilter and, when a MeshCollider is
 * present, builds a collider mesh from triangle fans. SyncWithAtlas and SyncWithCollisionPolygon
 * release the current mesh and then rebuild it, taking meshes and fade materials from static pools
 * shared by every Sprite. A region change is either applied at once or run as a fade coroutine; a
 * counter bumped on each change makes older fade loops quit on their next frame. An optional tint
 * color is applied through a per-renderer material copy, either on assignment in play mode or by a
 * polling coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[AddComponentMenu("Rendering/Sprite")]
[ExecuteInEditMode]
public class Sprite : MonoBehaviour
{
	//A SpriteRenderer just has a global object color -.-
    [SerializeField] [HideInInspector]
    public UnityEngine.Color m_adjustedColor = new UnityEngine.Color(0.5f,0.5f,0.5f,0.5f);
	public bool m_useAdjustedColor = false;
	/// <summary>
	/// While true, SyncWithAtlasNoCleanup leaves the renderer color alone, so the fade coroutine's
	/// per-frame alpha is not overwritten by the full tint.
	/// </summary>
	bool m_fadingAdjustedColor = false;
	
	public UnityEngine.Color m_tintColor
	{
		get { return m_adjustedColor; }
		set
		{
			m_adjustedColor = value;
			//SyncWithAtlas calls GenerateMesh, which alters the sharedMesh.
			//That is not allowed in the editor, since it would destroy mesh object.
			//When in the editor, it would happen on every assignment anyway.
			if (m_useAdjustedColor && Application.isPlaying)
				SyncWithAtlas();
		}
	}
	
    [SerializeField] [HideInInspector]
    public Rect m_uv = new Rect(0, 0, 1, 1);
	
    [SerializeField] [HideInInspector]
    public TriangleFan[] m_collisionPolygons = new TriangleFan[0];
		
    public SpriteUV m_spriteUV;
	
    public SpriteMaterial m_material;
	
	/// <summary>
	/// The border fields are fractions of the sprite size trimmed from each side of both the quad
	/// and its UVs; e.g. m_leftBorder 0.25 on a 64-wide sprite moves the left edge from -32 to -16.
	/// </summary>
	[SerializeField][HideInInspector]
	public float m_leftBorder;
	
	[SerializeField][HideInInspector]
	public float m_rightBorder;
	
	[SerializeField][HideInInspector]
	public float m_topBorder;
	
	[SerializeField][HideInInspector]
	public float m_bottomBorder;
	
	/// <summary>
	/// The cache flags make GetMeshFilter and GetMeshCollider call GetComponent only once; a
	/// missing collider is cached as null too, so one added later is not picked up.
	/// </summary>
	protected MeshFilter m_meshFilter;
	protected MeshCollider m_meshCollider;
	protected bool m_filterCached = false;
	protected bool m_colliderCached = false;
	/// <summary>
	/// These mark that a first sync has happened; before that, in play mode, a mesh already on the
	/// component is treated as serialized and destroyed rather than pooled.
	/// </summary>
	protected bool m_atlasSyncDone = false;
	protected bool m_colliderSyncDone = false;
	
	//pooling
	protected const int kMeshPoolCapacity = 160; 
	protected const int kMaterialPoolCapacity = 160;
	
	/// <summary>
	/// Fraction of a full pool that is kept when it overflows.
	/// </summary>
	protected const float kPoolClearRollover = 0.5f; //clear half the pool when the limit is reached
	protected static Mesh[] m_meshPool = new Mesh[kMeshPoolCapacity];
	protected static Material[] m_materialPool = new Material[kMaterialPoolCapacity];
	protected static int m_meshPoolSize = 0;
	protected static int m_materialPoolSize = 0;
	
	/// <summary>
	/// Pushes a mesh onto the static stack for reuse. When the stack is full it keeps the lower
	/// part and destroys the rest along with the incoming mesh: with 160 slots, k = 80, entries 80
	/// to 159 are destroyed and the size drops to 80.
	/// </summary>
	protected static void ReleaseMesh(Mesh mesh)
	{
		if (mesh == null)
		{
			Debug.LogWarning("Tried to release null mesh");
			return;	
		}
		
		if (m_meshPoolSize == m_meshPool.Length)
		{
			Debug.Log("Clearing mesh pool");
			int k = (int)(m_meshPoolSize * kPoolClearRollover);
			for (int i = k; i < m_meshPool.Length; i++)
			{
				Destroy(m_meshPool[i]);
				m_meshPool[i] = null;
			}
			Destroy(mesh);
			m_meshPoolSize = k;
		}
		else
		{
			m_meshPool[m_meshPoolSize] = mesh;	
			m_meshPoolSize++;
		}
	}
		
	/// <summary>
	/// Pops the most recently released mesh, or makes a new one when the pool is empty; callers
	/// Clear it before refilling it.
	/// </summary>
	protected static Mesh ProcureMesh()
	{
		if (m_meshPoolSize > 0)
		{
			m_meshPoolSize --;
			return m_meshPool[m_meshPoolSize];
		}
		else
		{
			return new Mesh();
		}
	}
	
	/// <summary>
	/// Same stack scheme as ReleaseMesh, used for the crossfade materials.
	/// </summary>
	protected static void ReleaseMaterial(Material material)
	{
		if (material == null)
			Debug.LogWarning("Tried to relase null material");
		
		if (m_materialPoolSize == m_materialPool.Length)
		{
			int k = (int)(m_materialPoolSize * kPoolClearRollover);
			for (int i = k; i < m_materialPool.Length; i++)
			{
				Destroy(m_materialPool[i]);
				m_materialPool[i] = null;	
			}
			Destroy(material);
			m_materialPoolSize = k;
		}
		else
		{
			m_materialPool[m_materialPoolSize] = material;	
			m_materialPoolSize ++;
		}
	}
		
	/// <summary>
	/// A pooled material has the requested shader swapped in before reuse, so one pool serves every
	/// fade shader.
	/// </summary>
	protected static Material ProcureMaterial(Shader s)
	{
		if (m_materialPoolSize > 0)
		{
			m_materialPoolSize --;
			m_materialPool[m_materialPoolSize].shader = s;
			return m_materialPool[m_materialPoolSize];	
		}
		else
		{
			return new Material(s);	
		}
	}	
	
	protected static Shader[] m_shaders;
	protected static Shader[] m_fadeShaders;
	protected int m_currentCoroutineId = 0;
		
	/// <summary>
	/// Indexed by the integer value of SpriteMaterial, so these names must stay in the enum's
	/// declaration order; the fade names below follow the same order.
	/// </summary>
	protected static string[] m_shaderNames = new string[] 
		{	"Sprite/Solid", //Solid
			"Sprite/Alpha Blended", 		//AlphaBlended
			"Sprite/Premultiplied Alpha", 	//PremultipliedAlpha
			"Sprite/Additive", 		//Additive
			"Sprite/Multiplicative", //Multiplicative
			//special Alpha Masked version
			"Sprite/Alpha Mask/Mask Solid",
			"Sprite/Alpha Mask/Mask Additive",
			"Sprite/Alpha Mask/Masked Additive",
			"Sprite/Alpha Mask/Masked Alpha Blended"		
		};

	protected static string[] m_fadeShaderNames = new string[] 
		{	"Sprite/Crossfade Solid", //Solid
			"Sprite/Crossfade Alpha Blended", 		//AlphaBlended
			"Sprite/Crossfade Premultiplied Alpha", 	//PremultipliedAlpha
			"Sprite/Crossfade Additive", 		//Additive
			"Sprite/Crossfade Multiplicative", //Multiplicative
			//special Alpha Masked version
			"Sprite/Alpha Mask/Crossfade Mask Solid",
			"Sprite/Alpha Mask/Crossfade Mask Additive",
			"Sprite/Alpha Mask/Crossfade Masked Additive",
			"Sprite/Alpha Mask/Crossfade Masked Alpha Blended"		
		};
	
	//this is really a const, but gets set when the enum is checked
	protected static int m_shaderCount = 0;
	
	/// <summary>
	/// Counts the enum's values on first use and caches the count; it sizes both shader caches.
	/// </summary>
	public static int ShaderCount
	{
		get
		{
			if (m_shaderCount == 0)
			{
				m_shaderCount = System.Enum.GetValues(typeof(SpriteMaterial)).Length;
			}
			return m_shaderCount;
		}
	}
	
    /// <summary>
    /// Looks each shader up with Shader.Find once and caches it per material; a lookup that returns
    /// null stays null and is retried on the next call.
    /// </summary>
    public static Shader GetShaderForMaterial(SpriteMaterial material)
    {
        if (m_shaders == null)
        { //create array
            m_shaders = new Shader[ShaderCount];
        }      
		
		int i = (int)material;
		if (m_shaders[i] == null)
		{
			m_shaders[i] = Shader.Find(Sprite.m_shaderNames[i]);
		}
		return m_shaders[i];
    }	
	
    public static Shader GetFadeShaderForMaterial(SpriteMaterial material)
    {
        if (m_fadeShaders == null)
        { //create array
            m_fadeShaders = new Shader[ShaderCount];
        }      
		
		int i = (int)material;
		if (m_fadeShaders[i] == null)
		{
			m_fadeShaders[i] = Shader.Find(Sprite.m_fadeShaderNames[i]);
		}
		return m_fadeShaders[i];
    }
	
    /// <summary>
    /// Each region change takes a new id; a running fade compares its own id with
    /// CurrentCoroutineID after every frame and stops when they differ.
    /// </summary>
    protected int GetNewCoroutineID()
    {
        return ++m_currentCoroutineId;
    }

    protected int CurrentCoroutineID
    { //read-only
        get { return m_currentCoroutineId; }
    }

    public SpriteUV GetSpriteUV()
    {
        return m_spriteUV;
    }

	public UnityEngine.MeshFilter GetMeshFilter()
	{
		if (!m_filterCached)
		{
			m_meshFilter = GetComponent<MeshFilter>();	
			m_filterCached = true;
		}
		return m_meshFilter;	
	}
	
	public UnityEngine.MeshCollider GetMeshCollider()
	{
		if (!m_colliderCached)
		{
			m_meshCollider = GetComponent<MeshCollider>();	
			m_colliderCached = true;
		}
		return m_meshCollider;	
	}
	
    public SpriteMaterial SpriteMaterial
    {
        get
        {
            return m_material;
        }
        set
        {
            m_material = value;
        }
    }
	
    /// <summary>
    /// Snaps x and y to whole units when the sprite size on that axis is even, or to a half unit
    /// when it is odd. Example with an odd width: x = 3.2 rounds to 3, which is below 3.2, giving
    /// 3.5; x = 3.7 rounds to 4, giving 3.5 as well.
    /// </summary>
    public void AlignToScreen()
    { //align the sprites to the nearest pixel; only to be called in Update or FixedUpdate
        if (!m_spriteUV)
            return;

        bool[] evenPerAxis = new bool[]
        {m_spriteUV.size.x %2 == 0,
        m_spriteUV.size.y %2 == 0};

        Vector3 pos = transform.position;
        for (int i = 0; i < 2; i++)
        {
            float roundDot5 = Mathf.Round(pos[i]);

            if (evenPerAxis[i])
            { //it's even, don't add/subtract any dots
                pos[i] = roundDot5;
            }
            else
            { //it's not even, align to nearest .5
                if (roundDot5 < pos[i])
                {
                    pos[i] = roundDot5 + 0.5f;
                }
                else
                {
                    pos[i] = roundDot5 - 0.5f;
                }
            }
        }

        transform.position = pos;
    }

    /// <summary>
    /// Grows the array by one, seeds the new fan with the given point and returns its index. The
    /// collider mesh is not rebuilt until SyncWithCollisionPolygon runs.
    /// </summary>
    public int AddCollisionPolygon(Vector2 centre)
    {
        System.Array.Resize<TriangleFan>(ref m_collisionPolygons, m_collisionPolygons.Length + 1);
		int newIndex = m_collisionPolygons.Length - 1;
        m_collisionPolygons[newIndex] = new TriangleFan();
        m_collisionPolygons[newIndex].AddPoint(centre);
		return newIndex;
    }

    public void RemoveCollisionPolygon(int index)
    {
        m_collisionPolygons = m_collisionPolygons.RemoveAt(index);
    }	
	
	public void Sync()
	{
		SyncWithAtlas();
		SyncWithCollisionPolygon();
	}
	
	/// <summary>
	/// Either sync is skipped if it already ran before Awake.
	/// </summary>
	protected void Awake()
	{
		if (!m_atlasSyncDone)
			SyncWithAtlas();
		if (!m_colliderSyncDone)
			SyncWithCollisionPolygon();
	}
	
    /// <summary>
    /// Taking a new coroutine id stops any fade in progress at its next frame, before the new
    /// region is applied immediately.
    /// </summary>
    public void SetSpriteUV(SpriteUV newSpriteUV)
    {
		m_spriteUV = newSpriteUV;
		GetNewCoroutineID();
		SyncWithAtlas();
    }
	
	public void SetSpriteUV(SpriteUV newSpriteUV, SpriteMaterial newMaterial)
	{
		m_spriteUV = newSpriteUV;
		m_material = newMaterial;
		GetNewCoroutineID();
		SyncWithAtlas();
	}

    public UnityEngine.Coroutine FadeToSpriteUV(SpriteUV newSpriteUV, float duration)
    { //fade this sprite from this spriteUV to the other
        return StartCoroutine(_FadeToSpriteUV(newSpriteUV, duration));
    }

    /// <summary>
    /// Two paths: when both the old and new region exist it crossfades between them on one mesh;
    /// when one side is null it fades the sprite's alpha in or out. Both end with SyncWithAtlas,
    /// which restores the atlas material and builds a fresh mesh.
    /// </summary>
    protected IEnumerator _FadeToSpriteUV(SpriteUV newSpriteUV, float duration)
    {
        if (!m_atlasSyncDone)
            SyncWithAtlas();
		
		int id = GetNewCoroutineID();
		
        if (!newSpriteUV && !m_spriteUV)
        {
            yield break; //if there's no spriteUV to fade, nothing happens
        }
        if (duration <= 0)
        { //just set it, for instant fade
            SetSpriteUV(newSpriteUV);
            yield break;
        }

        SpriteUV oldUV = m_spriteUV; //store refs
        m_spriteUV = newSpriteUV; //set spriteUV to target

        // Crossfade path: the mesh carries the new region's UVs in uv and the old region's in uv2,
        // and the fade material receives the new atlas texture as _TexA and the old one as _TexB.
        if (oldUV && m_spriteUV)
        {
            Material fadeMaterial = ProcureMaterial(GetFadeShaderForMaterial(m_material));
            fadeMaterial.SetTexture("_TexA", m_spriteUV.atlas.texture);
            fadeMaterial.SetTexture("_TexB", oldUV.atlas.texture);
            fadeMaterial.SetFloat("_Fade", 1);

            renderer.sharedMaterial = fadeMaterial;
            ReleaseFilterMesh();
            m_uv = m_spriteUV.uvs;
            GenerateMesh(); //has to generate mesh because UV2s use the uv coordinates inside the atlas that the target sprite is on

            Vector2[] uv2s = UVsFromSpriteUV(oldUV); //store old uvs to uvs
            Mesh mesh = GetMeshFilter().sharedMesh;
            mesh.uv2 = uv2s;

            // Example: with duration 0.25 s, 0.1 s in gives t = 0.4, so the quad is 40% of the way
            // from the old size to the new one and _Fade is 0.6.
            float startTime = Time.time;
            while (startTime + duration > Time.time)
            { //while still time, turn up fade towards new spriteUV
                float t = (Time.time - startTime) / duration;
                Vector2 s = Vector2.Lerp(oldUV.size, m_spriteUV.size, t);

                mesh.vertices = new Vector3[] {
			    new Vector3((-0.5f + m_leftBorder) * s.x, (-0.5f + m_bottomBorder) * s.y, 0),
			    new Vector3((0.5f - m_rightBorder) * s.x, (-0.5f + m_bottomBorder) * s.y, 0),
			    new Vector3((-0.5f + m_leftBorder) * s.x, (0.5f - m_topBorder) * s.y, 0),
			    new Vector3((0.5f - m_rightBorder) * s.x, (0.5f - m_topBorder) * s.y, 0)
			    }; //ever so slightly expensive, but that's how it should work

                fadeMaterial.SetFloat("_Fade", 1 - t); //turn down the old spriteUV's alpha

                yield return 0; //next frame

                // mesh == null uses Unity's destroyed-object comparison, so a mesh destroyed
                // meanwhile also ends the fade; the fade material goes back to the pool on either
                // exit.
                if (CurrentCoroutineID != id || mesh == null)
                { //changed sprite UV again already
                    ReleaseMaterial(fadeMaterial);
                    yield break;
                }
            }
            ReleaseMaterial(fadeMaterial);
        }
        else
        { //something tried to fade to null, or was null to begin with
            if (!m_spriteUV)
                m_spriteUV = oldUV; //restore old so that it can fade with that

            // Solid sprites are switched to AlphaBlended for the fade and switched back when it
            // ends or is cancelled.
            bool wasBackground = (m_material == SpriteMaterial.Solid);
            if (wasBackground)
            { //then backgrounds can't fade
                m_material = SpriteMaterial.AlphaBlended;
            }
            SyncWithAtlas();

            float startTime = Time.time;

            while (startTime + duration > Time.time)
            { //while still time, turn up fade towards new spriteUV
                // Example: fading out over 1 s, 0.25 s in gives t = 0.25, turned into 0.75 below.
                float t = (Time.time - startTime) / duration;
                if (oldUV)
                { //we're fading out, make t go down over time
                    t = 1 - t;
                }
                Color fadeColor;
                // PremultipliedAlpha and Multiplicative scale every channel, e.g. t = 0.5 gives
                // (0.25, 0.25, 0.25, 0.25); other materials keep the tint or mid-grey and scale
                // only alpha.
                switch (m_material)
                {
                    case SpriteMaterial.PremultipliedAlpha:
                    case SpriteMaterial.Multiplicative:
                        fadeColor = Color.white * 0.5f * t;
                        break;
                    default:
						if (m_useAdjustedColor)
						{
							fadeColor = new Color(m_tintColor.r, m_tintColor.g, m_tintColor.b, m_tintColor.a * t);
							m_fadingAdjustedColor = true;
						}
						else
						{
							fadeColor = new Color(0.5f, 0.5f, 0.5f, 0.5f * t);
						}
                        break;
                }
                // Renderer.material gives this renderer its own material instance, so the fade
                // color does not alter the atlas's shared material.
                renderer.material.SetColor("_Color", fadeColor);
                yield return 0;

                if (CurrentCoroutineID != id)
                { //changed sprite UV again already
					m_fadingAdjustedColor = false;
					if (wasBackground && m_material == SpriteMaterial.AlphaBlended)
						m_material = SpriteMaterial.Solid;
                    yield break;
                }
            }
            if (wasBackground)
            { //was a background, and now it has to be solid again
                m_material = SpriteMaterial.Solid;
            }

            if (oldUV)
            { //target sprite is null, so spriteUV should be null
                m_spriteUV = null;
            }
        }
		
		m_fadingAdjustedColor = false;
		
        SyncWithAtlas();
    }

    /// <summary>
    /// Releases the old filter mesh before building a new one and marks the first sync as done,
    /// which changes how ReleaseFilterMesh treats later meshes.
    /// </summary>
    public void SyncWithAtlas()
    {
        ReleaseFilterMesh();
        SyncWithAtlasNoCleanup();

        m_atlasSyncDone = true;
    }

    /// <summary>
    /// Skips the rebuild when there is no MeshCollider, but still marks the sync as done.
    /// </summary>
    public void SyncWithCollisionPolygon()
    {
        if (GetMeshCollider())
        {		
            ReleaseColliderMesh();
            SyncWithCollisionPolygonNoCleanup();
        }
        m_colliderSyncDone = true;
    }

    /// <summary>
    /// With a region it destroys the previous tint copy, assigns the atlas material for m_material,
    /// builds the quad and, when tinting, colors a per-renderer copy, kept only in play mode so the
    /// next sync can destroy it. Without a region the UV rect falls back to the whole texture and
    /// the renderer is left with no material.
    /// </summary>
    protected void SyncWithAtlasNoCleanup()
    {
		if (m_spriteUV)
		{
			m_uv = m_spriteUV.uvs;
			
			if (renderer)
			{
				if (m_tintMaterial != null)
				{
					Destroy(m_tintMaterial);
					m_tintMaterial = null;
				}
				renderer.sharedMaterial = m_spriteUV.atlas.GetMaterial(m_material);
		
			    GenerateMesh();
				
				if (m_useAdjustedColor && !m_fadingAdjustedColor)
				{
	            	renderer.material.color = m_tintColor;
					if (Application.isPlaying)
						m_tintMaterial = renderer.material;
				}
			}
		}
		else
		{
			//fall back to full UV
			m_uv = new Rect(0, 0, 1, 1);
			
			if (renderer)
			{
				renderer.sharedMaterial = null;
			}
		}
    }

    /// <summary>
    /// On the first sync in play mode the mesh on the filter came from the scene or an asset rather
    /// than the pool, so it is destroyed unless it carries HideAndDontSave, the flag GenerateMesh
    /// sets; a flagged mesh there is only detached. After that, meshes go back to the pool.
    /// </summary>
    protected void ReleaseFilterMesh()
    {
        MeshFilter filter = GetMeshFilter(); //expensive operation
        if (filter.sharedMesh)
        { //only destroy if there is one, only destroy shared mesh since it's never instanced
			if (Application.isPlaying && !m_atlasSyncDone)
			{  //From existing (serialized) mesh.
				//Meshes imported with the model are not expected to be destroyed manually.
				if ((filter.sharedMesh as UnityEngine.Object).hideFlags != HideFlags.HideAndDontSave)
				{
					if (Application.isEditor)
						Debug.LogWarning(name + " was using a serialized filter mesh", this);
					Destroy(filter.sharedMesh);
				}
			}
			else
			{ //usually from pool (dynamic meshes)
				ReleaseMesh(filter.sharedMesh);
			}
			filter.sharedMesh = null;
        }
    }
	
	/// <summary>
	/// Same rules as ReleaseFilterMesh, applied to the collider mesh and m_colliderSyncDone.
	/// </summary>
	protected void ReleaseColliderMesh()
    {
        MeshCollider collider = GetMeshCollider(); //expensive operation
        if (collider && collider.sharedMesh)
        { //only destroy if there is one, only destroy shared mesh since it's never instanced
			if (Application.isPlaying && !m_colliderSyncDone)
			{  //From existing (serialized) mesh.
				//Meshes imported with the model are not expected to be destroyed manually.
				if ((collider.sharedMesh as UnityEngine.Object).hideFlags != HideFlags.HideAndDontSave)
				{
					if (Application.isEditor)
						Debug.LogWarning(name + " was using a serialized collider mesh", this);
					Destroy(collider.sharedMesh);
				}
			}
			else
			{ //usually from pool (dynamic meshes)
				ReleaseMesh(collider.sharedMesh);
			}
			collider.sharedMesh = null;
        }
    }

    /// <summary>
    /// Builds a quad centred on the origin, sized by the region's size and trimmed by the borders;
    /// corners run bottom-left, bottom-right, top-left, top-right, and triangles 0,2,1 and 3,1,2
    /// cover it with normals facing -Z.
    /// </summary>
    protected void GenerateMesh()
    {
        Vector3[] vertices = new Vector3[] {
			new Vector3((-0.5f + m_leftBorder) * m_spriteUV.size.x, (-0.5f + m_bottomBorder) * m_spriteUV.size.y, 0),
			new Vector3((0.5f - m_rightBorder) * m_spriteUV.size.x, (-0.5f + m_bottomBorder) * m_spriteUV.size.y, 0),
			new Vector3((-0.5f + m_leftBorder) * m_spriteUV.size.x, (0.5f - m_topBorder) * m_spriteUV.size.y, 0),
			new Vector3((0.5f - m_rightBorder) * m_spriteUV.size.x, (0.5f - m_topBorder) * m_spriteUV.size.y, 0)
			}; 
		//corners horizontal, bottom to top

        Vector3[] normals = new Vector3[4];
	
	    for (int i = 0; i < 4; i++)
        {
            normals[i] = -Vector3.forward;
        }

        Vector2[] uvs = UVsFromSpriteUV(m_spriteUV);

        int[] triangles = new int[] { 
			0, 2, 1, 
		    3, 1, 2 
		};

        // HideAndDontSave marks the mesh as generated, so ReleaseFilterMesh pools it instead of
        // destroying it; Clear drops the previous user's data.
        Mesh result = ProcureMesh(); //from pool
        result.hideFlags = HideFlags.HideAndDontSave;
		result.Clear(false);
        result.name = "Auto-generated sprite";
        result.vertices = vertices;
        result.normals = normals;
        result.uv = uvs;
        result.triangles = triangles;
        result.RecalculateBounds();
        GetMeshFilter().sharedMesh = result;
    }
	
	/// <summary>
	/// Maps the four quad corners into the region's rect, trimmed by the same borders; e.g. rect
	/// (0.5, 0, 0.25, 0.5) with no borders gives (0.5,0), (0.75,0), (0.5,0.5), (0.75,0.5). For a
	/// transposed region the borders swap roles and corners 1 and 2 swap, so the rect's axes map
	/// onto the quad's opposite axes.
	/// </summary>
	protected Vector2[] UVsFromSpriteUV(SpriteUV spriteUV)
    {
        Vector2[] uvs;
        if (spriteUV.transposed)
        {
            float left = m_bottomBorder;
            float right = m_topBorder;
            float bottom = m_leftBorder;
            float top = m_rightBorder;

            uvs = new Vector2[]{
			new Vector2(spriteUV.uvs.x + left * spriteUV.uvs.width, spriteUV.uvs.y + bottom * spriteUV.uvs.height),
			new Vector2(spriteUV.uvs.x + spriteUV.uvs.width * (1 - right), spriteUV.uvs.y + bottom * spriteUV.uvs.height),
			new Vector2(spriteUV.uvs.x + left * spriteUV.uvs.width, spriteUV.uvs.y + spriteUV.uvs.height * (1 - top)),
			new Vector2(spriteUV.uvs.x + spriteUV.uvs.width * (1 - right), spriteUV.uvs.y + spriteUV.uvs.height * (1 - top))			
			};

            Vector2 swap = uvs[1];
            uvs[1] = uvs[2];
            uvs[2] = swap;
        }
        else
        {

            float left = m_leftBorder;
            float right = m_rightBorder;
            float bottom = m_bottomBorder;
            float top = m_topBorder;

            uvs = new Vector2[]{
			new Vector2(spriteUV.uvs.x + left * spriteUV.uvs.width, spriteUV.uvs.y + bottom * spriteUV.uvs.height),
			new Vector2(spriteUV.uvs.x + spriteUV.uvs.width * (1 - right), spriteUV.uvs.y + bottom * spriteUV.uvs.height),
			new Vector2(spriteUV.uvs.x + left * spriteUV.uvs.width, spriteUV.uvs.y + spriteUV.uvs.height * (1 - top)),
			new Vector2(spriteUV.uvs.x + spriteUV.uvs.width * (1 - right), spriteUV.uvs.y + spriteUV.uvs.height * (1 - top))
			};

        }

        return uvs;
    }

    /// <summary>
    /// Each fan is sorted, then its points become local-space vertices. A fan of n points gives n-1
    /// triangles around its first point, the last one closing back to point 1: a 5-point fan yields
    /// (0,1,2), (0,2,3), (0,3,4), (0,4,1), that is (5-1)*3 = 12 indices.
    /// </summary>
    protected void SyncWithCollisionPolygonNoCleanup()
    {
        if (!GetMeshCollider())
            return;

        List<Vector3> verticesList = new List<Vector3>();
        List<Vector2> uvsList = new List<Vector2>();

        for (int fan = 0; fan < m_collisionPolygons.Length; fan++)
        {
            TriangleFan tfan = m_collisionPolygons[fan];
            tfan.SortPoints();
            for (int i = 0; i < tfan.points.Length; i++)
            {
                verticesList.Add((Vector3)tfan.points[i]);
                // Maps the -0.5..0.5 square into m_uv; e.g. point (0.5, 0) with m_uv (0.5, 0,
                // 0.25, 0.5) becomes (1, 0.5), is scaled to (0.25, 0.25) and is offset to (0.75,
                // 0.25).
                Vector2 uv = tfan.points[i];
                uv += Vector2.one * 0.5f;
                uv = Vector2.Scale(uv, new Vector2(m_uv.width, m_uv.height));
                uv += new Vector2(m_uv.x, m_uv.y);
                uvsList.Add(uv);
            }
        }

        Vector3[] vertices = verticesList.ToArray();
        Vector3[] normals = new Vector3[verticesList.Count];
        for (int i = 0; i < normals.Length; i++)
        {
            normals[i] = Vector3.forward;
        }
        Vector2[] uvs = uvsList.ToArray();

        //calculate trianglesList
        int[] triangles = new int[(verticesList.Count - m_collisionPolygons.Length) * 3];
        int amount = 0;
        int index = 0;

        for (int fi = 0; fi < m_collisionPolygons.Length; fi++)
        {
            TriangleFan tfan = m_collisionPolygons[fi];
            for (int i = 1; i < tfan.points.Length; i++)
            {
                triangles[index++] = amount; //0,
                triangles[index++] = amount + i;
                if (i < tfan.points.Length - 1)
                {
                    triangles[index++] = amount + i + 1;
                }
                else
                {
                    triangles[index++] = amount + 1;
                }
            }
            amount += tfan.points.Length;
        }

        Mesh result = ProcureMesh(); //from pool
        result.Clear(false);
        result.hideFlags = HideFlags.HideAndDontSave;
        result.name = "Auto-generated collider";
        result.vertices = vertices;
        result.normals = normals;
        result.uv = uvs;
        result.triangles = triangles;

        GetMeshCollider().sharedMesh = result;
    }

    /// <summary>
    /// Returns both meshes to the pool, or destroys them under the serialized-mesh rule.
    /// </summary>
    protected void OnDestroy()
    {
        ReleaseFilterMesh();
        ReleaseColliderMesh();
    }
	
	/// <summary>
	/// Keeps the polling coroutine alive; m_tintMaterial is the per-renderer copy made for the tint
	/// and destroyed on the next sync, and m_prevTintColor is the last tint synced, null to force a
	/// sync.
	/// </summary>
	bool m_syncTintColor;
	Material m_tintMaterial;
	Color? m_prevTintColor = null;
	/// <summary>
	/// Enables tinting and starts a single polling coroutine; repeated calls while it runs only set
	/// the flag.
	/// </summary>
	public void SyncTintColorStart()
	{
		m_useAdjustedColor = true;
		if (!m_syncTintColor)
		{
			m_prevTintColor = null;
			m_syncTintColor=true;
			StartCoroutine(_SyncTintColor());
		}
	}
	
	/// <summary>
	/// Resyncs on each frame where the tint differs from the last one applied; the null start value
	/// makes the first frame resync.
	/// </summary>
	IEnumerator _SyncTintColor()
	{
		while(m_syncTintColor)
		{
			if (m_useAdjustedColor && Application.isPlaying && m_prevTintColor != m_tintColor)
			{
				SyncWithAtlas();
				m_prevTintColor = m_tintColor;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// The coroutine sees the cleared flag and ends on its next frame; the tinted material stays
	/// until the next sync.
	/// </summary>
	public void SyncTintColorStop()
	{
		m_syncTintColor = false;
		m_useAdjustedColor = false;
	}
}
