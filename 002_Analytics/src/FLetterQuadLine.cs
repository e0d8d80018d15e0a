using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of laid-out text: its glyphs and the rect from its start to its advance, a line high.
/// </summary>
public class FLetterQuadLine
{
	public Rect bounds;
	public List<FLetterQuad> quads = new List<FLetterQuad>();
}
