/*
 * Holds the server's UI culture; it is settable by any caller and null until it is set.
 */
using System.Globalization;

namespace AOLUtils
{
    public static class L10nUtils
    {
        public static CultureInfo ServerUICulture { get; set; }
    }
}
