using System;

namespace Valleza.Shared.Data.Battleground
{
    /// <summary>
    /// A battleground tower and the hero card slotted into it at SlotTime.
    /// </summary>
    public class Tower
    {
        public string HeroCard { get; set; }
        public DateTime SlotTime { get; set; }
    }
}
