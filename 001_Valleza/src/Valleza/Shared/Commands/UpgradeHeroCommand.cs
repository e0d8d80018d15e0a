/*
 * Names a hero card to upgrade. The command reports itself predictable.
 */
namespace Valleza.Shared.Commands
{
    public class UpgradeHeroCommand : Valleza.Shared.Commands.Command
    {
        public string CardName { get; set; }

        public override bool IsPredictable()
        {
            return true;
        }
    }
}
