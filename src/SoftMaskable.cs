/*
 * Removes itself in Start, leaving its GameObject without this component.
 */
using UnityEngine;

public class SoftMaskable : MonoBehaviour
{
	private void Start()
	{
		Destroy(this);
	}
}
