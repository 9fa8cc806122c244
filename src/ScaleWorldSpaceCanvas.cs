/*
 * Each LateUpdate, in edit mode too, fits a root world-space canvas to the camera's view: it
 * drives the whole RectTransform through a tracker, then sets size, scale, pivot and local
 * position so the canvas fills the frustum height at PlaneDistance. Scale factor and pixels per
 * unit go through cached setters that skip unchanged values. A canvas in another render mode has
 * its tracker cleared, and disabling restores scale factor 1 and 100 pixels per unit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
[DisallowMultipleComponent]
[RequireComponent(typeof(Canvas))]
public class ScaleWorldSpaceCanvas : UIBehaviour
{
	protected virtual void LateUpdate()
	{
		UpdateWorldSpaceLayout();
	}

	protected virtual void FitCanvasToCamera()
	{
		Camera main = Camera.main;
		Vector2 outputSize = new Vector2(Screen.width, Screen.height);
		if (main.targetTexture != null)
		{
			outputSize = new Vector2(main.targetTexture.width, main.targetTexture.height);
		}
		// For a 2560x1080 output against 1920x1080, this is min(1.33, 1) = 1, so the smaller ratio
		// governs.
		SetScaleFactor(Mathf.Min(outputSize.x / ReferenceResolution.x, outputSize.y / ReferenceResolution.y));
		SetPixelsPerUnitDirect(DefaultPixelsPerUnit);
		float outputAspect = outputSize.x / outputSize.y;
		float referenceAspect = ReferenceResolution.x / ReferenceResolution.y;
		// A wider output keeps the reference height and widens: 2560x1080 gives an aspect of about
		// 2.37, so the size is 2560x1080.
		if (outputAspect > referenceAspect)
		{
			rectTransform.sizeDelta = new Vector2(ReferenceResolution.y * outputAspect, ReferenceResolution.y);
		}
		else
		{
			rectTransform.sizeDelta = new Vector2(ReferenceResolution.x, ReferenceResolution.x * (1f / outputAspect));
		}
		// At a 60 degree field of view and distance 100, the view height is 2*100*tan(30) ≈ 115.5,
		// so a 1080-high rect is scaled by about 0.107.
		float viewHeight = 2f * PlaneDistance * Mathf.Tan(WorldCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		rectTransform.localScale = Vector3.one * (viewHeight / rectTransform.sizeDelta.y);
		rectTransform.pivot = new Vector2(0.5f, 0.5f);
		rectTransform.localPosition = Vector3.forward * PlaneDistance;
	}

	protected override void OnDisable()
	{
		// Sets defaults before the canvas is left undriven.
		SetScaleFactor(1f);
		SetPixelsPerUnitDirect(100f);
		base.OnDisable();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		rectTransform = GetComponent<RectTransform>();
		canvas = GetComponent<Canvas>();
	}

	protected virtual void UpdateWorldSpaceLayout()
	{
		driver = this;
		// Non-root canvases are left alone.
		if (canvas == null || !canvas.isRootCanvas)
		{
			return;
		}
		if (canvas.renderMode != RenderMode.WorldSpace)
		{
			tracker.Clear();
			return;
		}
		// Cleared first so each frame drives the rect once, not once more per frame.
		tracker.Clear();
		tracker.Add(driver, base.transform as RectTransform, DrivenTransformProperties.All);
		FitCanvasToCamera();
	}

	protected void SetPixelsPerUnitDirect(float pixelsPerUnit)
	{
		if (pixelsPerUnit != prevReferencePixelsPerUnit)
		{
			canvas.referencePixelsPerUnit = pixelsPerUnit;
			prevReferencePixelsPerUnit = pixelsPerUnit;
		}
	}

	protected void SetScaleFactor(float scaleFactor)
	{
		if (scaleFactor != prevScaleFactor)
		{
			// Zero or negative factors fall back to 1.
			canvas.scaleFactor = ((!(scaleFactor < float.Epsilon)) ? scaleFactor : 1f);
			prevScaleFactor = canvas.scaleFactor;
		}
	}

	public float PlaneDistance = 100f;

	public Vector2 ReferenceResolution = new Vector2(1920f, 1080f);

	public int DefaultPixelsPerUnit = 100;

	[NonSerialized]
	private float prevScaleFactor = 1f;

	[NonSerialized]
	private float prevReferencePixelsPerUnit = 100f;

	private Canvas canvas;

	private UnityEngine.Object driver;

	private DrivenRectTransformTracker tracker;

	private RectTransform rectTransform;

	public Camera WorldCamera;
}
