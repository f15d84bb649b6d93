/*
 * Implements three pieces of zone-transition behavior: a material fade, a shared-barrier relay and
 * a two-step teleport. The fade copies one material onto a group of renderers, switches it into a
 * transparent or cutout mode while a transition runs, and turns progress values into alpha or
 * cutoff through a curve. The fade depends on Init running before its other overrides, since Init
 * creates the material they all change. The shared transition passes each call on to every
 * referenced barrier, using the slot index that barrier returned during Init. The teleporter
 * spreads a move over two physics steps, so a trigger object stands at the destination for one
 * step before the object arrives.
 */
using UnityEngine;

///<summary>
/// transition which fades a shared material on a group of renderers, either by transparency
/// or by alpha cutoff, optionally scrolling the texture while visible
///</summary>
public class EPTransition_Fade : EPTransition
{
	public enum easyPopFadeMode { Fade, Cutout };

	[Tooltip ("'Fade' animates the material's transparency. 'Cutout' animates material's alpha cutoff (the texture must have varied levels of transparency or the 'Cutout' effect will not be visible)"	)]
	public easyPopFadeMode transparencyType;

	[Tooltip	("transparency curve. Fading moves along the X axis at a linear rate, with 0 being full transparency and 1 being full opacity")]
	public AnimationCurve fadeCurve = AnimationCurve.EaseInOut (0, 0, 1, 1);

	[Tooltip ("Renderers of the objects which will fade. These renderers will be assigned a shared material, which will fade in/out when the player enters/exits the Trigger Area. For the effect to appear as intended, all the Renderers must be within the Trigger area.")]
	public Renderer[] renderersToFade;
	[Tooltip ("Material to fade. Made to work with Unity's standard shader. If no material is assigned, it will use the material from the first renderer")]
	public Material fadingMaterial;

	public Vector2 scrollRate = new Vector2 (0, .4f);
	public bool textureScrolling;

	/// <summary>
	/// Private copy of the material, shared by every renderer in renderersToFade so that one color
	/// or cutoff change fades them all together.
	/// </summary>
	Material fMat;
	/// <summary>
	/// Original color of the copy, kept so that Fade mode changes only alpha and keeps the RGB.
	/// </summary>
	Color fColor;
	bool invisible;

	void Update ()
	{
		// The offset advances by scrollRate each second; the default (0, .4) moves the texture 0.4
		// along V per second. Scrolling pauses while a finished fade-in has hidden the renderers.
		if (textureScrolling && !invisible)
			fMat.mainTextureOffset += scrollRate * Time.deltaTime;
	}

	public override void Init ()
	{
		// A copy is made in both branches, so the source material stays unchanged. With no
		// fadingMaterial, renderersToFade needs at least one entry.
		if (fadingMaterial)
			fMat = new Material (fadingMaterial);
		else
			fMat = new Material (renderersToFade [0].sharedMaterial);

		for (int i = 0; i < renderersToFade.Length; i++)
			renderersToFade [i].sharedMaterial = fMat;

		fColor = fMat.color;
		// Starts with opaque settings; the transparent or cutout setup is only applied when a
		// transition starts.
		SetTransp (false);
	}

	public override void StartTransition ()
	{
		invisible = false;
		// A finished fade-in may have deactivated these objects, so they are switched back on
		// before fading.
		for (int i = 0; i < renderersToFade.Length; i++)
			renderersToFade [i].gameObject.SetActive (true);
		SetTransp (true);
	}



	public override void UpdateValue (float progress)
	{
		// Progress is passed through fadeCurve before it becomes alpha; with the default
		// ease-in-out curve, 0.5 gives 0.5 but 0.1 gives about 0.03.
		UpdateAlpha (fadeCurve.Evaluate (progress));

	}

	public override void CompleteFadeIn ()
	{
		// Alpha is forced to 0 rather than left at the curve's last value, then the objects are
		// deactivated so they neither render nor scroll.
		UpdateAlpha (0);
		invisible = true;
		for (int i = 0; i < renderersToFade.Length; i++)
			renderersToFade [i].gameObject.SetActive (false);
	}

	public override void CompleteFadeOut ()
	{
		// Only the render settings return to opaque; alpha or cutoff keeps whatever the last
		// UpdateValue call set.
		SetTransp (false);
	}

