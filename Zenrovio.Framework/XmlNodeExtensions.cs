/*
 * Extension methods that read the text of an XmlNode, or of the node an XPath expression selects
 * from it, and turn it into a typed value through a caller-supplied converter or Enum.Parse.
 * Overloads without a default pass default(T) to the overloads that take one. The child-text
 * methods select a node and hand it to the matching inner-text method, and return the default when
 * nothing is selected.
 */
namespace Zenrovio.Framework
{
    using System.Xml;    
    using System;

    public static class XmlNodeExtensions
    {
        /// <summary>
        /// Returns default(T) when the XPath matches nothing or the text is empty.
        /// </summary>
        public static T ConvertChildText<T>(this XmlNode node, string xpath, Func<string, T> convert)
        {
            return ConvertChildText(node, xpath, convert, default(T));
        }

        public static T ConvertChildText<T>(this XmlNode node, string xpath, Func<string, T> convert, T defaultValue)
        {
            // SelectSingleNode returns only the first match in document order, so later matches
            // are ignored.
            var target = node.SelectSingleNode(xpath);

            if (target != null)
            {
                return ConvertInnerText(target, convert, defaultValue);
            }

            return defaultValue;
        }


        /// <summary>
        /// For an enum T, default(T) is its zero value, which need not be a named member.
        /// </summary>
        public static T ConvertChildTextToEnum<T>(this XmlNode node, string xpath)
        {
            return ConvertChildTextToEnum<T>(node, xpath, default(T));
        }

        /// <summary>
        /// The name parameter is used as an XPath expression, just like xpath in the other
        /// overloads.
        /// </summary>
        public static T ConvertChildTextToEnum<T>(this XmlNode node, string name, T defaultValue)
        {
            var target = node.SelectSingleNode(name);

            if (target != null)
            {
                return ConvertInnerTextToEnum(target, defaultValue);
            }

            return defaultValue;
        }


        public static T ConvertInnerText<T>(this XmlNode node, Func<string, T> convert)
        {
            return ConvertInnerText(node, convert, default(T));
        }

        public static T ConvertInnerText<T>(this XmlNode node, Func<string, T> convert, T defaultValue)
        {
            // Whitespace-only text is still passed to the converter. Conversion errors propagate
            // to the caller.
            if (!string.IsNullOrEmpty(node.InnerText))
            {
                // InnerText joins the text of all descendant nodes, so an element with child
                // elements passes their combined text.
                return convert.Invoke(node.InnerText);
            }

            return defaultValue;
        }


        public static T ConvertInnerTextToEnum<T>(this XmlNode node)
        {
            return ConvertInnerTextToEnum(node, default(T));
        }

        public static T ConvertInnerTextToEnum<T>(this XmlNode node, T defaultValue)
        {
            // Empty text returns defaultValue before it reaches Enum.Parse, which throws on an
            // empty string.
            if (!string.IsNullOrEmpty(node.InnerText))
            {
                // Parsing is case-sensitive. An unknown name throws ArgumentException, and a
                // non-enum T throws as well.
                return (T)Enum.Parse(typeof(T), node.InnerText);
            }

            return defaultValue;
        }

    }
}
