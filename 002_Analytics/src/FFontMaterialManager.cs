using System.Collections.Generic;

/// <summary>
/// Keeps the shaders made for the outline and shadow settings of distance-field fonts, while labels
/// use them.
/// </summary>
public static class FFontMaterialManager
{
	private static Dictionary<FFontSDFInfo, FShader> sShaders = new Dictionary<FFontSDFInfo, FShader>();

	/// <summary>The label no longer draws with the shader it had for these settings.</summary>
	public static void ReleaseFutileShader(FShader shader, FFontSDFInfo info)
	{
		if(shader != null && info != null && sShaders.ContainsKey(info) && sShaders[info] == shader) sShaders.Remove(info);
	}
}
