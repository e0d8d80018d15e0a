/*
 * Wraps one Ambassador.OfferedCard in a command that reports itself unpredictable.
 */
using static Valleza.Shared.Data.Ambassador;

namespace Valleza.Shared.Commands
{
    public class SetAvailableAmbassadorCommand : Valleza.Shared.Commands.Command
    {
        /// <summary>
        /// Declaring the other constructor removes the implicit parameterless one, so this one puts
        /// it back.
        /// </summary>
        public SetAvailableAmbassadorCommand()
        {
        }

        public SetAvailableAmbassadorCommand(OfferedCard offeredCard)
        {
            OfferedCard = offeredCard;
        }

        public OfferedCard OfferedCard { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }
}
