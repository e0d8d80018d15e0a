namespace Valleza.Shared.Data
{
    /// <summary>
    /// Guild ranks, lowest first.
    /// </summary>
    public enum GuildMemberRole
    {
        Member,
        Officer,
        Leader
    }
}
