/*
 * Defines an exception that carries, besides its message, three strings: Arguments, StandardOutput
 * and StandardError. They are set through a constructor or the settable properties. The
 * constructor that takes another MySqlException copies them outward, so wrapping keeps them.
 * ToString places StandardError right after the message, ahead of any inner exception and the
 * stack trace.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Raldatro.DrareTro.Server.Utilities.Install.Database
{
    [Serializable]
    public class MySqlException : Exception, ISerializable
    {
        public string Arguments
        {
            get { return _arguments; }
            set { _arguments = value; }
        }

        public string StandardOutput
        {
            get { return _output; }
            set { _output = value; }
        }

        public string StandardError
        {
            get { return _error; }
            set { _error = value; }
        }

        public MySqlException()
        {
        }

        public MySqlException(string message) : base(message)
        {
        }

        public MySqlException(string message, string arguments,
                              string standardOut, string standardError) : base(message)
        {
            Arguments = arguments;
            StandardOutput = standardOut;
            StandardError = standardError;
        }

        public MySqlException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// The compiler picks this overload over the Exception one whenever the inner's static type
        /// is MySqlException, including a literal null, which is why inner is checked before its
        /// three strings are copied.
        /// </summary>
        public MySqlException(string message, MySqlException inner) : base(message, inner)
        {
            if (inner != null)
            {
                StandardOutput = inner.StandardOutput;
                StandardError = inner.StandardError;
                Arguments = inner.Arguments;
            }
        }

        /// <summary>
        /// Restores only the base Exception state: nothing here reads the three strings from info,
        /// so they stay null after deserialization.
        /// </summary>
        protected MySqlException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override string ToString()
        {
            StringBuilder message = new StringBuilder(GetType().FullName);
            message.Append(": ").Append(Message);
            // AppendLine adds a line break even when StandardError is null, so the message line is
            // always followed by an error line, possibly empty.
            message.Append(Environment.NewLine).AppendLine(StandardError);

            Exception inner = InnerException;
            if (inner != null)
            {
                message.Append(" ---> ").AppendLine(inner.ToString());
                message.Append("--- End of inner exception stack trace ---");
                message.Append(Environment.NewLine);
            }

            if (StackTrace != null)
                message.Append(Environment.NewLine).Append(StackTrace);

            return message.ToString();
        }

        private string _output;
        private string _error;
        private string _arguments;
    }
}
