// Stand-in for the Bmob SDK and cloud: table rows, queries, responses, errors, the SDK log and the callback type.
using System;
using System.Collections.Generic;

namespace cn.bmob.io
{
    /// <summary>A row of a cloud table; the public fields of a subclass map to the columns by name.</summary>
    public class BmobTable
    {
        public string objectId;
        public string createdAt;
        public string updatedAt;
    }

    /// <summary>Equality conditions, all of which a row must meet.</summary>
    public class BmobQuery
    {
        internal readonly Dictionary<string, object> equal = new Dictionary<string, object>();

        public BmobQuery WhereEqualTo(string key, object value)
        {
            equal[key] = value;
            return this;
        }
    }
}

namespace cn.bmob.http
{
    public delegate void BmobCallback<T>(T resp, cn.bmob.exception.BmobException exception);
}

namespace cn.bmob.response
{
    public class QueryCallbackData<T>
    {
        public List<T> results;
    }

    public class CreateCallbackData
    {
        public string objectId;
        public string createdAt;
    }

    public class UpdateCallbackData
    {
        public string updatedAt;
    }
}

namespace cn.bmob.exception
{
    public class BmobException : Exception
    {
        public BmobException(string message) : base(message)
        {
        }
    }
}

namespace cn.bmob.extend
{
    /// <summary>An Update value that adds to the stored number instead of replacing it.</summary>
    public class BmobIncrement
    {
        public readonly int amount;

        public BmobIncrement(int amount)
        {
            this.amount = amount;
        }
    }
}

namespace cn.bmob.tools
{
    /// <summary>The SDK's log: lines at or above <see cref="level"/> go to every registered sink.</summary>
    public static class BmobDebug
    {
        public enum Level { DEBUG, INFO, ERROR }

        public static Level level = Level.INFO;
        static readonly List<Action<object>> sinks = new List<Action<object>>();

        public static void Register(Action<object> sink)
        {
            sinks.Add(sink);
        }

        internal static void Log(Level at, string text)
        {
            if (at < level) return;
            foreach (Action<object> sink in sinks.ToArray()) sink("[Bmob] " + text);
        }

        internal static void Reset()
        {
            sinks.Clear();
            level = Level.INFO;
        }
    }
}
