/*
 * Recolours a UI graphic's mesh as a two-colour gradient along the vertical or horizontal axis.
 * The gradient bends through the midpoint colour at the center position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[AddComponentMenu("UI/Effects/TextGradient")]
public class UICustomTextGradient : BaseMeshEffect
{
	public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;
	public bool Vertical = true;
	[Range(0, 1)] public float center = 0.5f;

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
		{
			return;
		}

		int count = vh.currentVertCount;
		if (count == 0)
		{
			return;
		}

		List<UIVertex> vertexs = new List<UIVertex> ();
		for (int i = 0; i < count; i++)
		{
			UIVertex vertex = new UIVertex ();
			vh.PopulateUIVertex (ref vertex, i);
			vertexs.Add (vertex);
		}

		// v1 tracks the maximum and v2 the minimum along the chosen axis. Each vertex's coordinate
		// is then normalised to 0..1 over that span.
		float v1 = Vertical ? vertexs[0].position.y : vertexs[0].position.x;
		float v2 = Vertical ? vertexs[0].position.y : vertexs[0].position.x;

		for (int i = 1; i < count; i++)
		{
			float v = Vertical ? vertexs[i].position.y : vertexs[i].position.x;

			if (v > v1)
			{
				v1 = v;
			}
			else if (v < v2)
			{
				v2 = v;
			}
		}

		float top = v1 - v2;

		for (int i = 0; i < count; i++)
		{
			UIVertex vertex = vertexs[i];
			Color32 color32 = CenterColor (bottomColor, topColor, ((Vertical ? vertex.position.y : vertex.position.x) - v2) / top);
			vertex.color = color32;
			vh.SetUIVertex (vertex, i);
		}
	}

	private Color32 CenterColor (Color32 bc, Color32 tc, float time)
	{
		// A center of 0 or 1 gives one solid colour. Otherwise, with center 0.25, a t of 0.1 lands
		// 40% of the way from bottom to the midpoint colour, and a t of 0.625 lands halfway from
		// the midpoint colour to top.
		if (center == 0)
		{
			return bc;
		}

		if (center == 1)
		{
			return tc;
		}

		Color32 cc = Color32.Lerp (bottomColor, topColor, .5f);

		Color32 dc = tc;
		if (time < center)
			dc = Color32.Lerp (bottomColor, cc, time / center);
		else
			dc = Color32.Lerp (cc, topColor, (time - center) / (1 - center));

		return dc;
	}

}
