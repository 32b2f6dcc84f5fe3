/*
 * Builds a mesh and a 2D polygon collider from a list of transforms, in edit mode as well as in
 * play. Start creates a triangle fan around the first point, and Update copies the current
 * positions into the mesh and collider, reusing the triangles from Start.
 */
using UnityEngine;
[ExecuteInEditMode]
public class PolygonScript : MonoBehaviour {
    public Transform[] points;
    public PolygonCollider2D col;
    Mesh mesh;

    void Start() {
        col.points = new Vector2[points.Length];
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        Vector3[] vertices = new Vector3[points.Length];
        Vector2[] uvs = new Vector2[points.Length];
        // A fan over n points has n-2 triangles; for example, 5 points give 3 triangles and 9
        // indices, so at least 3 points are needed.
        int[] triangles = new int[(points.Length - 2) * 3];
        int i = 0;
        while (i < points.Length) {
            vertices[i] = points[i].position;
            // Only Start sets UVs, taken from the x and z of each point.
            uvs[i] = new Vector2(points[i].position.x, points[i].position.z);
            i++;
        }
        int k = 0, l = 1;
        while (k < triangles.Length) {
            // Each triangle is (l+1, l, 0): first (2,1,0), then (3,2,0).
            triangles[k + 2] = 0;
            triangles[k + 1] = l;
            triangles[k] = l + 1;
            k += 3;
            l++;
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;


    }

    // Update is called once per frame
    void Update() {
        Vector3[] vertices = new Vector3[points.Length];
        Vector2[] uvs = new Vector2[points.Length];
        for (int i = 0; i < points.Length; i++) {
            vertices[i] = points[i].position;
            uvs[i] = new Vector2(points[i].position.x, points[i].position.y);
        }
        // The collider follows the x and y of each point every frame.
        col.points = uvs;
        mesh.vertices = vertices;
    }
}
