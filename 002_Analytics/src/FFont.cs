using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A font's glyph sizes, read from its data, and the layout of text into lines of glyph quads.
/// The data has a line per record, each a kind and key=value pairs:
/// "info size=32", "common lineHeight=36 base=28", and per glyph
/// "char id=65 width=19 height=23 xoffset=1 yoffset=5 xadvance=21" (id is the character code).
/// </summary>
public class FFont
{
	public class Glyph
	{
		public float Width;
		public float Height;
		public float XOffset;
		public float YOffset;
		public float XAdvance;
	}

	public string Name;
	public FAtlasElement element;
	public int PointSize;
	public float LineHeight;
	public float Base;
	public bool UseSDF;
	public float VerticalCenteringOffset;

	protected Dictionary<char, Glyph> mGlyphs = new Dictionary<char, Glyph>();

	public FFont(string name, FAtlasElement element, string data, int pointSize)
	{
		Name = name;
		this.element = element;
		PointSize = pointSize;

		foreach(string line in data.Split('\n'))
		{
			string[] parts = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length == 0) continue;
			Dictionary<string, float> values = new Dictionary<string, float>();
			for(int i = 1; i < parts.Length; i++)
			{
				string[] pair = parts[i].Split('=');
				float value;
				if(pair.Length == 2 && float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) values[pair[0]] = value;
			}

			if(parts[0] == "info")
			{
				if(values.ContainsKey("size")) PointSize = (int)values["size"];
				UseSDF = values.ContainsKey("sdf") && values["sdf"] != 0;
			}
			else if(parts[0] == "common")
			{
				LineHeight = values["lineHeight"];
				Base = values["base"];
			}
			else if(parts[0] == "char")
			{
				mGlyphs[(char)(int)values["id"]] = new Glyph { Width = values["width"], Height = values["height"], XOffset = values["xoffset"], YOffset = values["yoffset"], XAdvance = values["xadvance"] };
			}
		}
	}

	public bool HasAllGlyphsForText(string text)
	{
		foreach(char letter in text)
		{
			if(letter != '\n' && !mGlyphs.ContainsKey(letter)) return false;
		}
		return true;
	}

	protected float Advance(char letter, bool blankMissingGlyphs)
	{
		Glyph glyph;
		if(mGlyphs.TryGetValue(letter, out glyph)) return glyph.XAdvance;
		return blankMissingGlyphs && mGlyphs.TryGetValue(' ', out glyph) ? glyph.XAdvance : 0;
	}

	protected float Measure(string word, bool blankMissingGlyphs)
	{
		float width = 0;
		foreach(char letter in word) width += Advance(letter, blankMissingGlyphs);
		return width;
	}

	/// <summary>
	/// Lays the text out in lines, from the top down, each starting at x 0. Lines break at each
	/// newline and, when the params wrap, between words that would pass the clip width (divided by
	/// wrapScale). With willClip, glyphs past the clip width and lines below the clip height are
	/// dropped; each line's bounds still measure all of its text, so the label sees what
	/// overflows. A glyph that the font lacks is left out, or with blankMissingGlyphs takes a space.
	/// </summary>
	public List<FLetterQuadLine> GetQuadInfoForText(string text, FTextParams textParams, bool willClip, float wrapScale, bool blankMissingGlyphs)
	{
		List<FLetterQuadLine> lines = new List<FLetterQuadLine>();
		if(text == null) return lines;

		float wrapWidth = textParams.Wrap && textParams.ClipWidth > 0 ? textParams.ClipWidth / wrapScale : float.MaxValue;
		float space = Advance(' ', true);

		foreach(string paragraph in text.Split('\n'))
		{
			FLetterQuadLine line = new FLetterQuadLine();
			float pen = 0;
			bool lineStarted = false;
			foreach(string word in paragraph.Split(' '))
			{
				float wordWidth = Measure(word, blankMissingGlyphs);
				if(lineStarted && pen + space + wordWidth > wrapWidth)
				{
					EndLine(lines, line, pen);
					line = new FLetterQuadLine();
					pen = 0;
					lineStarted = false;
				}
				if(lineStarted) pen += space;
				lineStarted = true;

				float lineTop = -lines.Count * LineHeight;
				foreach(char letter in word)
				{
					Glyph glyph;
					if(mGlyphs.TryGetValue(letter, out glyph) && glyph.Width > 0)
					{
						FLetterQuad quad = new FLetterQuad();
						quad.Letter = letter;
						quad.rect = new Rect(pen + glyph.XOffset, lineTop - glyph.YOffset - glyph.Height, glyph.Width, glyph.Height);
						quad.uvTopLeft = element.uvTopLeft;
						quad.uvTopRight = element.uvTopRight;
						quad.uvBottomRight = element.uvBottomRight;
						quad.uvBottomLeft = element.uvBottomLeft;
						line.quads.Add(quad);
					}
					pen += Advance(letter, blankMissingGlyphs);
				}
			}
			EndLine(lines, line, pen);
		}

		if(willClip)
		{
			int fit = textParams.ClipHeight > 0 ? Mathf.Max(1, Mathf.FloorToInt(textParams.ClipHeight / LineHeight)) : lines.Count;
			for(int i = 0; i < lines.Count; i++)
			{
				if(i >= fit) lines[i].quads.Clear();
				else if(textParams.ClipWidth > 0) lines[i].quads.RemoveAll(quad => quad.rect.xMax > textParams.ClipWidth);
			}
		}
		return lines;
	}

	protected void EndLine(List<FLetterQuadLine> lines, FLetterQuadLine line, float width)
	{
		line.bounds = new Rect(0, -(lines.Count + 1) * LineHeight, width, LineHeight);
		lines.Add(line);
	}
}
