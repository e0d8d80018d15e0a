using System;

namespace Valleza.Server.Controllers
{
    /// <summary>
    /// Signs the player in and keeps the name other players see.
    /// </summary>
    public class FAuthController : FServerControllerBase
    {
        public FAuthController(VallezaClient client) : base(client) { }

        public event Action<string> DisplayNameChanged;

        public string DisplayName { get; protected set; }

        public override void Reset()
        {
        }

        /// <summary>
        /// Signs in through the client; the callback tells whether a session was made.
        /// </summary>
        public void Establish(Action<bool> callback)
        {
            Client.Login(callback);
        }

        /// <summary>
        /// Takes the name at once; with updateServer the server is told of it too.
        /// </summary>
        public void SetDisplayName(string displayName, bool updateServer)
        {
            DisplayName = displayName;

            if (updateServer)
            {
                var command = new Valleza.Shared.Commands.SetUsernameCommand();
                command.Username = displayName;
                Client.Call(command);
            }

            if (DisplayNameChanged != null)
                DisplayNameChanged(displayName);
        }
    }
}
