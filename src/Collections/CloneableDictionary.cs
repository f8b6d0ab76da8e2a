/*
 * Copies a dictionary so that each value is a separate Clone of the original, while the keys are
 * added as they are.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Seal.Collections
{
	public class CloneableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
		where TValue : ICloneable
	{
		public IDictionary<TKey, TValue> Clone()
		{
			var clone = new CloneableDictionary<TKey, TValue>();
			foreach (KeyValuePair<TKey, TValue> entry in this)
			{
				clone.Add(entry.Key, (TValue)entry.Value.Clone());
			}
			return clone;
		}
	}
}
