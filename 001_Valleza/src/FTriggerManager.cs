/// <summary>
/// The triggers of a running level, which loot is rolled with. The battle fills it in.
/// </summary>
public class FTriggerManager
{
}
