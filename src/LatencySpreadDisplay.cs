/*
 * Places copies of a prefab as child markers along a horizontal axis and removes them in bulk.
 * Each spawn method instantiates the prefab, parents it under this object, sets local x to value
 * times pixelsPerUnit with a fixed y for its row, and records it in samples. Each clear method
 * destroys every recorded marker and empties the list. The list exists only once Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class LatencySpreadDisplay : MonoBehaviour {

    [SerializeField]
    private GameObject samplePrefab;
    [SerializeField]
    private float maxTime = 1;
    /// <summary>
    /// Converts a value into local x; a value of 0.5 gives x = 64.
    /// </summary>
    private float pixelsPerUnit = 128;
    /// <summary>
    /// Every marker spawned since the last clear; null until Awake runs, so spawning or clearing
    /// earlier would throw.
    /// </summary>
    private List<GameObject> samples;

    public void ClearAllSpawned() {
        // Destroy takes effect at the end of the frame, so markers stay visible until then, while
        // the list is emptied at once.
        foreach (var sample in samples) {
            Destroy(sample);
        }

        samples.Clear();
    }
    public void DestroyAllSpawned() {
        foreach (var sample in samples) {
            Destroy(sample);
        }

        samples.Clear();
    }
    public void SpawnUpper(float value) {
        var sample = Instantiate(samplePrefab);
        sample.transform.SetParent(transform);
        // A value of 2 lands at (256, 324).
        sample.transform.localPosition = new Vector2(value * pixelsPerUnit, 324f);
        samples.Add(sample);
    }
    public void RemoveAllSpawned() {
        foreach (var sample in samples) {
            Destroy(sample);
        }

        samples.Clear();
    }
    public void SpawnBaseline(float value) {
        var sample = Instantiate(samplePrefab);
        sample.transform.SetParent(transform);
        // The baseline row sits at local y 0.
        sample.transform.localPosition = new Vector2(value * pixelsPerUnit, 0);
        samples.Add(sample);
    }
    private void Awake() {
        // Created here so every spawn and clear method can rely on it.
        samples = new List<GameObject>();
    }
    public void SpawnMiddle(float value) {
        var sample = Instantiate(samplePrefab);
        sample.transform.SetParent(transform);
        sample.transform.localPosition = new Vector2(value * pixelsPerUnit, 282);
        samples.Add(sample);
    }
    public void SpawnHighest(float value) {
        var sample = Instantiate(samplePrefab);
        sample.transform.SetParent(transform);
        sample.transform.localPosition = new Vector2(value * pixelsPerUnit, 891f);
        samples.Add(sample);
    }
    public void ClearSpawnedSamples() {
        foreach (var sample in samples) {
            Destroy(sample);
        }

        samples.Clear();
    }
    public void DestroySpawnedSamples() {
        foreach (var sample in samples) {
            Destroy(sample);
        }

        samples.Clear();
    }
    public void SpawnLower(float value) {
        var sample = Instantiate(samplePrefab);
        sample.transform.SetParent(transform);
        sample.transform.localPosition = new Vector2(value * pixelsPerUnit, 322f);
        samples.Add(sample);
    }
    public void ClearSamples() {
        foreach (var sample in samples) {
            Destroy(sample);
        }

        samples.Clear();
    }
    public void DestroySamples() {
        foreach (var sample in samples) {
            Destroy(sample);
        }

        samples.Clear();
    }
}
