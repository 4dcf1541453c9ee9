/*
 * Turns a short code into its text from one of two fixed lists.
 */
namespace AOLUtils
{
    public static class AOLLists
    {
        private static readonly string[] m_arrSSType = { "Both", "Optm", "Ramp", "None" };
        private static readonly string[] m_arrSSMethod = { "Heuristic", "Statistical" };

        public static string I2S(AOLConstListEnum eList, short iValue)
        {
            // Any list but ssType reads the method texts; a code out of range, such as 4 for
            // ssType, gives a single space.
            string[] arrText = eList == AOLConstListEnum.ssType ? m_arrSSType : m_arrSSMethod;
            if (iValue < 0 || iValue >= arrText.Length)
            {
                return " ";
            }
            return arrText[iValue];
        }
    }
}