	void SetTransp (bool b)
	{
		if (b) {
			switch (transparencyType) {
			// Alpha blending by source alpha with depth writes off, and queue 3000 so it draws in
			// Unity's transparent pass.
			case easyPopFadeMode.Fade:
				fMat.SetFloat ("_Mode", 2);
				fMat.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				fMat.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				fMat.SetInt ("_ZWrite", 0);
				fMat.DisableKeyword ("_ALPHATEST_ON");
				fMat.EnableKeyword ("_ALPHABLEND_ON");
				fMat.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
				fMat.renderQueue = 3000;
				break;
			// Alpha testing instead of blending: depth writes stay on, queue 2450 puts it in the
			// alpha-test pass, and _Cutoff then controls visibility.
			case easyPopFadeMode.Cutout:
				fMat.SetOverrideTag ("RenderType", "TransparentCutout");
				fMat.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
				fMat.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
				fMat.SetInt ("_ZWrite", 1);
				fMat.EnableKeyword ("_ALPHATEST_ON");
				fMat.DisableKeyword ("_ALPHABLEND_ON");
				fMat.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
				fMat.renderQueue = 2450;
				break;
			}
		} else {
			// Restores opaque settings; renderQueue -1 makes the material use the queue defined by
			// its shader.
			fMat.SetOverrideTag ("RenderType", "");
			fMat.SetInt ("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
			fMat.SetInt ("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
			fMat.SetInt ("_ZWrite", 1);
			fMat.DisableKeyword ("_ALPHATEST_ON");
			fMat.DisableKeyword ("_ALPHABLEND_ON");
			fMat.DisableKeyword ("_ALPHAPREMULTIPLY_ON");
			fMat.renderQueue = -1;
		}
	}

	void UpdateAlpha (float a)
	{
		switch (transparencyType) {
		case easyPopFadeMode.Fade:
			Color c = new Color (fColor.r, fColor.g, fColor.b, a);
			fMat.color = c;
			break;
		case easyPopFadeMode.Cutout:
			// Cutoff is inverted so that alpha 1 shows everything: alpha 0.25 sets cutoff 0.75, so
			// only texels with alpha of at least 0.75 stay visible.
			fMat.SetFloat ("_Cutoff", 1 - a);
			break;
		}
	}
}


/// <summary>
/// shared barrier transition type.
/// </summary>
public class EPTransition_Shared : EPTransition
{
	[Tooltip	("references to the barriers which connect to this zone. A barrier will open when all the shared-transitions referencing it are active at the same time" )]
	public EPSharedBarrier[] barriers;
	
	/// <summary>
	/// Slot index each barrier returned for this zone, parallel to barriers: barriers[i] is always
	/// addressed with bIndex[i].
	/// </summary>
	int[] bIndex;

	public override void Init ()
	{
		bIndex = new int[barriers.Length];
		for (int i = 0; i < barriers.Length; i++) {
			bIndex [i] = barriers [i].InitZoneAndGetIndex ();
		}
	}

	public override void UpdateValue (float progress)
	{
		for (int i = 0; i < barriers.Length; i++) {
			// Every barrier gets the same progress value, each under this zone's own slot.
			barriers [i].SetAmt (bIndex [i], progress);
		}
	}

	public override void CompleteFadeIn ()
	{
		for (int i = 0; i < barriers.Length; i++) {
			// true reports a finished fade-in for this zone's slot; CompleteFadeOut reports false.
			barriers [i].TransitionEnd (bIndex [i], true);
		}
	}

	public override void CompleteFadeOut ()
	{
		for (int i = 0; i < barriers.Length; i++) {
			barriers [i].TransitionEnd (bIndex [i], false);
		}
	}

}

/// <summary>
/// teleports the object to exactly the world position set. Calling Teleport() will activate
/// the trigger for the destination location one physics frame before moving
///</summary>
public class EPTeleportable : MonoBehaviour 
{
	[Tooltip ("an instance of this gameObject pre-activates the area you will teleport to. The default object should work in all cases. The object must (1) be on the same layer as the player, and (2) have a collider attached, marked as a trigger")]
	public GameObject triggerPrefab;
	/// <summary>
	/// Destination trigger, created once in Awake as a child of this object and kept inactive
	/// except during a teleport.
	/// </summary>
	GameObject trig;

	bool teleporting;
	bool frameDelay;
	Vector3 pos;

	public void Teleport(Vector3 worldPos)
	{
		// A call made while a teleport is pending is dropped, so the first destination wins.
		if (teleporting) 
		{
			return;
		} 
		else 
		{
			pos = worldPos;
			teleporting = true;
			frameDelay = false;
			Debug.Log ("Teleport()");
		}
	}
		

	public void Awake()
	{
		trig = Instantiate (triggerPrefab, this.transform);
		trig.SetActive (false);
	}

	public void FixedUpdate()
	{
		if(teleporting)
		{
			// First physics step: the trigger is enabled at the destination while the object stays
			// put. Second step: the object moves there and the trigger is hidden again, so the
			// destination area has had one physics step to react.
			if(!frameDelay)
			{
			frameDelay = true;
			trig.SetActive (true);
			trig.transform.position = pos;
				Debug.Log ("Frame Delay");
			} 
			else 
			{
			teleporting = false;
			transform.position = pos;
			trig.SetActive (false);
				Debug.Log ("DONE :) --- pos is "+pos + "   and actual position is "+transform.position);
			}
		}
	}
}
