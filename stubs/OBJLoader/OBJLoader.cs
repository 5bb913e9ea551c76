// Stand-in for the outside run-time OBJ importer: reads a Wavefront OBJ file's vertices and faces
// into a new GameObject named after the file (a MeshFilter holding the mesh), and an MTL file's
// materials with their diffuse (Kd) colours.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class OBJLoader
{
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static GameObject LoadOBJFile(string path)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        foreach (string raw in File.ReadAllLines(path))
        {
            string[] p = raw.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) continue;
            if (p[0] == "v") vertices.Add(new Vector3(F(p[1]), F(p[2]), F(p[3])));
            else if (p[0] == "f")
            {
                // a polygon becomes a fan of triangles; "v/vt/vn" keeps the vertex index
                List<int> face = new List<int>();
                for (int i = 1; i < p.Length; i++)
                {
                    int v = int.Parse(p[i].Split('/')[0], CultureInfo.InvariantCulture);
                    face.Add(v < 0 ? vertices.Count + v : v - 1);
                }
                for (int i = 1; i + 1 < face.Count; i++) triangles.AddRange(new[] { face[0], face[i], face[i + 1] });
            }
        }
        GameObject go = new GameObject(Path.GetFileNameWithoutExtension(path));
        Mesh mesh = new Mesh();
        mesh.name = go.name;
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        go.AddComponent<MeshFilter>().mesh = mesh;
        return go;
    }

    public static Material[] LoadMTLFile(string path)
    {
        List<Material> materials = new List<Material>();
        foreach (string raw in File.ReadAllLines(path))
        {
            string[] p = raw.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) continue;
            if (p[0] == "newmtl")
            {
                Material m = new Material(Shader.Find("Standard"));
                m.name = p.Length > 1 ? p[1] : "";
                materials.Add(m);
            }
            else if (p[0] == "Kd" && materials.Count > 0)
                materials[materials.Count - 1].color = new Color(F(p[1]), F(p[2]), F(p[3]));
        }
        return materials.ToArray();
    }
}
