using System;
using System.Collections.Generic;

namespace Raldatro.Trace
{
    public static class WTrace
    {
        private static readonly object _sync = new object();
        /// <summary>
        /// Writers swap in a new array under the lock. Write and TraceEnabled read the current
        /// array without locking, so a running trace call never sees its array change.
        /// </summary>
        private static TraceListener[] _listeners = new TraceListener[0];
        private static readonly Dictionary<Type, TraceableAttribute> _classes = new Dictionary<Type, TraceableAttribute>();
        private static readonly TraceableAttribute _defaultAttribute = new TraceableAttribute();

        public static bool TraceEnabled
        {
            get { return _listeners.Length > 0; }
        }

        internal static void AddListener(TraceListener listener)
        {
            lock (_sync)
            {
                // Adding a listener that is already registered does nothing.
                if (Array.IndexOf(_listeners, listener) < 0)
                {
                    List<TraceListener> list = new List<TraceListener>(_listeners);
                    list.Add(listener);
                    _listeners = list.ToArray();
                }
            }
        }

        internal static void RemoveListener(TraceListener listener)
        {
            lock (_sync)
            {
                List<TraceListener> list = new List<TraceListener>(_listeners);
                list.Remove(listener);
                _listeners = list.ToArray();
            }
        }

        internal static TraceableAttribute GetTraceableAttribute(Type t)
        {
            // A null type gets the default attribute and is never cached.
            if (t == null)
            {
                return _defaultAttribute;
            }
            lock (_sync)
            {
                TraceableAttribute attr;
                if (!_classes.TryGetValue(t, out attr))
                {
                    object[] attrs = t.GetCustomAttributes(typeof(TraceableAttribute), true);
                    attr = attrs.Length > 0 ? (TraceableAttribute)attrs[0] : _defaultAttribute;
                    // Types without the attribute are cached with the default as well, so
                    // reflection runs once per type.
                    _classes[t] = attr;
                }
                return attr;
            }
        }

        /// <summary>
        /// Only types already traced or looked up are searched. A full or simple name matches, and
        /// if two types share a simple name, whichever the dictionary yields first wins.
        /// </summary>
        internal static Type FindTraceableClass(string className)
        {
            lock (_sync)
            {
                foreach (Type t in _classes.Keys)
                {
                    if (t.FullName == className || t.Name == className)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        public static void TraceVerbose(string message, Type type) { Write(TraceLevel.Verbose, null, type, message, null); }
        public static void TraceVerbose(Type type, string format, params object[] args) { Write(TraceLevel.Verbose, null, type, format, args); }
        public static void TraceVerbose(string category, Type type, string format, params object[] args) { Write(TraceLevel.Verbose, category, type, format, args); }

        public static void TraceInfo(string message, Type type) { Write(TraceLevel.Information, null, type, message, null); }
        public static void TraceInfo(Type type, string format, params object[] args) { Write(TraceLevel.Information, null, type, format, args); }
        public static void TraceInfo(string category, Type type, string format, params object[] args) { Write(TraceLevel.Information, category, type, format, args); }

        public static void TraceWarning(string message, Type type) { Write(TraceLevel.Warning, null, type, message, null); }
        public static void TraceWarning(Type type, string format, params object[] args) { Write(TraceLevel.Warning, null, type, format, args); }
        public static void TraceWarning(string category, Type type, string format, params object[] args) { Write(TraceLevel.Warning, category, type, format, args); }

        public static void TraceError(string message, Type type) { Write(TraceLevel.Error, null, type, message, null); }
        public static void TraceError(Type type, string format, params object[] args) { Write(TraceLevel.Error, null, type, format, args); }
        public static void TraceError(string category, Type type, string format, params object[] args) { Write(TraceLevel.Error, category, type, format, args); }

        private static void Write(TraceLevel level, string category, Type type, string format, object[] args)
        {
            TraceListener[] listeners = _listeners;
            if (listeners.Length == 0)
            {
                return;
            }
            if (type != null)
            {
                bool found;
                lock (_sync)
                {
                    found = _classes.ContainsKey(type);
                }
                TraceableAttribute attr = GetTraceableAttribute(type);
                // Listeners hear of a type on its first trace, along with the level from its
                // attribute.
                if (!found)
                {
                    foreach (TraceListener listener in listeners)
                    {
                        listener.OnFoundTraceableClass(type, attr.DefaultLevel);
                    }
                }
            }
            string text = format;
            // With no arguments the text is used verbatim, so braces in a plain message are never
            // read as placeholders.
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = String.Format(format, args);
                }
                catch (FormatException)
                {
                    // A format that does not fit its arguments is kept raw with the values
                    // appended: "{0} {2}" with "a" gives "{0} {2} a".
                    text = format + " " + String.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a)));
                }
            }
            TraceMessage message = new TraceMessage(level, category, type, text);
            foreach (TraceListener listener in listeners)
            {
                listener.Enqueue(message);
            }
        }
    }
}
