/*
 * Converts the shared level enums into the client's FLevelInfo enums through extension methods,
 * mapping any value not listed explicitly to the most restrictive client state.
 */
namespace Valleza.Shared.Data
{
    public static class Conversion
    {
        /// <summary>
        /// Occupied, Owned and Unlocked map to their namesakes; any other value, including ones
        /// added to LevelState later, becomes Locked.
        /// </summary>
        public static FLevelInfo.LevelStates ToPlayerData(this LevelState state)
        {
            FLevelInfo.LevelStates converted = FLevelInfo.LevelStates.Locked;
            switch (state)
            {
                case LevelState.Occupied:
                    converted = FLevelInfo.LevelStates.Occupied;
                    break;
                case LevelState.Owned:
                    converted = FLevelInfo.LevelStates.Owned;
                    break;
                case LevelState.Unlocked:
                    converted = FLevelInfo.LevelStates.Unlocked;
                    break;
                default:
                    converted = FLevelInfo.LevelStates.Locked;
                    break;
            }

            return converted;
        }

        /// <summary>
        /// UnderConstruction and Building map directly; every other value becomes None, so unknown
        /// upgrade states read as no upgrade.
        /// </summary>
        public static FLevelInfo.LevelUpgradeState ToPlayerData(this LevelUpgradeState state)
        {
            FLevelInfo.LevelUpgradeState converted = FLevelInfo.LevelUpgradeState.None;
            switch (state)
            {
                case LevelUpgradeState.UnderConstruction:
                    converted = FLevelInfo.LevelUpgradeState.UnderConstruction;
                    break;
                case LevelUpgradeState.Building:
                    converted = FLevelInfo.LevelUpgradeState.Building;
                    break;
                default:
                    converted = FLevelInfo.LevelUpgradeState.None;
                    break;
            }

            return converted;
        }

    }
}
