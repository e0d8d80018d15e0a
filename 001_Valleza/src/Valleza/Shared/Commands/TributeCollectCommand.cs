/*
 * Names a level to collect tribute from. The command reports itself unpredictable.
 */
namespace Valleza.Shared.Commands
{
    public class TributeCollectCommand : Valleza.Shared.Commands.Command
    {
        public string LevelName { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }
}
