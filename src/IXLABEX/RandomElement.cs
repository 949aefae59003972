/*
 * Picks one element of a sequence, with every element equally likely.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXLABEX
{
    public static class RandomElement
    {
        static readonly Random random = new Random();

        public static T RandomItem<T>(IEnumerable<T> items)
        {
            List<T> list = items.ToList();
            // The lock serialises use of the shared Random across threads; an empty sequence
            // throws, since index 0 is out of range.
            lock (random) return list[random.Next(list.Count)];
        }
    }
}
