/*
 * Defines a game start request and its result. The request names the game, ambassador, equipped
 * cards, CivName and map subtype, and reports itself unpredictable. The result hands back the
 * StartedGame.
 */
using System.Collections.Generic;
using Valleza.Shared.Data;

namespace Valleza.Shared.Commands
{
    public class StartGameCommand : Valleza.Shared.Commands.Command
    {
        public string GameId { get; set; }
        public AvailableAmbassador AmbassadorUsed { get; set; }
        public Dictionary<string, int> CardsEquipped { get; set; }
        public string CivName { get; set; }
        public StartedGame.MapSubtype MapType { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class StartGameCommandResult : Valleza.Shared.Commands.CommandResult
    {
        public StartedGame StartedGame { get; set; }
    }
}
