/*
 * Prepares, resets and tears down the steady-state and averaging (SSD) tag processing of a data
 * server, using static cycle settings here and tag, variable and model collections shared through
 * AppContentBase. InitializeSSDLists walks the SSD tags to fill a device read list (1) and write
 * list (2), then resolves both. SetReadIgnore flags output and result tags, and SSDFlush reloads
 * configuration, zeroes the steady-state signals and buffers, then writes the SSD list. LoadModels
 * builds m_dicMIDModelRT from the Models and SigTIDMIDs tables, while ClearTagCols empties the
 * shared collections so they must be reloaded before the list or flag routines run again. Most
 * routines return or log an error string ending in a routine suffix; GetTagNameByID and
 * SetTimeOfLastDataServerReading throw it instead.
 */
using System;
using System.Reflection;
using System.Data;
using AOLUtils;
using AOLLocalization;
using System.Data.SqlClient;
using StringTable = AOLLocalization.Properties.Resources;

namespace WelveNex
{
    public partial class DataSvrDLLAppContent : ClientAppContent
    {
        /// <summary>
        /// Static, so one set of cycle settings is shared by every instance and by all the static
        /// routines below.
        /// </summary>
        public static short m_nCycle;           //  Major Scan cycle time in seconds
        public static short m_nsCycle;          //  Minor Scan cycle time in seconds
        public static short m_nrCycle;          //  RTO cycle time in seconds
        /// <summary>
        /// SSDFlush sets both minor cycle counters back to zero whenever it runs past its signal
        /// writes.
        /// </summary>
        public static short m_iCycle;           //  SSD minor cycle counter (Major Scan)
        public static short m_inCycle;          //  SSD minor cycle counter (Minor Scan)
        public static short m_SSOffset;         //  Offset in seconds from top of hour to SS Average reset (Major Scan)
        public static float m_SSResFreq;       //  CVTB resolving frequency in Minutes (Major Scan)
        public static float m_SSCycleTol;      //  Minor Cycle Time Skew Tolerance (Major Scan)
        public static short m_CVTBSaveFreq;     //  CVTB Save Frequency in seconds (Major Scan)

        public DataSvrDLLAppContent()
        {
            // Do not call SetContentVariableValueFromEnvironment here, because
            // the DataServer will want to overwrite some of the values set from
            // the environment with those from the database.
            base.Initialize();
            // Runs after base.Initialize, so this class's own setup comes after the base content
            // setup.
            Initialize();
        }

        //-----------------------------------
        // Initialize
        //-----------------------------------
        public void Initialize()
        {
            string sMsgID = "";

            // Throw an exception if there was a problem
            if (sMsgID.Length > 0)
            {
                sMsgID = sMsgID + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "."
                    + MethodBase.GetCurrentMethod().ToString();
                throw new Exception(sMsgID);
            }
        }

