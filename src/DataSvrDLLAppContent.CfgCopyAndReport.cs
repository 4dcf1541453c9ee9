/*
 * Refreshes the SSDRT Cfg database files from a checked temporary copy, copies SSDRT Cfg files
 * over the EngRT ones, and builds the tab-separated text tables of a status report. CopyCfgDB runs
 * its steps in a fixed order: close the live connection, clear old temp files, make and attach a
 * copy, run ConfigDBConsistencyCheck on it, and only then replace the live files. It also sets
 * m_PreScanConsistencyCheckFailed and m_PreScanConsistencyCheckTime, which SSDOverallOutputs reads
 * later. Every method returns "" on success or an error text ending in a "Routine=" line, and the
 * report builders hand back their table through the ref sRes argument.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using AOLUtils;
using AOLServiceDLL;
using AOLLocalization.Properties;

namespace WelveNex
{
    public partial class DataSvrDLLAppContent :  ClientAppContent
    {

        /// <summary>
        /// Replaces the SSDRT data and log files with a copy only after that copy has passed
        /// ConfigDBConsistencyCheck. A failed step or a nonzero error total leaves the live files
        /// untouched. When WaitForLockerFileToDisappear reports bCfgDBChanged, the same copy is
        /// also written to the engine _Next paths. Every exit, whether by goto, exception or normal
        /// completion, passes through the cleanup after errLabel, which records the pre-scan
        /// outcome and removes temporary files.
        /// </summary>
        public static string CopyCfgDB()
        {
            // Holds the result of the latest step; any non-empty value jumps to errLabel and skips
            // every later step, so the first error is the one returned.
            string functionReturnValue = "";

            string sClientFolderName;
            string fileNameToDelete = "";
            string folderNameToDelete = "";
            // Starts true so that any early jump or exception counts as a failed pre-scan; it
            // becomes false only after the temp data file has been deleted on the success path.
            bool bPreScanFailed = true;
            int iFail = 0;
            List<string> listRes;
            SqlConnection cnn = null;
            bool bCfgDBChanged;
            // Stays false throughout this method and is passed as-is to the consistency check.
            bool bCfgClientFolderChanged = false;
            int[] nErrors;
            bool[] arrPreScanCC = null;
            // Set once the _Next files have been written, so that one of the two cleanup blocks
            // deletes the SSD_Next locker file; it is reset after a successful delete so the
            // second block does not repeat it.
            bool bCopyNewFile = false;

            try
            {
                // The SSDRT data and log files are deleted and overwritten further down, so the
                // connection this class keeps to them is closed before anything else.
                functionReturnValue = CloseSSDRTCfgDBCn();
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                // The timestamp suffix gives each call its own folder name under
                // m_AOLSysWorkDirTop; the name goes to the consistency check, and the cleanup
                // removes the folder with a non-recursive Directory.Delete, which only succeeds on
                // an empty folder, with errors ignored.
                sClientFolderName = "ClientFolder" + AOLTime.TimeAsFileFolderNameSuffix();
                folderNameToDelete = Path.Combine(m_AOLSysWorkDirTop, sClientFolderName);
                // The temp paths are fixed under ProjectTopDir, the same on every call, so any
                // files left by an earlier run are detached and deleted before the new copy is
                // made.
                fileNameToDelete = Path.Combine(ProjectTopDir, FileNames.TempConfigDataFileName);
                var logFileNameToDelete = Path.Combine(ProjectTopDir, FileNames.TempConfigLogFileName);

                // Detaches any database still attached from the temp data file so that the deletes
                // below can remove it.
                SQLDBUtils.DetachDBAfterConnectionClosureByProjectNameDataFilePathName(ProjectName, fileNameToDelete);
                if (File.Exists(fileNameToDelete))
                {
                    functionReturnValue = FileFolderUtils.DeleteSQLDBFiles(fileNameToDelete);
                    if (functionReturnValue != "")
                    {
                        goto errLabel;
                    }
                }
                if (File.Exists(logFileNameToDelete))
                {
                    functionReturnValue = FileFolderUtils.DeleteSQLDBFiles(logFileNameToDelete);
                    if (functionReturnValue != "")
                    {
                        goto errLabel;
                    }
                }

                // The call after this one builds the database from files already present at the
                // temp data and log paths, so this copy must succeed first.
                functionReturnValue = m_AOLDCOM.CreateACopyOfCfgDB(ProjectName);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                functionReturnValue = SQLDBUtils.CreateSqlDBFromProjectNameExistingFiles(ProjectName, fileNameToDelete, logFileNameToDelete);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                // cnn is opened on the temp copy, not on the live SSDRT files, so the check below
                // reads only the copy.
                functionReturnValue = SQLDBUtils.ConnectToDBByProjectNameDataFilePathName(ProjectName, fileNameToDelete, out cnn);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                listRes = new List<string>();
                // Fills the pre-scan flag array that is passed unchanged to
                // ConfigDBConsistencyCheck.
                functionReturnValue = ClientAppContent.SetArraysPreScanCC(out arrPreScanCC);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                // Runs after the temp database is open and before the consistency check.
                AOLSystemHelper.ResetCfgClientTimeStamp(-1d);

                // The check appends its report lines to listRes and returns error counts in
                // nErrors; the live SSDRT files have not been touched yet, so a failure here
                // leaves them as they were.
                functionReturnValue = m_DataSvrDLLAppContent.ConfigDBConsistencyCheck(ProjectName, cnn, m_PwOnServer, sClientFolderName, ref listRes, arrPreScanCC, bCfgClientFolderChanged,out nErrors);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                // A null nErrors skips the totals entirely and the method goes on as if the check
                // had passed.
                if (nErrors != null)
                {
                    // Sums every entry, for example {0, 2, 1} gives iFail = 3; any total above
                    // zero logs a header and all listRes lines to the SSD log and aborts.
                    for(int i = 0; i < nErrors.Length; i++)
                    {
                        iFail += nErrors[i];
                    }
                    if (iFail > 0)
                    {
                        MessageUtils.LogMessageToSSDLog(m_fnSSDLog, Resources.OneOrMoreIssuesEncountneredDuringPreReScanConsistencyCheck, true);
                        MessageUtils.LogMessageToSSDLog(m_fnSSDLog, String.Join("\r\n", listRes) + "\r\n", false);
                        goto errLabel;
                    }
                    else if(m_MessageLevel >= MessageLevelValueUserInfo)
                    {
                        MessageUtils.LogMessageToSSDLog(m_fnSSDLog, String.Join("\r\n", listRes) + "\r\n", false);
                    }
                }

                // The temp connection is closed before its files are copied.
                functionReturnValue = SQLDBUtils.CloseDBConnection(ref cnn, true);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                // Both live SSDRT files are deleted before the temp files are copied over them; if
                // a delete reports an error, the jump skips the copies.
                functionReturnValue = FileFolderUtils.DeleteSQLDBFiles(m_SSDRTConfigDataFilePathName);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }
                functionReturnValue = FileFolderUtils.DeleteSQLDBFiles(m_SSDRTConfigLogFilePathName);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                // Overwrite is true, so the copy also succeeds if a file is still present at the
                // destination.
                File.Copy(fileNameToDelete, m_SSDRTConfigDataFilePathName, true);
                File.Copy(logFileNameToDelete, m_SSDRTConfigLogFilePathName, true);

                // Waits on the Engine_Next and SSD_Next locker files; the bCfgDBChanged result
                // alone decides whether the engine _Next copies below are written.
                functionReturnValue = WaitForLockerFileToDisappear(Engine_Next_LockerFilePathName, SSD_Next_LockerFilePathName, out bCfgDBChanged);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }

                if (bCfgDBChanged)
                {
                    bCopyNewFile = true;
                    // The _Next copies come from the same checked temp files as the SSDRT copies,
                    // so both destinations receive identical content.
                    File.Copy(fileNameToDelete, m_EngRTConfigDataFilePathName_Next, true);
                    File.Copy(logFileNameToDelete, m_EngRTConfigLogFilePathName_Next, true);
                }

                functionReturnValue = FileFolderUtils.DeleteSQLDBFiles(fileNameToDelete);
                if (functionReturnValue != "")
                {
                    goto errLabel;
                }
                // Reached only when every step above returned "", which makes this the single
                // point where the pre-scan counts as passed.
                bPreScanFailed = false;

                // Removes the SSD_Next locker file once the _Next files exist; a failed delete is
                // ignored here and tried once more after errLabel because bCopyNewFile stays true.
                if (bCopyNewFile && File.Exists(SSD_Next_LockerFilePathName))
                {
                    try
                    {
                        File.Delete(SSD_Next_LockerFilePathName);
                        bCopyNewFile = false;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception becomes message plus stack trace and falls through to errLabel like
                // a goto; bPreScanFailed is still true, so it counts as a failed pre-scan.
                functionReturnValue = ex.Message + "\r\n" + ex.StackTrace;
            }

            // Single exit point shared by success, early jumps and exceptions; everything below is
            // cleanup and bookkeeping.
            errLabel: ;

            if (bCopyNewFile && File.Exists(SSD_Next_LockerFilePathName))
            {
                try
                {
                    File.Delete(SSD_Next_LockerFilePathName);
                    bCopyNewFile = false;
                }
                catch (Exception)
                {
                }
            }

            // On failure the current timestamp and flag are stored for SSDOverallOutputs, which
            // then adds a pre-rescan failure note to its report; on success both are cleared.
            if (bPreScanFailed)
            {
                m_PreScanConsistencyCheckTime = AOLTime.AOLTimeStamp();
                m_PreScanConsistencyCheckFailed = true;
            }
            else
            {
                m_PreScanConsistencyCheckTime = "";
                m_PreScanConsistencyCheckFailed = false;
            }

            // Closes the temp connection if a jump or exception happened while it was open.
            if (cnn != null)
            {
                SQLDBUtils.CloseDBConnection(ref cnn, true);
            }
            // Deletes a leftover temp data file with exceptions ignored, so cleanup never replaces
            // the error already held in functionReturnValue.
            if (fileNameToDelete != "")
            {
                if (File.Exists(fileNameToDelete))
                {
                    try
                    {
                        File.Delete(fileNameToDelete);
                    }
                    catch
                    {
                    }
                }
            }
            if (folderNameToDelete != "")
            {
                if (Directory.Exists(folderNameToDelete))
                {
                    try
                    {
                        Directory.Delete(folderNameToDelete);
                    }
                    catch
                    {
                    }
                }
            }
            // Appends the declaring class name and the method signature so the caller can tell
            // which routine failed.
            if (functionReturnValue.Length > 0)
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return functionReturnValue;
        }




        /// <summary>
        /// Replaces the EngRT data and log files under ProjectTopDir with copies of the current
        /// SSDRT files. Both source files must exist; if either is missing, a formatted
        /// FileDoesNotExist message naming that file is returned and nothing is deleted. The
        /// detach, delete and copy steps run under m_cnSSDRTCfgDBSQLLockObject.
        /// </summary>
        public static string CopySSDRTConfigToEngRTConfig()
        {

            string functionReturnValue = "";

            try
            {
                var  engCfgDBPath = Path.Combine(ProjectTopDir, FileNames.EngRTConfigDataFileName);
                var engCfgLogPath = Path.Combine(ProjectTopDir, FileNames.EngRTConfigLogFileName);

                if (!File.Exists(m_SSDRTConfigDataFilePathName))
                {
                    functionReturnValue = string.Format(Resources.FileDoesNotExist, m_SSDRTConfigDataFilePathName);
                    goto errLabel;
                }
                if (!File.Exists(m_SSDRTConfigLogFilePathName))
                {
                    functionReturnValue = string.Format(Resources.FileDoesNotExist, m_SSDRTConfigLogFilePathName);
                    goto errLabel;
                }

                // Holding this lock keeps the detach, delete and copy sequence from interleaving
                // with other code that locks the same object.
                lock (m_cnSSDRTCfgDBSQLLockObject)
                {
                    // Both the destination and the source databases are detached, so neither file
                    // is attached while the files are deleted and copied.
                    SQLDBUtils.DetachDBAfterConnectionClosureByProjectNameDataFilePathName(ProjectName, engCfgDBPath);
                    SQLDBUtils.DetachDBAfterConnectionClosureByProjectNameDataFilePathName(ProjectName, m_SSDRTConfigDataFilePathName);
                    // The old destination files are deleted first, although the copies below also
                    // overwrite.
                    if (File.Exists(engCfgDBPath))
                    {
                        File.Delete(engCfgDBPath);
                    }
                    if (File.Exists(engCfgLogPath))
                    {
                        File.Delete(engCfgLogPath);
                    }
                    File.Copy(m_SSDRTConfigDataFilePathName, engCfgDBPath, true);
                    File.Copy(m_SSDRTConfigLogFilePathName, engCfgLogPath, true);
                }

            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message + "\r\n" + ex.StackTrace;
            }

		// Reached by the missing-file jumps and after an exception alike.
		errLabel: ;

            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Maps a code to a short label: 2 gives "Ramp", 1 "Optm", 0 "Both" and 3 "None"; any other
        /// value, such as 4 or -1, gives a single space, so a table cell built from it is never
        /// empty.
        /// </summary>
        public static string GetSsTypeStr(short iSSType)
        {
            string sRes = "";

            switch (iSSType)
            {
                case 2:
                    sRes = "Ramp";
                    break;

                case 1:
                    sRes = "Optm";
                    break;

                case 0:
                    sRes = "Both";
                    break;

                case 3:
                    sRes = "None";
                    break;

                default:
                    sRes = " ";
                    break;
            }
            return sRes;
        }

        /// <summary>
        /// Builds a Name/Value/Units table from the static data collection and calculation
        /// settings, with tab-separated cells and CRLF-separated rows. The three-cell array os is
        /// reused for each row, and every row sets all three cells before joining, so no value
        /// carries over from the row before. sRes is cleared first and assigned only at the end, so
        /// after an exception the caller gets "" together with the error message.
        /// </summary>
        private static string SSDOverallInputs(ref string sRes)
        {
            string functionReturnValue = "";

            // ir is the index of the next row to fill in sa; the header takes index 0.
            var sa = new string[12];
            var os = new string[3];
            short ir = 0;
            sRes = "";
            ir = 0;
            try
            {
                os[0] = Resources.Name;
                os[1] = Resources.Value;
                os[2] = Resources.Units;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.DataCollectionFrequency+":";
                // Convert.ToString formats numbers with the current culture, so decimal separators
                // in the report follow the machine settings.
                os[1] = Convert.ToString(m_fDataColIntervalInMins);
                os[2] = Resources.MinsBetweenCollections+":";
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.DataCollectionOffsetColon;
                os[1] = Convert.ToString(m_SSOffset);
                os[2] = Resources.SecsAfterTopOfMinute+":";
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.TotalNumberOfSamplesColon;
                os[1] = Convert.ToString(m_NumDataPoints);
                os[2] = "";
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.CalculationsPerformedEveryColon;
                os[1] = Convert.ToString(m_SSCalcFreq);
                os[2] = Resources.MinS;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.CalculationsPerformedEveryColon;
                os[1] = Convert.ToString(m_nCycle);
                os[2] = Resources.DataCollectionS;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.DBResolutionPerformedEvery;
                os[1] = Convert.ToString(m_SSResFreq);
                os[2] = Resources.MinS;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.CalculationsPerformedEvery;
                os[1] = Convert.ToString(m_CVTBSaveFreq);
                os[2] = Resources.MinS;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.CurrentValuesSavedEvery;
                os[1] = Convert.ToString(m_nsCycle);
                os[2] = Resources.DataCollectionS;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.MaxBadValuesPerPoint;
                os[1] = Convert.ToString(m_SSMaxBadValues);
                os[2] = "";
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.MaxBadPoints;
                os[1] = Convert.ToString(m_SSMaxBadTags);
                os[2] = "";
                sa[ir] = string.Join("\t", os);
                ir += 1;

                // The whole sa array is joined, one array slot per output row.
                sRes = string.Join("\r\n", sa);
            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message;
            }
            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds a three-column table comparing optimization and ramping status: a header row with
        /// an empty first cell, a status row, three deviation rows taken from the preformatted
        /// m_*_Prt strings, and a bad-point row. srPseudoSS is used only by GetSSOptStatus. sRes is
        /// cleared first and set only after all six rows succeed.
        /// </summary>
        private static string SSDOverallStatus(float srPseudoSS, ref string sRes)
        {
            var sa = new string[6];
            var os = new string[3];
            short ir = 0;
            ir = 0;
            sRes = "";
            string functionReturnValue = "";
            try
            {
                os[0] = "";
                os[1] = Resources.OptimizationSS;
                os[2] = Resources.RampingSS;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.Status;
                // The status cells come from helper calls, so an exception thrown in any of them
                // is caught below and ends the table build.
                os[1] = GetSSOptStatus(srPseudoSS);
                os[2] = GetSSRampStatus();
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.HeuristicalDeviation;
                os[1] = m_HO_Prt;
                os[2] = m_HR_Prt;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.HeuristicalTrendDeviation;
                os[1] = m_RO_Prt;
                os[2] = m_RR_Prt;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.StatisticalDeviation;
                os[1] = m_SO_Prt;
                os[2] = m_SR_Prt;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.BadPoints;
                os[1] = GetOptBadPointStatus();
                os[2] = GetRampBadPointStatus();
                sa[ir] = string.Join("\t", os);
                ir += 1;
                sRes = string.Join("\r\n", sa);
            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message;
            }

            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return functionReturnValue;
        }


        /// <summary>
        /// Builds a Name/Value/Comments table of report times, point counts, violation counts,
        /// bad-point totals and the three steady-state percentages passed in by the caller. Counts
        /// are the sizes of the static TID lists, and the comment cells carry the excluded-section
        /// share from GetExcludedCount.
        /// </summary>
        private static string SSDOverallOutputs(float PcSs24, float PcSsCm, float PcSsLm, ref string sRes)
        {
            var sa = new string[13];
            var os = new string[3];
            short ir = 0;
            int iNeh = 0;
            int iNeavg = 0;
            int iNehor = 0;
            int iNehtd = 0;
            int iNehsd = 0;
            ir = 0;
            sRes = "";
            string functionReturnValue = "";
            try
            {
                os[0] = Resources.Name;
                os[1] = Resources.Value;
                os[2] = Resources.Comments;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.TimeSSDProgramStarted;
                os[1] = m_StartTime;
                // The comment cell always names the time of the last configuration rescan.
                os[2] = string.Format(Resources.ConfigurationReScannedAt,m_ConfigScanTime);
                // After a failed CopyCfgDB the same cell also gets the failure time, for example
                // both the rescan time and the pre-rescan failure time; after a successful run
                // only the rescan time appears.
                if(m_PreScanConsistencyCheckFailed)
                {
                    os[2] += string.Format(Resources.PreReScanCheckFailedAt, m_PreScanConsistencyCheckTime);
                }
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.TimeOfThisReport;
                os[1] = AOLTime.AOLTimeStamp();
                os[2] = "";
                sa[ir] = string.Join("\t", os);
                ir += 1;
                // Called once; its five outputs are used in order for the SSD point, AVG point,
                // heuristic deviation, heuristic trend and statistical deviation rows.
                GetExcludedCount(out iNeh, out iNeavg, out iNehor, out iNehtd, out iNehsd);
                os[0] = Resources.TotalNumberOfSSDPoints;
                // The value is the current size of the list at the time the report is built.
                os[1] = Convert.ToString(m_lstSSDTagTID.Count());
                os[2] = string.Format(Resources.OfThemFromExcludedTagSections, Convert.ToString(iNeh));
                sa[ir] = string.Join("\t", os);
                ir += 1;

                os[0] = Resources.TotalNumberOfAVGPoints;
                os[1] = Convert.ToString(m_lstAvgTagTID.Count());
                os[2] = string.Format(Resources.OfThemFromExcludedTagSections,Convert.ToString(iNeavg));
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.NumberOfHeuristicDeviationViolations;
                os[1] = Convert.ToString(m_lstHNonSSTagTID.Count());
                os[2] = string.Format(Resources.OfThemFromExcludedTagSections,Convert.ToString(iNehor));
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.NumberOfHeuristicTrendViolations;
                os[1] = Convert.ToString(m_lstTNonSSTagTID.Count());
                os[2] = string.Format(Resources.OfThemFromExcludedTagSections,Convert.ToString(iNehtd));
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.NumberOfStatisticalDeviationViolations;
                os[1] = Convert.ToString(m_lstSNonSSTagTID.Count());
                os[2] = string.Format(Resources.OfThemFromExcludedTagSections,Convert.ToString(iNehsd));
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.TotalNumberOfBadOptimizeSSDPoints;
                os[1] =Convert.ToString( m_NBadOpt);
                os[2] = Resources.ExcludingContributionsFromExcludedTagSections;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.TotalNumberOfBadRampSSDPoints;
                os[1] = Convert.ToString(m_NBadRpt);
                os[2] = Resources.ExcludingContributionsFromExcludedTagSections;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.PercentSteadyLast24Hours;
                os[1] = Convert.ToString(PcSs24);
                os[2] = Resources.ExcludingImpactFromExcludedTagSections;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.PercentSteadyThisMonth;
                os[1] = Convert.ToString(PcSsCm);
                os[2] =Resources.ExcludingImpactFromExcludedTagSections;
                sa[ir] = string.Join("\t", os);
                ir += 1;
                os[0] = Resources.PercentSteadyLastMonth;
                os[1] = Convert.ToString(PcSsLm);
                os[2] = Resources.ExcludingImpactFromExcludedTagSections;
                sa[ir] = string.Join("\t", os);
                ir += 1;

                sRes = string.Join("\r\n", sa);
            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message;
            }
            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Lists one row per TID in m_lstHNonSSTagTID after a header row, each looked up in
        /// m_dicTIDTagCVTB, with seven tab-separated cells. sa has the list size plus one slots, so
        /// an empty list yields only the header row with no trailing CRLF. A TID missing from the
        /// dictionary throws KeyNotFoundException, which is caught and returned as the message.
        /// sRes is not cleared at the start here, so after a failure it still holds whatever the
        /// caller passed in.
        /// </summary>
        private static string SSDRptHDevSum(ref string sRes)
        {
            string[] sa;
            var os = new string[7];
            int ir = 0;
            TagCVTB oTagCVTB = null;
            string functionReturnValue = "";

            try
            {
                sa = new string[m_lstHNonSSTagTID.Count() + 1];
                os[0] = Resources.TagName;
                os[1] = Resources.SSType;
                os[2] = Resources.Description;
                os[3] = Resources.SSDev;
                os[4] = Resources.DevTol;
                os[5] = Resources.Value;
                os[6] = Resources.Excluded;
                sa[0] = string.Join("\t", os);

                ir = 1;
                foreach (string sTID in m_lstHNonSSTagTID)
                {
                    oTagCVTB = m_dicTIDTagCVTB[sTID];
                    os[0] = oTagCVTB.Name;
                    os[1] = Convert.ToString(oTagCVTB.SSType);
                    os[2] = oTagCVTB.Description;
                    os[3] = Convert.ToString(oTagCVTB.SSDev);
                    os[4] = Convert.ToString(oTagCVTB.SSTolDouble);
                    os[5] = Convert.ToString(oTagCVTB.Value);
                    // Excluded is shown as the localized Yes or No text.
                    if (oTagCVTB.Excluded)
                    {
                        os[6] = Resources.Yes;
                    }
                    else
                    {
                        os[6] = Resources.No;
                    }
                    sa[ir] = string.Join("\t", os);
                    ir += 1;
                }
                sRes = string.Join("\r\n", sa);
            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message;
            }

            // Replaces sa with a new one-slot array after sRes has been built.
            sa = new string[1];

            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return functionReturnValue;

        }

        /// <summary>
        /// Same layout as the heuristic deviation table but over m_lstTNonSSTagTID, with the trend
        /// value and trend tolerance in the fourth and fifth cells. sRes is cleared first, so a
        /// failure leaves it as "". The list size plus one header row sets the size of sa.
        /// </summary>
        private static string SSDRptHTDevSum(ref string sRes)
        {
            string[] sa;
            var os = new string[7];
            int ir = 0;
            TagCVTB oTagCVTB = null;
            string functionReturnValue = "";
            sRes = "";
            try
            {
                sa = new string[m_lstTNonSSTagTID.Count() + 1];
                os[0] = Resources.TagName;
                os[1] = Resources.SSType;
                os[2] = Resources.Description;
                os[3] = Resources.TrnDev;
                os[4] = Resources.TrnTol;
                os[5] = Resources.Value;
                os[6] = Resources.Excluded;
                sa[0] = string.Join("\t", os);

                ir = 1;
                foreach (string sTID in m_lstTNonSSTagTID)
                {
                    oTagCVTB = m_dicTIDTagCVTB[sTID];
                    os[0] = oTagCVTB.Name;
                    os[1] = Convert.ToString(oTagCVTB.SSType);
                    os[2] = oTagCVTB.Description;
                    // SSType is printed as its number here, not through GetSsTypeStr or
                    // AOLLists.I2S.
                    os[3] = Convert.ToString(oTagCVTB.Trend);
                    os[4] = Convert.ToString(oTagCVTB.SSTrendTol);
                    os[5] = Convert.ToString(oTagCVTB.Value);
                    if (oTagCVTB.Excluded)
                    {
                        os[6] = Resources.Yes;
                    }
                    else
                    {
                        os[6] = Resources.No;
                    }
                    sa[ir] = string.Join("\t", os);
                    ir += 1;
                }
                sRes = string.Join("\r\n", sa);
            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message;
            }
            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            sa = new string[1];

            return functionReturnValue;

        }

        /// <summary>
        /// Eight-cell variant over m_lstSNonSSTagTID that adds MinTol between the deviation
        /// tolerance and the value. It uses the same header-plus-rows layout, the same dictionary
        /// lookup, and clears sRes first.
        /// </summary>
        private static string SSDRptSDevSum(ref string sRes)
        {
            string[] sa;
            var os = new string[8];
            int ir = 0;
            TagCVTB oTagCVTB = null;
            string functionReturnValue = "";
            sRes = "";

            try
            {
                sa = new string[m_lstSNonSSTagTID.Count() + 1];
                os[0] = Resources.TagName;
                os[1] = Resources.SSType;
                os[2] = Resources.Description;
                os[3] = Resources.DevPercent;
                os[4] = Resources.DevTol;
                os[5] = Resources.MinTol;
                os[6] = Resources.Value;
                os[7] = Resources.Excluded;
                sa[0] = string.Join("\t", os);

                ir = 1;
                foreach (string sTID in m_lstSNonSSTagTID)
                {
                    oTagCVTB = m_dicTIDTagCVTB[sTID];
                    os[0] = oTagCVTB.Name;
                    os[1] = Convert.ToString(oTagCVTB.SSType);
                    os[2] = oTagCVTB.Description;
                    os[3] = Convert.ToString(oTagCVTB.SSDev);
                    os[4] = Convert.ToString(oTagCVTB.SSTolDouble);
                    os[5] = Convert.ToString(oTagCVTB.MinTol);
                    os[6] = Convert.ToString(oTagCVTB.Value);
                    if (oTagCVTB.Excluded)
                    {
                        os[7] = Resources.Yes;
                    }
                    else
                    {
                        os[7] = Resources.No;
                    }
                    sa[ir] = string.Join("\t", os);
                    ir += 1;
                }
                sRes = string.Join("\r\n", sa);
            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message;
            }


            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }


            sa = new string[1];
            return functionReturnValue;

        }

        /// <summary>
        /// Lists every TID in m_lstSSDTagTID with twelve tab-separated cells after a header row.
        /// The SSMethod value decides which tolerance cells are filled, and the type and method
        /// cells are shown as text from AOLLists.I2S.
        /// </summary>
        private static string SSDRptSSPointSum(ref string sRes)
        {
            var functionReturnValue = "";
            string[] sa;
            var os = new string[12];
            int ir = 0;
            TagCVTB oTagCVTB = null;
            sRes = "";
            try
            {
                sa = new string[m_lstSSDTagTID.Count() + 1];
                os[0] = Resources.Name;
                os[1] = Resources.DevPercent;
                os[2] = Resources.SSTol;
                os[3] = Resources.MinTol;
                os[4] = Resources.TrnDev;
                os[5] = Resources.TrnTol;
                os[6] = Resources.NBad;
                os[7] = Resources.Flag;
                os[8] = Resources.Type;
                os[9] = Resources.Meth;
                os[10] = Resources.Description;
                os[11] = Resources.Excluded;
                sa[0] = string.Join("\t", os);

                ir = 1;
                foreach (string sTID in m_lstSSDTagTID)
                {
                    oTagCVTB = m_dicTIDTagCVTB[sTID];
                    os[0] = oTagCVTB.Name;
                    os[1] = Convert.ToString(oTagCVTB.SSDev);
                    os[2] = Convert.ToString(oTagCVTB.SSTolDouble);
                    // Method 0 fills the trend deviation and trend tolerance cells and leaves
                    // MinTol empty; method 1 fills MinTol and leaves both trend cells empty.
                    if (oTagCVTB.SSMethod == 0)
                    {
                        os[3] = "";
                        os[4] = Convert.ToString(oTagCVTB.Trend);
                        os[5] = Convert.ToString(oTagCVTB.SSTrendTol);
                    }
                    else if (oTagCVTB.SSMethod == 1)
                    {
                        os[3] = Convert.ToString(oTagCVTB.MinTol);
                        os[4] = "";
                        os[5] = "";
                    }

                    // NBad shows the bad trend value count for the point.
                    os[6] = Convert.ToString(oTagCVTB.NSSDBadTrendVals);
                    // The flag is "*" only when the bad count is above m_SSMaxBadValues; for
                    // example, with a limit of 3, a count of 4 gets "*" and a count of 3 gets a
                    // space.
                    if (oTagCVTB.NSSDBadTrendVals > m_SSMaxBadValues)
                    {
                        os[7] = "*";
                    }
                    else
                    {
                        os[7] = " ";
                    }
                    // Type and method are converted to text through AOLLists.I2S, unlike the other
                    // tables, which print SSType as a number.
                    os[8] = AOLLists.I2S(AOLConstListEnum.ssType, oTagCVTB.SSType);
                    os[9] = AOLLists.I2S(AOLConstListEnum.ssMethod, oTagCVTB.SSMethod);
                    os[10] = oTagCVTB.Description;
                    if (oTagCVTB.Excluded)
                    {
                        os[11] = Resources.Yes;
                    }
                    else
                    {
                        os[11] = Resources.No;
                    }
                    sa[ir] = string.Join("\t", os);
                    ir += 1;
                }
                sRes = string.Join("\r\n", sa);
            }
            catch (Exception ex)
            {
                functionReturnValue = ex.Message;
            }


            if (functionReturnValue != "")
            {
                functionReturnValue = functionReturnValue + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }


            // sa is replaced with a one-slot array after the join.
            sa = new string[1];
            return functionReturnValue;
        }

    }

}
