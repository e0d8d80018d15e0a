/*
 * Names three guild edits: Kick is 0, Promote 1, Demote 2.
 */
namespace Valleza.Shared.Data
{
    public enum GuildEditOperation
    {
        Kick,
        Promote,
        Demote
    }
}
