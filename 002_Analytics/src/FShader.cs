/// <summary>
/// A shader as the nodes name it for the renderer, which is not rebuilt here.
/// </summary>
public class FShader
{
	public static readonly FShader DefaultShader = new FShader("Default");

	public string Name;

	public FShader(string name)
	{
		Name = name;
	}
}
