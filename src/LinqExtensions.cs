using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Vision.HW.Detect
{
    /// <summary>
    /// Flatten gives depth-first pre-order: A with children B (child C) and D yields A, B, C, D.
    /// The childSelector runs twice per element that has children, and a cycle never ends.
    /// </summary>
    internal static class LinqExtensionMethods
    {
        public static IEnumerable<T> Return<T>(T element)
        {
            yield return element;
        }
        /// <summary>
        /// The sequence is lazy and the element comes first, so [2,3].StartWith(1) gives 1, 2, 3.
        /// </summary>
        public static IEnumerable<T> StartWith<T>(this IEnumerable<T> list, T element)
        {
            return Return(element).Concat(list);
        }
        /// <summary>
        /// Flattens a hierarchy into a sequence that starts with the element, followed by all of its descendants.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity in the "list" that is passed in.</typeparam>
        /// <param name="element">The element from which to start.</param>
        /// <param name="childSelector">A selection of the list</param>
        /// <returns>The element and its flattened children.</returns>
        public static IEnumerable<TEntity> Flatten<TEntity>(this TEntity element, Func<TEntity, IEnumerable<TEntity>> childSelector)
        {
            // return list of this element and its flattened children (recursive)
            if (childSelector(element) != null)
                return childSelector(element)
                    .SelectMany(child => child.Flatten(childSelector))
                    .StartWith(element);
            // A null child list marks a leaf, which yields only the element itself.
            var result = new List<TEntity> {element};
            return result;
        }

    }
}
