// Stand-in for FormsToolkit's MessagingService: app-wide messages by name, with or without an argument, delivered at once to every subscriber.
using System;
using System.Collections.Generic;

namespace FormsToolkit
{
    /// <summary>
    /// Callbacks are kept per message name under a lock; each send walks a copy of that list, so
    /// handlers may subscribe meanwhile, and silently skips callbacks of another delegate type.
    /// </summary>
    public class MessagingService
    {
        public static MessagingService Current { get; } = new MessagingService();

        readonly Dictionary<string, List<Delegate>> _subscribers = new Dictionary<string, List<Delegate>>();

        void Add(string message, Delegate callback)
        {
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(message, out var callbacks))
                    _subscribers[message] = callbacks = new List<Delegate>();
                callbacks.Add(callback);
            }
        }

        List<Delegate> Find(string message)
        {
            lock (_subscribers)
                return _subscribers.TryGetValue(message, out var callbacks) ? new List<Delegate>(callbacks) : new List<Delegate>();
        }

        public void Subscribe(string message, Action<MessagingService> callback) => Add(message, callback);

        public void Subscribe<TArgs>(string message, Action<MessagingService, TArgs> callback) => Add(message, callback);

        /// <summary>Removes every subscription to the message, whoever made it.</summary>
        public void Unsubscribe(string message)
        {
            lock (_subscribers)
                _subscribers.Remove(message);
        }

        public void SendMessage(string message)
        {
            foreach (var callback in Find(message))
                (callback as Action<MessagingService>)?.Invoke(this);
        }

        public void SendMessage<TArgs>(string message, TArgs args)
        {
            foreach (var callback in Find(message))
                (callback as Action<MessagingService, TArgs>)?.Invoke(this, args);
        }
    }
}