        //-----------------------------------
        //      Initialize servers Service Accounting Database Background SSD activities
        //-----------------------------------
        public static string InitializeSSDLists(string sLogFilePathName, ref int iStat)
        {
            // Returns an empty string on success, otherwise the logged error text; iStat holds the
            // status of the last list call made, and a nonzero iStat on an add also ends the walk.
            string sMsgID = "";
            try
            {
                // The read and write lists are started only when m_ST_Status is 0; otherwise items
                // are added to lists as they already stand.
                if (m_ST_Status == 0) //  If ST_Status = 0 Then The return status of RetnRTCfg()
                {
                    // List number 1 is the read list and 2 the write list, matching the later add
                    // and resolve calls; the failure flags are passed by ref so this call can set
                    // them for those later calls.
                    sMsgID = StartCIMIOList(1, DataSvrDLLAppContent.m_SSDRD_PDBackupStatus, StringTable.ErrorResettingSSDAvgReadIOListsReturnedCode,
                        ref m_SSDRD_SL_Failed, ref m_SSDRD_RL_Failed, out iStat);
                    // Jumping to FIN skips the rest of the setup but still adds the routine suffix
                    // and logs.
                    if (sMsgID != "") goto FIN;
                    sMsgID = StartCIMIOList(2, DataSvrDLLAppContent.m_SSDWR_PDBackupStatus, StringTable.ErrorResettingSSDAvgWriteIOListsReturnedCode,
                        ref m_SSDWR_SL_Failed, ref m_SSDWR_RL_Failed, out iStat);
                    if (sMsgID != "") goto FIN;
                }
                TagInSsd tagInSsd;
                TagCVTB tagCVTB;
                short xInitStatus;

                int iTID;

                // The ordered TID list drives the walk and each entry is looked up in the
                // dictionary; a TID missing from the dictionary throws, and the catch turns that
                // into the returned message.
                foreach (string sTID in AppContentBase.m_lstTIDOfTagInSsd)
                {
                    tagInSsd = AppContentBase.m_dicTIDTagInSsd[sTID];
                    iTID = tagInSsd.TID;

                    // Tags with no averaging period, no steady-state span and no trending get no
                    // list items at all.
                    if (tagInSsd.AveragePeriod > 0 || tagInSsd.SSTimeSpan > 0 || tagInSsd.TrendOn)
                    {
                        // Only tags bound to a device get a read item; a tag with an empty device
                        // string can still get write items below.
                        if (tagInSsd.CIMIODevice != "")
                        {
                            // When m_DisableCimio is nonzero the CVTB buffer may be seeded from
                            // the tag's configured test value.
                            if (!(AppContentBase.m_DisableCimio == 0))
                            {
                                tagCVTB = AppContentBase.m_dicTIDTagCVTB[tagInSsd.TID.ToString()];
                                // Maps the test status onto a quality: TestValueStatus 1 gives 0,
                                // 0 gives 1, 3 gives 2; only a result of 0 together with a current
                                // quality that GoodQual rates 0 copies the test value and its text
                                // into the buffer.
                                xInitStatus = (short)Math.Abs(tagInSsd.TestValueStatus - 1);
                                if (xInitStatus == 0 && QualUtils.GoodQual(tagCVTB.ValQual) == 0)
                                {
                                    tagCVTB.ValQual = xInitStatus;
                                    tagCVTB.Value = (float)tagInSsd.TestValue;
                                    tagCVTB.CharVal = tagInSsd.TestValueChar;
                                }
                            }
                            // The read item uses the tag's own TID and name; the read-list start
                            // flag is passed by value and the others by ref.
                            sMsgID = AddItemToCIMIOList(1, m_SSDRD_PDBackupStatus, iTID, tagInSsd.Name, StringTable.ErrorAddingTagToIOReadListReturnedCode,
                                m_SSDRD_SL_Failed, ref m_SSDRD_RL_Failed, ref m_SSDRD_AI_Failed, out iStat);
                            if (sMsgID != "") goto FIN;
                            if (iStat != 0) goto FIN;
                        }

                        // Write items are added only if starting the write list did not fail.
                        if (!m_SSDWR_SL_Failed)
                        {
                            // Do not write into the PV tag. not used by client code
                            if (tagInSsd.SSTimeSpan > 0 && tagInSsd.SSOutTID > 0)
                            {
                                // The output tag's name comes from the same dictionary, so an
                                // SSOutTID with no entry there throws and ends the method through
                                // the catch.
                                sMsgID = AddItemToCIMIOList(2, m_SSDWR_PDBackupStatus, tagInSsd.SSOutTID, AppContentBase.m_dicTIDTagInSsd[tagInSsd.SSOutTID.ToString()].Name,
                                    StringTable.ErrorAddingTagToIOWriteListReturnedCode, m_SSDWR_SL_Failed, ref m_SSDWR_RL_Failed, ref m_SSDWR_AI_Failed, out iStat);
                                if (sMsgID != "") goto FIN;
                                if (iStat != 0) goto FIN;
                            }
                           
                            // Same as the steady-state output, for the average output tag.
                            if ( tagInSsd.AveragePeriod > 0 &&  tagInSsd.AvgOutTID > 0)
                            {
                                sMsgID = AddItemToCIMIOList(2, m_SSDWR_PDBackupStatus, tagInSsd.AvgOutTID, AppContentBase.m_dicTIDTagInSsd[tagInSsd.AvgOutTID.ToString()].Name,
                                        StringTable.ErrorAddingTagToIOWriteListReturnedCode, m_SSDWR_SL_Failed, ref m_SSDWR_RL_Failed, ref m_SSDWR_AI_Failed, out iStat);
                                if (sMsgID != "") goto FIN;
                                if (iStat != 0) goto FIN;
                            }
                        }
                    }
                }


                // The read list is now resolved
                sMsgID = ResolveCIMIOList(1, m_SSDRD_PDBackupStatus, StringTable.ErrorResolvingSSDAvgIOReadListReturnedCode,
                    StringTable.NonfatalErrorResolvingSSDAvgIOReadListReturnedCode, m_SSDRD_SL_Failed, ref m_SSDRD_RL_Failed, out iStat);
                // The write list is resolved only if resolving the read list returned no message.
                if (sMsgID != "") goto FIN;

                // This last call sets the iStat the caller sees; its message reaches FIN without a
                // jump because it is the final step.
                sMsgID = ResolveCIMIOList(2, m_SSDWR_PDBackupStatus, StringTable.ErrorResolvingSSDAvgIOWriteListReturnedCode,
                    StringTable.NonfatalErrorResolvingSSDAvgIOWriteListReturnedCode, m_SSDWR_SL_Failed, ref m_SSDWR_RL_Failed, out iStat);
            }
            catch (Exception ex)
            {
                // Any exception becomes the returned message, message and stack trace on separate
                // lines.
                sMsgID = ex.Message + "\r\n" + ex.StackTrace;
            }

        FIN:
            if (sMsgID.Length > 0)
            {
                // Appends the class name and method signature as a Routine= line, so a logged
                // message names the method that failed.
                sMsgID = sMsgID + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                // Logs to the path the caller passed, not to the shared SSD log used by the other
                // routines.
                MessageUtils.LogMessage(sLogFilePathName, sMsgID);

            }
            return (sMsgID);
        }

