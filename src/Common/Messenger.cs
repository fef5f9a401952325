/*
 * Keeps one static table from message name to the handlers added under that name, and Send calls
 * them. The generic AddListener wraps a typed handler in an untyped one that casts sender and
 * message. A wrong type therefore shows up as an InvalidCastException only when Send runs that
 * handler.
 */
using System;
using System.Collections.Generic;

namespace ZalteTec.Common
{
    /// <summary>
    /// Messages between view models and views by name: Send calls every handler registered under
    /// the name at once, in the order they were added.
    /// </summary>
    public static class Messenger
    {
        private static readonly Dictionary<string, List<Action<object, object>>> listeners = new Dictionary<string, List<Action<object, object>>>();

        public static void AddListener(object listener, string messageName, Action<object, object> handler)
        {
            List<Action<object, object>> handlers;
            if (!listeners.TryGetValue(messageName, out handlers))
            {
                handlers = new List<Action<object, object>>();
                listeners[messageName] = handlers;
            }
            // Adding the same handler twice makes each Send call it twice.
            handlers.Add(handler);
        }

        public static void AddListener<TSender, TMessage>(object listener, string messageName, Action<TSender, TMessage> handler)
        {
            AddListener(listener, messageName, (sender, message) => handler((TSender)sender, (TMessage)message));
        }

        public static void Send(object sender, string messageName, object message = null)
        {
            List<Action<object, object>> handlers;
            // A name with no handlers makes Send do nothing.
            if (listeners.TryGetValue(messageName, out handlers))
            {
                // Looping over a copy lets a handler add listeners to this name during the send;
                // those are called on later sends, not this one.
                foreach (var handler in handlers.ToArray())
                {
                    handler(sender, message);
                }
            }
        }
    }
}
