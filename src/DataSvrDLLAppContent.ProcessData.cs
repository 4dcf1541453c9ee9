/*
 * Keeps in-memory tags supplied from external process data sources when those sources act as a
 * backup. EnsureEnoughTrendData back-fills trend ring buffers from history. The readiness checks
 * work out a status for each of four directions: SSD read, SSD write, signal read and signal
 * write. They also register ready tags into per-source dictionaries, which
 * InitializeListPDBackupStatus empties. GetOverallReadinessFlag combines the four statuses, and
 * ReadCurrentValues and WriteCurrentValues copy values between per-source TagPDIO dictionaries and
 * the tags. Every method returns an empty string on success and otherwise an error text with the
 * class and method name appended.
 */
using AOLLocalization.Properties;
using AOLUtils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Threading;


namespace WelveNex
{

    public partial class DataSvrDLLAppContent : ClientAppContent
    {
        /// <summary>
        /// Back-fills each eligible tag's trend ring buffer from process data history so it holds
        /// enough points for its averaging or steady-state window. Tags are grouped by upper-cased
        /// data source so that one helper and one connection serve each source. Per-source and
        /// per-tag failures are logged to the SSD log and rt is reset after each, so the return is
        /// non-empty only when an exception is caught.
        /// </summary>
        public static string EnsureEnoughTrendData()
        {
            string rt = "";
            TagCVTB tagCVTB = null;
            int iUsedStartPoint;
            string sSrc;
            Dictionary<string, List<string>> dicSrcUTIDList = new Dictionary<string, List<string>>();
            ProcessDataHelperBase pdHelper;
            List<Tuple<string, string>> lstTagNameUDataSource = new List<Tuple<string, string>>();
            try
            {

                if (AOLUtils.AppContentBase.m_DisableCimio != 0)
                    goto ExitRoutine;                // Disable CIMIO
                // Back-fill only runs while the shared trend count is below the buffer size.
                if (AppContentBase.m_CurrentTrendCount >= AppContentBase.m_NumDataPoints)
                    goto ExitRoutine;
                // On the first pass the reference time is set here, because every tag's m_EndTime
                // below is measured back from m_TimeOfLastDataServerReading.
                if (AppContentBase.m_CurrentTrendCount == 0)
                    SetTimeOfLastDataServerReading();

                foreach (string sTID in AppContentBase.m_lstTagCVTBTID)
                {
                    tagCVTB = AppContentBase.m_dicTIDTagCVTB[sTID];
                    // Reset before the skips so a skipped tag has zero extra points rather than a
                    // count left over from an earlier call.
                    tagCVTB.m_AdditionalPointsNeeded = 0;
                    // Only tags with an averaging period or a steady-state span, a non-string type
                    // and ReadyToBackup set are back-filled.
                    if (tagCVTB.ShouldHaveAverage == false && tagCVTB.SSTimeSpan == 0)
                        continue;
                    if (tagCVTB.ValueDataType == (short)TagDataType.PDString)
                        continue;
                    if (tagCVTB.ReadyToBackup == false)
                        continue;
                    // Points needed are the window length for the longer of the two periods, plus
                    // one, capped at the buffer size. If GetWinLen gave 10, 11 points are needed,
                    // and with 100 slots the cap does not apply.
                    iUsedStartPoint = Math.Max(tagCVTB.AveragePeriod, tagCVTB.SSTimeSpan);
                    iUsedStartPoint = AppContentBase.GetWinLen(iUsedStartPoint);
                    iUsedStartPoint = iUsedStartPoint + 1;
                    if (iUsedStartPoint > AppContentBase.m_NumDataPoints)
                        iUsedStartPoint = AppContentBase.m_NumDataPoints;
                    // A tag already holding that many points needs nothing.
                    if (tagCVTB.m_TrendValueCount >= iUsedStartPoint)
                        continue;
                    sSrc = tagCVTB.DataSource.ToUpper();
                    // Example with m_SSColFreq 1, 3 points held and 11 needed: 8 points are
                    // missing, m_EndTime is 3 minutes before the last reading (one interval back
                    // per held point), and m_StartTime is 8 + 15 = 23 minutes before m_EndTime.
                    tagCVTB.m_AdditionalPointsNeeded = iUsedStartPoint - tagCVTB.m_TrendValueCount;
                    tagCVTB.m_EndTime = m_TimeOfLastDataServerReading.AddMinutes((-tagCVTB.m_TrendValueCount * AppContentBase.m_SSColFreq));
                    tagCVTB.m_StartTime = tagCVTB.m_EndTime.AddMinutes((-tagCVTB.m_AdditionalPointsNeeded * AppContentBase.m_SSColFreq - 15)); // Added middle 15 min.
                    // The extra 15 minutes also add 15 / freq points, so the example count becomes
                    // 8 + 15 = 23. Frequencies below one minute are divided as one, which also
                    // keeps a zero frequency from dividing by zero.
                    tagCVTB.m_AdditionalPointsNeeded = tagCVTB.m_AdditionalPointsNeeded + (int)(15f / Math.Max(AppContentBase.m_SSColFreq, 1f)); // Added middle 15 min.
                    // The total is capped at the slots not holding this tag's points, so in a
                    // 100-slot buffer with 3 held it is at most 97.
                    tagCVTB.m_AdditionalPointsNeeded = Math.Min(tagCVTB.m_AdditionalPointsNeeded, AppContentBase.m_NumDataPoints - tagCVTB.m_TrendValueCount);
                    // Tags are grouped under the upper-cased source name, so sources that differ
                    // only in case share one group.
                    if (dicSrcUTIDList.ContainsKey(sSrc) == false)
                        dicSrcUTIDList.Add(sSrc, new List<string>());
                    dicSrcUTIDList[sSrc].Add(sTID);
                }

                // If no tag qualifies, no history is requested and the method returns an empty
                // string.
                if (dicSrcUTIDList.Count == 0)
                    goto ExitRoutine;

                // The scratch lists are reused for every tag and cleared before each one. lstDt,
                // lstVal and lstQuality are read at the same index later, so they must stay
                // aligned.
                List<Tuple<string, string, List<HistorianValueQuality>>> lstHistoryValuesForMultiTags = new List<Tuple<string, string, List<HistorianValueQuality>>>();
                List<DateTime> lstDt = new List<DateTime>();
                List<float> lstVal = new List<float>();
                List<string> lstQuality = new List<string>();

                // Read history data
                bool bLiveDataJustFetched;
                foreach (KeyValuePair<string, List<string>> kv in dicSrcUTIDList)
                {
                    sSrc = kv.Key;
                    // A source without a helper, or whose connection fails, is logged and all its
                    // tags are skipped, while the remaining sources are still processed.
                    rt = PDUtils.GetProcessDataHelper(sSrc, out pdHelper);
                    if (rt != "")
                    {
                        rt = string.Format(Resources.CannotRetrieveProcessDataHelperObjectForDataSourceHistoricalDataRetrievalForRelevantTagsSBBB,
                            sSrc) + AppContentBase.vbCrLf + rt;
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                        rt = "";
                        continue;
                    }
                    rt = pdHelper.ConnectToDataSourceIfNotYet(sSrc, out bLiveDataJustFetched);
                    if (rt != "")
                    {
                        rt = string.Format(Resources.CannotConnectToDataSourceHistoricalDataRetrievalForRelevantTagsSkipped,
                            sSrc) + AppContentBase.vbCrLf + rt;
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                        rt = "";
                        continue;
                    }
                    // A connect call that reports no error but leaves bLiveDataJustFetched false
                    // is also treated as not connected, and the helper's DSConnectionError is
                    // logged.
                    if (bLiveDataJustFetched == false)
                    {
                        rt = pdHelper.DSConnectionError;
                        rt = string.Format(Resources.CannotConnectToDataSourceHistoricalDataRetrievalForRelevantTagsSkipped,
                            sSrc) + AppContentBase.vbCrLf + rt;
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                        rt = "";
                        continue;
                    }
                    foreach (string sTID in kv.Value)
                    {
                        tagCVTB = AppContentBase.m_dicTIDTagCVTB[sTID];
                        // History is requested one tag at a time over that tag's own start and end
                        // window, so both lists are cleared before each call.
                        lstTagNameUDataSource.Clear();
                        lstHistoryValuesForMultiTags.Clear();
                        lstTagNameUDataSource.Add(new Tuple<string, string>(tagCVTB.Name, sSrc));
                        rt = pdHelper.GetMultipleTagsHistory(
                            lstTagNameUDataSource,
                            tagCVTB.m_StartTime,
                            tagCVTB.m_EndTime,
                            100000,
                            lstHistoryValuesForMultiTags);
                        // The result must be exactly one tuple for the one requested tag. An
                        // error, a null list, an empty list and a list of several tuples each log
                        // their own message and skip the tag.
                        if (rt.Length > 0)
                        {
                            rt = string.Format(Resources.ErrorEncounteredWhileTryingToRetrieveHistoricalDataForTag,
                               tagCVTB.Name) + AppContentBase.vbCrLf + rt;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                            rt = "";
                            continue;
                        }
                        if (lstHistoryValuesForMultiTags is null)
                        {
                            rt = string.Format(Resources.RetrievedHistoricalDataForTagIsNull,
                                 tagCVTB.Name) + AppContentBase.vbCrLf + rt;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                            rt = "";
                            continue;
                        }
                        if (lstHistoryValuesForMultiTags.Count == 0)
                        {
                            rt = string.Format(Resources.RetrievedHistoricalDataListForTagIsEmpty,
                               tagCVTB.Name) + AppContentBase.vbCrLf + rt;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                            rt = "";
                            continue;
                        }
                        if (lstHistoryValuesForMultiTags.Count > 1)
                        {
                            rt = string.Format(Resources.RetrievedHistoricalDataListTupleForTagContainsMoreThanOneRecord,
                              tagCVTB.Name) + AppContentBase.vbCrLf + rt;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                            rt = "";
                            continue;
                        }
                        // Item3 holds the tag's samples.
                        List<HistorianValueQuality> lstResults = lstHistoryValuesForMultiTags[0].Item3;
                        lstDt.Clear();
                        lstVal.Clear();
                        lstQuality.Clear();
                        short iEntryCounter;
                        object o;
                        string s;
                        double value;
                        DateTime dt;
                        // Each sample is read through reflection by property position. Any
                        // DateTime goes to lstDt, position 1 is kept as the value when it parses
                        // as a number, and position 2 is kept as the quality text only when it
                        // does not parse as a number.
                        foreach (HistorianValueQuality v in lstResults)
                        {
                            iEntryCounter = 0;
                            foreach (PropertyInfo p in v.GetType().GetProperties())
                            {
                                o = p.GetValue(v, null);
                                if (o is DateTime)
                                {
                                    dt = (DateTime)o;
                                    lstDt.Add(dt);

                                }
                                else
                                {
                                    s = o.ToString();
                                    if (double.TryParse(s, NumberStyles.Any, Thread.CurrentThread.CurrentCulture, out value) == false) // Input must be in current culture
                                    {
                                        if (iEntryCounter == 2)
                                        {
                                            lstQuality.Add(s);
                                        }
                                    }
                                    else if (iEntryCounter == 1)
                                    {
                                        lstVal.Add((float)value);
                                    }
                                }
                                iEntryCounter += 1;
                                // Only the first three properties are examined, and any later ones
                                // are ignored.
                                if (iEntryCounter >= 3)
                                    break;
                            }
                        }

                        int iUsedEndPoint;
                        int iExpectedPoint;
                        DateTime dtExpectedTime;
                        float fPrevVal;
                        float fCurVal;
                        short iPrevQuality;
                        short iCurQuality;
                        short iUsedQuality;
                        // iUsedEndPoint is the ring slot that m_EndTime maps to, just before the
                        // tag's oldest held point. With nothing trended yet (count 0, trend id -1)
                        // it is the last slot. Otherwise it is m_CurrentTrendID minus the held
                        // count, wrapping past zero: with 100 slots, trend id 2 and 5 held points
                        // this gives 100 + 2 - 5 = 97.
                        if (AppContentBase.m_CurrentTrendCount == 0 && AppContentBase.m_CurrentTrendID == -1)
                        {
                            iUsedEndPoint = AppContentBase.m_NumDataPoints - 1;
                        }
                        else if (AppContentBase.m_CurrentTrendID >= tagCVTB.m_TrendValueCount)
                        {
                            iUsedEndPoint = AppContentBase.m_CurrentTrendID - tagCVTB.m_TrendValueCount;
                        }
                        else
                        {
                            iUsedEndPoint = AppContentBase.m_NumDataPoints + AppContentBase.m_CurrentTrendID - tagCVTB.m_TrendValueCount;
                        }
                        // The fill covers m_AdditionalPointsNeeded slots ending at iUsedEndPoint,
                        // so the first expected time is iStepsBack intervals before m_EndTime. In
                        // the example (23 points at 1 minute) that is 22 minutes back, one minute
                        // after m_StartTime, so a sample at m_StartTime only seeds the held value.
                        int iStepsBack = tagCVTB.m_AdditionalPointsNeeded - 1;
                        dtExpectedTime = tagCVTB.m_EndTime.AddMinutes(-iStepsBack * AppContentBase.m_SSColFreq);
                        // The first slot wraps the same way: end slot 10 with 22 steps back in 100
                        // slots gives 100 + 10 - 22 = 88.
                        if (iUsedEndPoint >= iStepsBack)
                        {
                            iUsedStartPoint = iUsedEndPoint - iStepsBack;
                        }
                        else
                        {
                            iUsedStartPoint = AppContentBase.m_NumDataPoints + iUsedEndPoint - iStepsBack;
                        }
                        // RMiss is the starting previous value, so gaps before any real sample
                        // take this value. Missing values are routed to CheckForFrozenValues
                        // instead of being written.
                        fPrevVal = NumericalUtils.RMiss;
                        // The starting quality 1 is paired with RMiss, and RMiss is never written,
                        // so this quality never reaches the buffer.
                        iPrevQuality = 1;
                        var fIntervalMins = AppContentBase.m_SSColFreq;
                        // Each sample fills every expected slot whose time is not after it. The
                        // slot at its exact time takes its value and quality, and earlier unfilled
                        // slots repeat the previous sample's value and quality. Samples earlier
                        // than the first expected time only update the held pair.
                        for (int i = 0; i <= lstDt.Count - 1; i++) // Assume lstDt is sorted: starting from earliest time 
                        {
                            iCurQuality = QualUtils.QualC2Int(lstQuality[i]);
                            if (lstDt[i] >= dtExpectedTime)
                            {
                                while (lstDt[i] >= dtExpectedTime)
                                {
                                    if (lstDt[i] == dtExpectedTime)
                                    {
                                        fCurVal = lstVal[i];
                                        iUsedQuality = iCurQuality;
                                    }
                                    else
                                    {
                                        fCurVal = fPrevVal;
                                        iUsedQuality = iPrevQuality;
                                    }
                                    if (NumericalUtils.EqualsToRMiss(fCurVal))
                                    {
                                        rt = tagCVTB.CheckForFrozenValues(iUsedStartPoint); // Should check for FROZEN instead of setting the quality as FROZEN 
                                        // A failed frozen check is logged with the slot index, and
                                        // the fill continues with the next slot.
                                        if (rt != "")
                                        {
                                            rt = string.Format(Resources.ErrorEncounteredWhileCheckingFrozenValuesForTagAtIndex,
                                               tagCVTB.Name, iUsedStartPoint.ToString()) + AppContentBase.vbCrLf + rt;
                                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                                            rt = "";
                                        }
                                    }
                                    else
                                    {
                                        rt = tagCVTB.SetHistoricalTrendValueAndQuality(iUsedStartPoint, fCurVal, iUsedQuality);
                                        if (rt != "")
                                        {
                                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                                            rt = "";
                                        }
                                    }
                                    // The slot index wraps to 0 at the end of the buffer, and the
                                    // expected time moves forward one collection interval for each
                                    // slot, keeping slot and time in step.
                                    iUsedStartPoint += 1;
                                    if (iUsedStartPoint >= AppContentBase.m_NumDataPoints)
                                        iUsedStartPoint = 0;
                                    dtExpectedTime = dtExpectedTime.AddMinutes(fIntervalMins);
                                }
                            }
                            // The held value and quality always become the latest sample's,
                            // whether or not that sample filled a slot.
                            iPrevQuality = iCurQuality;
                            fPrevVal = lstVal[i];
                        }
                        // When the samples stop before m_EndTime, the loop leaves the end slot
                        // unfilled. If exactly that slot remains (iUsedStartPoint equals
                        // iUsedEndPoint), it gets the last sample's value and quality, or a frozen
                        // check when that value is RMiss.
                        if (lstDt.Count > 0)
                        {
                            if (iUsedStartPoint == iUsedEndPoint)
                            {
                                if (NumericalUtils.EqualsToRMiss(fPrevVal))
                                {
                                    rt = tagCVTB.CheckForFrozenValues(iUsedStartPoint); // Should check for FROZEN instead of setting the quality as FROZEN 
                                    if (rt != "")
                                    {
                                        rt = string.Format(Resources.ErrorEncounteredWhileCheckingFrozenValuesForTagAtIndex,
                                            tagCVTB.Name, iUsedStartPoint.ToString()) + AppContentBase.vbCrLf + rt;
                                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                                        rt = "";
                                    }
                                }
                                else
                                {
                                    rt = tagCVTB.SetHistoricalTrendValueAndQuality(iUsedStartPoint, fPrevVal, iPrevQuality);
                                    if (rt != "")
                                    {
                                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, rt);
                                        rt = "";
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, even one raised while handling a single tag, ends the whole
                // back-fill and is returned with its stack trace.
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
        // A non-empty result gets the class and method name appended, the same way as in every
        // method here.
        ExitRoutine:
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
        /// <summary>
        /// Sets all twelve failure flags (read and write for SIG and SSD, in the SL, AI and RL
        /// variants) to the same value.
        /// </summary>
        public static string SetCIMIOFailureFlag(bool bIn)
        {
            string rt = "";
            try
            {
                m_SIGRD_SL_Failed = bIn;
                m_SIGWR_SL_Failed = bIn;
                m_SSDRD_SL_Failed = bIn;
                m_SSDWR_SL_Failed = bIn;
                m_SIGRD_AI_Failed = bIn;
                m_SIGWR_AI_Failed = bIn;
                m_SSDRD_AI_Failed = bIn;
                m_SSDWR_AI_Failed = bIn;
                m_SIGRD_RL_Failed = bIn;
                m_SIGWR_RL_Failed = bIn;
                m_SSDRD_RL_Failed = bIn;
                m_SSDWR_RL_Failed = bIn;
            }
            catch (Exception ex)
            {
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
        /// <summary>
        /// Resets backup state before a fresh readiness check: the status code goes to NONE, the
        /// failure flags are cleared, the four direction statuses go to CIMIONone and the four
        /// per-direction tag dictionaries are emptied. This is the only place in this file where
        /// those dictionaries are emptied, while the checks add to them. If clearing the flags
        /// fails, the statuses and dictionaries keep their previous contents.
        /// </summary>
        public static string InitializeListPDBackupStatus()
        {
            string rt = "";
            try
            {
                m_ST_Status = (int)CIMIODefinedValueForSTATUS.NONE;
                rt = SetCIMIOFailureFlag(false);
                if (rt != "")
                    goto ExitRoutine;
                m_SSDRD_PDBackupStatus = PDBackupStatusEnum.CIMIONone;
                m_SSDWR_PDBackupStatus = PDBackupStatusEnum.CIMIONone;
                m_SIGRD_PDBackupStatus = PDBackupStatusEnum.CIMIONone;
                m_SIGWR_PDBackupStatus = PDBackupStatusEnum.CIMIONone;
                m_dicDSNameUTagNameUTagPDIOSSDRD.Clear();
                m_dicDSNameUTagNameUTagPDIOSSDWR.Clear();
                m_dicDSNameUTagNameUTagPDIOSIGRD.Clear();
                m_dicDSNameUTagNameUTagPDIOSIGWR.Clear();
            }
            catch (Exception ex)
            {
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
        ExitRoutine:
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
        /// <summary>
        /// Backup is ready only when all four statuses are CIMIOValid or all four are
        /// CIMIONotNeeded. A mix such as three Valid and one NotNeeded gives false, as does any
        /// CIMIONone or CIMIOInvalid. bOverallReady is set false first, so an exception also leaves
        /// it false.
        /// </summary>
        public static string GetOverallReadinessFlag(out bool bOverallReady)
        {
            string rt = "";
            bOverallReady = false;
            try
            {
                // && binds tighter than ||, so this reads as (all four Valid) || (all four
                // NotNeeded).
                bOverallReady = m_SSDRD_PDBackupStatus == PDBackupStatusEnum.CIMIOValid && m_SSDWR_PDBackupStatus == PDBackupStatusEnum.CIMIOValid && m_SIGRD_PDBackupStatus == PDBackupStatusEnum.CIMIOValid && m_SIGWR_PDBackupStatus == PDBackupStatusEnum.CIMIOValid || m_SSDRD_PDBackupStatus == PDBackupStatusEnum.CIMIONotNeeded && m_SSDWR_PDBackupStatus == PDBackupStatusEnum.CIMIONotNeeded && m_SIGRD_PDBackupStatus == PDBackupStatusEnum.CIMIONotNeeded && m_SIGWR_PDBackupStatus == PDBackupStatusEnum.CIMIONotNeeded;

            }
            catch (Exception ex)
            {
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
        /// <summary>
        /// With CIMIO disabled, all four statuses become CIMIONotNeeded, which
        /// GetOverallReadinessFlag counts as ready. Otherwise the SSD check runs first and the
        /// signal check runs only if the SSD check succeeded, so an SSD error leaves the signal
        /// statuses unchanged. Messages are returned with the SSD ones first, then the signal ones.
        /// </summary>
        public static string CheckPDBackupReadiness(out List<string> lstMessage)
        {
            string rt = "";
            lstMessage = new List<string>();
            try
            {
                if (AOLUtils.AppContentBase.m_DisableCimio != 0) // Disable CIMIO
                {
                    m_SSDRD_PDBackupStatus = PDBackupStatusEnum.CIMIONotNeeded;
                    m_SSDWR_PDBackupStatus = PDBackupStatusEnum.CIMIONotNeeded;
                    m_SIGRD_PDBackupStatus = PDBackupStatusEnum.CIMIONotNeeded;
                    m_SIGWR_PDBackupStatus = PDBackupStatusEnum.CIMIONotNeeded;
                }
                else
                {
                    rt = CheckPDBackupReadinessForSSDRDSSDWR(out lstMessage);
                    if (rt != "")
                    {
                        goto ExitRoutine;
                    }
                    var lstMessageSigRDSigWR = new List<string>();
                    rt = CheckPDBackupReadinessForSIGRDSIGWR(out lstMessageSigRDSigWR);
                    if (rt != "")
                    {
                        goto ExitRoutine;
                    }
                    if (lstMessageSigRDSigWR.Count > 0)
                    {
                        lstMessage.AddRange(lstMessageSigRDSigWR);
                    }
                }
            }
            catch (Exception ex)
            {
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
        ExitRoutine:
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
        /// <summary>
        /// Works out the SSD read and write statuses from the SSD tags. A tag counts when it
        /// averages, has a steady-state span or is trended. Its own readiness decides reading, and
        /// only for tags with a CIMIO device; the output tags of its steady-state and average
        /// results decide writing. One unready tag makes its direction invalid, but the scan
        /// continues so every unready tag is reported and every ready one is registered.
        /// </summary>
        public static string CheckPDBackupReadinessForSSDRDSSDWR(out List<string> lstMessage)
        {
            string rt = "";
            TagInSsd tagIn;
            TagInSsd tagOut;
            bool bSSDRDGood;
            bool bSSDWRGood;
            bool bTagSsdCimioConfigured = false;
            lstMessage = new List<string>();
            try
            {
                bSSDRDGood = true;
                bSSDWRGood = true;
                // An empty tag list makes both directions invalid.
                if (AppContentBase.m_lstTIDOfTagInSsd.Count == 0)
                {
                    bSSDRDGood = false;
                    bSSDWRGood = false;
                }
                else
                {
                    foreach (string sTID in AppContentBase.m_lstTIDOfTagInSsd)
                    {
                        tagIn = AppContentBase.m_dicTIDTagInSsd[sTID];
                        if (tagIn.AveragePeriod == 0 && tagIn.SSTimeSpan == 0 && tagIn.TrendOn == false)
                            continue;
                        bTagSsdCimioConfigured = true;
                        if (tagIn.CIMIODevice != "")
                        {
                            if (tagIn.ReadyToBackup == false)
                            {
                                // Messages are added only at the user-info level or higher, but
                                // the tag marks its direction bad at any level.
                                if (AppContentBase.m_MessageLevel >= AppContentBase.MessageLevelValueUserInfo)
                                {
                                    lstMessage.Add(string.Format(Resources.TagIsNotConfiguredToUseProcessDataAsBackup, tagIn.Name));
                                }
                                bSSDRDGood = false;
                            }
                            else
                            {
                                // Ready tags are registered under the upper-cased data source. A
                                // registration error jumps to the exit before any status is set,
                                // so both statuses keep their previous values.
                                rt = ArrayUtils.AddTagNameToDicDSNameUTagNameList(tagIn.DataSource.ToUpper(), tagIn.Name, (TagDataType)tagIn.ValueDataType, m_dicDSNameUTagNameUTagPDIOSSDRD);
                                if (rt != "")
                                    goto ExitRoutine;
                            }
                        }
                        // Only output TIDs above TIDBuffer are checked. The output tag is checked
                        // even when the input tag has no CIMIO device.
                        if (tagIn.SSTimeSpan > 0 && tagIn.SSOutTID > ClientAppContent.TIDBuffer)
                        {
                            tagOut = AppContentBase.m_dicTIDTagInSsd[tagIn.SSOutTID.ToString()];
                            if (tagOut.ReadyToBackup == false)
                            {
                                if (AppContentBase.m_MessageLevel >= AppContentBase.MessageLevelValueUserInfo)
                                {
                                    lstMessage.Add(string.Format(Resources.TagIsNotConfiguredToUseProcessDataAsBackup, tagOut.Name));
                                }
                                bSSDWRGood = false;
                            }
                            else
                            {
                                rt = ArrayUtils.AddTagNameToDicDSNameUTagNameList(tagOut.DataSource.ToUpper(), tagOut.Name, (TagDataType)tagOut.ValueDataType, m_dicDSNameUTagNameUTagPDIOSSDWR);
                                if (rt != "")
                                    goto ExitRoutine;
                            }
                        }
                        // Average output tags are checked and registered for writing in the same
                        // way as steady-state outputs.
                        if (tagIn.AveragePeriod > 0 && tagIn.AvgOutTID > ClientAppContent.TIDBuffer)
                        {
                            tagOut = AppContentBase.m_dicTIDTagInSsd[tagIn.AvgOutTID.ToString()];
                            if (tagOut.ReadyToBackup == false)
                            {
                                if (AppContentBase.m_MessageLevel >= AppContentBase.MessageLevelValueUserInfo)
                                {
                                    lstMessage.Add(string.Format(Resources.TagIsNotConfiguredToUseProcessDataAsBackup, tagOut.Name));
                                }
                                bSSDWRGood = false;
                            }
                            else
                            {
                                rt = ArrayUtils.AddTagNameToDicDSNameUTagNameList(tagOut.DataSource.ToUpper(), tagOut.Name, (TagDataType)tagOut.ValueDataType, m_dicDSNameUTagNameUTagPDIOSSDWR);
                                if (rt != "")
                                    goto ExitRoutine;
                            }
                        }
                    }
                }
                // If every tag fell under the skip above, bTagSsdCimioConfigured stays false and
                // both directions become invalid.
                if (bTagSsdCimioConfigured == false)
                {
                    bSSDRDGood = false;
                    bSSDWRGood = false;
                }
                if (bSSDRDGood == true)
                {
                    m_SSDRD_PDBackupStatus = PDBackupStatusEnum.CIMIOValid;
                }
                else
                {
                    m_SSDRD_PDBackupStatus = PDBackupStatusEnum.CIMIOInvalid;
                }
                if (bSSDWRGood == true)
                {
                    m_SSDWR_PDBackupStatus = PDBackupStatusEnum.CIMIOValid;
                }
                else
                {
                    m_SSDWR_PDBackupStatus = PDBackupStatusEnum.CIMIOInvalid;
                }
            }
            catch (Exception ex)
            {
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
        ExitRoutine:
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
        /// <summary>
        /// Runs under m_SigDicLockObj so the signal dictionary cannot change during the scan. This
        /// check also sets each signal's DcsFlag as a side effect: source flags D and B mean DCS,
        /// and anything else means AOL. AOL signals are written out and DCS signals are
        /// read in. Having no signals makes both statuses invalid.
        /// </summary>
        public static string CheckPDBackupReadinessForSIGRDSIGWR(out List<string> lstMessage)
        {
            lock (m_SigDicLockObj)
            {
                string rt = "";
                lstMessage = new List<string>();
                try
                {
                    TagInSsd tagIn;
                    bool bSIGRDGood = true;
                    bool bSIGWRGood = true;
                    if (m_dicSigTIDSignal.Values.Count == 0)
                    {
                        bSIGRDGood = false;
                        bSIGWRGood = false;
                    }
                    else
                    {
                        foreach (AOLSignal sig in m_dicSigTIDSignal.Values)
                        {
                            tagIn = AppContentBase.m_dicTIDTagInSsd[sig.TID.ToString()];
                            // A string-typed signal aborts the whole check with an error before
                            // any status is set, whether or not it has a CIMIO device.
                            if (tagIn.ValueDataType == (short)TagDataType.PDString)
                            {
                                rt = string.Format(Resources.StringTypeSignalsNotCurrentlySupported, sig.Name);
                                goto ExitRoutine;
                            }
                            // Signals whose tag has no CIMIO device affect neither status, and
                            // their DcsFlag is left unchanged.
                            if (tagIn.CIMIODevice != "")
                            {
                                if (sig.SrcFlag == "D" || sig.SrcFlag == "B")
                                {
                                    sig.DcsFlag = (short)SignalCategory.DCS;
                                }
                                else
                                {
                                    sig.DcsFlag = (short)SignalCategory.AOL;
                                }
                                // AOL signals need a ready tag to count toward writing, and DCS
                                // signals need one to count toward reading.
                                if (sig.DcsFlag == (short)SignalCategory.AOL)
                                {
                                    if (tagIn.ReadyToBackup == false)
                                    {
                                        if (AppContentBase.m_MessageLevel >= AppContentBase.MessageLevelValueUserInfo)
                                        {
                                            lstMessage.Add(string.Format(Resources.TagIsNotConfiguredToUseProcessDataAsBackup, tagIn.Name));
                                        }
                                        bSIGWRGood = false;
                                    }
                                    else
                                    {
                                        rt = ArrayUtils.AddTagNameToDicDSNameUTagNameList(tagIn.DataSource.ToUpper(), tagIn.Name, (TagDataType)tagIn.ValueDataType, m_dicDSNameUTagNameUTagPDIOSIGWR);
                                        if (rt != "")
                                            goto ExitRoutine;
                                    }
                                }
                                else if (tagIn.ReadyToBackup == false)
                                {
                                    if (AppContentBase.m_MessageLevel >= AppContentBase.MessageLevelValueUserInfo)
                                    {
                                        lstMessage.Add(string.Format(Resources.TagIsNotConfiguredToUseProcessDataAsBackup, tagIn.Name));
                                    }
                                    bSIGRDGood = false;
                                }
                                else
                                {
                                    rt = ArrayUtils.AddTagNameToDicDSNameUTagNameList(tagIn.DataSource.ToUpper(), tagIn.Name, (TagDataType)tagIn.ValueDataType, m_dicDSNameUTagNameUTagPDIOSIGRD);
                                }
                                // This one check covers registration errors from either branch.
                                if (rt != "")
                                    goto ExitRoutine;
                            }
                        }
                    }
                    if (bSIGRDGood == true)
                    {
                        m_SIGRD_PDBackupStatus = PDBackupStatusEnum.CIMIOValid;
                    }
                    else
                    {
                        m_SIGRD_PDBackupStatus = PDBackupStatusEnum.CIMIOInvalid;
                    }
                    if (bSIGWRGood == true)
                    {
                        m_SIGWR_PDBackupStatus = PDBackupStatusEnum.CIMIOValid;
                    }
                    else
                    {
                        m_SIGWR_PDBackupStatus = PDBackupStatusEnum.CIMIOInvalid;
                    }
                }
                catch (Exception ex)
                {
                    rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
                }
            ExitRoutine:
                if (rt != "")
                {
                    rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
                }
                return rt;
            }
        }
        /// <summary>
        /// Reads current values source by source and copies the quality, plus Value for numeric
        /// tags or CharVal for every other type, into the matching in-memory tag. The first failing
        /// source or unknown tag name stops the whole read, and sources already handled keep their
        /// updated values. m_PDBackupInUseForReading is set to 1 before any source is tried, so it
        /// stays set even when the read fails.
        /// </summary>
        public static string ReadCurrentValues(Dictionary<string, Dictionary<string, TagPDIO>> dicDSNameUTagNameUTagPDIO)
        {
            string rt = "";
            try
            {
                m_PDBackupInUseForReading = 1f;
                foreach (KeyValuePair<string, Dictionary<string, TagPDIO>> kv in dicDSNameUTagNameUTagPDIO)
                {
                    string sUsedDataSrc = kv.Key;
                    var dicUsedTagNameUTagPDIO = kv.Value;
                    ProcessDataHelperBase pdHelper;

                    rt = PDUtils.GetProcessDataHelper(sUsedDataSrc, out pdHelper);
                    if (rt != "")
                    {
                        rt = string.Format(Resources.CannotRetrieveProcessDataHelperObjectForDataSource, sUsedDataSrc) + AppContentBase.vbCrLf + rt;
                        goto ExitRoutine;
                    }
                    bool bLiveDataJustFetched;
                    rt = pdHelper.ConnectToDataSourceIfNotYet(sUsedDataSrc, out bLiveDataJustFetched);
                    if (rt != "")
                    {
                        rt = string.Format(Resources.CannotConnectToDataSource, sUsedDataSrc) + AppContentBase.vbCrLf + rt;
                        goto ExitRoutine;
                    }
                    // A connect call that reports no error but leaves bLiveDataJustFetched false
                    // still fails the read, using the helper's DSConnectionError as the detail.
                    if (bLiveDataJustFetched == false)
                    {
                        rt = pdHelper.DSConnectionError;
                        rt = string.Format(Resources.CannotConnectToDataSource, sUsedDataSrc) + AppContentBase.vbCrLf + rt;
                        goto ExitRoutine;
                    }

                    // The loop below copies from this source's TagPDIO entries after this call.
                    rt = pdHelper.ReadCurrentValues(sUsedDataSrc, dicUsedTagNameUTagPDIO);
                    if (rt != "")
                        goto ExitRoutine;

                    TagCVTB thisTag;
                    foreach (KeyValuePair<string, TagPDIO> kvTagPDIO in dicUsedTagNameUTagPDIO)
                    {
                        string sTagName = kvTagPDIO.Key;
                        // Tag names are resolved to TIDs through m_dicTagNameUTID, and an unknown
                        // name is an error that names that dictionary.
                        if (AppContentBase.m_dicTagNameUTID.ContainsKey(sTagName) == false)
                        {
                            rt = string.Format(Resources.DoesNotContainTagName, "m_dicTagNameUTID", sTagName);
                            goto ExitRoutine;
                        }
                        var thisTagPDIO = kvTagPDIO.Value;
                        thisTag = AppContentBase.m_dicTIDTagCVTB[AppContentBase.m_dicTagNameUTID[sTagName]];
                        thisTag.ValQual = thisTagPDIO.ValQual;
                        if (thisTag.ValueDataType == (short)TagDataType.PDNumeric)
                        {
                            thisTag.Value = thisTagPDIO.Value;
                        }
                        else
                        {
                            thisTag.CharVal = thisTagPDIO.CharVal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
        ExitRoutine:
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
        /// <summary>
        /// Writes in-memory tag values back to each data source. Only entries with WriteOut set
        /// whose tag currently has Valid quality are sent, and both Value and CharVal are copied
        /// into the TagPDIO whatever the tag's type. A source with nothing to send gets no write
        /// call, and the first failure stops the remaining sources.
        /// </summary>
        public static string WriteCurrentValues(Dictionary<string, Dictionary<string, TagPDIO>> dicDSNameUTagNameUTagPDIO)
        {
            string rt = "";
            try
            {
                foreach (KeyValuePair<string, Dictionary<string, TagPDIO>> kv in dicDSNameUTagNameUTagPDIO)
                {
                    string sUsedDataSrc = kv.Key;
                    var dicUsedTagNameUTagPDIO = kv.Value;
                    ProcessDataHelperBase pdHelper;
                    rt = PDUtils.GetProcessDataHelper(sUsedDataSrc, out pdHelper);
                    if (rt != "")
                    {
                        rt = string.Format(Resources.CannotRetrieveProcessDataHelperObjectForDataSource, sUsedDataSrc) + AppContentBase.vbCrLf + rt;
                        goto ExitRoutine;
                    }
                    bool bLiveDataJustFetched;
                    rt = pdHelper.ConnectToDataSourceIfNotYet(sUsedDataSrc, out bLiveDataJustFetched);
                    if (rt != "")
                    {
                        rt = string.Format(Resources.CannotConnectToDataSource, sUsedDataSrc) + AppContentBase.vbCrLf + rt;
                        goto ExitRoutine;
                    }
                    if (bLiveDataJustFetched == false)
                    {
                        rt = pdHelper.DSConnectionError;
                        rt = string.Format(Resources.CannotConnectToDataSource, sUsedDataSrc) + AppContentBase.vbCrLf + rt;
                        goto ExitRoutine;
                    }
                    var lstTagPDIOToWrite = new List<TagPDIO>();
                    TagCVTB thisTag;
                    foreach (KeyValuePair<string, TagPDIO> kvTagPDIO in dicUsedTagNameUTagPDIO)
                    {
                        if (kvTagPDIO.Value.WriteOut == false)
                            continue;
                        thisTag = AppContentBase.m_dicTIDTagCVTB[AppContentBase.m_dicTagNameUTID[kvTagPDIO.Key]];
                        // Tags whose current quality is not Valid are left out, so their last
                        // written value at the source is not replaced.
                        if (thisTag.ValQual != (int)QualUtils.ValQualValidEnum.Valid)
                            continue;
                        kvTagPDIO.Value.Value = thisTag.Value;
                        kvTagPDIO.Value.CharVal = thisTag.CharVal;
                        lstTagPDIOToWrite.Add(kvTagPDIO.Value);
                    }
                    // All qualifying entries for a source go out in a single write call.
                    if (lstTagPDIOToWrite.Count > 0)
                    {
                        rt = pdHelper.WriteCurrentValues(sUsedDataSrc, lstTagPDIOToWrite);
                        if (rt != "")
                            goto ExitRoutine;
                    }
                }
            }
            catch (Exception ex)
            {
                rt = ex.Message + AppContentBase.vbCrLf + ex.StackTrace;
            }
        ExitRoutine:
            if (rt != "")
            {
                rt = rt + AppContentBase.vbCrLf + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return rt;
        }
    }
}
