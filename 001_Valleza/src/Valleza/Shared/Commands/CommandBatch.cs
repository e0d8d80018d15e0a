using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Valleza.Shared.Commands
{
    /// <summary>
    /// The commands the client gathers and posts to the server together. Only Id, InitTime and
    /// Commands travel; the times below are the sending side's own.
    /// </summary>
    public class CommandBatch
    {
        private DateTime mCreated = DateTime.UtcNow;
        private DateTime? mSent;
        private TimeSpan? mTimeout;

        // Required for serialization
        public CommandBatch()
        {
            Commands = new List<Command>();
        }

        public CommandBatch(int id) : this()
        {
            Id = id;
        }

        public int Id { get; set; }

        /// <summary>
        /// When the client's session began, so the server can tell batches of an old session.
        /// </summary>
        public DateTime InitTime { get; set; }

        public List<Command> Commands { get; set; }

        [IgnoreDataMember]
        public int CommandCount => Commands.Count;

        /// <summary>
        /// Time since the first command was gathered.
        /// </summary>
        [IgnoreDataMember]
        public TimeSpan Age => DateTime.UtcNow - mCreated;

        [IgnoreDataMember]
        public bool ContainsUnpredictableCommands => Commands.Any(c => !c.IsPredictable());

        public void AddCommand(Command command)
        {
            Commands.Add(command);
        }

        /// <summary>
        /// A null timeout means the batch never times out.
        /// </summary>
        public void StartSending(TimeSpan? timeout)
        {
            mSent = DateTime.UtcNow;
            mTimeout = timeout;
        }

        public TimeSpan TimeSinceSend()
        {
            return mSent.HasValue ? DateTime.UtcNow - mSent.Value : TimeSpan.Zero;
        }

        public bool HasTimedOut()
        {
            return mSent.HasValue && mTimeout.HasValue && TimeSinceSend() > mTimeout.Value;
        }
    }
}
