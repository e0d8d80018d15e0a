namespace Valleza.Shared.Commands
{
    public class VideoAdRewardCommand : Valleza.Shared.Commands.Command
    {
        /// <summary>
        /// The resource a watched video ad grants, and how much of it.
        /// </summary>
        public string ResourceName { get; set; }
        public int Amount { get; set; }

        /// <summary>
        /// Predictable: the client credits the reward at once.
        /// </summary>
        public override bool IsPredictable()
        {
            return true;
        }
    }
}
