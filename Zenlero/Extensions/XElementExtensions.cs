/*
 * Reads XML conveniently: inner XML as text, and attribute values as string, Guid or int, where a
 * missing attribute yields null, Guid.Empty or a default instead of an exception.
 */
using System;
using System.Text;
using System.Xml.Linq;

namespace Zenlero.Extensions
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Extension method that will return an element's inner XML (all its child nodes as text).
        /// </summary>
        public static string InnerXml(this XElement element)
        {
            StringBuilder inner = new StringBuilder();
            foreach (XNode node in element.Nodes())
            {
                // Each child node adds its own text: elements are serialized with indentation,
                // text is escaped, and comments are kept, so the output may differ in whitespace
                // from the source document.
                inner.Append(node.ToString());
            }
            return inner.ToString();
        }

        /// <summary>
        /// Extension method to return an attribute's value, handling the fact that the attribute 
        /// may not exist without raising a Null Pointer Exception
        /// </summary>
        public static string GetAttributeValue(this XElement element, XName attributeName)
        {
            // Attribute returns null when the attribute is missing, and NullSafeSelect turns that
            // into a null string.
            return element.Attribute(attributeName).NullSafeSelect(a => a.Value);
        }


        /// <summary>
        /// Extension method to return an attribute's value, handling the fact that the attribute 
        /// may not exist without raising a Null Pointer Exception.
        /// </summary>
		public static Guid GetAttributeValueAsGuid(this XElement element, XName attributeName)
        {
            Guid result;
            // A failed parse leaves Guid.Empty, so missing, empty and malformed values all give
            // Guid.Empty.
            Guid.TryParse(element.GetAttributeValue(attributeName), out result);
            return result;
        }

        /// <summary>
        /// Extension method to return an attribute's value as int, returning <paramref name="defaultValue"/>
        /// when the attribute does not exist or is not a valid number.
        /// </summary>
        public static int GetAttributeValueAsInt(this XElement element, XName attributeName, int defaultValue = 0)
        {
            int result;
            // A missing attribute passes null, which fails TryParse and yields defaultValue;
            // parsing follows the current culture.
            if (!Int32.TryParse(element.GetAttributeValue(attributeName), out result))
            {
                return defaultValue;
            }
            return result;
        }
    }
}
