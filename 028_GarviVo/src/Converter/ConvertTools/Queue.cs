/*
 * A first-in, first-out queue built on a singly linked chain of Node<T>: EnQueue appends after
 * rear, DeQueue takes from head, and length counts the nodes. Example: EnQueue(a) and EnQueue(b),
 * then DeQueue() returns a, and a second DeQueue() returns b and clears both pointers.
 */
using System;
using System.Collections.Generic;

namespace GarviVo.Converter.ConvertTools
{
    public class Queue<T> : IDisposable
    {
        private Node<T> head;
        private Node<T> rear;
        private int length;

        /// <summary>
        /// 获取队列的长度
        /// </summary>
        public int Length
        {
            get { return length; }
        }

        public Queue()
        {
            head = rear = null;
            length = 0;
        }
        /// <summary>
        /// 队列初始化
        /// </summary>

        public void InitQueue()
        {
            // Drops every node by clearing both pointers and setting length to zero.
            head = rear = null;
            length = 0;
            GC.Collect();
        }

        /// <summary>
        /// 入队操作
        /// </summary>

        /// <param name="data"></param>

        public void EnQueue(T data)
        {
            // The first item into an empty queue becomes both head and rear.
            if (rear == null)
            {
                //创建新结点

                rear = new Node<T>();
                //让队列对头指针指向这个新结点

                head = rear;
                rear.data = data;
                length++;
                return;
            }
            // If head is null while rear is not, head is reattached to rear before the new node is
            // appended.
            if (head == null)
            {
                //让对头指针指向尾部指针

                head = rear;
            }
            //创建新结点
            rear.next = new Node<T>();
            rear.next.data = data;
            length++;
            //让队列的尾部指针指向新结点

            rear = rear.next;
        }

        /// <summary>
        /// 队列出队
        /// </summary>
        /// <returns></returns>
        public T DeQueue()
        {
            // An empty queue returns default(T) and resets both pointers, so from the result alone
            // a stored default value cannot be told apart from an empty queue.
            if (length <= 0)
            {
                rear = head = null;
                return default(T);
            }
            else
            {
                T data = head.data;
                //让对头指针指向队列中下一个结点成为新的结点

                head = head.next;
                // Taking the last node also clears rear, so the next EnQueue starts a new chain.
                if (head == null)
                {
                    rear = null;
                }
                length--;
                return data;
            }
        }

        public void Dispose()
        {
        }

    }

    public class Node<T>
    {
        public T data;

        public Node<T> prior;

        public Node<T> next;

        public Node()
        {
            prior = null;
            next = null;
            data = default(T);
        }
    }


}
