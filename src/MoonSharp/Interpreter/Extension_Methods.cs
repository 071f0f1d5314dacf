/*
 * Adds dictionary lookups that either return the default value for a missing key or create, store
 * and return a new value for it.
 */
using System;
using System.Collections.Generic;

namespace MoonSharp.Interpreter
{
	internal static class Extension_Methods
	{
		public static TValue GetOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value;
			if (dictionary.TryGetValue(key, out value))
				return value;
			else
				return default(TValue);
		}
		public static TValue GetOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Func<TValue> creator)
		{
			TValue value;
			if (dictionary.TryGetValue(key, out value) == false)
			{
				// The creator runs only when the key is missing, so an existing entry is never
				// replaced.
				value = creator();
				dictionary.Add(key, value);
			}
			return value;
		}

	}
}
