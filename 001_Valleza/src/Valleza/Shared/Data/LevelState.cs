/*
 * States of a campaign level; Player.Level.IsOccupied tests for Occupied alone.
 */
namespace Valleza.Shared.Data
{
    public enum LevelState
    {
        Locked,
        Unlocked,
        Owned,
        Occupied
    }
}
