/*
 * Shows a vertex-coloured copy of this object's mesh while the component is enabled and puts the
 * first captured mesh back when it is disabled. SetColors only stores the array, and Refresh
 * copies the original mesh when needed, applies the stored colours and assigns the copy to the
 * MeshFilter.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameEngineVertexAmbientOcclusionMesh : MonoBehaviour
{
    public Mesh coloredMesh;
    public Mesh originalMesh;
    private Color[] colors;

    public GameEngineVertexAmbientOcclusionMesh()
    {


    }

    public void Refresh(bool newMesh)
    {
        MeshFilter meshfilter = gameObject.GetComponent<MeshFilter>();
        if (meshfilter == null)
        {
            return;
        }
        // A new copy is made when none exists, when the copy is still the original itself (so
        // colours never go onto the source mesh), or when the caller asks for one.
        if (coloredMesh == originalMesh || newMesh || coloredMesh == null)
        {
            // Only a distinct copy is destroyed, so the original mesh is never destroyed.
            if (coloredMesh != null && coloredMesh != originalMesh)
            {
                Object.DestroyImmediate(coloredMesh);
            }
            coloredMesh = Object.Instantiate(originalMesh);
        }

        meshfilter.mesh = coloredMesh;
        coloredMesh.colors = this.colors;
        gameObject.GetComponent<MeshFilter>().mesh = coloredMesh;
    }

    public void OnDisable()
    {
        if (gameObject.GetComponent<MeshFilter>() == null)
        {
            return;
        }
        gameObject.GetComponent<MeshFilter>().mesh = originalMesh;
    }
    public void OnEnable()
    {
        MeshFilter meshfilter = gameObject.GetComponent<MeshFilter>();
        if (meshfilter == null)
        {
            return;
        }
        // The mesh is captured only when unset, so later enables keep the first mesh as the
        // source.
        if (originalMesh == null)
        {
            originalMesh = meshfilter.sharedMesh;
        }

        if (coloredMesh != null)
        {
            meshfilter.mesh = coloredMesh;
        }

    }


    public void SetColors(Color[] colors_)
    {

        colors = colors_;
    }





}
