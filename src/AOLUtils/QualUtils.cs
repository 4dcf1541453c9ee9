using System;

namespace AOLUtils
{
    // Quality codes: 0 G good, 1 B bad, 2 S suspect, 3 C clamped, 4 F frozen, 5 U uncertain,
    // 6 I initial value (no value yet).
    public static class QualUtils
    {
        public enum ValQualValidEnum
        {
            Valid = 0
        }
        private static readonly string[] m_arrQualC = { "G", "B", "S", "C", "F", "U", "I" };
        private static readonly string[] m_arrQualStr = { "Good", "Bad", "Suspect", "Clamped", "Frozen", "Uncertain", "Initial value" };

        public static short GoodQual(short iQual)
        {
            if (iQual == (short)ValQualValidEnum.Valid || iQual == (short)TagValueQuality.tvqClamped)
            {
                return 1;
            }
            if (iQual == 2 && ClientAppContent.m_TreatSuspectedAsGood != 0)
            {
                return 1;
            }
            return 0;
        }

        // A code outside 0..6 is shown as bad.
        public static string QualInt2C(short iQual)
        {
            if (iQual < 0 || iQual >= m_arrQualC.Length)
            {
                return AOLConstants.StringQualB;
            }
            return m_arrQualC[iQual];
        }

        // An unknown text is bad.
        public static short QualC2Int(string sQual)
        {
            int i = Array.IndexOf(m_arrQualC, (sQual ?? "").Trim().ToUpperInvariant());
            return (short)(i < 0 ? 1 : i);
        }

        public static string GetQualStr(short iQual)
        {
            if (iQual < 0 || iQual >= m_arrQualStr.Length)
            {
                return m_arrQualStr[1];
            }
            return m_arrQualStr[iQual];
        }
    }
}
