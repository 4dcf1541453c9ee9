/*
 * Holds message-level constants; Verbose has the value 3.
 */
namespace AOLUtils
{
    public static class Enums
    {
        public static class MessageLevel
        {
            public const short Verbose = 3;
        }
    }
}
