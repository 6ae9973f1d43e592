/*
 * Hashes a sequence of objects by joining their invariant-culture text with newlines and taking
 * the MD5 of the UTF-8 bytes, as uppercase hex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Jalmenex.CommonConfiguration.Extensions
{
    public static class ObjectCollectionExtensions
    {
        /// <summary>
        ///     MD5 of the items' invariant text, as hex
        /// </summary>
        public static string CalculateObjectCollectionHashMd5(this IEnumerable<object> items)
        {
            // Invariant culture keeps text such as 12.34 the same on every machine. A null item
            // becomes an empty line, so null and "" hash alike.
            var text = string.Join("\n", items.Select(item => Convert.ToString(item, CultureInfo.InvariantCulture)));
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
