using System.Text.RegularExpressions;

/// <summary>
/// Regular expressions shared by the text checks.
/// </summary>
public static class CommonExpressions {
	/// <summary>
	/// Emoji and pictographs: the symbol blocks, characters outside the basic plane, and the joiners and variation selector that build them.
	/// </summary>
	public static readonly Regex Emoji = new Regex (@"[\u2600-\u27BF]|[\uD800-\uDBFF][\uDC00-\uDFFF]|[\u200D\uFE0F]");

	public static readonly Regex OnlyWhitespace = new Regex (@"^\s*$");

	/// <summary>
	/// A run of whitespace, to be contracted to one space.
	/// </summary>
	public static readonly Regex WhitespaceContraction = new Regex (@"\s+");
}
