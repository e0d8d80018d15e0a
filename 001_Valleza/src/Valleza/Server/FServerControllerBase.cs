/*
 * Base for the server controllers: constructing one with a client subscribes it to FServer's
 * static reset, context and delta events, so each controller reacts to session changes without
 * being called directly.
 */
using Valleza.Shared.Data;
using Valleza.Shared.Commands;

namespace Valleza.Server
{
    public abstract class FServerControllerBase
    {
        /// <summary>
        /// Subscribes to nothing, so an instance made this way never gets FServer events.
        /// </summary>
        public FServerControllerBase()
        {
        }

        public FServerControllerBase(VallezaClient client)
        {
            Client = client;

            FServer.ResetControllers += Reset;
            FServer.ContextReceived += OnContextReceived;
            FServer.DeltaReceived += OnDeltaReceived;
        }

        public VallezaClient Client { get; set; }
        public abstract void Reset();

        public virtual void OnContextReceived(PlayerContext context)
        {
        }

        public virtual void OnDeltaReceived(PlayerDelta delta, Command context)
        {
        }
    }

}
