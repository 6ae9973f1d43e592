namespace Jalmenex.Common.Tools.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        ///     Replaces every one of the characters with the replacement
        /// </summary>
        public static string ReplaceAll(this string text, char[] characters, string replacement)
        {
            // Replacements run in array order, so a replacement that contains a later character
            // gets replaced again.
            foreach (var character in characters)
            {
                text = text.Replace(character.ToString(), replacement);
            }
            return text;
        }
    }
}
