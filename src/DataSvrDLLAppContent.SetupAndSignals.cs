/*
 * Loads the Setup row and the signal table into shared static state, and drives the CIMIO list
 * calls that move signal values in and out. Every method returns an empty string on success, or a
 * message ending in "Routine=" plus the class and method signature. The usual order is LoadSetup,
 * which starts the IO list through StartList, then LoadSigs, then InitializeSignalLists. ApoSigIO
 * then reads and writes single values by signal name, and GetModelWiseSignalValue reads one
 * model's values. The signal methods lock m_SigDicLockObj, so the dictionaries are rebuilt and
 * read under the same lock.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using AOLUtils;
using AOLLocalization.Properties;

using BelneLia.AO.DUtils;
#endregion

namespace WelveNex
{
    public partial class DataSvrDLLAppContent : ClientAppContent
    {
        #region SSU public methods
        /// <summary>
        /// Reads only the first Setup row into static fields and returns "" on success. A failed
        /// query, an empty table, a column whose boxed type differs from the cast (int, float,
        /// short, bool, string) or a DBNull in a non-string column all end in an error string. The
        /// last two throw inside the try and are caught.
        /// </summary>
        public static string LoadSetup(SqlConnection cn, out int iOutStatus)
        {
            string sRet = "";
            DataTable dtSS = null;
            DataRow drSS;
            string sCmd = string.Empty;
            iOutStatus = 0;
            try
            {
                MessageUtils.LogMessageToSSDLog(m_fnSSDLog, Resources.LoadingSetupTable, true);

                // The watched model id is cleared here on each load. The EOModel column goes to a
                // separate field further down, so GetModelWiseSignalValue returns 0 values until
                // something else sets this id.
                m_RTOModelID_ForRTOWatch = 0;

                sCmd = "SELECT * FROM Setup";
                // An empty result string means the query worked. Anything else is jumped straight
                // to LError, which still disposes the table and appends the routine name.
                sRet = SQLDBUtils.GetCliRS(cn, sCmd, out dtSS);
                if (sRet.Length > 0)
                    goto LError;
                if (dtSS.Rows.Count <= 0)
                {
                    sRet = Resources.ThereIsNoRecordInSetupTable;
                    goto LError;
                }
                // Only row 0 is used; any further Setup rows are ignored.
                drSS = dtSS.Rows[0];
                m_MaxLogFileSize = (int)drSS["MaxLogFileSize"];

                m_SSColFreq = (float)drSS["SSColFreq"];
                m_SSCalcFreq = (float)drSS["SSCalcFreq"];
                // The calculation interval cannot be shorter than the collection interval. For
                // example, SSColFreq 5 and SSCalcFreq 2 makes SSCalcFreq 5, and a warning is both
                // logged and queued.
                if (m_SSCalcFreq < m_SSColFreq)
                {
                    m_SSCalcFreq = m_SSColFreq;
                    string sNumberOfMinutesBetweenTwoSteadyStateCalculationsMustBeGreaterOrEqualToTheNumberOfMinutesBBBB = Resources.NumberOfMinutesBetweenTwoSteadyStateCalculationsMustBeGreaterOrEqualToTheNumberOfMinutesBBBB;
                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sNumberOfMinutesBetweenTwoSteadyStateCalculationsMustBeGreaterOrEqualToTheNumberOfMinutesBBBB, true);
                    MessageUtils.EnqueueMessage(sNumberOfMinutesBetweenTwoSteadyStateCalculationsMustBeGreaterOrEqualToTheNumberOfMinutesBBBB, true);
                }
                m_SSOffset = (short)drSS["SSOffset"];
                m_SSResFreq = (float)drSS["SSResFreq"];
                // This is the same clamp for SSResFreq: a value below SSColFreq is raised to
                // SSColFreq, and the user is told.
                if (m_SSResFreq < m_SSColFreq)
                {
                    m_SSResFreq = m_SSColFreq;
                    string sResFreqMsg = Resources.MaximumAmountOfTimeInMinutesRequiredForAConfigurationChangeToBeAbsorbedByDataServerMustBeBBB;
                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sResFreqMsg, true);
                    MessageUtils.EnqueueMessage(sResFreqMsg, true);
                }
                m_SSMaxBadValues = (short)drSS["SSMaxBADVALues"];
                m_SSMaxBadTags = (short)drSS["SSMaxBadTags"];
                m_SSCycleTol = (float)drSS["SSCycleTol"];
                m_SSDevStatFlag = (short)drSS["SSDevStatFlag"];
                m_SSFlatLineCount = (short)drSS["SSFlatLineCount"];
                m_CVTBSaveFreq = (short)drSS["CVTBSaveFreq"];

                m_bOneRTOModelOnly = false;
                m_RTOModelID_ForRTOWatch_FromSetupLoading = (int)drSS["EOModel"];

                m_MessageLevel = (short)drSS["MessageLevel"];
                // Abs folds negative stored values into "disabled". For example, -1 becomes 1, and
                // any nonzero value makes StartList skip the IO list start.
                m_DisableCimio = System.Math.Abs((short)drSS["DisableCimio"]);

                // StartList must run after m_DisableCimio is set above, because it reads that
                // field. An IO start failure does not come back as an error string here; only
                // exceptions or SetCIMIOFailureFlag messages do.
                sRet = StartList(out iOutStatus);
                if (sRet.Length > 0)
                    goto LError;

                m_ConnectListSize = (short)drSS["ConnectListSize"];
                // The four Cimio text columns may be NULL; they are stored as empty strings so
                // later code gets a string in every case.
                if (drSS["CimioSmartDesc"] == DBNull.Value)
                    m_CimioSmartDesc = "";
                else
                    m_CimioSmartDesc = (string)drSS["CimioSmartDesc"];

                if (drSS["CimioSmartUnits"] == DBNull.Value)
                    m_CimioSmartUnits = "";
                else
                    m_CimioSmartUnits = (string)drSS["CimioSmartUnits"];

                if (drSS["CimioAGDesc"] == DBNull.Value)
                    m_CimioAGDesc = "";
                else
                    m_CimioAGDesc = (string)drSS["CimioAGDesc"];

                if (drSS["CimioAGUnits"] == DBNull.Value)
                    m_CimioAGUnits = "";
                else
                    m_CimioAGUnits = (string)drSS["CimioAGUnits"];

                m_DebugPrintLevel = (short)drSS["DebugPrintLevel"];

                bool bTreatSuspectedAsGood = (bool)(drSS["TreatSuspectedAsGood"]);

                int iTaskCheckInterval = (int)drSS["TaskCheckInterval"];
                // The interval is floored at 10. For example, a stored 4 becomes 10 and 30 stays
                // 30.
                iTaskCheckInterval = Math.Max(10, iTaskCheckInterval);
                m_EngineCycleInterval_B = iTaskCheckInterval;

                if (bTreatSuspectedAsGood == true)
                {
                    m_TreatSuspectedAsGood = 1;
                }
                else
                {
                    m_TreatSuspectedAsGood = 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a bad cast on a column, becomes the message plus stack
                // trace. Control then falls through to the same cleanup as the goto paths.
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
        // Reached on success, on goto and after a catch. The table is cleared and disposed on
        // every path, and the success log line is written only when no error text exists.
        LError:
            if (dtSS != null)
            {
                dtSS.Clear();
                dtSS.Dispose();
                dtSS = null;
            }
            // The error code suffix is added only when iOutStatus is nonzero. StartList resets it
            // to 0 even after a failed start, so the suffix is normally absent.
            if (sRet.Length > 0)
                sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString() +
                    (iOutStatus == 0 ? "" : ".  " + Resources.ErrorCode + " " + iOutStatus.ToString());
            else
                MessageUtils.LogMessageToSSDLog(m_fnSSDLog, Resources.SetupTableHasBeenLoadedSuccessfully, true);
            return sRet;
        }
        /// <summary>
        /// Starts the CIMIO IO list at most once per process. It does nothing when the list was
        /// already started or CIMIO is disabled by Setup.
        /// </summary>
        public static string StartList(out int iOutStatus)
        {
            string sRet = string.Empty;
            iOutStatus = 0;
            try
            {
                // Both skip conditions return "" as success, with iOutStatus still 0.
                if (m_ListStarted || m_DisableCimio != 0)
                    goto LError;
                // Action code 1 with zero list and item ids, passing GetAValueForDataServer as the
                // value callback. The outcome comes back through iOutStatus.
                BelneLia.AO.DUtils.Lstio.apo_lstio(
                    1,
                    0,
                    0,
                    GetAValueForDataServer,
                    ref iOutStatus);
                // A nonzero status is kept in m_ST_Status and the out value is reset to 0, so the
                // caller does not see it as an error. InitializeSignalLists later tests
                // m_ST_Status and skips creating the signal lists when it is nonzero.
                if (iOutStatus != 0)
                {
                    m_ST_Status = iOutStatus;
                    iOutStatus = 0;
                    sRet = SetCIMIOFailureFlag(true);
                    if (sRet != string.Empty)
                        goto LError;
                    string sErr2 = string.Format(Resources.ErrorInitializingIOListsReturnedErrorCodeWillCheckWhetherProcessDataCanBeUsedAsBackupLater, m_ST_Status.ToString());
                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sErr2);
                    MessageUtils.EnqueueMessage(sErr2, true);
                }
                // The list is marked started even after a failed start, so later calls do not
                // retry it.
                m_ListStarted = true;
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
        LError:
            if (sRet.Length > 0)
                sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            return sRet;
        }

        /// <summary>
        /// Rebuilds the TID-to-signal and name-to-TID dictionaries under m_SigDicLockObj. Signals
        /// from the SigTIDs table come first, then signals owned by each loaded model.
        /// m_dicMIDModelRT and m_dicTIDTagCVTB must already be filled, since TIDs are looked up
        /// there.
        /// </summary>
        public static string LoadSigs(SqlConnection cn)
        {
            lock (m_SigDicLockObj)
            {
                string sRet = string.Empty;
                string sCmd = string.Empty;

                string sTID;
                int iTID;
                TagCVTB tagCVTB = null;
                float rValue;
                DataTable dtSigTID = null;

                try
                {
                    // Both dictionaries are dropped and recreated on each call, so a reload never
                    // merges with older content.
                    if (m_dicSigTIDSignal != null)
                    {
                        m_dicSigTIDSignal.Clear();
                        m_dicSigTIDSignal = null;
                    }

                    if (m_dicPWSigNameTID != null)
                    {
                        m_dicPWSigNameTID.Clear();
                        m_dicPWSigNameTID = null;
                    }

                    m_dicSigTIDSignal = new Dictionary<int, AOLSignal>();
                    m_dicPWSigNameTID = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

                    // Ordered by TID, so the duplicate message names the lower TID's row as the
                    // first user.
                    sCmd = "SELECT * FROM SigTIDs ORDER BY TID";
                    sRet = SQLDBUtils.GetCliRS(cn, sCmd, out dtSigTID);
                    if (sRet.Length > 0)
                        goto LError;

                    AOLSignal tmpAOLSignal;
                    foreach (DataRow drSigTID in dtSigTID.Rows)
                    {
                        iTID = (int)drSigTID["TID"];
                        // Rows with TID 0 have no tag and are skipped, so they never reach either
                        // dictionary.
                        if (iTID == 0)
                            continue;
                        tmpAOLSignal = new AOLSignal(drSigTID["SigName"].ToString());
                        tmpAOLSignal.TID = iTID;
                        sTID = iTID.ToString();
                        // A TID already in the dictionary stops the whole load with a message
                        // naming both signals.
                        sRet = CheckDoubleUseOfSignalTag(tmpAOLSignal);
                        if (sRet != "")
                            goto LError;
                        // The check above has just returned "", so the TID is not in the
                        // dictionary yet. The lookup inside SignalTagUsedTwice then finds nothing
                        // and the call has no effect.
                        SignalTagUsedTwice(iTID, tmpAOLSignal.Name);
                        m_dicSigTIDSignal.Add(iTID, tmpAOLSignal);
                        // When m_InitSignalValues is set, a tag whose quality is Uncertain or
                        // InitialValue takes the signal's default value and is marked Good. A
                        // missing CVTB entry for the TID throws and ends the load.
                        if (m_InitSignalValues)
                        {
                            tagCVTB = m_dicTIDTagCVTB[sTID];
                            if (tagCVTB.ValQual == (short)DataQuality.Uncertain ||
                                tagCVTB.ValQual == (short)DataQuality.InitialValue)
                            {
                                sRet = SignalUtils.GetSigTagDefaultValue(tmpAOLSignal.Name, out rValue);
                                if (sRet != "")
                                    goto LError;
                                tagCVTB.ValQual = (short)DataQuality.Good;
                                tagCVTB.Value = rValue;
                            }
                        }
                        // Add throws if two rows share a signal name, in any letter case. The catch
                        // then ends the load with that exception text.
                        m_dicPWSigNameTID.Add(tmpAOLSignal.Name, tmpAOLSignal.TID);
                    }
                    dtSigTID.Clear();
                    dtSigTID.Dispose();
                    dtSigTID = null;

                    // Model signals are added to the TID dictionary but not to the name
                    // dictionary. ApoSigIO resolves names through that name dictionary, so it only
                    // finds signals from the SigTIDs table.
                    foreach (ModelRT tmpModelRT in m_dicMIDModelRT.Values)
                    {
                        foreach (var keyValue in tmpModelRT.m_dicSigNameUAOLSignal)
                        {
                            sRet = CheckDoubleUseOfSignalTag(keyValue.Value);
                            if (sRet != "")
                                goto LError;
                            iTID = keyValue.Value.TID;
                            // The duplicate check runs before this test, but it returns "" for TID
                            // 0, so untagged model signals pass and are skipped here.
                            if (iTID != 0)
                            {
                                sTID = iTID.ToString();
                                SignalTagUsedTwice(iTID, keyValue.Value.Name);
                                m_dicSigTIDSignal.Add(iTID, keyValue.Value);

                                // Unlike the table signals, model signals with Uncertain or
                                // InitialValue quality are set to 0 and Good, whatever
                                // m_InitSignalValues holds.
                                tagCVTB = m_dicTIDTagCVTB[sTID];
                                if (tagCVTB.ValQual == (short)DataQuality.Uncertain ||
                                    tagCVTB.ValQual == (short)DataQuality.InitialValue)
                                {
                                    rValue = (float)0;
                                    tagCVTB.ValQual = (short)DataQuality.Good;
                                    tagCVTB.Value = rValue;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }
            // Errors are both logged here and returned, so the caller gets the same text that went
            // to the SSD log.
            LError:
                if (sRet.Length > 0)
                {
                    sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sRet);
                }
                else
                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, " " + Resources.SignalsTableHasBeenLoadedSuccessfully, true);
                return sRet;
            }
        }

        /// <summary>
        /// Returns "" when the signal has TID 0 or its TID is not yet in m_dicSigTIDSignal.
        /// Otherwise it returns a message naming the tag and both signals, so callers must run it
        /// before adding the signal.
        /// </summary>
        private static string CheckDoubleUseOfSignalTag(AOLSignal xAOLSignalToBeAdded)
        {
            string sRet = "";
            try
            {
                int iTID = xAOLSignalToBeAdded.TID;
                if (iTID == 0)
                    goto LError;

                string sTID = iTID.ToString();
                // This is the normal case for a first use of a tag: no message is built.
                if (m_dicSigTIDSignal.ContainsKey(iTID) == false)
                    goto LError;

                #region Not allowed use of same Signal tag (or machine tag)
                string sPhra1, sPhra2;

                sRet = PhraseForASigTag(m_dicSigTIDSignal[iTID], out sPhra1);
                if (sRet != "")
                    goto LError;

                sRet = PhraseForASigTag(xAOLSignalToBeAdded, out sPhra2);
                if (sRet != "")
                    goto LError;

                // The tag name comes from m_dicTIDTagInSsd keyed by the TID string. The two
                // phrases say where the tag is already used and where it was about to be used
                // again.
                sRet = string.Format(Resources.TagIsUsedForMoreThanOnceAnd,
                    AppContentBase.m_dicTIDTagInSsd[sTID].Name, sPhra1, sPhra2);
                #endregion Not allowed use of same signal tag (or machine tag)
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
        LError:
            if (sRet != "")
            {
                sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sRet;
        }
        
        /// <summary>
        /// Builds the phrase naming a signal and, when it belongs to a model, that model. For
        /// example, signal FEED with MID 3 in model Crude gives "for signal FEED in model Crude".
        /// </summary>
        private static string PhraseForASigTag(AOLSignal xAOLSignal, out string sPhrase)
        {
            string sRet = "";
            sPhrase = "";
            try
            {
                int iMID = xAOLSignal.MID;
                sPhrase = "for signal " + xAOLSignal.Name;
                // MID 0 or less means the signal belongs to no model, so no model name is added. A
                // positive MID missing from m_dicMIDModelRT throws and returns an error.
                if (iMID > 0)
                    sPhrase = sPhrase + " in model " + m_dicMIDModelRT[iMID].Name;
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sRet != "")
            {
                sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sRet;
        }

        /// <summary>
        /// Reads or writes one signal value by name under m_SigDicLockObj. iAct picks the
        /// direction. The value is taken from or stored into the tag's CVTB entry, with CIMIO list
        /// calls for signals that are connected. Any error with a message ends with iOutStatus set
        /// to -622, and the earlier code is kept inside the message text.
        /// </summary>
        public static string ApoSigIO(short iAct, string sSigName, ref float rVal, out int iOutStatus)
        {
            lock (m_SigDicLockObj)
            {
                string sRet = string.Empty;
                int iTemp = 0;
                short iOnline = 0, iOffline = 1;
                AOLSignal aolSignal;
                short iErrorIndex = 0;

                iOutStatus = 0;
                try
                {
                    sSigName.ToUpper();
                    // iErrorIndex records how far the method got, and the text "EI=" carries it.
                    // For example, EI=10 means the name was not found in m_dicPWSigNameTID, 20 the
                    // TID had no signal, and 30 no CVTB entry.
                    iErrorIndex = 10;
                    int iTID = m_dicPWSigNameTID[sSigName];
                    string sTID = iTID.ToString();
                    iErrorIndex = 20;
                    aolSignal = m_dicSigTIDSignal[iTID];
                    iErrorIndex = 30;
                    TagCVTB tagCVTB = m_dicTIDTagCVTB[sTID];
                    iErrorIndex = 40;

                    iOnline = 0;
                    iOffline = 1;
                    iErrorIndex = 50;
                    if (iAct == (short)OperationType.Read)
                    {
                        // Only External signals, and only while m_SigOnline is 0, refresh the read
                        // list (id 5) before the value is taken. Other signals return whatever the
                        // CVTB holds now.
                        if (aolSignal.DcsFlag == (short)ConnectionType.External && m_SigOnline == iOnline)
                        {
                            #region Get IO Read List
                            sRet = GetCIMIOList(5,
                                m_SIGRD_PDBackupStatus,
                                m_dicDSNameUTagNameUTagPDIOSIGRD,
                                Resources.ErrorGettingDataForSSDReadListViaCIMIOReturnedCode,
                                Resources.NonfatalErrorGettingDataForSSDReadListViaCIMIOReturnedCode,
                                Resources.ThereWasErrorResolvingSSDAvgIOReadList,
                                m_SIGRD_RL_Failed,
                                out iTemp);
                            // The status becomes twice the sign of iTemp; for example, -5 gives
                            // -2. When there is no message, LError adds nothing and leaves that ±2
                            // in place, returning "" without setting rVal.
                            if ((sRet != "") || (iTemp != 0))
                            {
                                if (iTemp != 0)
                                    iOutStatus = 2 * (System.Math.Abs(iTemp) / iTemp);
                                goto LError;
                            }
                            #endregion Get IO Read List
                        }

                        // rVal is set before the quality test, so the caller gets the stored value
                        // even when it then receives the bad-quality error.
                        rVal = tagCVTB.Value;
                        if (tagCVTB.ValQual == (short)DataQuality.Good)
                            goto LEnd;
                        // -3 appears only inside the message as the error code. LError then
                        // replaces the out value with -622.
                        iOutStatus = -3;
                        sRet = string.Format(Resources.BadQualityFlagFor, sSigName);
                    }
                    else if (iAct == (short)OperationType.Write)
                    {
                        // The CVTB is updated and marked Good before any IO is tried, so the
                        // stored value changes even if the write to the list fails later.
                        tagCVTB.ValQual = (short)DataQuality.Good;
                        tagCVTB.Value = rVal;

                        // Only WriteBack signals, and only while m_SigOnline is 0, are sent out
                        // through the write list. Other signals only get the CVTB update and the
                        // flag handling below.
                        if (aolSignal.DcsFlag == (short)SignalType.WriteBack && m_SigOnline == iOnline)
                        {
                            #region Put IO Write List
                            string sErr;
                            // With writeback suppressed, nothing goes out and no error is
                            // returned; the skip is logged only at Verbose message level.
                            if (WritebackSuppressed)
                            {
                                if (m_MessageLevel >= Enums.MessageLevel.Verbose)
                                {
                                    sErr = string.Format(Resources.WriteSuppressIsEnabledTagValueForSignalIsNotSentBackToHistorian, tagCVTB.Name, sSigName);
                                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sErr, true);
                                }
                            }
                            else
                            {
                                if (m_SIGWR_RL_Failed == false)		// only try to write CIMIO list if it is OK
                                {
                                    #region routine write first place 
                                    // The per-item write flag is set to 1 (iOffline) under
                                    // Lstio.monitorSyncObject before the list write. Pulse wakes
                                    // one thread waiting on that object before the lock is
                                    // released.
                                    Monitor.Enter(Lstio.monitorSyncObject);
                                    try
                                    {
                                        Lstio.apo_lstwfl(iTID, iOffline);
                                    }
                                    finally
                                    {
                                        Monitor.Pulse(Lstio.monitorSyncObject);
                                        Monitor.Exit(Lstio.monitorSyncObject);
                                    }
                                    // Action 6 on list 6 for this TID writes the item through
                                    // CIMIO, with the result in iTemp.
                                    Lstio.apo_lstio(
                                        6,
                                        6,
                                        iTID,
                                        GetAValueForDataServer,
                                        ref iTemp);
                                    // On a CIMIO write failure, the backup setting decides what
                                    // happens. UseCurrentValues writes the value straight to
                                    // process data and carries on; any other setting is an error.
                                    if (iTemp != 0)
                                    {
                                        if (m_SIGWR_PDBackupStatus == PDBackupStatusEnum.UseCurrentValues)
                                        {
                                            sErr = string.Format(Resources.ErrorPuttingSignalWriteListViaCIMIOReturnedCodeWillTryToUseProcessData, iTemp.ToString());
                                            MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sErr);
                                            MessageUtils.EnqueueMessage(sErr, true);
                                            iOutStatus = 0;
                                            sRet = PDUtils.WriteCurrentValue
                                            (
                                                tagCVTB.DataSource,
                                                tagCVTB.Name,
                                                (TagDataType)tagCVTB.ValueDataType,
                                                tagCVTB.Value,
                                                tagCVTB.CharVal
                                            );
                                            if (sRet != "")
                                                goto LError;
                                        }
                                        else
                                        {
                                            // The code is 7 times the sign of iTemp; for example,
                                            // iTemp -4 gives -7. It appears in the message, and
                                            // LError then sets the out value to -622.
                                            iOutStatus = 7 * (System.Math.Abs(iTemp) / iTemp);
                                            sRet = string.Format(Resources.ERRORPuttingSignalWriteList);
                                            goto LError;
                                        }
                                    }
                                    #endregion routine write last place
                                }
                                else if (m_SIGWR_PDBackupStatus == PDBackupStatusEnum.UseCurrentValues)
                                {
                                    #region routine write first place 
                                    // The write list failed earlier, so the value goes straight to
                                    // process data and a notice is logged and queued.
                                    sRet = PDUtils.WriteCurrentValue
                                    (
                                        tagCVTB.DataSource,
                                        tagCVTB.Name,
                                        (TagDataType)tagCVTB.ValueDataType,
                                        tagCVTB.Value,
                                        tagCVTB.CharVal
                                    );
                                    if (sRet != "")
                                        goto LError;

                                    sErr = string.Format(Resources.SIGWRListFailedToResolveViaCIMIOProcessDataIsUsed);
                                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sErr);
                                    MessageUtils.EnqueueMessage(sErr, true);
                                    #endregion routine write last place
                                }
                                else
                                {
                                    // With no list and no process data backup the value is not
                                    // sent. This is only logged and queued, and the method still
                                    // returns "".
                                    sErr = string.Format(Resources.SIGWRListFailedToResolveViaCIMIOAndProcessDataCannotBeUsedAsBackup);
                                    MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sErr);
                                    MessageUtils.EnqueueMessage(sErr, true);
                                }
                            }
                            #endregion Put IO Write List
                        }
                        // The write flag goes back to 0 (iOnline) for every written signal,
                        // whether or not anything was sent. SetWriteOutFlag then records the
                        // outgoing write for the tag's data source and name.
                        Monitor.Enter(Lstio.monitorSyncObject);
                        try
                        {
                            Lstio.apo_lstwfl(iTID, iOnline);
                        }
                        finally
                        {
                            Monitor.Pulse(Lstio.monitorSyncObject);
                            Monitor.Exit(Lstio.monitorSyncObject);
                        }
                        sRet = SetWriteOutFlag(m_SIGWR_PDBackupStatus, m_dicDSNameUTagNameUTagPDIOSIGWR, tagCVTB.DataSource, tagCVTB.Name, tagCVTB.UseDSForOnline, false);
                        if (sRet != "")
                            goto LError;
                    }
                    else
                    {
                        // Any iAct other than Read or Write is rejected with -8, which ends as
                        // -622 after LError.
                        iOutStatus = -8;
                        sRet = string.Format(Resources.InvalidReadWriteFlag, iAct.ToString(), sSigName);
                    }
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }

            // Only results with a message get the routine, action, EI, code and signal name
            // appended, and then iOutStatus -622.
            LError:
                if (sRet.Length > 0)
                {
                    sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                    sRet = sRet + ".  iAct=" + iAct.ToString();
                    sRet = sRet + ".  EI=" + iErrorIndex.ToString();
                    sRet = sRet + (iOutStatus == 0 ? "" : ".  " + Resources.ErrorCode + " " + iOutStatus.ToString());
                    sRet = sRet + "  " + string.Format(Resources.SignalNameEquals, sSigName);
                    iOutStatus = -622;
                }
            // A good read jumps here, passing LError, so nothing is appended and iOutStatus stays
            // 0.
            LEnd:
                return sRet;
            }
        }

        /// <summary>
        /// Creates the CIMIO read (5) and write (6) lists, then goes through every loaded signal.
        /// Each one has its write flag reset and its DcsFlag set, and is added to one of the lists.
        /// Both lists are then resolved. LoadSigs must run first, since the loop reads
        /// m_dicSigTIDSignal.
        /// </summary>
        public static string InitializeSignalLists(out int iOutStatus)
        {
            lock (m_SigDicLockObj)
            {
                string sRet = "";

                iOutStatus = 0;
                try
                {
                    // m_ST_Status is nonzero when StartList failed. The lists are then not
                    // started, but the signals are still flagged, and the add and resolve calls
                    // still run with the current failure flags.
                    if (m_ST_Status == 0)
                    {
                        #region Signal read list
                        sRet = StartCIMIOList(
                            5,
                            m_SIGRD_PDBackupStatus,
                            Resources.ErrorInitializingSignalIOReadListReturnedCode,
                            ref m_SIGRD_SL_Failed,
                            ref m_SIGRD_RL_Failed,
                            out iOutStatus);
                        if (sRet != "")
                            goto LError;
                        #endregion Signal read list

                        #region Signal write list
                        sRet = StartCIMIOList(
                            6,
                            m_SIGWR_PDBackupStatus,
                            Resources.ErrorInitializingSignalIOWriteListReturnedCode,
                            ref m_SIGWR_SL_Failed,
                            ref m_SIGWR_RL_Failed,
                            out iOutStatus);
                        if (sRet != "")
                            goto LError;
                        #endregion Signal write list
                    }

                    // 0 is the value ApoSigIO treats as online for both reads and writes, so IO
                    // through the lists starts once this is set.
                    m_SigOnline = 0;	// IO active

                    #region Signals
                    int iTID;
                    TagInSsd tagItemInSsd;

                    // This includes model signals, because LoadSigs adds them to the same
                    // dictionary. A TID missing from m_dicTIDTagInSsd throws and ends the run.
                    foreach (AOLSignal tmpAOLSignal in m_dicSigTIDSignal.Values)
                    {
                        iTID = tmpAOLSignal.TID;
                        tagItemInSsd = AppContentBase.m_dicTIDTagInSsd[tmpAOLSignal.TID.ToString()];

                        // A single string-type signal stops the whole initialization.
                        if (tagItemInSsd.ValueDataType == (short)TagDataType.String)
                        {
                            sRet = string.Format(Resources.StringTypeSignalsNotCurrentlySupported, tmpAOLSignal.Name);
                            goto LError;
                        }

                        // The write flag for the TID is reset to 0 under the Lstio monitor, in the
                        // same way as after a write in ApoSigIO.
                        Monitor.Enter(Lstio.monitorSyncObject);
                        try
                        {
                            Lstio.apo_lstwfl(iTID, 0);
                        }
                        finally
                        {
                            Monitor.Pulse(Lstio.monitorSyncObject);
                            Monitor.Exit(Lstio.monitorSyncObject);
                        }

                        sRet = SetWriteOutFlag(m_SIGWR_PDBackupStatus, m_dicDSNameUTagNameUTagPDIOSIGWR, tagItemInSsd.DataSource, tagItemInSsd.Name, tagItemInSsd.UseDSForOnline, false);
                        if (sRet != "")
                            goto LError;

                        #region set dcs flag in signal
                        // DcsFlag is changed only for tags with a CIMIO device: SrcFlag "D" or "B"
                        // gives External, and anything else gives Internal. Tags without a device
                        // keep their old DcsFlag and go into no list.
                        if (tagItemInSsd.CIMIODevice != "")
                        {
                            if (tmpAOLSignal.SrcFlag == "D" || tmpAOLSignal.SrcFlag == "B")
                                tmpAOLSignal.DcsFlag = (short)ConnectionType.External;
                            else
                                tmpAOLSignal.DcsFlag = (short)ConnectionType.Internal;
                        }
                        #endregion set dcs flag in signal end

                        #region add signal to cimio list
                        // Signals whose DcsFlag equals SignalType.WriteBack go to the write list;
                        // every other signal with a device goes to the read list. Either call
                        // stops the loop on a message or a nonzero status.
                        if (tagItemInSsd.CIMIODevice != "")
                        {
                            if (tmpAOLSignal.DcsFlag == (short)SignalType.WriteBack)
                            {
                                sRet = AddItemToCIMIOList(
                                    6,
                                    m_SIGWR_PDBackupStatus,
                                    iTID,
                                    tmpAOLSignal.Name,
                                    Resources.ErrorAddingSignalToIOListSignalNameReturnedCode,
                                    m_SIGWR_SL_Failed,
                                    ref m_SIGWR_RL_Failed,
                                    ref m_SIGWR_AI_Failed,
                                    out iOutStatus);
                                if (sRet != "" || iOutStatus != 0)
                                    goto LError;
                            }
                            else
                            {
                                sRet = AddItemToCIMIOList(
                                    5,
                                    m_SIGRD_PDBackupStatus,
                                    iTID,
                                    tmpAOLSignal.Name,
                                    Resources.ErrorAddingSignalToIOListSignalNameReturnedCode,
                                    m_SIGRD_SL_Failed,
                                    ref m_SIGRD_RL_Failed,
                                    ref m_SIGRD_AI_Failed,
                                    out iOutStatus);
                                if (sRet != "" || iOutStatus != 0)
                                    goto LError;
                            }
                        }
                        #endregion add signal to cimio list
                    }

                    // The write list is resolved before the read list. A message from this call
                    // stops before the read list is resolved.
                    sRet = ResolveCIMIOList(
                        6,
                        m_SIGWR_PDBackupStatus,
                        Resources.ErrorResolvingSignalWriteListReturnedCode,
                        Resources.NonfatalErrorResolvingSignalWriteListReturnedCode,
                        m_SIGWR_SL_Failed,
                        ref m_SIGWR_RL_Failed,
                        out iOutStatus);
                    if (sRet != "")
                        goto LError;

                    // The result of this last resolve is what the method returns, since no check
                    // follows it.
                    sRet = ResolveCIMIOList(
                        5,
                        m_SIGRD_PDBackupStatus,
                        Resources.ErrorResolvingSignalReadListReturnedCode,
                        Resources.NonfatalErrorResolvingSignalReadListReturnedCode,
                        m_SIGRD_SL_Failed,
                        ref m_SIGRD_RL_Failed,
                        out iOutStatus);

                    #endregion Signals
                }
                catch (Exception ex)
                {
                    sRet = ex.Message + "\r\n" + ex.StackTrace;
                }
            // The error code suffix shows whichever iOutStatus the last list call returned.
            LError:
                if (sRet != "")
                    sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString() +
                        (iOutStatus == 0 ? "" : ".  " + Resources.ErrorCode + " " + iOutStatus.ToString());
                return sRet;
            }
        }
        /// <summary>
        /// Stops the SSD when a TID is already in m_dicSigTIDSignal. It logs the message and calls
        /// SSDManager.KillSSD. When the TID is absent, the lookup throws KeyNotFoundException,
        /// which is swallowed, and the method does nothing.
        /// </summary>
        public static void SignalTagUsedTwice(int iTID, string sSigName)
        {
            string sRet = string.Empty;
            try
            {
                // Not allowed: use the same tag TID twice either in same or among different models
                AOLSignal tmpAOLSignal = m_dicSigTIDSignal[iTID];
                sRet = string.Format(Resources.TagTIDForSignalHasBeenUsedAlreadyThisProblemMustBeFixedBeforeSSDCanBeLoadedNormally, 
                    iTID.ToString(), sSigName);
            }
            catch
            {
            }
            if (sRet.Length > 0)
            {
                sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                MessageUtils.LogMessageToSSDLog(m_fnSSDLog, sRet, true);
                SSDManager.KillSSD();
            }
        }

        /// <summary>
        /// Returns a signal's current value for the watched model, looked up by name. A missing
        /// model, signal, TID or CVTB entry is not an error: it returns "" with fValue 0. The
        /// method takes no lock.
        /// </summary>
        public static string GetModelWiseSignalValue(string sSigName, out float fValue)
        {
            string sRet = ""; 
            fValue = 0;
            try
            {
                // An id of 0 means no model is watched. LoadSetup resets the id to 0 on each load.
                if (m_RTOModelID_ForRTOWatch == 0)
                    goto LError;

                if (m_dicMIDModelRT.ContainsKey(m_RTOModelID_ForRTOWatch) == false)
                    goto LError;

                ModelRT tmpModelRT = m_dicMIDModelRT[m_RTOModelID_ForRTOWatch];

                // The model's dictionary is looked up with the uppercased name. For example,
                // "feed" finds the key "FEED".
                string sSigUName = sSigName.ToUpper();

                if (tmpModelRT.m_dicSigNameUAOLSignal.ContainsKey(sSigUName) == false)
                    goto LError;

                int iTID = tmpModelRT.m_dicSigNameUAOLSignal[sSigUName].TID;
                if (iTID == 0)
                    goto LError;

                string sTID = iTID.ToString();

                if (m_dicTIDTagCVTB.ContainsKey(sTID) == false)
                    goto LError;

                // Only the value is returned; the tag's quality is not checked here.
                fValue = m_dicTIDTagCVTB[sTID].Value;
            }
            catch(Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
        LError:
            if (sRet != "")
            {
                sRet = sRet + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sRet;
        }
        #endregion
    }
}
