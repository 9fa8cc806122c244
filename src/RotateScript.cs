using UnityEngine;

/// <summary>
/// Spins a menu image about its z axis. ʹʿʽʶʸʴˀʼʽʲʷ is the speed in degrees per second;
/// setting ʾʳʻʿʼˁʼˁʲʿˀ puts the image back upright.
/// </summary>
public class RotateScript : MonoBehaviour
{
	public float ʹʿʽʶʸʴˀʼʽʲʷ = 90f;

	public bool ʾʳʻʿʼˁʼˁʲʿˀ;

	private void Update()
	{
		if (ʾʳʻʿʼˁʼˁʲʿˀ)
		{
			transform.localRotation = Quaternion.identity;
		}
		if (ʹʿʽʶʸʴˀʼʽʲʷ != 0f)
		{
			transform.Rotate(Vector3.forward, ʹʿʽʶʸʴˀʼʽʲʷ * Time.deltaTime);
		}
	}
}
