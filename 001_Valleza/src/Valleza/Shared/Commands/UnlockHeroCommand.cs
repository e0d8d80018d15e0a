/*
 * Names a hero card to unlock. The command reports itself predictable.
 */
namespace Valleza.Shared.Commands
{
    public class UnlockHeroCommand : Valleza.Shared.Commands.Command
    {
        public string CardName { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }
}
