/*
 * Defines a username change request, which reports itself unpredictable, and its result, which
 * carries a PlayFab SDK error code and a message.
 */
using PlayFab;

namespace Valleza.Shared.Commands
{
    public class SetUsernameCommand : Valleza.Shared.Commands.Command
    {
        public string Username { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class SetUsernameCommandResult : Valleza.Shared.Commands.CommandResult
    {
        public PlayFabErrorCode Error { get; set; }
        public string Message { get; set; }
    }
}
