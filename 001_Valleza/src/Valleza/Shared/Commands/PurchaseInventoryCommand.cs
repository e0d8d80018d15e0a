/*
 * A command with no data that reports itself predictable by returning true.
 */
namespace Valleza.Shared.Commands
{
    public class PurchaseInventoryCommand : Valleza.Shared.Commands.Command
    {
        public override bool IsPredictable()
        {
            return true;
        }
    }
}
