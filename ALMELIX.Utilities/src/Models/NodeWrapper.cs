using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ALMELIX.Utilities.Models
{
    /// <summary>
    /// One XML element as XmlHelper reads and writes it: its local name, its value and its
    /// attributes.
    /// </summary>
    public class NodeWrapper
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public List<XAttribute> Attributes { get; set; }
    }
}
