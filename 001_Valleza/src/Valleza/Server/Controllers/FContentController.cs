namespace Valleza.Server.Controllers
{
    /// <summary>
    /// The controller for the game's content; it keeps no state of its own yet.
    /// </summary>
    public class FContentController : FServerControllerBase
    {
        public FContentController(VallezaClient client) : base(client) { }

        public override void Reset()
        {
        }
    }
}
