/// <summary>
/// A game value the server sets for this player, by name; Value holds it as JSON text.
/// </summary>
public class FServerTunedVariable
{
	public string Name { get; set; }
	public string Value { get; set; }
}
