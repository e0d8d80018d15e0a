namespace Valleza.Server.Controllers
{
    /// <summary>
    /// The controller for matches; it keeps no state of its own yet.
    /// </summary>
    public class FGameController : FServerControllerBase
    {
        public FGameController(VallezaClient client) : base(client) { }

        public override void Reset()
        {
        }
    }
}
