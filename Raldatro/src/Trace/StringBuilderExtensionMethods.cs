/*
 * Extension methods give StringBuilder stream-like Write and WriteLine calls that take composite
 * format strings and arguments.
 */
using System;
using System.Text;

namespace Raldatro.Trace
{
    public static class StringBuilderExtensionMethods
    {
        public static void Write(this StringBuilder sb, string format, params object[] args)
        {
            sb.AppendFormat(format, args);
        }

        public static void WriteLine(this StringBuilder sb, string format, params object[] args)
        {
            // The text is formatted first and then gets one line terminator, added once per call.
            sb.AppendLine(String.Format(format, args));
        }
    }
}
