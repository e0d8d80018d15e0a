using System.Runtime.Serialization;

namespace Valleza.Shared.Commands
{
    /// <summary>
    /// The server's verdict on a command: success carries no reason, a failure names its reason.
    /// Two verdicts are equal when their reasons are.
    /// </summary>
    public class Validity
    {
        public Validity()
        {
        }

        public Validity(string reason)
        {
            Reason = reason;
        }

        public static Validity Success => new Validity();
        public static Validity InternalError => new Validity("InternalError");

        public string Reason { get; set; }

        [IgnoreDataMember]
        public bool IsSuccess => Reason == null;

        public static bool operator ==(Validity a, Validity b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Reason == b.Reason;
        }

        public static bool operator !=(Validity a, Validity b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj as Validity;
        }

        public override int GetHashCode()
        {
            return Reason == null ? 0 : Reason.GetHashCode();
        }
    }
}
