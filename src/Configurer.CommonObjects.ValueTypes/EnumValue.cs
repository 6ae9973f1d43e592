using System.Collections.Generic;

namespace Configurer.CommonObjects.ValueTypes
{
    /// <summary>
    ///     An enumeration's value: the elements it may take and the one selected
    /// </summary>
    public class EnumValue
    {
        public EnumValue(List<Enum> elementPossibleValues, Enum selectedValue)
        {
            ElementPossibleValues = elementPossibleValues;
            SelectedValue = selectedValue;
        }

        public List<Enum> ElementPossibleValues { get; }

        public Enum SelectedValue { get; }

        /// <summary>
        /// Only the selected name shows, and the MD5 identity hash uses this text. A null selection
        /// throws.
        /// </summary>
        public override string ToString()
        {
            return SelectedValue.Name;
        }
    }
}
