/*
 * Names a costume to unequip. The command reports itself unpredictable.
 */
namespace Valleza.Shared.Commands
{
    public class UnequipVanityItemCommand : Valleza.Shared.Commands.Command
    {
        public string CostumeName { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }
}
