/// <summary>
/// What a squad entry asks of the panel it sits in: whether the unit type at the index is being
/// trained, and how much of its training is left.
/// </summary>
public interface IHeroSquadEntryResponder
{
	bool IsTraining (FItemType it, int index, out float progress);
}
