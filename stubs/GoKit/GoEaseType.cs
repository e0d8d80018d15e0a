// Stand-in for GoKit's GoEaseType: the easing curves that the game names.
public enum GoEaseType
{
	Linear,
	SineInOut,
	BackIn,
	BackOut,
	QuartInOut
}
