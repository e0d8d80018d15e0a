/*
 * Defines a store purchase request (category, identifier, amount, gem allowance) that reports
 * itself unpredictable, and a result listing the purchased items.
 */
using System.Collections.Generic;

namespace Valleza.Shared.Commands
{
    public class PurchaseStoreItemCommand : Valleza.Shared.Commands.Command
    {
        public StoreItemCategory Category { get; set; }
        public string ItemIdentifier { get; set; }
        public int Amount { get; set; }
        public int GemAllowance { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }

    public class PurchaseStoreItemCommandResult : Valleza.Shared.Commands.CommandResult
    {
        /// <summary>
        /// Unlike a dictionary, a list of pairs can hold the same name more than once.
        /// </summary>
        public List<System.Collections.Generic.KeyValuePair<string, int>> PurchasedItems { get; set; }
    }
}
