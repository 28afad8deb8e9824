/*
 * Converts between DataSet objects and XML strings, pulls values and elements out of XML strings
 * with LINQ to XML, and builds small XML fragments by string formatting. Query results are wrapped
 * as strings, DropdownItem<string> or NodeWrapper objects. The builders pass text and attribute
 * values, but not element names, through EscapeXmlChars. GetXmlSubsection works on raw text
 * without parsing.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Models;

namespace ALMELIX.Utilities.Data
{
    public static class XmlHelper
    {
        public static string ConvertDataSetToXml(DataSet data)
        {
            string xmlStr = "";
            using(StringWriter sw = new StringWriter())
            {
                // WriteXml without a mode writes data only, no schema, so ConvertXmlToDataSet has
                // to infer one and the columns come back as strings.
                data.WriteXml(sw);
                xmlStr = sw.ToString();
            }
            return xmlStr;
        }

        public static DataSet ConvertXmlToDataSet(string xml)
        {
            DataSet ds = new DataSet();
            // Read as text, so every character comes through and an encoding declaration is ignored.
            using(StringReader stream = new StringReader(xml))
            using(XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true }))
            {
                // A DOCTYPE makes the reader throw, and IgnoreWhitespace drops whitespace-only
                // text nodes before ReadXml infers tables and columns.
                ds.ReadXml(reader);
            }
            return ds;
        }

        /// <summary>
        /// Takes a passed in parameter and returns it as a string wrapped in its variable name.
        /// Useful for creating really quick XML chunks to be used in passing information around.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="variable"></param>
        /// <returns></returns>
        public static string XmlTagWrap<T>(Expression<Func<T>> variable)
        {
            // Only works for a member access such as () => someField; any other expression makes
            // the cast throw.
            return string.Format("<{0}>{1}</{0}>", ((MemberExpression)variable.Body).Member.Name, EscapeXmlChars(Convert.ToString(variable.Compile()())));
        }

        public static string GetSingleValueFromXml(string fileData, string nodeName)
        {
            using(StringReader sr = new StringReader(fileData))
            {
                XDocument xmlDoc = XDocument.Load(sr);
                // The string name has no namespace, so elements in a default namespace do not
                // match; Value joins the text of all nested descendants, and the first match in
                // document order wins.
                IEnumerable<string> values = xmlDoc.Descendants(nodeName)
                                                   .Select(node => node.Value);

                return values.Any() ? values.First() : String.Empty;
            }
        }

        public static IEnumerable GetAttributesFromXml(string fileData, string nodeName, string attributeName)
        {
            XDocument xmlDoc = XDocument.Parse(fileData);
            // The document is parsed now but the Select is deferred; a matching element without
            // the attribute throws NullReferenceException only when the result is enumerated.
            IEnumerable<DropdownItem<string>> attributes = xmlDoc.Descendants(nodeName)
                                                                 .Select(node => new DropdownItem<string>(node.Attribute(attributeName).Value));

            return attributes;
        }

        public static IEnumerable GetNodesFromXml(string fileData, string nodeName)
        {
            XDocument xmlDoc = XDocument.Parse(fileData);
            IEnumerable<NodeWrapper> nodes = xmlDoc.Descendants(nodeName)
                                                   .Select(node => new NodeWrapper
                                                   {
                                                       Name = node.Name.LocalName,
                                                       Value = node.Value,
                                                       Attributes = node.Attributes().ToList(),
                                                   });
            return nodes;
        }

        public static IEnumerable GetDescendantsFromXml(string fileData, string nodeName)
        {
            XDocument xmlDoc = XDocument.Parse(fileData);
            // Element looks only at direct children of the root and returns null when none
            // matches, which throws immediately; Descendants then returns every level below that
            // element, not just its children.
            IEnumerable<NodeWrapper> nodes = xmlDoc.Root.Element(nodeName).Descendants()
                                                   .Select(node => new NodeWrapper
                                                   {
                                                       Name = node.Name.LocalName,
                                                       Value = node.Value,
                                                       Attributes = node.Attributes().ToList(),
                                                   });
            return nodes;
        }

        /// <summary>
        /// This function is given an open and close XML tag ie: <tag></tag> and will 
        /// return the XML INSIDE the open and closed tag ie: if you pass <tag>xml</tag>
        /// you will get "xml" returned
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public static string GetXmlSubsection(string xmlData, string nodeName)
        {
            if(xmlData.Contains("<" + nodeName + ">") && xmlData.Contains("</" + nodeName + ">"))
            {
                // Skips the opening tag: for "<a>x</a>" with nodeName "a" the start is 0 + 1 + 2 =
                // 3 and the length 4 - 3 = 1, giving "x". Only attribute-free tags are found, the
                // first occurrence of each is used, and a closing tag before the opening one makes
                // Substring throw.
                int startIndex = xmlData.IndexOf("<" + nodeName + ">") + nodeName.Length + 2;
                int length = xmlData.IndexOf("</" + nodeName + ">") - startIndex;
                return xmlData.Substring(startIndex, length);
            }
            else
                return String.Empty;
        }

        public static string GenerateXml(string root, params NodeWrapper[] children)
        {
            StringBuilder xml = new StringBuilder();
            xml.AppendFormat("<{0}>", root);

            foreach(NodeWrapper child in children)
            {
                xml.AppendFormat("\r\n\t<{0}", child.Name);

                if(child.Attributes != null)
                {
                    foreach(XAttribute attribute in child.Attributes)
                        xml.AppendFormat(" {0}=\"{1}\"", attribute.Name.LocalName, EscapeXmlChars(attribute.Value));
                }

                // A null Value becomes "" through Convert.ToString. For root "r" and one child
                // named "n" with value 5, the result is "<r>\r\n\t<n>5</n>\r\n</r>".
                xml.AppendFormat(">{1}</{0}>", child.Name, EscapeXmlChars(Convert.ToString(child.Value)));
            }

            xml.AppendFormat("\r\n</{0}>", root);

            return xml.ToString();
        }

        public static string EscapeXmlChars(string xml)
        {
            if(String.IsNullOrEmpty(xml)) return xml;

            // The ampersand is replaced first so the entities added by the later replacements are
            // not escaped again: "<" becomes "&lt;", not "&amp;lt;".
            return xml.Replace("&", "&amp;")
                      .Replace("\"", "&quot;")
                      .Replace("'", "&apos;")
                      .Replace("<", "&lt;")
                      .Replace(">", "&gt;");
        }
    }
}
