namespace Configurer.CommonObjects.ValueTypes
{
    /// <summary>
    ///     One element of an enumeration: its name and its value in the device
    /// </summary>
    public class Enum
    {
        /// <summary>
        /// Shares its name with System.Enum, so callers that use both need an alias.
        /// </summary>
        public Enum(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public int Value { get; }
    }
}
