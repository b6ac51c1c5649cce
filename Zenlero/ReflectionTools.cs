/*
 * Copies each property's name and current value into a new dictionary, using the component-model
 * descriptors so custom type descriptors are honoured; values are read once, giving a snapshot.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Zenlero
{
	public static class ReflectionTools
	{
		public static IDictionary<string, object> ConvertPropertiesToDictionary(object o)
		{
			IDictionary<string, object> propertyDictionary = new Dictionary<string, object>();

			foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(o))
			{
				// Add throws on a duplicate name, so the descriptor collection's names must be
				// unique.
				propertyDictionary.Add(propertyDescriptor.Name, propertyDescriptor.GetValue(o));
			}

			return propertyDictionary;
		}
	}
}
