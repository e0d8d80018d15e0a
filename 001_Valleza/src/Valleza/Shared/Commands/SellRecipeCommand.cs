/*
 * Asks to sell a recipe by name, with a protection flag, and reports itself predictable.
 */
namespace Valleza.Shared.Commands
{
    public class SellRecipeCommand : Valleza.Shared.Commands.Command
    {
        public string RecipeName { get; set; }
        public bool IsProtected { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }
}
