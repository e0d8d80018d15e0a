/*
 * Names a recipe to unprotect. The command reports itself predictable.
 */
namespace Valleza.Shared.Commands
{
    public class UnprotectRecipeCommand : Valleza.Shared.Commands.Command
    {
        public string RecipeName { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }
}
