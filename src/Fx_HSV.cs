/*
 * Drives an HSV colour-adjust shader on every renderer under this object, inactive ones included.
 * OnEnable gives the renderers either ForceMaterial, with its shader swapped for the HSV one, or a
 * fresh material built from that shader. Update switches between the two when ForceMaterial is set
 * or cleared, using ShaderChange to remember which one is applied. While ActiveChange is set,
 * Update also pushes the four slider values into each renderer's shared material every frame.
 * OnDisable, and OnDestroy in the editor outside play mode, put a plain sprite material back.
 */
using UnityEngine;

[System.Serializable]
public class Fx_HSV : MonoBehaviour {

	[HideInInspector]
	public Renderer[]	_Renders;
	
	[HideInInspector]
	public Material 	ForceMaterial;
	
	[HideInInspector]
	public int 			ShaderChange;
	
	private Material 	tempMaterial;
	private Material 	defaultMaterial;
	
	[HideInInspector]
	public bool			ActiveChange = true;
	
	private string 		shader = "Scripts/Shaders/Fx_HSV";
	
	[Range(0,1)]
	public float		_Alpha = 1;
	[Range(0, 360)]
	public float		_HueShift = 180;
	[Range(-2,2)]
	public float		_Saturation = 1;
	[Range(-2,2)]
	public float		_ValueBrightness = 1;

	void Awake()
	{
		_Renders = GetComponentsInChildren<Renderer>(true);
	}

	void Start()
	{
		ShaderChange = 0;
	}
	
	void Update()
	{
		if (ShaderChange == 0 && ForceMaterial != null)
		{
			ShaderChange = 1;
			if (tempMaterial != null)
			{
				DestroyImmediate (tempMaterial);
			}
			foreach (Renderer R in _Renders)
			{
				R.sharedMaterial = ForceMaterial;
			}
			ForceMaterial.hideFlags = HideFlags.None;
			ForceMaterial.shader = Shader.Find(shader);
		}
		
		if (ForceMaterial == null && ShaderChange == 1)
		{
			if (tempMaterial != null)
			{
				DestroyImmediate (tempMaterial);
			}
			tempMaterial = new Material(Shader.Find(shader));
			tempMaterial.hideFlags = HideFlags.None;
			foreach (Renderer R in _Renders)
			{
				R.sharedMaterial = tempMaterial;
			}
			ShaderChange = 0;
		}
		if (ActiveChange)
		{
			foreach (Renderer R in _Renders)
			{
				// The shader gets the inverse of the slider, so an _Alpha of 0.25 is sent as 0.75.
				// These calls write to the shared material, so every renderer using that material
				// changes too.
				R.sharedMaterial.SetFloat("_Alpha", 1-_Alpha);
				R.sharedMaterial.SetFloat("_HueShift", _HueShift);
				R.sharedMaterial.SetFloat("_Sat", _Saturation);
				R.sharedMaterial.SetFloat("_Val", _ValueBrightness);
			}
		}
	}
	
	void OnDestroy()
	{
		if (!Application.isPlaying && Application.isEditor)
		{
			if (tempMaterial != null)
			{
				DestroyImmediate (tempMaterial);
			}
			if (gameObject.activeSelf)
			{
				if (defaultMaterial != null)
				{
					foreach (Renderer R in _Renders)
					{
						R.sharedMaterial = defaultMaterial;
						R.sharedMaterial.hideFlags = HideFlags.None;
					}
				}
			}
		}
	}
	
	void OnDisable()
	{
		// Restores only when the component itself is disabled while its object stays active.
		if (gameObject.activeSelf)
		{
			if (defaultMaterial != null)
			{
				foreach (Renderer R in _Renders)
				{
					R.sharedMaterial = defaultMaterial;
					R.sharedMaterial.hideFlags = HideFlags.None;
				}
			}
		}
	}
	
	void OnEnable()
	{
		if (defaultMaterial == null)
		{
			defaultMaterial = new Material(Shader.Find("Sprites/Default"));
		}
		if (ForceMaterial == null)
		{
			ActiveChange = true;
			tempMaterial = new Material(Shader.Find(shader));
			tempMaterial.hideFlags = HideFlags.None;
			foreach (Renderer R in _Renders)
			{
				R.sharedMaterial = tempMaterial;
			}
		}
		else
		{
			ForceMaterial.shader = Shader.Find(shader);
			ForceMaterial.hideFlags = HideFlags.None;
			foreach (Renderer R in _Renders)
			{
				R.sharedMaterial = ForceMaterial;
			}
		}
	}
}
