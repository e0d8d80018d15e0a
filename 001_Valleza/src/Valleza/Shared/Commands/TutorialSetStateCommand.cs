/*
 * Sets a named tutorial flag to State, publishes the allowed names, and reports itself
 * predictable.
 */
using System.Collections.Generic;

namespace Valleza.Shared.Commands
{
    public class TutorialSetStateCommand : Valleza.Shared.Commands.Command
    {
        /// <summary>
        /// The ten names are shared by all instances. The default string comparer makes lookups
        /// case-sensitive, and nothing in this class checks TutorialName against the set.
        /// </summary>
        public static HashSet<string> AllowedNames = new HashSet<string>()
        {
            "first_craft",
            "gold_vault_freed",
            "town001_freed",
            "town002_freed",
            "battleground_ftue",
            "battleground_editing",
            "guild_ftue",
            "potionshop_intro",
            "challenge_maps_intro",
            "rally_tutorial"
        };
        public string TutorialName { get; set; }

        public bool State { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }
}
