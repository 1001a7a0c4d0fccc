/*
 * Fades the alpha of this object's material between 0 and 1. Start builds a quad mesh sized in
 * halves of the screen dimensions and sets alpha to 0. FadeIn and FadeOut only set a direction,
 * and Update moves alpha that way each frame until it reaches the matching limit.
 */
using System;
using UnityEngine;
[Serializable]
public class FadeInOut : MonoBehaviour
{
    public float fadeSpeed;
    private float alpha;
    private int fadeDir;
    public FadeInOut()
    {
        this.fadeSpeed = 0.4f;
        this.alpha = 0f;
    }
    public virtual void Start()
    {
        // Integer division: on a 1920×1080 screen the quad spans 960 by 540 units.
        var sw = Screen.width / 2;
        var sh = Screen.height / 2;
        var meshFilter = (MeshFilter)(GetComponent(typeof(MeshFilter)));
        var mesh = new Mesh();
        meshFilter.mesh = mesh;
        var newVertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(sw, 0, 0), new Vector3(0, sh, 0), new Vector3(sw, sh, 0) };
        mesh.vertices = newVertices;
        // Two triangles, 0-2-1 and 2-3-1, share the edge from vertex 1 to vertex 2 and cover the
        // quad.
        var newTriangles = new int[] { 0, 2, 1, 2, 3, 1 };
        mesh.triangles = newTriangles;
        var newNormals = new Vector3[] { -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward };
        mesh.normals = newNormals;
        var newUV = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        mesh.uv = newUV;
        var color = transform.renderer.material.color;
        // Starts fully transparent, as the field alpha does, so the first FadeIn or FadeOut step
        // continues from there.
        color.a = 0;
        transform.renderer.material.color = color;
    }
    public virtual void Update()
    {
        if (this.fadeDir == 0) return;
        // At fadeSpeed 0.4, a full change from 0 to 1 takes 2.5 seconds.
        this.alpha = this.alpha + this.fadeDir * this.fadeSpeed * Time.deltaTime;
        this.alpha = Mathf.Clamp01(this.alpha);
        var color = transform.renderer.material.color;
        color.a = this.alpha;
        transform.renderer.material.color = color;
        // Clamp01 makes the exact comparisons against 1 and 0 reachable, and reaching either limit
        // stops further updates.
        if (this.fadeDir == 1 && this.alpha == 1) this.fadeDir = 0; else if (this.fadeDir == -1 && this.alpha == 0) this.fadeDir = 0;
    }
    public virtual void FadeIn()
    {
        this.fadeDir = -1;
    }
    public virtual void FadeOut()
    {
        this.fadeDir = 1;
    }
    public virtual void Main()
    {
    }
}
