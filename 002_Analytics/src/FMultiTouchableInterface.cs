using System.Collections.Generic;

/// <summary>
/// Something that takes every touch of a frame that no single touchable holds.
/// </summary>
public interface FMultiTouchableInterface
{
	void HandleMultiTouch(List<FTouch> touches);
}
