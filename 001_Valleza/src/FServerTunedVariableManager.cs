using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The values that the server tunes for this player, by name; each is JSON text read as the type
/// that its caller asks for.
/// </summary>
public class FServerTunedVariableManager
{
	protected Dictionary<string, string> mValues = new Dictionary<string, string> ();

	/// <summary>
	/// Replaces the current values with those the server sent.
	/// </summary>
	public void FillCurrent (List<FServerTunedVariable> variables)
	{
		mValues.Clear ();
		if (variables == null) {
			return;
		}
		foreach (FServerTunedVariable variable in variables) {
			mValues [variable.Name] = variable.Value;
		}
	}

	/// <summary>
	/// The tuned value, or the fallback when there is none or it does not read as T.
	/// </summary>
	public T GetValue<T> (string name, T fallback)
	{
		string json = mValues.Get (name);
		if (json == null) {
			return fallback;
		}
		try {
			return JsonConvert.DeserializeObject<T> (json);
		} catch (JsonException) {
			return fallback;
		}
	}
}
