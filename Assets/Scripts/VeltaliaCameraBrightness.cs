/*
 * Camera image effect, also run in the editor, that remaps the rendered frame through a 256-texel
 * lookup ramp to change brightness, with an optional grayscale pass first. When m_grayscale is
 * set, OnRenderImage blits the source into a temporary texture with the grayscale material, then
 * blits to the destination with the brightness material. The brightness ramp is rebuilt on access
 * whenever GameSettings.brightness plus m_brightnessModifier, or m_invert, differs from the values
 * used for the last build; the grayscale ramp is built once. Materials are made on first use and
 * destroyed in OnDisable, which also drops the ramps so that they are rebuilt next time.
 */
using UnityEngine;


[ExecuteInEditMode]
public class VeltaliaCameraBrightness : MonoBehaviour
{
	public int m_brightnessModifier = 0;
	private int m_brightnessOffset
	{
		get
		{
			return GameSettings.brightness + m_brightnessModifier;
		}
	}
	private int m_prevBrightnessOffset = 0;
	
	public bool m_grayscale = false;
	public bool m_invert = false;
	private bool m_prevInvert = false;
	
	protected Texture2D m_brightnessRamp = null;
	protected Texture2D m_grayscaleRampx = null;
	
	// Shaders
	public Shader m_brightnessShader = null;
	private Material m_brightnessMaterial = null;
	
	public Shader m_grayscaleShader = null;
	private Material m_grayscaleMaterial = null;
	
	void Start ()
	{
		// The component turns itself off if image effects or either shader are unavailable; a
		// missing grayscale shader disables it even when grayscale is off.
		if (!SystemInfo.supportsImageEffects) 
		{
			enabled = false;
			return;
		}
	 
		if (m_brightnessShader == null || !m_brightnessShader.isSupported) 
		{
			enabled = false;
		}
		if (m_grayscaleShader == null || !m_grayscaleShader.isSupported) 
		{
			enabled = false;
		}

		m_prevBrightnessOffset = m_brightnessOffset;
	}
	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		RenderTexture renderTex = null;

		if (m_grayscale)
		{
			// The temporary texture lives only for this call and is released after the second
			// blit.
			renderTex = RenderTexture.GetTemporary (source.width, source.height);
			grayscaleMaterial.SetTexture( "_RampTex", m_grayscaleRamp);
			grayscaleMaterial.SetFloat( "_RampOffset", 0.0f);
			Graphics.Blit (source, renderTex, grayscaleMaterial);
		}

		brightnessMaterial.SetTexture( "_RampTex", m_brightness);

		if (renderTex != null)
		{
			Graphics.Blit ( renderTex, destination, brightnessMaterial);
			RenderTexture.ReleaseTemporary (renderTex);
		}
		else
		{
			Graphics.Blit (source, destination, brightnessMaterial);
		}
	}

	protected Texture2D m_brightness
	{ 
		get
		{
			if (m_brightnessRamp == null || m_prevBrightnessOffset != m_brightnessOffset || m_prevInvert != m_invert) 
			{
				m_brightnessRamp = new Texture2D (256, 2, TextureFormat.RGB24, false, false);
				m_brightnessRamp.name = "Brightness";
				m_brightnessRamp.filterMode = FilterMode.Point;
				m_brightnessRamp.wrapMode = TextureWrapMode.Clamp;
				m_brightnessRamp.anisoLevel = 0;
				 
				for (int i = 0; i < 256; i++)
				{
					// Each texel is i / offset / 2, so with an offset of 128 texel 64 maps to 0.25
					// and texel 255 to about 1.0. Smaller offsets brighten more, and values above
					// 1 saturate in the 8-bit texture.
					float im = (float)i / (float)m_brightnessOffset / 2.0f;
					if (m_invert)
					{
						im = 1f - im;
					}

					Color col = new Color (im, im, im);
					// Both rows get the same color, so whichever row the shader samples gives the
					// same value.
					m_brightnessRamp.SetPixel(i, 0, col);	
					m_brightnessRamp.SetPixel(i, 1, col);	
				} 
				// Recording the inputs used here stops the ramp being rebuilt every frame until
				// brightness or invert changes.
				m_prevInvert = m_invert;
				m_prevBrightnessOffset = m_brightnessOffset;
				
				m_brightnessRamp.Apply();
			}
		
			return m_brightnessRamp;
		}
	}
	
	protected Texture2D m_grayscaleRamp
	{ 
		get
		{
			if (m_grayscaleRampx == null) 
			{
				m_grayscaleRampx = new Texture2D (256, 2, TextureFormat.RGB24, false, false);
				m_grayscaleRampx.name = "Grayscale";
				m_grayscaleRampx.filterMode = FilterMode.Point;
				m_grayscaleRampx.wrapMode = TextureWrapMode.Clamp;
				m_grayscaleRampx.anisoLevel = 0;
				
				for (int i = 0; i < 256; i++)
				{
					// The grayscale ramp is linear: texel i holds i/256, so 128 maps to 0.5 and
					// 255 to just under 1.
					float im = (float)i / 256.0f;
					Color col = new Color (im, im, im);
					m_grayscaleRampx.SetPixel(i, 0, col);	
					m_grayscaleRampx.SetPixel(i, 1, col);	
				} 
				
				m_grayscaleRampx.Apply();
			}
		
			return m_grayscaleRampx;
		}
	}
	
	protected Material brightnessMaterial
	{
		get
		{ 
			if ( m_brightnessMaterial == null )
			{
				m_brightnessMaterial = new Material (m_brightnessShader);
				// HideAndDontSave keeps the generated material out of the hierarchy and out of
				// saved scenes, which matters because the effect runs in edit mode.
				m_brightnessMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_brightnessMaterial;
		}
	}

	protected Material grayscaleMaterial
	{
		get
		{ 
			if ( m_grayscaleMaterial == null )
			{
				m_grayscaleMaterial = new Material (m_grayscaleShader);
				m_grayscaleMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_grayscaleMaterial;
		}
	}

	protected virtual void OnDisable()
	{
		if( m_brightnessMaterial )
		{
			DestroyImmediate (m_brightnessMaterial);
			m_brightnessMaterial = null;
			m_brightnessRamp = null;
		}

		if( m_grayscaleMaterial )
		{
			DestroyImmediate (m_grayscaleMaterial);
			m_grayscaleMaterial = null;
			m_grayscaleRampx = null;
		}
	}	
}
