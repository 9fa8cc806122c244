/*
 * On start, forces the assigned render texture's depth to 24 bits, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AddStencilBuffer : MonoBehaviour
{
	public RenderTexture targetTexture;

	private void Start()
	{
		if (!(targetTexture == null) && targetTexture.depth != 24)
		{
			targetTexture.depth = 24;
		}
	}
}
