/*
 * Loads the plant sections from the Sections table and reports their steady state. It also builds
 * the RtoWatch XML configuration and a dump of current values, and counts excluded tags. All
 * methods are static and share class state: the section dictionary, the tag lists, m_dicTIDTagCVTB
 * and the configuration text m_IniForRtoWatch, which SaveFileForRtoWatchToDisk builds through
 * GenCfgXMLForAW while it is still empty. Except in GetExcludedCount, errors are caught and turned
 * into a message with a stack trace and a "Routine=Class.Method" suffix. That message is logged to
 * the SSD log except in GetSectionSSDRpt, which only returns it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using AOLUtils;
using AOLLocalization.Properties;

namespace WelveNex
{
    public partial class DataSvrDLLAppContent : ClientAppContent
    {
        /// <summary>
        /// Returns "" on success, else the logged error text. The new dictionary is assigned only
        /// after every row is read, so any failure leaves m_dicSectionIDSection holding the former
        /// sections.
        /// </summary>
        public static string LoadSections(SqlConnection cn)
        {
            string sRet = "";
            System.Data.DataTable dtSections = null;
            SectionSS xSection;
            Dictionary<int, SectionSS> dicSections = new Dictionary<int, SectionSS>();
            try
            {
                // A reload replaces the sections whole (client calls may be reading them); their
                // per-cycle counts start again at zero.
                sRet = SQLDBUtils.GetCliRS(cn, "SELECT * FROM Sections ORDER BY SectionID", out dtSections);
                // GetCliRS reports failure as a non-empty string; the jump skips the rows and goes
                // to disposal and logging with that text, and dtSections may still be null there.
                if (sRet != "")
                    goto LError;
                foreach (System.Data.DataRow drSection in dtSections.Rows)
                {
                    xSection = new SectionSS();
                    xSection.SectionID = (int)drSection["SectionID"];
                    xSection.SectionName = drSection["SectionName"].ToString();
                    xSection.Excluded = (bool)drSection["Excluded"];
                    // Add throws on a repeated SectionID, and the casts throw on a null column;
                    // either ends in the catch with the former sections kept.
                    dicSections.Add(xSection.SectionID, xSection);
                }
                m_dicSectionIDSection = dicSections;
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
        // Reached both by the jump and by falling through, so the table is disposed on every path.
        LError:
            if (dtSections != null)
            {
                dtSections.Dispose();
            }
            if (sRet != "")
            {
                sRet += "\r\nRoutine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sRet, true);
            }
            return sRet;
        }
        /// <summary>
        /// Rebuilds m_IniForRtoWatch; an error is logged, not returned, and leaves the former text
        /// in place.
        /// </summary>
        public static void GenCfgXMLForAW()
        {
            string sRet = "";
            try
            {
                // One element per SSD or average tag; Type says which of the two it is, or both.
                System.Xml.Linq.XElement xRoot = new System.Xml.Linq.XElement("RtoWatchConfig",
                    new System.Xml.Linq.XAttribute("Project", ProjectName),
                    new System.Xml.Linq.XAttribute("ModelID", m_RTOModelID_ForRTOWatch));
                // Union keeps each TID once: SSD tags in list order, then average tags not already
                // seen, so a TID in both lists gives one element with Type "SSD,Average".
                foreach (string sTID in System.Linq.Enumerable.Union(m_lstSSDTagTID, m_lstAvgTagTID))
                {
                    // A TID absent from m_dicTIDTagCVTB throws here and ends the whole build in
                    // the catch.
                    TagCVTB xTag = m_dicTIDTagCVTB[sTID];
                    bool bSSD = m_lstSSDTagTID.Contains(sTID);
                    bool bAvg = m_lstAvgTagTID.Contains(sTID);
                    xRoot.Add(new System.Xml.Linq.XElement("Tag",
                        new System.Xml.Linq.XAttribute("TID", sTID),
                        new System.Xml.Linq.XAttribute("Name", xTag.Name),
                        new System.Xml.Linq.XAttribute("Type", bSSD && bAvg ? "SSD,Average" : (bSSD ? "SSD" : "Average")),
                        new System.Xml.Linq.XAttribute("SSTol", xTag.SSTolDouble),
                        new System.Xml.Linq.XAttribute("SSTrendTol", xTag.SSTrendTol),
                        new System.Xml.Linq.XAttribute("MinTol", xTag.MinTol)));
                }
                // Assigned only after every tag is added, so a failure partway never leaves a
                // partial configuration.
                m_IniForRtoWatch = xRoot.ToString();
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sRet != "")
            {
                sRet += "\r\nRoutine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sRet, true);
            }
        }
        /// <summary>
        /// Writes the configuration and a dump of each configured tag's current value and
        /// qualities; errors are logged, not returned.
        /// </summary>
        public static void SaveFileForRtoWatchToDisk()
        {
            string sRet = "";
            try
            {
                // If this build fails and the text stays empty, Parse below throws and the catch
                // logs it, so no files are written.
                if (m_IniForRtoWatch == "")
                {
                    GenCfgXMLForAW();
                }
                // The current value and qualities of each tag of the watch configuration.
                System.Xml.Linq.XElement xRoot = new System.Xml.Linq.XElement("RtoWatchDump",
                    new System.Xml.Linq.XAttribute("Time", AOLTime.AOLTimeStamp()));
                // Tags come from the configuration text, not the current lists, so the dump
                // matches the configuration last built even if the lists changed since.
                foreach (System.Xml.Linq.XElement xCfgTag in System.Xml.Linq.XElement.Parse(m_IniForRtoWatch).Elements("Tag"))
                {
                    TagCVTB xTag;
                    // A configured TID no longer in m_dicTIDTagCVTB is skipped rather than failing
                    // the dump.
                    if (m_dicTIDTagCVTB.TryGetValue((string)xCfgTag.Attribute("TID"), out xTag))
                    {
                        xRoot.Add(new System.Xml.Linq.XElement("Tag",
                            new System.Xml.Linq.XAttribute("TID", xTag.TID),
                            new System.Xml.Linq.XAttribute("Name", xTag.Name),
                            new System.Xml.Linq.XAttribute("Value", xTag.Value),
                            new System.Xml.Linq.XAttribute("Quality", xTag.ValQual),
                            new System.Xml.Linq.XAttribute("SSDQual", xTag.SSDQual),
                            new System.Xml.Linq.XAttribute("Average", xTag.Average),
                            new System.Xml.Linq.XAttribute("AvgQual", xTag.AvgQual)));
                    }
                }
                // Both files are overwritten in ProjectTopDir; if the first write throws, the
                // second is not attempted, though m_DmpForRtoWatch already holds the new dump.
                m_DmpForRtoWatch = xRoot.ToString();
                System.IO.File.WriteAllText(System.IO.Path.Combine(ProjectTopDir, "RtoWatchCfg.xml"), m_IniForRtoWatch);
                System.IO.File.WriteAllText(System.IO.Path.Combine(ProjectTopDir, "RtoWatchDmp.xml"), m_DmpForRtoWatch);
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sRet != "")
            {
                sRet += "\r\nRoutine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sRet, true);
            }
        }
        /// <summary>
        /// Counts, in each of the five tag lists, the tags whose Excluded flag is set; a tag in
        /// several lists counts in each. With no catch, a TID missing from m_dicTIDTagCVTB throws
        /// KeyNotFoundException to the caller.
        /// </summary>
        public static void GetExcludedCount(out int iNeh, out int iNeavg, out int iNehor, out int iNehtd, out int iNehsd)
        {
            iNeh = m_lstSSDTagTID.FindAll(s => m_dicTIDTagCVTB[s].Excluded).Count;
            iNeavg = m_lstAvgTagTID.FindAll(s => m_dicTIDTagCVTB[s].Excluded).Count;
            iNehor = m_lstHNonSSTagTID.FindAll(s => m_dicTIDTagCVTB[s].Excluded).Count;
            iNehtd = m_lstTNonSSTagTID.FindAll(s => m_dicTIDTagCVTB[s].Excluded).Count;
            iNehsd = m_lstSNonSSTagTID.FindAll(s => m_dicTIDTagCVTB[s].Excluded).Count;
        }
        /// <summary>
        /// The section table of the status report: one tab-separated row per section, in SectionID
        /// order, with its optimization and ramping steady state as CalcSectionSS judged them.
        /// </summary>
        public static string GetSectionSSDRpt(out string sRes)
        {
            string sRet = "";
            List<string> lstRes = new List<string>();
            List<int> lstSectionID;
            SectionSS xSection;
            // sRes stays "" unless the whole table is built; the return value carries any error.
            sRes = "";
            try
            {
                lstRes.Add(string.Join("\t", Resources.Name, Resources.OptimizationSS, Resources.RampingSS, Resources.Excluded));
                lstSectionID = new List<int>(m_dicSectionIDSection.Keys);
                lstSectionID.Sort();
                foreach (int iSectionID in lstSectionID)
                {
                    xSection = m_dicSectionIDSection[iSectionID];
                    lstRes.Add(string.Join("\t", xSection.SectionName,
                        xSection.OptSS ? Resources.Steady : Resources.NotSteady,
                        xSection.RampSS ? Resources.Steady : Resources.NotSteady,
                        xSection.Excluded ? Resources.Yes : Resources.No));
                }
                // Rows are joined with CRLF and have no trailing line break; with no sections the
                // result is the header row alone.
                sRes = string.Join("\r\n", lstRes);
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sRet != "")
            {
                sRet += "\r\nRoutine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            }
            return sRet;
        }
    }
}
