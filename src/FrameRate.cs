/*
 * Shows on the same object's TextMeshPro label the average frames per second over each refresh
 * window, colored red below 10, yellow below 30 and green otherwise.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class FrameRate : MonoBehaviour
{
	private float frameRateSum;
	private float timeLeft;
	private TextMeshProUGUI label;
	public float RefreshInterval = 0.5f;
	private int frameCount = 60;
	private void Start()
	{
		label = GetComponent<TextMeshProUGUI>();
		timeLeft = RefreshInterval;
	}
	private void Update()
	{
		timeLeft -= Time.unscaledDeltaTime;
		// Averages per-frame rates rather than dividing frames by elapsed time, so two frames at
		// 60 and 30 FPS report 45.
		frameRateSum += 1f / Time.unscaledDeltaTime;
		frameCount++;
		if (!(timeLeft <= 0.0))
		{
			return;
		}
		float averageRate = frameRateSum / frameCount;
		label.text = $"{averageRate:N0} FPS";
		if (averageRate < 10f)
		{
			label.color = Color.red;
		}
		else if (averageRate < 30f)
		{
			label.color = Color.yellow;
		}
		else
		{
			label.color = Color.green;
		}
		timeLeft = RefreshInterval;
		frameRateSum = 0f;
		frameCount = 0;
	}
}
