/*
 * Draws a UI line between two RectTransforms by building a mesh in OnPopulateMesh and redrawing it
 * every frame through Update. Each endpoint position is scaled by ScreenScale.x and offset by
 * BottomLeft. When both endpoints carry an Image, each end is pulled inward by half of that
 * Image's smaller scaled side, so the line stops near the element's edge instead of its centre.
 * OnEnable must run before the mesh is built, because it creates the two-entry positions list that
 * the drawing code writes into. The circle subclass keeps the same geometry but calls InitCorners
 * instead of the base mesh step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GameEngineUILineConnection : GameEngineUIShape
{
    public RectTransform from = null;
    public RectTransform to = null;
    /// <summary>
    /// Always holds exactly two points, start then end, and is overwritten on each rebuild rather
    /// than reallocated.
    /// </summary>
    protected List<Vector2> positions = null;

    public float Width = 3.0f;
	public GameEngineUILineConnection()
	{
	}

	
    public void Awake()
    {
        base.Awake();
    }
    public void OnEnable()
    {
        base.OnEnable();

        // Recreated on every enable, so both entries start at zero until the next mesh build.
        positions = new List<Vector2>();
        positions.Add(Vector2.zero);
        positions.Add(Vector2.zero);
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        base.OnPopulateMesh(vh);

        // If either endpoint is missing or inactive, the mesh is emptied so no line from a
        // previous frame stays visible.
        if (from == null || from.gameObject.active == false || to == null || to.gameObject.active == false)
        {
            vh.Clear();
            return;
        }

        Vector2 source = from.position;
        Vector2 destination = to.position;

        source = source * ScreenScale.x + this.BottomLeft;
        destination = destination * ScreenScale.x + this.BottomLeft;

        if (from.GetComponent<Image>() != null && to.GetComponent<Image>() != null)
        {
            // This distance turns the pixel inset at each end into a fraction of the line for
            // Lerp.
            float width = (destination - source).magnitude;

            // Determine what percent of the line to skip: different elements have different sizes
            // We should use the minimal value for each element: either width or height
            float pixelsFrom = Mathf.Min(
                from.GetComponent<Image>().rectTransform.rect.width * from.localScale.x,
                from.GetComponent<Image>().rectTransform.rect.height * from.localScale.y)
                    * 0.5f;
            float skipTriangleFrom = pixelsFrom / width;

            float pixelsTo = Mathf.Min(
                to.GetComponent<Image>().rectTransform.rect.width * to.localScale.x,
                to.GetComponent<Image>().rectTransform.rect.height * to.localScale.y)
                    * 0.5f;
            float skipTriangleTo = pixelsTo / width;

            // Lerp this down the line
            positions[0] = Vector2.Lerp(source, destination, skipTriangleFrom);
            // This goes from destination back toward source, so the end moves inward by its own
            // fraction.
            positions[1] = Vector2.Lerp(destination, source, skipTriangleTo);
        }
        else
        {
            positions[0] = source;
            positions[1] = destination;
        }

        GameEngineUIVertexHelper.DrawLine(vh, positions, Width, this.color);
    }

	/// <summary>
	/// Marking the vertices dirty every frame rebuilds the line as the endpoints move, and
	/// ExecuteInEditMode makes this happen in the editor too.
	/// </summary>
	public void Update()
	{
		SetVerticesDirty();
	}
}

[ExecuteInEditMode]
public class GameEngineUILineConnectionForCircle : GameEngineUILineConnection
{
    public GameEngineUILineConnectionForCircle()
    {
    }


    public void Awake()
    {
        base.Awake();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Unlike the base class, this does not call the base mesh step and uses InitCorners to set
        // up the corner values.
        InitCorners();
        if (from == null || from.gameObject.active == false || to == null || to.gameObject.active == false)
        {
            vh.Clear();
            return;
        }
        
        Vector2 source = from.position;
        Vector2 destination = to.position;
        source = source * ScreenScale.x + this.BottomLeft;
        destination = destination * ScreenScale.x + this.BottomLeft;

        if (from.GetComponent<Image>() != null && to.GetComponent<Image>() != null)
        {
            float width = (destination - source).magnitude;

            // Determine what percent of the line to skip: different elements have different sizes
            // We should use the minimal value for each element: either width or height
            float pixelsFrom = Mathf.Min(
                from.GetComponent<Image>().rectTransform.rect.width * from.localScale.x,
                from.GetComponent<Image>().rectTransform.rect.height * from.localScale.y)
                    * 0.5f;
            float skipTriangleFrom = pixelsFrom / width;

            float pixelsTo = Mathf.Min(
                to.GetComponent<Image>().rectTransform.rect.width * to.localScale.x,
                to.GetComponent<Image>().rectTransform.rect.height * to.localScale.y)
                    * 0.5f;
            float skipTriangleTo = pixelsTo / width;

            // Lerp this down the line
            positions[0] = Vector2.Lerp(source, destination, skipTriangleFrom);
            positions[1] = Vector2.Lerp(destination, source, skipTriangleTo);
        }
        else
        {
            positions[0] = source;
            positions[1] = destination;
        }
        GameEngineUIVertexHelper.DrawLine(vh, positions, Width, this.color);
    }
}
