/*
 * Keeps one multicast delegate per message type in a static dictionary shared by the whole
 * program. AddListener and RemoveListener combine or subtract delegates, and Dispatch calls the
 * type's delegate at once, doing nothing when none is set.
 */
using System;
using System.Collections.Generic;

namespace NORRELIX.Utilities.MessageBus
{
    public enum MessageType { SpinnerUpgradeChanged }

    public class Message
    {
        public readonly MessageType type;

        public Message(MessageType type)
        {
            this.type = type;
        }
    }

    /// <summary>
    /// Hands each dispatched message at once to the listeners of its type.
    /// </summary>
    public static class MessageBus
    {
        static readonly Dictionary<MessageType, Action<Message>> listeners = new Dictionary<MessageType, Action<Message>>();

        public static void AddListener(MessageType type, Action<Message> listener)
        {
            listeners.TryGetValue(type, out var current);
            listeners[type] = current + listener;
        }

        public static void RemoveListener(MessageType type, Action<Message> listener)
        {
            listeners.TryGetValue(type, out var current);
            // Subtracting from a missing entry stores null, as does removing the last listener;
            // removing one never added leaves the delegate as it was.
            listeners[type] = current - listener;
        }

        public static void Dispatch(Message message)
        {
            listeners.TryGetValue(message.type, out var current);
            current?.Invoke(message);
        }
    }
}
