/*
 * Renders the camera image through the blur material into a smaller half-float texture before
 * image effects, and hands that texture to a set of materials. OnEnable builds the texture and a
 * camera command buffer, Update resizes the texture when the scaled camera size changes, and
 * OnDisable releases the texture and detaches the buffer.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;

public class BlurScaler : MonoBehaviour {
	RenderTexture blurTexture = null;
	CommandBuffer commandBuffer;
	public Camera TargetCamera;
	public Material BlurMaterial;
	public Material[] TargetMaterials;
	public int Mode;
	[Range(.1f, 1)]
	public float ResolutionScale = .5f;
	void Update() {
		// The cast truncates, so a 1920-pixel camera at scale 0.5 gives 960, and at 0.1 gives 192.
		var width = (int)(TargetCamera.pixelWidth * ResolutionScale);
		var height = (int)(TargetCamera.pixelHeight * ResolutionScale);
		if (blurTexture.width != width || blurTexture.height != height) {
			blurTexture.Release();
			// The same texture object is resized, so the materials given it in OnEnable keep a
			// valid reference.
			blurTexture.width = width;
			blurTexture.height = height;
			blurTexture.Create();
			commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, blurTexture, BlurMaterial);
		}
	}
	void OnDisable() {
		blurTexture.Release();
		Destroy(blurTexture);
		TargetCamera.RemoveCommandBuffer(CameraEvent.BeforeImageEffects, commandBuffer);
	}
	void OnEnable() {
		var width = (int)(TargetCamera.pixelWidth * ResolutionScale);
		var height = (int)(TargetCamera.pixelHeight * ResolutionScale);
		blurTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGBHalf);
		blurTexture.autoGenerateMips = false;
		blurTexture.useMipMap = false;
		blurTexture.Create();
		if (commandBuffer != null) {
			TargetCamera.RemoveCommandBuffer(CameraEvent.BeforeImageEffects, commandBuffer);
		}
		commandBuffer = new CommandBuffer();
		commandBuffer.name = "Blur Command Buffer";
		TargetCamera.AddCommandBuffer(CameraEvent.BeforeImageEffects, commandBuffer);
		TargetCamera.forceIntoRenderTexture = true;
		commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, blurTexture, BlurMaterial);
		foreach (var material in TargetMaterials) {
			// Each target material reads the blurred image from this shader property.
			material.SetTexture("_BehindUITexture", blurTexture);
		}
	}
}
