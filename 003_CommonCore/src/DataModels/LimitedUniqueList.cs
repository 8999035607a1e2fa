/*
 * List that keeps each value once and, when given a capacity, never grows past it. Adding an
 * existing value moves it, and a full list drops its last element to make room. These methods hide
 * List<T>'s methods rather than override them, so calls through a List<T> reference skip these
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Core.DataModels
{
    public class LimitedUniqueList<T> : List<T>
    {
        private int? maxCapacity { get; set; }
        
        public LimitedUniqueList() 
        {
            maxCapacity = null;
        }
        
        public LimitedUniqueList(int capacity)
        {
            maxCapacity = capacity;
        }
        
        /// <summary>
        /// With capacity 3 and [a,b,c], Add(d) gives [a,b,d]. Add(b) on [a,b,d] first removes b,
        /// which leaves room, and gives [a,d,b]. Without a capacity, the count test against null is
        /// always false.
        /// </summary>
        public new void Add(T newElement)
        {
            if (this.Contains(newElement))
                this.Remove(newElement);

            if (this.Count == maxCapacity)
                this.RemoveAt(this.Count - 1);

            base.Add(newElement);
        }

        public new void AddRange(IEnumerable<T> elementList)
        {
            foreach (var element in elementList)
            {
                this.Add(element);
            }
        }

        public new void Insert(Int32 index, T newElement)
        {
            if (this.Contains(newElement))
                this.Remove(newElement);

            // If the list is full, the last element is removed before insertion; a target index past
            // the shortened list is clamped to its end.
            if (this.Count == maxCapacity)
                this.RemoveAt(this.Count - 1);

            base.Insert(Math.Min(index, this.Count), newElement);
        }

        /// <summary>
        /// Inserting in reverse at the same index keeps the input order: [x,y] inserted at 0 ends
        /// up as x, y at the front.
        /// </summary>
        public new void InsertRange(Int32 index, IEnumerable<T> elementList)
        {
            IEnumerable<T> invertedList = elementList.Reverse<T>();

            foreach (var element in invertedList)
            {
                this.Insert(index, element);
            }
        }
    }
}
