/*
 * Colours a mesh's vertices white, fading those past 80% of the index range to transparent black,
 * written into the shared mesh.
 */
using UnityEngine;

[ExecuteAlways]
public class VertexColors : MonoBehaviour
{
    void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        Color[] colors = new Color[vertices.Length];
        float fadeFrom = 0.8f;
        float amount = 0f;
        for (int i = 0; i < vertices.Length; i++)
        {
            // With 100 vertices, i=81 is the first faded one but stays white because amount starts
            // at 0; nine steps of 0.12 then reach the clamp.
            if ((float)i / vertices.Length > fadeFrom)
            {
                colors[i] = Color.Lerp(Color.white, new Color(0f, 0f, 0f, 0f), amount);
                amount += 0.12f;
                if (amount > 1)
                {
                    amount = 1;
                }
            }
            else
            {
                colors[i] = new Color(1, 1, 1, 1);
            }
        }
        mesh.colors = colors;
    }
}
