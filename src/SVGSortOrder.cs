using SVGImporter;
using UnityEngine;

public class SVGSortOrder : MonoBehaviour
{
    private SVGRenderer svgRenderer;

    // Use this for initialization
    void Start()
    {
        svgRenderer = GetComponent<SVGRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Sorting order follows world z every frame.
        svgRenderer.sortingOrder = MathfExtensions.parseInt(transform.position.z, 0);
    }
}
