/*
 * Overwrites the UVs of the SVG's shared mesh with the RectTransform's size, so every vertex
 * carries the rect dimensions for the material, and then forces a material refresh. The components
 * are fetched lazily on the first call.
 */
using UnityEngine;
using UnityEngine.UI;

public class SVGParametersToShader : MonoBehaviour
{

  SVGImporter.SVGImage SVGImage;
  RectTransform rectTrans;

  public void RectSizeAsUV()
  {
    if (SVGImage == null)
    {
      SVGImage = GetComponent<SVGImporter.SVGImage>();
    }
    if (rectTrans == null)
    {
      rectTrans = GetComponent<RectTransform>();
    }

    for (int i = 0; i < SVGImage.vectorGraphics.sharedMesh.uv.Length; i++)
    {
      MDebug.LogPink("SVGImage.vectorGraphics.sharedMesh.uv = " + SVGImage.vectorGraphics.sharedMesh.uv[i]);
    }


    Mesh mesh = SVGImage.vectorGraphics.sharedMesh;

    MDebug.LogGreen("mesh.vertices.Length = " + mesh.vertices.Length);

    MDebug.LogGreen("rectTrans.sizeDelta = " + rectTrans.sizeDelta);

    // One UV per vertex keeps the array length equal to the vertex count. For example, a sizeDelta
    // of (200, 50) gives every vertex the UV (200, 50).
    Vector2[] sizeAsUV = new Vector2[mesh.vertices.Length];
    for (int i = 0; i < sizeAsUV.Length; i++)
    {
      sizeAsUV[i] = rectTrans.sizeDelta;
      MDebug.LogOrange("sizeAsUV[i] = " + sizeAsUV[i]);
    }

    mesh.uv = sizeAsUV;
    SVGImage.ForceMaterialChange();
  }
}
