/*
 * Queues typed messages and hands them to handlers only when UpdateMessage runs, reusing Message
 * objects through one static pool that every MessageManager shares. A sender takes a message from
 * the pool (Dispatcher(string) does this itself), fills it and queues it. UpdateMessage dequeues
 * it, calls the handler registered for its type if there is one, and then clears it and returns it
 * to the pool. A handler must therefore not keep the message after it returns.
 */
using System;
using System.Collections.Generic;

namespace com.fennerel.Messages
{
    /// <summary>
    /// 一条消息：类型、数据和发送者。
    /// </summary>
    public class Message
    {
        public string type;

        public object data;

        public object senter;
    }

    /// <summary>
    /// 消息池：投递完的消息会回收到这里，下次 GetMessage 直接复用。
    /// </summary>
    public static class Message_Pool
    {
        static Stack<Message> pool = new Stack<Message>();

        public static Message GetMessage()
        {
            if (pool.Count > 0)
            {
                return pool.Pop();
            }
            return new Message();
        }

        public static void Recycle(Message msg)
        {
            msg.type = null;
            msg.data = null;
            msg.senter = null;
            pool.Push(msg);
        }
    }

    /// <summary>
    /// 消息管理器：Dispatcher 只把消息放进队列，UpdateMessage（每帧一次）再交给监听者。
    /// </summary>
    public class MessageManager
    {
        Dictionary<string, Action<Message>> listeners = new Dictionary<string, Action<Message>>();

        Queue<Message> queue = new Queue<Message>();

        public void AddListener(string type, Action<Message> handler)
        {
            Action<Message> old;
            listeners.TryGetValue(type, out old);
            // For a new type, old stays null and null + handler gives just handler; later handlers
            // join the same delegate and are called in the order they were added.
            listeners[type] = old + handler;
        }

        public void Dispatcher(string type)
        {
            Message msg = Message_Pool.GetMessage();
            msg.type = type;
            Dispatcher(msg);
        }

        public void Dispatcher(Message msg)
        {
            queue.Enqueue(msg);
        }

        /// <summary>
        /// 投递调用前已排队的消息；处理中新发出的消息留到下一次。
        /// </summary>
        public void UpdateMessage()
        {
            for (int count = queue.Count; count > 0; count--)
            {
                Message msg = queue.Dequeue();
                Action<Message> handler;
                if (listeners.TryGetValue(msg.type, out handler))
                {
                    handler(msg);
                }
                // A message whose type has no listener is still recycled, so it is dropped rather
                // than kept for later.
                Message_Pool.Recycle(msg);
            }
        }
    }
}
