/*
 * Per-cycle steady-state helpers over the shared static tag tables. They reset trend and
 * non-steady-state bookkeeping, judge each section against the bad-tag limit, compute formula tags
 * from other tags' values and size a data window in collection periods. ReInitSections zeroes the
 * bad counts and CalcSectionSS reads them, so the counting has to happen between these two calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AOLUtils
{
    // One tag section: filled by LoadSections, counted by CalcSSDev, judged by CalcSectionSS.
    public class SectionSS
    {
        public int SectionID;
        public string SectionName;
        public bool Excluded;
        public int NBadOpt;
        public int NBadRpt;
        public bool OptSS;
        public bool RampSS;
    }

    public partial class AppContentBase
    {
        public static Dictionary<int, SectionSS> m_dicSectionIDSection = new Dictionary<int, SectionSS>();
        private static readonly DataTable m_dtFormula = new DataTable();
        private static readonly Regex m_rxFormulaTag = new Regex(@"\[([^\]]+)\]");

        public static void ReinitializeTrendIDAndCount()
        {
            m_CurrentTrendID = -1;
            m_CurrentTrendCount = 0;
        }
        public static void ClearNonSsCols()
        {
            m_lstHNonSSTagTID.Clear();
            m_lstTNonSSTagTID.Clear();
            m_lstSNonSSTagTID.Clear();
            m_MaximumVariation = 0;
            m_MaximumDeviation = 0;
        }
        public static void ReInitSections()
        {
            foreach (SectionSS xSection in m_dicSectionIDSection.Values)
            {
                xSection.NBadOpt = 0;
                xSection.NBadRpt = 0;
            }
        }
        public static void CalcSectionSS()
        {
            foreach (SectionSS xSection in m_dicSectionIDSection.Values)
            {
                // Both flags use the same limit but are judged separately: with m_SSMaxBadTags 2,
                // counts of 0 to 2 give true and 3 gives false.
                xSection.OptSS = xSection.NBadOpt <= m_SSMaxBadTags;
                xSection.RampSS = xSection.NBadRpt <= m_SSMaxBadTags;
            }
        }
        // Each [TagName] in a formula is replaced by that tag's value; sArg is not used.
        public static void EvaluateAllFormula(string sArg, string sLogFile)
        {
            TagCVTB xTag;
            string sExpr;
            foreach (string sTID in m_lstFormulaTID)
            {
                xTag = m_dicTIDTagCVTB[sTID];
                try
                {
                    // A name is trimmed and looked up ignoring case; an unknown name throws, so
                    // the whole formula fails instead of running with a missing value.
                    sExpr = m_rxFormulaTag.Replace((string)m_dicTIDFormulaTag[sTID], delegate (Match m)
                    {
                        string sRefTID;
                        if (!m_dicTagNameUTID.TryGetValue(m.Groups[1].Value.Trim().ToUpper(), out sRefTID))
                        {
                            throw new Exception("Tag " + m.Groups[1].Value + " does not exist.");
                        }
                        // The value is written round-trip in invariant culture and put in
                        // parentheses, so 10-[A] with A = -2 becomes 10-(-2).
                        return "(" + ((double)m_dicTIDTagCVTB[sRefTID].Value).ToString("R", CultureInfo.InvariantCulture) + ")";
                    });
                    // A NaN or infinite result is handled like any other failure.
                    float fValue = Convert.ToSingle(m_dtFormula.Compute(sExpr, ""), CultureInfo.InvariantCulture);
                    if (float.IsNaN(fValue) || float.IsInfinity(fValue))
                    {
                        throw new Exception("The result is not a number.");
                    }
                    xTag.Value = fValue;
                    xTag.ValQual = (short)DataQuality.Good;
                }
                catch (Exception ex)
                {
                    // On failure the tag keeps its previous value, its quality becomes 1 and the
                    // formula is logged; the remaining formulas still run.
                    xTag.ValQual = 1;
                    MessageUtils.LogMessageToSSDLog(sLogFile, "Formula of tag " + xTag.Name + " (" + m_dicTIDFormulaTag[sTID] + ") failed: " + ex.Message);
                }
            }
        }
        public static int GetWinLen(int iMinutes)
        {
            // The relative margin absorbs the float error of a fractional frequency (10 / 0.1f is 99.99999...).
            int iWinLen = (int)Math.Floor(iMinutes / (double)m_SSColFreq * (1 + 1e-6));
            // 30 minutes at a frequency of 2 gives 15; the result is capped at m_NumDataPoints and
            // is never below 1, even for 0 minutes.
            return Math.Max(Math.Min(iWinLen, m_NumDataPoints), 1);
        }
    }
}