        //-----------------------------------
        //     Clean up what we did in InitializeSSDLists
        //-----------------------------------
        public static void ClearTagCols()
        {
            // Errors here are only logged; the method neither returns nor throws them.
            string sMsgID = "";
            try
            {
                AppContentBase.m_lstSSDTagTID.Clear();
                AppContentBase.m_lstAvgTagTID.Clear();

                // Setting the dictionary to null after clearing means a second call would fail
                // without this check, and later code must create a new dictionary before use.
                if (m_dicSigTIDSignal != null)
                {
                    m_dicSigTIDSignal.Clear();
                    m_dicSigTIDSignal = null;
                }

                // Unlike the signal dictionary, this one is set to null whether or not it existed.
                if (m_dicPWSigNameTID != null)
                {
                    m_dicPWSigNameTID.Clear();
                }
                m_dicPWSigNameTID = null;
               
                // Each dictionary is cleared together with the list that orders its keys, keeping
                // the pairs in step; loops over these lists then see no entries until reloaded.
                AppContentBase.m_dicTIDTagInSsd.Clear();
                AppContentBase.m_lstTIDOfTagInSsd.Clear();

                AppContentBase.m_dicTagNameUTID.Clear();

                AppContentBase.m_dicTIDTagCVTB.Clear();
                AppContentBase.m_lstTagCVTBTID.Clear();

                AppContentBase.m_dicVIDVar.Clear();
                AppContentBase.m_lstVID.Clear();

                AppContentBase.m_dicTIDFormulaTag.Clear();
                AppContentBase.m_lstFormulaTID.Clear();
            }
            catch (Exception ex)
            {
                sMsgID = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sMsgID.Length > 0)
            {
                sMsgID = sMsgID + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sMsgID, true);
            }
        }
        //-----------------------------------
        //   Get the tag name from the internal table based on tag ID.
        //-----------------------------------
        public static string GetTagNameByID(int iTID)
        {
            // Returns the upper-cased name, or an empty string when the TID is 0 or has no entry;
            // for example 42 is looked up under the key "42".
            string sStat = "";
            string sTID;
            string tagName = "";
            try
            {
                // A TID of 0 stands for no tag and returns an empty name without a lookup.
                if (iTID == 0) goto FIN;

                sTID = iTID.ToString();
                if (AppContentBase.m_dicTIDTagInSsd.ContainsKey(sTID))
                    tagName = AppContentBase.m_dicTIDTagInSsd[sTID].Name.ToUpper();
            }
            catch (Exception ex)
            {
                sStat = ex.Message + "\r\n" + ex.StackTrace;
            }
        FIN:
            if (sStat.Length > 0)
            {
                sStat = sStat + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                throw new Exception(sStat);
            }
            return (tagName);
        }
        //-----------------------------------
        //   Augment the tagname of all tags member of Planwork as read ignore,
        //   will not read from DCS
        //-----------------------------------
        public static string SetReadIgnore()
        {
            // Returns an empty string on success, or the error text with routine suffix; the text
            // is not logged here, so logging is left to the caller.
            string msgs = "";
            try
            {
                int i;
                AOLVar xVar;
                TagInSsd xTag;

                // First pass clears the flag on every tag so a tag no longer referenced as an
                // output loses it; this must run before the marking passes, or their flags would
                // be wiped.
                foreach (var sTID in AppContentBase.m_lstTIDOfTagInSsd)
                {
                    if(AppContentBase.m_dicTIDTagInSsd.TryGetValue(sTID, out xTag))
                    {
                        xTag.DCSReadIgnore = 0;
                    }
                }
                foreach (var sTID in AppContentBase.m_lstTIDOfTagInSsd)
                {
                    if (AppContentBase.m_dicTIDTagInSsd.TryGetValue(sTID, out xTag))
                    {
                        // A positive AvgOutTID or SSOutTID names an output tag; zero or less means
                        // none. A referenced TID with no dictionary entry throws and stops
                        // marking, leaving flags set so far in place.
                        i = xTag.AvgOutTID;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xTag.SSOutTID;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;
                    }
                }

                // Each positive tag ID held by a variable is flagged the same way, covering its
                // target, result, implementation, update-time and update-flag tags.
                foreach (var sVID in AppContentBase.m_lstVID)
                {
                    if (AppContentBase.m_dicVIDVar.TryGetValue(sVID, out xVar))
                    {
                        i = xVar.TargetTag;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        //  RTOResultsBasis ignore
                        i = xVar.RTOResultsValue;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xVar.FCaseOutTag;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        //  Planworks for other RTO result tags

                        i = xVar.ShadowPrice;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xVar.ActiveConstraint;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xVar.RTOResultsMove;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xVar.ImplFlag;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xVar.ImplMove;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xVar.ImplTarget;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;


                        // Planworks for CtrlLastUpdateTime

                        i = xVar.CtrlLastUpdateTime1;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        i = xVar.CtrlLastUpdateTime2;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                        // Planworks for DMCPUpdateFlag
                        i = xVar.DMCPUpdateFlag;
                        if (i > 0)
                            AppContentBase.m_dicTIDTagInSsd[i.ToString()].DCSReadIgnore = 1;

                    }
                }

            }
            catch (Exception ex)
            {
                msgs = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (msgs.Length > 0)
            {
                msgs = msgs + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();

            }
            return (msgs);
        }
        //-----------------------------------
        //      Write All SSD Tag values from Databuffer and also clears the average and SS dumps of CVTB
        //-----------------------------------
        public static string SSDFlush()
        {
            // Holds the first failure message; it stays empty when the flush ends early on a
            // nonzero write-suppress status.
            string status = "";
            int iStat = 0;
            float xSig = 0;
            float xSigResolve = 0;
            float xSigForce = 0;
            try
            {

                // The resolving flag is set only around the configuration reload.
                m_ResolvingSSD = true;
                status = ReLoadRTCfg();
                m_ResolvingSSD = false;
                if (status != "") goto FIN;

                // GetWriteSuppressFlag logs and enqueues its own message; here a nonzero stat only
                // stops the flush.
                GetWriteSuppressFlag(out iStat);
                if (iStat != 0) goto FIN;

                // The shared steady-state and ramp flags and the local signal values are zeroed so
                // every signal write below sends 0.
                xSig = 0;
                AppContentBase.m_SteadyState = 0;
                AppContentBase.m_RampSS = 0;
                xSigForce = 0;

                // The call's message is stored in status within the condition; on failure the
                // signal name is added, and the error code only when iStat is nonzero, for example
                // 5 gives ".  " plus the ErrorCode text and " 5".
                if (!string.IsNullOrEmpty(status = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigInitSS", ref xSig, out iStat)))
                {
                    status = status + "\r\n" + StringTable.ERRORInitializingSignal + " SigInitSS" + ((iStat == 0) ? "" : ".  "
                        + StringTable.ErrorCode + " " + iStat.ToString());
                    goto FIN;
                }

                if (!string.IsNullOrEmpty(status = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigResolveSS", ref xSigResolve, out iStat)))
                {
                    status = status + "\r\n" + StringTable.ERRORInitializingSignal + " SigResolveSS" + ((iStat == 0) ? "" : ".  "
                        + StringTable.ErrorCode + " " + iStat.ToString());
                    goto FIN;
                }

                if (!string.IsNullOrEmpty(status = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigForceSS", ref xSigForce, out iStat)))
                {
                    status = status + "\r\n" + StringTable.ERRORInitializingSignal + " SigForceSS" + ((iStat == 0) ? "" : ".  "
                        + StringTable.ErrorCode + " " + iStat.ToString());
                    goto FIN;
                }

                // Writes the shared steady-state flag by ref, after it was zeroed above.
                if (!string.IsNullOrEmpty(status = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigSSDetect", ref AppContentBase.m_SteadyState, out iStat)))
                {
                    status = status + "\r\n" + StringTable.ERRORInitializingSignal + " SigSSDetect" + ((iStat == 0) ? "" : ".  "
                        + StringTable.ErrorCode + " " + iStat.ToString());
                    goto FIN;
                }

           
                if (!string.IsNullOrEmpty(status = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigRmpSSDetect", ref AppContentBase.m_RampSS, out iStat)))
                {
                    status = status + "\r\n" + StringTable.ERRORInitializingSignal + " SigRmpSSDetect" + ((iStat == 0) ? "" : ".  "
                        + StringTable.ErrorCode + " " + iStat.ToString());
                    goto FIN;
                }

                //  Reset Minor Scan and Major Scan Cycle Counter
                m_iCycle = 0;
                // Trend IDs and counts are reinitialized along with the minor and major cycle
                // counters.
                m_inCycle = 0;
                AppContentBase.ReinitializeTrendIDAndCount();
                // Every TID in the SSD and average lists must have a CVTB entry, or the lookup
                // throws and the flush ends in the catch.
                foreach (var sTID in AppContentBase.m_lstSSDTagTID)
                {
                    AppContentBase.m_dicTIDTagCVTB[sTID].InitSSD();
                }

                foreach (var sTID in AppContentBase.m_lstAvgTagTID)
                {
                    AppContentBase.m_dicTIDTagCVTB[sTID].InitAvg();
                }

                // The final status is whatever writing out the SSD list returns.
                status = WriteOutSSDList(out iStat);
            }
            catch (Exception ex)
            {
                status = ex.Message + "\r\n" + ex.StackTrace;
            }

        FIN:

            if (status.Length > 0)
            {
                status = status + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                // Failures are logged to the shared SSD log and also returned.
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, status);

            }
            return (status);

        }

        //-----------------------------------
        //      Load the models and their signal TIDs from the configuration database.
        //-----------------------------------
        public static string LoadModels()
        {
            // Returns an empty string on success; both tables are released in FIN on every path.
            string sMsgID = "";
            DataTable rsModelID = null;
            DataTable rsSigTIDMIDs = null;

            string sSQL;
            try
            {
                // Cleared first, so after a failure partway through the dictionary holds only the
                // models added before it.
                m_dicMIDModelRT.Clear();
               

                sSQL = "SELECT * "
                         + "FROM Models ORDER BY ModelName";
                sMsgID = SQLDBUtils.GetCliRS(m_cnSSDRTCfgDBSQL, sSQL, out rsModelID);
                if (sMsgID.Length > 0) goto FIN;

                // With no model rows the method ends with an empty message, logs success and
                // leaves the dictionary empty.
                if (rsModelID.Rows.Count <= 0) goto FIN;

                // The whole SigTIDMIDs table is read once and scanned again for each model.
                sSQL = "SELECT * "
                    + "FROM SigTIDMIDs ORDER BY SigName";
                sMsgID = SQLDBUtils.GetCliRS(m_cnSSDRTCfgDBSQL, sSQL, out rsSigTIDMIDs);
                if (sMsgID.Length > 0) goto FIN;

                ModelRT xModel;
                foreach (DataRow rsModel in rsModelID.Rows)
                {                   
                    xModel = new ModelRT();                                       
                    xModel.Name = rsModel["ModelName"].ToString();
                    // The casts unbox, so MID must be an int column, RunModelInRTOMode a bit,
                    // ApRunType a smallint and InitTimeOut a real; any other column type throws
                    // and is caught.
                    xModel.MID = (int)rsModel["MID"];
                   
                    // Signal MIDs and TIDs are assigned before the model's run settings are read.
                    sMsgID = LoadSigTIDMIDs(rsSigTIDMIDs, xModel);
                    if (sMsgID != "")
                        goto FIN;

                    xModel.RunModelInRTOMode = (bool)rsModel["RunModelInRTOMode"];

                    xModel.APRunType = (APlusRunType)(short)rsModel["ApRunType"];
                    // For this run type an A-Plus model is forced into RTO mode, whatever the
                    // database value was.
                    if (xModel.APRunType == APlusRunType.InFC_Writeback_Off)
                    {
                        if (xModel.IsAPlusModel == true)
                        {
                            xModel.RunModelInRTOMode = true;
                        }
                    }

                    xModel.InitTimeOut = (float)rsModel["InitTimeOut"];
                    // A duplicate MID makes Add throw, which ends loading with the exception text.
                    m_dicMIDModelRT.Add(xModel.MID, xModel);
                    xModel = null;
                }
            }
            catch (Exception ex)
            {
                sMsgID = ex.Message + "\r\n" + ex.StackTrace;

            }

        FIN:

            if (rsModelID != null)
            {
                // Both tables are cleared and disposed on success and failure alike.
                rsModelID.Clear();
                rsModelID.Dispose();
                rsModelID = null;
            }

            if (rsSigTIDMIDs != null)
            {
                rsSigTIDMIDs.Clear();
                rsSigTIDMIDs.Dispose();
                rsSigTIDMIDs = null;
            }

            if (sMsgID.Length > 0)
            {
                sMsgID = sMsgID + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sMsgID, true);
            }
            else
            {
                // The success message is logged even when the Models table had no rows.
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, StringTable.ModelsTableHasBeenLoadedSuccessfully, true);
            }
            return (sMsgID);
        }
        //-----------------------------------
        //      Assign the MID and TID of the model's signals from the SigTIDMIDs rows.
        //-----------------------------------
        private static string LoadSigTIDMIDs(DataTable rs, ModelRT xModel)
        {
            // Returns an empty string on success; the message is not logged here, so LoadModels
            // handles that.
            string sMsgID = "";

            try
            {
                int model_MID;
                string sigName;
                string sigNameUC;

                model_MID = xModel.MID;
                foreach (DataRow rsSig in rs.Rows)
                {
                    // Rows for other models are skipped, so each call scans every row of the
                    // table.
                    if ((int)rsSig["MID"] != model_MID)
                        continue;

                    sigName = rsSig["SigName"].ToString();
                    sigNameUC = sigName.ToUpper();

                    // Names are matched upper-cased; a name missing from the model stops the scan,
                    // and signals matched before it keep their new IDs.
                    if (!xModel.m_dicSigNameUAOLSignal.ContainsKey(sigNameUC))
                    {
                        sMsgID = "m_dicSigNameUAOLSingal" + string.Format(StringTable.DoesNotContainSignal, sigName);
                        goto FIN;
                    }
                    else
                    {
                        AOLSignal xSig = xModel.m_dicSigNameUAOLSignal[sigNameUC];
                        xSig.MID = model_MID;
                        // Copies the model's MID and the row's TID onto the signal object held by
                        // the model.
                        xSig.TID = (int)rsSig["TID"];
                    }
                }
            }
            catch (Exception ex)
            {
                sMsgID = ex.Message + "\r\n" + ex.StackTrace;
            }

        FIN:
            if (sMsgID != "")
            {
                sMsgID = sMsgID + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return (sMsgID);
        }

        /// <summary>
        /// Stores the current local time with its millisecond and second fields removed; an
        /// exception is rethrown with the routine suffix.
        /// </summary>
        public static void SetTimeOfLastDataServerReading()
        {
            string sMsgID = "";
            try
            {
                m_TimeOfLastDataServerReading = DateTime.Now;
                // For example 10:17:43.250 loses 250 ms here and 43 s on the next line, giving
                // 10:17:00.
                m_TimeOfLastDataServerReading = m_TimeOfLastDataServerReading.AddMilliseconds(-m_TimeOfLastDataServerReading.Millisecond);
                m_TimeOfLastDataServerReading = m_TimeOfLastDataServerReading.AddSeconds(-m_TimeOfLastDataServerReading.Second);


            }
            catch (Exception ex)
            {
                sMsgID = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sMsgID != "")
            {
                sMsgID = sMsgID + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                throw new Exception(sMsgID);
            }
        }

        /// <summary>
        /// True only when m_RTOModelID_ForRTOWatch is 0 and the last successful suppress-flag read
        /// set m_RWSup to 2.
        /// </summary>
        public static bool WritebackSuppressed
        {
            get
            {
                return (m_RTOModelID_ForRTOWatch == 0 && m_RWSup == 2);
            }
        }
        //-----------------------------------
        //      Check the write suppress flag. If suppressed, do not write to out device.
        //-----------------------------------
        public static void GetWriteSuppressFlag(out int stat)
        {
            string msg = "";
            float xSig = 0;
            // stat starts at 0 and is otherwise set by the signal read.
            stat = 0;
            try
            {
                msg = ApoSigIO(AOLConstants.AOLSigReadIO, "SigWriteSup", ref xSig, out stat);
                if (msg != "")
                {
                    msg = msg + "\r\n" + string.Format(StringTable.ERRORGettingSignal, "SigWriteSup") + ((stat == 0) ? "" : ".  "
                        + StringTable.ErrorCode + " " + stat.ToString());
                    goto FIN;
                }

                // Only an exact value of 1.0 means suppressed; any other value, such as 0 or 2,
                // gives 1, and a failed read leaves m_RWSup unchanged.
                if (xSig == 1.0F)
                {
                    m_RWSup = 2;  // SUP
                }
                else
                {
                    m_RWSup = 1;  // OK
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message + "\r\n" + ex.StackTrace;

            }
        FIN:
            if (msg != "")
            {
                msg = msg + "\r\n" + "Routine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                // Logging and queueing are wrapped so a failure in either is ignored and the
                // method still returns normally.
                try
                {
                    // Log message.
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, msg, true);

                    // Enqueue the message.
                    MessageUtils.EnqueueMessage(msg, true);
                }
                catch
                {
                    // Do not care if the message cannot be enqueued.
                }
            }
        }
    }

}
