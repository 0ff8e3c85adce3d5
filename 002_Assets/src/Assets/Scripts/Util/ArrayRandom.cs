using UnityEngine;
using System.Collections.Generic;
using System;

namespace pelvotro.pangolin.Util{
    /// <summary>
    /// Array randoms.
    /// </summary>
    public static class ArrayRandom
    {
        /// <summary>
        /// return a random item from the collection "items". 
        /// items must be tagged with the proper weighting to find. 
        /// </summary>
        /// <returns>The weighted.</returns>
        /// <param name="items">Items.</param>
        /// <param name="getWeighting">Get weighting.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T SelectWeighted<T>(IEnumerable<T> items, Func<T, float> getWeighting) where T : class
        {

            T item = null;

            float totalWeight = 0;

            // Items are enumerated twice, so the sequence and getWeighting must give the same
            // results on both passes.
            foreach (T temp in items)
            {
                totalWeight += getWeighting(temp);
            }

            // The float Range includes both ends, so target lies in [0, totalWeight]. Weights 1
            // and 3 give a total of 4, and a target of 2.5 passes the first item (1) and stops at
            // the second (4).
            float target = UnityEngine.Random.Range(0, totalWeight);

            totalWeight = 0;

            foreach (T temp in items)
            {
                totalWeight += getWeighting(temp);

                // With a total of zero, target is 0, so the first item is returned. An empty
                // sequence returns null.
                if (target <= totalWeight)
                {

                    item = temp;
                    break;
                }
            }

            return item;
        }

        /// <summary>
        /// selects a random item via the "getItem" delegate. Length must be correct.
        /// </summary>
        /// <returns>The weighted.</returns>
        /// <param name="length">Length.</param>
        /// <param name="getWeighting">Get weighting.</param>
        /// <param name="getItem">Get item.</param>
        /// <param name="pred">an optional predicate can be passed in.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T SelectWeighted<T>(int length, Func<int, float> getWeighting, Func<int, T> getItem, Predicate<T> pred = null) where T : class
        {

            T item = null;

            float totalWeight = 0;

            // pred and getWeighting run in both passes and must agree between them, or the target
            // can exceed every running total and null is returned.
            for (int i = 0; i < length; i++)
            {
                if (pred != null)
                {
                    if (!pred(getItem(i)))
                    {
                        continue;
                    }
                }
            
                totalWeight += getWeighting(i);
            }

            float target = UnityEngine.Random.Range(0, totalWeight);

            totalWeight = 0;

            for (int i = 0; i < length; i++)
            {
                if (pred != null)
                {
                    if (!pred(getItem(i)))
                    {
                        continue;
                    }
                }

                totalWeight += getWeighting(i);

                if (target <= totalWeight)
                { 

                    item = getItem(i);
                    break;
                }
            }

            return item;
        }

        /// <summary>
        /// Gets the random element.
        /// </summary>
        /// <returns>The random element.</returns>
        /// <param name="list">List.</param>
        /// <param name="valid">Valid.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T GetRandomElement<T>(this IList<T> list, Predicate<T> valid)
        {

            // get a count of how many valid elements are in the list
            int valid_count = 0;

            foreach (T element in list)
            {
                if (valid(element))
                {  

                    valid_count++;
                }
            }

            // scan through the list for our Kth valid element
            if (valid_count > 0)
            {
                // The int Range excludes its maximum, so k is always a valid index among the
                // matches.
                int k = UnityEngine.Random.Range(0, valid_count);

                valid_count = 0;

                foreach (T element in list)
                {
                    if (valid(element))
                    {
                        // This compares before incrementing, so the first match has index 0.
                        if (k == valid_count++)
                        {
                            return element;
                        }
                    }
                }
            }

            // Returned when no element satisfies valid.
            return default(T);
        }

        /// <summary>
        /// Gets the random element.
        /// </summary>
        /// <returns>The random element.</returns>
        /// <param name="elements">Elements.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T GetRandomElement<T>(this IList<T> elements)
        {
            if (elements.Count == 0)
            {
                return default(T);
            }
            else if (elements.Count == 1)
            {
                // A single element is returned without drawing a random number.
                return elements[0];
            }
			
            return elements[UnityEngine.Random.Range(0, elements.Count)];
        }
    }
}
