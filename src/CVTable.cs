/*
 * Keeps the tag current value table (CVTB) in the shared AppContentBase collections and moves its
 * contents in and out. LoadTags and LoadVars build the tag and variable tables from the
 * configuration database. Each builds new collections aside and installs them only after a full,
 * checked read. LoadVars checks its links against the TagInSsd table that LoadTags installs, so
 * LoadTags must run first. The other routines read or write values in place: from TagVals or
 * arrays, into a dump file, as semicolon lists, or into ProcessValues. Every routine returns "" on
 * success, or a message ending with the routine's name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using AOLUtils;

namespace WelveNex
{
    public static class CVTable
    {
        /// <summary>
        /// Reports which TIDs of a semicolon-separated list are not in the CVTB and changes
        /// nothing. For example, "1;2;;7" with 7 unknown gives the DoesNotContainTagName message
        /// listing "7". The empty piece is dropped, and a list where every TID is present gives "".
        /// </summary>
        public static string SynCVTBandEngTags(string sTIDs)
        {
            string sMsg = "";
            List<string> lstMissingTID = new List<string>();
            try
            {
                // Null is read as an empty list. RemoveEmptyEntries drops empty pieces, but a
                // piece made only of spaces survives and is checked after trimming.
                foreach (string sTID in (sTIDs ?? "").Split(new string[] { AOLConstants.StringSemicolon }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID.Trim()))
                    {
                        lstMissingTID.Add(sTID.Trim());
                    }
                }
                if (lstMissingTID.Count > 0)
                {
                    sMsg = string.Format(AOLLocalization.Properties.Resources.DoesNotContainTagName, "CVTB", string.Join(AOLConstants.StringSemicolon, lstMissingTID));
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
        // Restores the value, text value and quality of each loaded tag from the TagVals rows that
        // RunInfoDBInSSD.TagValToTable saved.
        public static string TagValFromProcValTable()
        {
            string sMsg = "";
            DataTable rsTagVals = null;
            short iErrCode;
            TagCVTB xTag;
            try
            {
                // The query's outcome is judged by the returned message alone; iErrCode is not
                // looked at here.
                sMsg = RunInfoDBInSSD.GetRsFromRunInfoDB("SELECT TID, [Value], CharVal, Quality FROM TagVals", ref rsTagVals, out iErrCode);
                if (sMsg != "")
                {
                    goto L0;
                }
                foreach (DataRow drTagVal in rsTagVals.Rows)
                {
                    // TagVals rows whose TID is no longer in the CVTB are skipped silently. The
                    // TID column must hold an int, or the cast throws and ends the whole restore
                    // through the catch.
                    if (!AppContentBase.m_dicTIDTagCVTB.TryGetValue(((int)drTagVal["TID"]).ToString(), out xTag))
                    {
                        continue;
                    }
                    // String tags take only CharVal, with NULL becoming "". Numeric tags take
                    // Value only when it is not NULL, otherwise keeping their current number. The
                    // column is read as a double and narrowed to float.
                    if (xTag.ValueDataType == (short)TagDataType.String)
                    {
                        xTag.CharVal = drTagVal["CharVal"] as string ?? "";
                    }
                    else if (drTagVal["Value"] != DBNull.Value)
                    {
                        xTag.Value = (float)(double)drTagVal["Value"];
                    }
                    // Quality is restored in every case, even when a NULL Value left the old
                    // number in place. A NULL Quality is passed on as "".
                    xTag.ValQual = QualUtils.QualC2Int(drTagVal["Quality"] as string ?? "");
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        // Reached on a failed query as well, so the table is disposed and the routine name
        // appended on every path.
        L0:
            if (rsTagVals != null)
            {
                rsTagVals.Dispose();
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
        /// <summary>
        /// Builds Name;value lines for the CVTB tags that pass both filters, in CVTB order, under a
        /// Culture= header. An export adds each tag's quality as text, includes tags still at their
        /// initial value, and returns the text in sFileContent without writing a file. Otherwise
        /// the text goes to TagValsDump.txt and comes back in sFileContent only when the write
        /// succeeded and bDisplayResults is set.
        /// </summary>
        public static string DumpTagValsToFile(string sPw, string sNameFilter, short iTagTypeFilter, bool bUseAvgVal, bool bDisplayResults, bool bForProjectExport, out string sFileContent)
        {
            string sMsg = "";
            string sVal;
            string sSep = AOLConstants.StringSemicolon;
            StringBuilder sbContent = new StringBuilder();
            System.Text.RegularExpressions.Regex rxName = null;
            CultureInfo xCulture = CultureInfo.CurrentCulture;
            TagCVTB xTagCVTB;

            sFileContent = "";
            try
            {
                // A wrong server password returns InvalidPassword before any tag is read, and
                // sFileContent stays "".
                if (sPw != DataSvrDLLAppContent.m_PwOnServer)
                {
                    sMsg = AOLLocalization.Properties.Resources.InvalidPassword;
                    goto L0;
                }
                // "*" and "?" are wildcards; an empty filter or "*" takes every tag.
                if (!string.IsNullOrEmpty(sNameFilter) && sNameFilter != "*")
                {
                    // Escape turns * and ? into \* and \?, and these are then widened. For
                    // example, "FI*1?" becomes ^FI.*1.$, which matches "fi201x" (case is ignored)
                    // but not "FI201XY". Every other regex character stays literal.
                    rxName = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(sNameFilter).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                                                                      System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                // The first line names the culture of the numbers (read back by StringUtils.ExtractContentAndCulture).
                sbContent.Append("Culture=" + xCulture.Name + "\r\n");
                foreach (string sTID in AppContentBase.m_lstTagCVTBTID)
                {
                    xTagCVTB = AppContentBase.m_dicTIDTagCVTB[sTID];
                    // iTagTypeFilter 0 takes every type; any other value must equal TagType
                    // exactly.
                    if ((rxName != null && !rxName.IsMatch(xTagCVTB.Name)) || (iTagTypeFilter != 0 && xTagCVTB.TagType != iTagTypeFilter))
                    {
                        continue;
                    }
                    // A dump is for restoring values, so a tag still at its initial value has nothing to give.
                    if (!bForProjectExport && !xTagCVTB.IsValueSet)
                    {
                        continue;
                    }
                    if (xTagCVTB.ValueDataType == (short)TagDataType.String)
                    {
                        sVal = xTagCVTB.CharVal;
                    }
                    else
                    {
                        // The "R" format gives enough digits for the float to parse back to the
                        // same value, using the current culture's decimal separator named in the
                        // header. bUseAvgVal switches numeric tags to Average; string tags always
                        // give CharVal.
                        sVal = (bUseAvgVal ? xTagCVTB.Average : xTagCVTB.Value).ToString("R", xCulture);
                    }
                    sbContent.Append(xTagCVTB.Name + sSep + sVal);
                    if (bForProjectExport)
                    {
                        sbContent.Append(sSep + QualUtils.QualInt2C(xTagCVTB.ValQual));
                    }
                    sbContent.Append("\r\n");
                }
                if (bForProjectExport)
                {
                    sFileContent = sbContent.ToString();
                    goto L0;
                }
                // The dump goes to TagValsDump.txt in the project folder: LoadTagValsFromFile(sPw, "TagValsDump.txt") reads it back.
                sMsg = FileFolderUtils.PutFileContent(Path.Combine(AppContentBase.ProjectTopDir, "TagValsDump.txt"), sbContent.ToString());
                if (sMsg == "" && bDisplayResults)
                {
                    sFileContent = sbContent.ToString();
                }
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        L0:
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
        /// <summary>
        /// Sets tag values from paired arrays: arrS0[i] names the tag and arrS1[i] is its value as
        /// text, so arrS1 needs an entry for each entry of arrS0. An unknown tag or an unparsable
        /// value is listed and skipped while the rest go on. The list, one problem per line, is the
        /// result.
        /// </summary>
        public static string LoadTagValsFromArray(string sPw, string[] arrS0, string[] arrS1, string sCulture)
        {
            string sMsg = "";
            string sTID;
            List<string> lstProblem = new List<string>();
            CultureInfo xCulture;
            TagCVTB xTagCVTB;

            try
            {
                if (sPw != DataSvrDLLAppContent.m_PwOnServer)
                {
                    sMsg = AOLLocalization.Properties.Resources.InvalidPassword;
                    goto L0;
                }
                // A null or empty name means the invariant culture. GetCultureInfo throws for an
                // unknown name, which ends the call through the outer catch before any tag is
                // touched.
                xCulture = string.IsNullOrEmpty(sCulture) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(sCulture);
                for (int i = 0; i < arrS0.Length; i++)
                {
                    // An entry is a TID or a tag name.
                    sTID = arrS0[i].Trim();
                    // A TID is tried first. Otherwise the upper-cased text is looked up as a name,
                    // and TryGetValue replaces sTID with the matching TID; for example "fi101" →
                    // "FI101" → its TID. The problem message quotes the entry untrimmed, as given.
                    if (!AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID) && !AppContentBase.m_dicTagNameUTID.TryGetValue(sTID.ToUpperInvariant(), out sTID))
                    {
                        lstProblem.Add(string.Format(AOLLocalization.Properties.Resources.DoesNotContainTagName, "CVTB", arrS0[i]));
                        continue;
                    }
                    xTagCVTB = AppContentBase.m_dicTIDTagCVTB[sTID];
                    try
                    {
                        if (xTagCVTB.ValueDataType == (short)TagDataType.String)
                        {
                            xTagCVTB.CharVal = arrS1[i];
                        }
                        else
                        {
                            // NumberStyles.Float allows a sign, a decimal point, an exponent and
                            // surrounding spaces, but no group separators. So "1,234.5" fails in
                            // the invariant culture and is reported.
                            xTagCVTB.Value = float.Parse(arrS1[i], NumberStyles.Float, xCulture);
                        }
                        // Good quality is set only after the value was stored, so a failed parse
                        // leaves both value and quality as they were.
                        xTagCVTB.ValQual = (short)DataQuality.Good;
                    }
                    catch (Exception ex)
                    {
                        lstProblem.Add(arrS0[i] + AOLConstants.StringSemicolon + arrS1[i] + ": " + ex.Message);
                    }
                }
                // No problems join to "", which is the success result.
                sMsg = string.Join("\r\n", lstProblem);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        L0:
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
        /// <summary>
        /// Returns every CVTB tag's runtime state as nine parallel semicolon-separated strings;
        /// entry k of each belongs to the k-th TID in sTIDs. For example, tags 3 and 8 with values
        /// 1.5 and 0 give "3;8" and "1.5;0". When bLocked is true every string stays "" and the
        /// result is also "", so callers must check bLocked first.
        /// </summary>
        public static string GetAllRTInfo(out string sTIDs, out string sTagVals, out string sQualities, out string sAvgVals, out string sAvgQuals, out string sSSDevs, out string sSSIndicators, out string sSSQuals, out string sCharVals, out bool bLocked)
        {
            string sMsg = "";
            string sSep = AOLConstants.StringSemicolon;
            CultureInfo xInv = CultureInfo.InvariantCulture;
            TagCVTB xTagCVTB;
            string[] arrItem;
            // Nine lists, one per output, filled in the order of arrItem below; the two orders and
            // the joins that follow must stay in step.
            List<string>[] arrLst = new List<string>[9];

            sTIDs = sTagVals = sQualities = sAvgVals = sAvgQuals = sSSDevs = sSSIndicators = sSSQuals = sCharVals = "";
            bLocked = false;
            try
            {
                // While the configuration is being reloaded the CVTB is being rebuilt: report it busy.
                bLocked = DataSvrDLLAppContent.m_ResolvingSSD;
                if (bLocked)
                {
                    goto L0;
                }
                for (int i = 0; i < arrLst.Length; i++)
                {
                    arrLst[i] = new List<string>();
                }
                // One semicolon-separated list per item, in CVTB order; numbers in the invariant culture.
                foreach (string sTID in AppContentBase.m_lstTagCVTBTID)
                {
                    xTagCVTB = AppContentBase.m_dicTIDTagCVTB[sTID];
                    // Floats use "R" and qualities plain integers, all in the invariant culture.
                    // SSDQual and CharVal are added as stored.
                    arrItem = new string[] { sTID, xTagCVTB.Value.ToString("R", xInv), xTagCVTB.ValQual.ToString(xInv), xTagCVTB.Average.ToString("R", xInv),
                                             xTagCVTB.AvgQual.ToString(xInv), xTagCVTB.SSDev.ToString("R", xInv), xTagCVTB.SsdIndicator.ToString("R", xInv),
                                             xTagCVTB.SSDQual, xTagCVTB.CharVal };
                    for (int i = 0; i < arrLst.Length; i++)
                    {
                        arrLst[i].Add(arrItem[i]);
                    }
                }
                sTIDs = string.Join(sSep, arrLst[0]);
                sTagVals = string.Join(sSep, arrLst[1]);
                sQualities = string.Join(sSep, arrLst[2]);
                sAvgVals = string.Join(sSep, arrLst[3]);
                sAvgQuals = string.Join(sSep, arrLst[4]);
                sSSDevs = string.Join(sSep, arrLst[5]);
                sSSIndicators = string.Join(sSep, arrLst[6]);
                sSSQuals = string.Join(sSep, arrLst[7]);
                sCharVals = string.Join(sSep, arrLst[8]);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        L0:
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
        // Reads the Tags table into the tag tables. A tag loaded before keeps its TagCVTB (value,
        // qualities and trend survive a reload); tags no longer configured are dropped. Nothing
        // changes unless the whole table has been read.
        public static string LoadTags(SqlConnection cn)
        {
            string sMsg = "";
            DataTable rsTags = null;
            Dictionary<string, TagInSsd> dicTIDTagInSsd = new Dictionary<string, TagInSsd>();
            List<string> lstTIDOfTagInSsd = new List<string>();
            Dictionary<string, TagCVTB> dicTIDTagCVTB = new Dictionary<string, TagCVTB>();
            List<string> lstTagCVTBTID = new List<string>();
            // Lookups ignore case, and the keys are also stored upper-cased below, matching the
            // upper-cased lookup in LoadTagValsFromArray.
            Dictionary<string, string> dicTagNameUTID = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> lstSSDTagTID = new List<string>();
            List<string> lstAvgTagTID = new List<string>();
            Dictionary<string, object> dicTIDFormulaTag = new Dictionary<string, object>();
            List<string> lstFormulaTID = new List<string>();
            List<string> lstTypes = new List<string>();
            List<string> lstNames = new List<string>();
            try
            {
                // ORDER BY TID fixes the CVTB order that the TID, name and type lists, the dumps
                // and GetAllRTInfo follow.
                sMsg = SQLDBUtils.GetCliRS(cn, "SELECT * FROM Tags ORDER BY TID", out rsTags);
                if (sMsg != "")
                {
                    goto L0;
                }
                // The configuration members of a tag's TagCVTB; its runtime state is left as it is.
                Action<DataRow, TagInSsd, TagCVTB> FillTagCVTB = (dr, xIn, xCV) =>
                {
                    // Some members come from the TagInSsd just built, others straight from the
                    // row. The casts need the exact column types, and a NULL in any of those
                    // columns throws. A throw in the first pass leaves the shared collections
                    // untouched.
                    xCV.TID = xIn.TID;
                    xCV.Name = xIn.Name;
                    xCV.Description = xIn.Description;
                    xCV.DataSource = xIn.DataSource;
                    xCV.TagType = (short)dr["TagType"];
                    xCV.ValueDataType = xIn.ValueDataType;
                    xCV.SSTimeSpan = xIn.SSTimeSpan;
                    xCV.AveragePeriod = xIn.AveragePeriod;
                    xCV.SSMethod = (short)dr["SSMethod"];
                    xCV.SSType = (short)dr["SSType"];
                    xCV.SSTrendTol = (double)dr["SSTrendTol"];
                    xCV.SSTolDouble = (double)dr["SSTol"];
                    xCV.MinTol = (double)dr["MinTol"];
                    xCV.HeavyFilter = (double)dr["HeavyFilter"];
                    xCV.LightFilter = (double)dr["LightFilter"];
                    xCV.UpperLimit = xIn.UpperLimit;
                    xCV.LowerLimit = xIn.LowLimit;
                    xCV.UpperLimitClampFlag = xIn.ULimitClampFlag;
                    xCV.LowerLimitClampFlag = xIn.LLimitClampFlag;
                    xCV.BadFlagFrozenVal = (short)dr["BadFlagFrozenVal"];
                    xCV.TreatedAsDCSTag = (bool)dr["TreatedAsDCSTag"];
                    xCV.ShouldHaveAverage = (bool)dr["ShouldHaveAverage"];
                    xCV.ReadyToBackup = xIn.ReadyToBackup;
                    xCV.UseDSForOnline = xIn.UseDSForOnline;
                    xCV.TrendOn = xIn.TrendOn;
                    xCV.SectionID = (int)dr["SectionID"];
                    SectionSS xSection;
                    // A tag whose SectionID matches no section is not excluded.
                    xCV.Excluded = AppContentBase.m_dicSectionIDSection.TryGetValue(xCV.SectionID, out xSection) && xSection.Excluded;
                    xCV.SSOutTID = xIn.SSOutTID.ToString();
                    xCV.AvgOutTID = xIn.AvgOutTID.ToString();
                };
                foreach (DataRow drTag in rsTags.Rows)
                {
                    TagInSsd xTagInSsd = new TagInSsd();
                    xTagInSsd.TID = (int)drTag["TID"];
                    xTagInSsd.Name = (string)drTag["TagName"];
                    xTagInSsd.Description = drTag["Description"] as string ?? "";
                    xTagInSsd.AveragePeriod = (short)drTag["AveragePeriod"];
                    xTagInSsd.SSTimeSpan = (int)drTag["SSTimeSpan"];
                    xTagInSsd.TrendOn = (bool)drTag["TrendOn"];
                    xTagInSsd.CIMIODevice = drTag["CIMIODevice"] as string ?? "";
                    xTagInSsd.CIMIOSource = drTag["CIMIOSource"] as string ?? "";
                    xTagInSsd.CIMIOUnit = drTag["CIMIOUnit"] as string ?? "";
                    xTagInSsd.CIMIOFormat = drTag["CIMIOFormat"] as string ?? "";
                    xTagInSsd.DataSource = drTag["DataSource"] as string ?? "";
                    xTagInSsd.UseDSForOnline = (bool)drTag["UseDSForOnline"];
                    xTagInSsd.TestValueStatus = (short)drTag["TestValueStatus"];
                    xTagInSsd.TestValue = (double)drTag["TestValue"];
                    xTagInSsd.TestValueChar = drTag["TestValueChar"] as string ?? "";
                    xTagInSsd.SSOutTID = (int)drTag["SSOutTID"];
                    xTagInSsd.AvgOutTID = (int)drTag["AvgOutTID"];
                    xTagInSsd.ReadyToBackup = (bool)drTag["ReadyToBackup"];
                    xTagInSsd.ValueDataType = (short)drTag["ValueDataType"];
                    xTagInSsd.LowLimit = (double)drTag["LowLimit"];
                    xTagInSsd.UpperLimit = (double)drTag["UpperLimit"];
                    xTagInSsd.LLimitClampFlag = (short)drTag["LLimitClampFlag"];
                    xTagInSsd.ULimitClampFlag = (short)drTag["ULimitClampFlag"];

                    string sTID = xTagInSsd.TID.ToString();
                    // Every row first gets a fresh TagCVTB at its initial quality. For a tag
                    // already loaded, the pass after the output check puts the old object in its
                    // place.
                    TagCVTB xTagCVTB = new TagCVTB();
                    FillTagCVTB(drTag, xTagInSsd, xTagCVTB);

                    dicTIDTagInSsd.Add(sTID, xTagInSsd);
                    lstTIDOfTagInSsd.Add(sTID);
                    dicTIDTagCVTB.Add(sTID, xTagCVTB);
                    lstTagCVTBTID.Add(sTID);
                    // Add throws on a repeated key, so two rows with the same TID, or names equal
                    // apart from case, fail the load.
                    dicTagNameUTID.Add(xTagCVTB.Name.ToUpper(), sTID);
                    // Only an SSTimeSpan above 0 puts the tag on the SSD list; zero or a negative
                    // value leaves it off.
                    if (xTagCVTB.SSTimeSpan > 0)
                    {
                        lstSSDTagTID.Add(sTID);
                    }
                    if (xTagCVTB.ShouldHaveAverage)
                    {
                        lstAvgTagTID.Add(sTID);
                    }
                    // A NULL or empty Formula makes no formula tag. The text is stored as the
                    // dictionary's object value, keyed by TID.
                    if (drTag["Formula"] is string && (string)drTag["Formula"] != "")
                    {
                        dicTIDFormulaTag.Add(sTID, (string)drTag["Formula"]);
                        lstFormulaTID.Add(sTID);
                    }
                    lstNames.Add(xTagCVTB.Name);
                    lstTypes.Add(xTagCVTB.TagType.ToString());
                }
                // Result tags are looked up by TID later; one that is not a tag is a configuration error.
                foreach (TagInSsd xTagInSsd in dicTIDTagInSsd.Values)
                {
                    foreach (int iOutTID in new int[] { xTagInSsd.SSOutTID, xTagInSsd.AvgOutTID })
                    {
                        if (iOutTID > 0 && !dicTIDTagInSsd.ContainsKey(iOutTID.ToString()))
                        {
                            // The load stops at the first bad link with the shared collections
                            // untouched, and the message goes to the SSD log below.
                            sMsg = "The output tag (TID " + iOutTID.ToString() + ") of tag " + xTagInSsd.Name + " is not configured.";
                            goto L0;
                        }
                    }
                }
                // Only now, with the whole table read, do tags loaded before take their new configuration.
                foreach (DataRow drTag in rsTags.Rows)
                {
                    string sTID = ((int)drTag["TID"]).ToString();
                    TagCVTB xTagCVTB;
                    // Reusing the existing object carries its value, qualities and trend state
                    // over, and the fresh object is dropped. For example, tag 12 holding 3.5 with
                    // Good quality keeps 3.5 Good under its new configuration. The update is made
                    // in place, so holders of the object see the new configuration at once.
                    if (AppContentBase.m_dicTIDTagCVTB.TryGetValue(sTID, out xTagCVTB))
                    {
                        FillTagCVTB(drTag, dicTIDTagInSsd[sTID], xTagCVTB);
                        dicTIDTagCVTB[sTID] = xTagCVTB;
                    }
                }
                // Each shared collection is swapped by reference for a complete new one. Between
                // these assignments, a reader can see the new TagInSsd table alongside the old
                // CVTB table.
                AppContentBase.m_dicTIDTagInSsd = dicTIDTagInSsd;
                AppContentBase.m_lstTIDOfTagInSsd = lstTIDOfTagInSsd;
                AppContentBase.m_dicTIDTagCVTB = dicTIDTagCVTB;
                AppContentBase.m_lstTagCVTBTID = lstTagCVTBTID;
                AppContentBase.m_dicTagNameUTID = dicTagNameUTID;
                AppContentBase.m_lstSSDTagTID = lstSSDTagTID;
                AppContentBase.m_lstAvgTagTID = lstAvgTagTID;
                AppContentBase.m_dicTIDFormulaTag = dicTIDFormulaTag;
                AppContentBase.m_lstFormulaTID = lstFormulaTID;
                // Flat lists for clients in CVTB order; the k-th TID, name and type belong to the
                // same tag.
                DataSvrDLLAppContent.m_CvtbTids = string.Join(AOLConstants.StringSemicolon, lstTagCVTBTID);
                DataSvrDLLAppContent.m_CvtbNames = string.Join(AOLConstants.StringSemicolon, lstNames);
                DataSvrDLLAppContent.m_CvtbTypes = string.Join(AOLConstants.StringSemicolon, lstTypes);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        L0:
            if (rsTags != null)
            {
                rsTags.Dispose();
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
                // Load failures are also written to the SSD log, which the value routines do not
                // do.
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sMsg, true);
            }
            return sMsg;
        }
        // Reads the Vars table: each link column holds the TID of a tag (0 = none).
        public static string LoadVars(SqlConnection cn)
        {
            string sMsg = "";
            DataTable rsVars = null;
            // Built aside and installed only after every row has passed its checks, as in
            // LoadTags.
            Dictionary<string, AOLVar> dicVIDVar = new Dictionary<string, AOLVar>();
            List<string> lstVID = new List<string>();
            try
            {
                sMsg = SQLDBUtils.GetCliRS(cn, "SELECT * FROM Vars ORDER BY VID", out rsVars);
                if (sMsg != "")
                {
                    goto L0;
                }
                foreach (DataRow drVar in rsVars.Rows)
                {
                    AOLVar xVar = new AOLVar();
                    xVar.NameWORoot = (string)drVar["VarName"];
                    // Each name in m_lstVarLinkFldName is both a Vars column and an int field of
                    // AOLVar, set by reflection. GetField returns null for a name with no such
                    // field, and the SetValue call then throws.
                    foreach (string sLink in AOLConstants.m_lstVarLinkFldName)
                    {
                        int iTID = (int)drVar[sLink];
                        // Checked against m_dicTIDTagInSsd, so LoadTags must have run first. A TID
                        // of 0 or below passes unchecked and is stored as it is.
                        if (iTID > 0 && !AppContentBase.m_dicTIDTagInSsd.ContainsKey(iTID.ToString()))
                        {
                            sMsg = "The " + sLink + " tag (TID " + iTID.ToString() + ") of variable " + xVar.NameWORoot + " is not configured.";
                            goto L0;
                        }
                        typeof(AOLVar).GetField(sLink).SetValue(xVar, iTID);
                    }
                    string sVID = ((int)drVar["VID"]).ToString();
                    // A repeated VID makes Add throw, failing the load with nothing installed.
                    dicVIDVar.Add(sVID, xVar);
                    lstVID.Add(sVID);
                }
                AppContentBase.m_dicVIDVar = dicVIDVar;
                AppContentBase.m_lstVID = lstVID;
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
        L0:
            if (rsVars != null)
            {
                rsVars.Dispose();
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sMsg, true);
            }
            return sMsg;
        }
        // Refills ProcessValues: one row per tag link of a variable, with the tag's current value,
        // staged as a file in the client's work folder.
        public static string CreProcVals(string sCliPCName)
        {
            // Locking on the RunInfoDBInSSD type keeps two callers from emptying and refilling
            // ProcessValues at the same time. Other code that locks the same type object waits on
            // this lock too.
            lock (typeof(RunInfoDBInSSD))
            {
                string sMsg = "";
                string sSchema;
                string sWork;
                string sFields = SchemaUtils.GetProcValFieldsEx();
                List<string> lstRows = new List<string>();
                try
                {
                    // Each client PC has its own work folder for the staging file; a null name is
                    // passed as "".
                    sMsg = RunInfoDBInSSD.GetClientWorkDir(DataSvrDLLAppContent.m_AOLSysWorkDirTop, sCliPCName ?? "", out sWork);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    sMsg = AppUtils.CheckWorkDir(sWork);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    sMsg = SQLDBUtils.CreateRunInfoDB(AppContentBase.ProjectName, AppContentBase.ProjectTopDir);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    // The delete is paired with a COUNT query, and 0 is passed as the count to
                    // confirm. Any error ends the call before rows are built.
                    sMsg = SQLDBUtils.ChangeAndConfirm(RunInfoDBUtils.m_cnRunInfoDBSQL, "DELETE FROM ProcessValues", "SELECT COUNT(*) As MyCount FROM ProcessValues", 0);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    // The header row is the field list with brackets dropped and ", " turned into
                    // tabs; for example "[A], [B]" gives "A<tab>B".
                    lstRows.Add(sFields.Replace("[", "").Replace("]", "").Replace(", ", AOLConstants.StringTab));
                    foreach (string sVID in AppContentBase.m_lstVID)
                    {
                        AOLVar xVar = AppContentBase.m_dicVIDVar[sVID];
                        foreach (string sLink in AOLConstants.m_lstVarLinkFldName)
                        {
                            // Links of 0 or below are skipped. A positive TID must be in the CVTB,
                            // or the indexer throws and the refill ends with ProcessValues already
                            // emptied.
                            int iTID = (int)typeof(AOLVar).GetField(sLink).GetValue(xVar);
                            if (iTID <= 0)
                            {
                                continue;
                            }
                            TagCVTB xTag = AppContentBase.m_dicTIDTagCVTB[iTID.ToString()];
                            bool bString = xTag.ValueDataType == (short)TagDataType.String;
                            // The first field is the row count before this add, so with the header
                            // at index 0, data rows are numbered from 1. Numbers use en-US
                            // formatting without "R". String tags leave Value and Average empty,
                            // numeric tags leave CharVal empty, and the last field is the
                            // variable's prefixed name.
                            lstRows.Add(string.Join(AOLConstants.StringTab, new string[] {
                                lstRows.Count.ToString(), xTag.TreatedAsDCSTag ? "1" : "0", xTag.Name,
                                bString ? "" : xTag.Value.ToString(AOLConstants.Culture_enUS), bString ? xTag.CharVal : "",
                                QualUtils.QualInt2C(xTag.ValQual), bString ? "" : xTag.Average.ToString(AOLConstants.Culture_enUS),
                                QualUtils.QualInt2C(xTag.AvgQual), sLink, NameUtils.VarPrefix(sVID) + xVar.NameWORoot }));
                        }
                    }
                    sMsg = SQLDBUtils.GetSQLSchemaForProcessValuesInsert(AOLConstants.StringTabForBCP, out sSchema);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    // The rows are joined with CRLF and passed with the work folder and the field
                    // list; the outcome of that load is the routine's result.
                    sMsg = RunInfoDBInSSD.AddDataToRunInfoDBFromFile(sWork, AOLConstants.StringTabForBCP, sSchema, string.Join("\r\n", lstRows), sFields);
                }
                catch (Exception ex)
                {
                    sMsg = ex.Message + "\r\n" + ex.StackTrace;
                }
            // Every early exit lands here while still inside the lock, which is released only when
            // the method returns.
            L0:
                if (sMsg != "")
                {
                    sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
                }
                return sMsg;
            }
        }
    }
}
