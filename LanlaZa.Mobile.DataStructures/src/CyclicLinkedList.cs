/*
 * Extensions that walk a LinkedList as a ring, wrapping from last to first and from first to last.
 */
namespace LanlaZa.Mobile.DataStructures
{
    using System.Collections.Generic;

    public static class CyclicLinkedList
    {
        /// <summary>
        /// A node that has been removed from its list has a null List, so wrapping past its end
        /// throws.
        /// </summary>
        public static LinkedListNode<T> NextCyclic<T>(this LinkedListNode<T> node)
        {
            return node.Next ?? node.List.First;
        }

        public static LinkedListNode<T> PreviousCyclic<T>(this LinkedListNode<T> node)
        {
            return node.Previous ?? node.List.Last;
        }

        public static void Clear<T>(this LinkedList<T> list)
        {
            list.Clear();
        }
    }
}
