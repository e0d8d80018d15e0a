/*
 * Defines a reset request that carries a whole replacement Player and reports itself
 * unpredictable, plus a result type whose AllowDelta override returns false.
 */
using Valleza.Shared.Data;

namespace Valleza.Shared.Commands
{
    public class ResetCommand : Valleza.Shared.Commands.Command
    {
        public Player NewPlayer { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class ResetCommandResult : Valleza.Shared.Commands.CommandResult
    {
        public override bool AllowDelta()
        {
            return false;
        }
    }
}
