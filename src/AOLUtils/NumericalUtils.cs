/*
 * Defines the missing-value sentinel and an exact equality test against it.
 */
namespace AOLUtils
{
    public static class NumericalUtils
    {
        // The "missing value" sentinel.
        public const float RMiss = 1e+35f;

        public static bool EqualsToRMiss(float fValue)
        {
            return fValue == RMiss;
        }
    }
}
