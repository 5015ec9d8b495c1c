/*
 * Applies a two-colour vertical gradient to each glyph of a UI Text: every six-vertex quad in the
 * triangle stream gets colorTop on its upper corners and colorBottom on its lower ones, and then
 * the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Text))]
public class TextVerticalGradientTwoColor : BaseMeshEffect
{
	public Color colorTop = Color.red;
	public Color colorBottom = Color.green;

	protected TextVerticalGradientTwoColor ()
	{}
	
	static void setColor(List<UIVertex> verts, int index, Color32 c){
		UIVertex v = verts[index];
		v.color = c;
		verts[index] = v;
	}
	
	void ModifyVertices(List<UIVertex> verts){
		// In a text quad's stream, indices 0, 1 and 5 are the top corners and 2, 3 and 4 the
		// bottom ones, so the gradient repeats for each glyph rather than spanning the whole text.
		for(int i = 0;  i < verts.Count; i += 6){
			setColor(verts, i, colorTop);
			setColor(verts, i+1, colorTop);
			setColor(verts, i+2, colorBottom);
			setColor(verts, i+3, colorBottom);
			setColor(verts, i+4, colorBottom);
			setColor(verts, i+5, colorTop);
		}
	}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
		{
			return;
		}
		
		List<UIVertex> verts = new List<UIVertex>(vh.currentVertCount);
		vh.GetUIVertexStream(verts);
		
		ModifyVertices(verts);
		
		// The mesh is cleared and rebuilt from the recoloured stream, because the colours were
		// changed on copies.
		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
	}
}
