using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Finds atlas elements by name, and fonts by name or by style and point size. The game's art is
/// not here, so an element that no atlas holds is made once as a blank placeholder.
/// </summary>
public class FAtlasManager
{
	public const float cPlaceholderSize = 32;
	public const string cFontFolder = "Fonts/";

	protected List<FAtlas> mAtlases = new List<FAtlas>();
	protected Dictionary<string, FAtlasElement> mElements = new Dictionary<string, FAtlasElement>();
	protected Dictionary<string, FFont> mFonts = new Dictionary<string, FFont>();
	protected Dictionary<string, FFontStyle> mFontStyles = new Dictionary<string, FFontStyle>();
	protected FAtlas mPlaceholders;

	public FAtlasManager()
	{
		mPlaceholders = new FAtlas("Placeholders", 0);
		mAtlases.Add(mPlaceholders);
	}

	public FAtlasElement GetElementWithName(string elementName, bool logIfMissing = true)
	{
		FAtlasElement element;
		if(mElements.TryGetValue(elementName, out element)) return element;

		if(logIfMissing) Debug.Log("FAtlasManager: no atlas holds " + elementName + "; a blank placeholder stands in");
		element = new FAtlasElement();
		element.Name = elementName;
		element.Atlas = mPlaceholders;
		element.AtlasIndex = mPlaceholders.Index;
		element.IndexInAtlas = mPlaceholders.Elements.Count;
		element.IndexInManager = mElements.Count;
		element.uvRect = new Rect(0, 0, 1, 1);
		element.uvBottomLeft = new Vector2(0, 0);
		element.uvTopLeft = new Vector2(0, 1);
		element.uvTopRight = new Vector2(1, 1);
		element.uvBottomRight = new Vector2(1, 0);
		element.SourceSize = new Vector2(cPlaceholderSize, cPlaceholderSize);
		element.SourceRect = new Rect(0, 0, cPlaceholderSize, cPlaceholderSize);
		mPlaceholders.Elements.Add(element);
		mElements[elementName] = element;
		return element;
	}

	/// <summary>Reads the FontStyle elements of a font styles file; each names its fonts and sizes.</summary>
	public void LoadFontStyles(XmlElement root)
	{
		foreach(XmlNode node in root.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if(element == null || element.Name != "FontStyle") continue;
			FFontStyle style = new FFontStyle();
			if(style.LoadXML(element)) mFontStyles[style.Name] = style;
		}
	}

	public FFont GetFontWithName(string fontName)
	{
		FFont font;
		mFonts.TryGetValue(fontName, out font);
		return font;
	}

	/// <summary>The font of that name, loaded from its glyph data under Resources/Fonts the first
	/// time; the point size stands when the data names none.</summary>
	public FFont GetOrLoadFontWithNameSize(string fontName, int pointSize)
	{
		FFont font = GetFontWithName(fontName);
		if(font != null) return font;

		TextAsset data = Resources.Load(cFontFolder + fontName, typeof(TextAsset)) as TextAsset;
		if(data == null)
		{
			Debug.Log("FAtlasManager: no font data for " + fontName);
			return null;
		}
		font = new FFont(fontName, GetElementWithName(fontName, false), data.text, pointSize);
		mFonts[fontName] = font;
		return font;
	}

	public FFont GetFontWithStyleAndSize(string styleName, int pointSize, out float scale)
	{
		scale = 1;
		FFontStyle style;
		if(!mFontStyles.TryGetValue(styleName, out style)) return null;
		return style.GetFontBySize(pointSize, out scale);
	}

	public int GetNextLargerPointSize(string styleName, int pointSize)
	{
		FFontStyle style;
		return mFontStyles.TryGetValue(styleName, out style) ? style.GetNextLargerPointSize(pointSize) : -1;
	}

	public int GetNextSmallerPointSize(string styleName, int pointSize)
	{
		FFontStyle style;
		return mFontStyles.TryGetValue(styleName, out style) ? style.GetNextSmallerPointSize(pointSize) : -1;
	}
}
