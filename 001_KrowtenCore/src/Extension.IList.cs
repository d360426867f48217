/*
 * List helpers: Find returns the first non-null element with a matching id, or default; Random
 * picks any element, or default when null or empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Krowten.Core
{
    public static partial class Extension
    {
	    public static T Find<T>(this IList<T> elements, int id) where T : IIdentifier
	    {
		    for (int i = 0; i < elements.Count; i++)
		    {
			    T item = elements[i];
			    if (item != null && item.id == id)
				    return item;
		    }

		    return default;
	    }


	    public static T Random<T>(this IList<T> elements)
	    {
		    if (elements == null || elements.Count <= 0) return default;

		    // The int overload of Range excludes its maximum, so Count 3 yields index 0, 1 or 2.
		    return elements[UnityEngine.Random.Range(0, elements.Count)];
	    }
    }
}
