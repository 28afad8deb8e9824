using System;

namespace ALMELIX.Utilities.Models
{
    /// <summary>
    /// A value for a drop-down list, as XmlHelper.GetAttributesFromXml returns them.
    /// </summary>
    public class DropdownItem<T>
    {
        public DropdownItem(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
