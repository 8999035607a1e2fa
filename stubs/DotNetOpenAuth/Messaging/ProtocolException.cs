// Stand-in for DotNetOpenAuth.Messaging (an OAuth sign-in library, not served by any registry here):
// the error raised when an OAuth message is missing or malformed.
using System;

namespace DotNetOpenAuth.Messaging
{
    public class ProtocolException : Exception
    {
        public ProtocolException(string message)
            : base(message)
        {
        }
    }
}
