using System;
using System.Globalization;

namespace QUAREVIA.Framework.Core.Utility
{
	public static class QUAREVIAUtils
	{
		/// <summary>
		/// Logs and returns the condition without throwing; the caller decides what to do.
		/// </summary>
		public static bool Verify(bool condition, string format, params object[] args)
		{
			if (!condition)
				Log.Error("Verification failed: " + string.Format(CultureInfo.InvariantCulture, format, args));
			return condition;
		}

		public static void VerifyArgument(bool condition, string message, params object[] args)
		{
			if (!condition)
				throw new ArgumentException(args.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, args));
		}

		public static void VerifyNotNull(object value, string message)
		{
			// The parameter name is left null; only the message is set.
			if (value == null)
				throw new ArgumentNullException(null, message);
		}

		public static void VerifyArgumentNotNull(this object argument, string argumentName)
		{
			if (argument == null)
				throw new ArgumentNullException(argumentName);
		}

		/// <summary>
		/// Returns the argument so the check can be used inline in an assignment.
		/// </summary>
		public static T EnsureArgumentNotNull<T>(this T argument, string argumentName) where T : class
		{
			VerifyArgumentNotNull(argument, argumentName);
			return argument;
		}

		public static string EnsureArgumentNotNullOrEmpty(this string argument, string argumentName)
		{
			if (string.IsNullOrEmpty(argument))
				throw new ArgumentException("Value cannot be null or empty.", argumentName);
			return argument;
		}

		public static void InvokeEventHandler<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
		{
			// Does nothing when there are no subscribers.
			handler?.Invoke(sender, e);
		}

		public static void InvokeEventHandler(this EventHandler handler, object sender, EventArgs e)
		{
			handler?.Invoke(sender, e);
		}
	}
}
