/*
 * Upgrade states of a level; None is 0, so an unset value reads None.
 */
namespace Valleza.Shared.Data
{
    public enum LevelUpgradeState
    {
        None,
        UnderConstruction,
        Building
    }
}
