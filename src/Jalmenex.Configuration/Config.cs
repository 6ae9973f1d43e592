namespace Jalmenex.Configuration
{
    public static class Config
    {
        /// <summary>
        ///     Characters dropped from a string read from a device: the padding '\0' and an undecodable byte
        /// </summary>
        public static readonly char[] InvalidCharachters = { '\0', '\uFFFD' };
    }
}
