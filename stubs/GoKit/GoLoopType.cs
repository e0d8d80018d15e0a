// Stand-in for GoKit's GoLoopType: how a tween of several iterations repeats.
public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}
