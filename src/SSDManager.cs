/*
 * Loads, starts, stops and unloads a timed steady-state detection (SSD) cycle whose working state
 * lives in the shared static fields of DataSvrDLLAppContent and AppContentBase. LoadSSD resets
 * that state and flushes it. StartSSD then starts a thread running SSDCycle, which waits for each
 * wall-clock interval boundary and calls SSDCycleB once per boundary. SSDCycleB reads control
 * signals, collects current data and advances the trend buffers; on every m_nCycle-th cycle, or
 * when forced, it also computes statistics, averages, output tags, explanation files and detection
 * signals. StopSSD and UnloadSSD end the loop and tear down through UnloadSSDB. Load, unload,
 * start, stop and the two flag properties lock the type object, while the cycle thread reads
 * m_SsdTimerEnabled without that lock.
 */
using AOLUtils;
using BelneLia.AO.DUtils;
using System;
using System.Reflection;
using System.IO;
using System.Security;
using System.Threading;
using Microsoft.VisualBasic;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;

namespace WelveNex
{
    /// <summary>
    /// Holds only static members, so the program has one SSD lifecycle. Public methods report
    /// failure by returning a non-empty message string instead of throwing.
    /// </summary>
    public class SSDManager
    {

        #region Variable declarations
        /// <summary>
        /// Set through ExeAgent, and used by KillSSD and UnloadSSDB to call EndExe. In KillSSD a
        /// missing agent becomes a returned message. In UnloadSSDB the EndExe call sits outside any
        /// try block, so an exception from it reaches the caller.
        /// </summary>
        private static IAOLExeAgent m_SsdExeAgent;
        /// <summary>
        /// Created and started by StartSSD, and aborted and set to null by StopSSD.
        /// </summary>
        static Thread m_SsdCycleThread = null;
        /// <summary>
        /// Set to true only by LoadSSD after a successful SSDFlush, and set to false by UnloadSSDB.
        /// StartSSD needs it to be true, and UnloadSSD does nothing when it is false.
        /// </summary>
        static bool m_SSDLoaded = false;
        /// <summary>
        /// Set to true by StartSSD after the thread starts. StopSSD clears it in its finally block,
        /// and SSDCycle clears it through SSDIsRunning when its loop ends on an exception.
        /// </summary>
        static bool m_SSDRunning = false;
        /// <summary>
        /// set to false to disable SSD CYCLE FUNCTION
        /// </summary>
        static bool m_SsdTimerEnabled = false; 
        /// <summary>
        /// Exposed only through DBSync, and not read anywhere else in this class.
        /// </summary>
        static bool m_DBSync = true;
        /// <summary>
        /// Number of consecutive cycles with an irregular time interval
        /// </summary>
        static short iCntIrregular = 0;
        #endregion
        /// <summary>
        /// Ends the executable through the agent and returns "" on success. On failure it returns
        /// the exception text, stack trace and routine name. It changes neither the loaded nor the
        /// running flag.
        /// </summary>
        public static string KillSSD()
        {
            // An empty string means success throughout this class, and callers test it with
            // IsNullOrEmpty.
            string sErr = "";
            try
            {
                m_SsdExeAgent.EndExe();
            }
            catch (System.Exception Ex)
            {
                sErr = Ex.Message + "\r\n" + Ex.StackTrace;
            }

            if (!String.IsNullOrEmpty(sErr))
            {
                // Adds the class name and the method signature, so the tail reads like "Routine=
                // SSDManager.System.String KillSSD()".
                sErr += "\r\nRoutine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }
            return sErr;
        }
        /// <summary>
        /// Write-only. It must be assigned before KillSSD, UnloadSSD or a failing LoadSSD reach
        /// EndExe.
        /// </summary>
        public static IAOLExeAgent ExeAgent
        {
            set { m_SsdExeAgent = value; }
        }
        /// <summary>
        /// Holds the type lock for its whole body and returns "" without doing anything when SSD is
        /// already loaded. On success, m_SSDLoaded turns true and StartSSD may run.
        /// </summary>
        public static string LoadSSD()
        {
            string sErr = "";

            // This is the same lock as UnloadSSD, StartSSD, StopSSD and the two flag properties
            // use, so none of them interleave with a load. The cycle thread does not take it.
            lock (typeof(SSDManager))
            {
                if (!m_SSDLoaded)
                    try
                    {
                        Trace.WriteLine("In SSDManager.LoadSSD");

                        // Replaces the signal lookup dictionaries with empty ones and clears tag
                        // columns, so nothing from an earlier load survives into the flush below.
                        DataSvrDLLAppContent.m_ListStarted = false;
                        DataSvrDLLAppContent.m_InitSignalValues = true;
                        DataSvrDLLAppContent.ClearTagCols();
                        DataSvrDLLAppContent.m_dicSigTIDSignal = new Dictionary<Int32, AOLSignal>();
                        DataSvrDLLAppContent.m_dicPWSigNameTID = new Dictionary<string, Int32>();
                        Lstio.apo_ignwrfails(1);
                        Trace.WriteLine("In SSDManager.LoadSSD after Lstio");

                        // Resets the trend circular-buffer position and count that SSDCycleB
                        // advances on every cycle.
                        AppContentBase.ReinitializeTrendIDAndCount();

                        // The first-cycle flag makes the next SSDCycleB skip its interval check,
                        // since there is no earlier cycle to measure against. The previous-cycle
                        // time is seeded with now for the same reason.
                        DataSvrDLLAppContent.m_IsFirstSsdCycle = true;
                        DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle = DateTime.Now.ToOADate();
                        DataSvrDLLAppContent.m_AbsorbedNewConfigInfoDuringLastCycle = false;

                        Trace.WriteLine("Before SSDFlush");


                        // A flush error disables the timer and tears everything down through
                        // UnloadSSDB, including the EndExe call. m_SSDLoaded stays false, so a
                        // later LoadSSD tries again from the start.
                        sErr = DataSvrDLLAppContent.SSDFlush();
                        if (!string.IsNullOrEmpty(sErr))
                        {
                            m_SsdTimerEnabled = false;
                            UnloadSSDB();
                        }
                        else
                            m_SSDLoaded = true;
                    }
                    catch (System.Exception Ex)
                    {
                        // An exception leaves m_SSDLoaded false, and unlike the flush-failure path
                        // it does not call UnloadSSDB.
                        sErr = Ex.Message + "\r\n" + Ex.StackTrace;
                        Trace.WriteLine(string.Format("Caught Ex in LoadSSD sErr = {0}", sErr));

                    }

                if (!String.IsNullOrEmpty(sErr))
                {
                    sErr += "\r\nRoutine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                             MethodInfo.GetCurrentMethod().ToString();
                }
            }
            return sErr;
        }
        /// <summary>
        /// Acts only when SSD is loaded. Clearing the timer flag lets a running SSDCycle loop leave
        /// after its current cycle. Aborting the thread and clearing m_SSDRunning are left to
        /// StopSSD.
        /// </summary>
        public static string UnloadSSD()
        {
            string sErr = "";
            lock (typeof(SSDManager))
            {
                try
                {
                    if (m_SSDLoaded)
                    {
                        m_SsdTimerEnabled = false;
                        UnloadSSDB();
                    }
                }
                catch (System.Exception Ex)
                {
                    // Only the message is kept here, without the stack trace the other methods
                    // include.
                    sErr = Ex.Message;
                }

                if (!String.IsNullOrEmpty(sErr))
                {
                    sErr += "\r\nRoutine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                             MethodInfo.GetCurrentMethod().ToString();

                }
            }
                        
            return sErr;
        }
        /// <summary>
        /// A plain static flag with no locking on either accessor.
        /// </summary>
        public static bool DBSync
        {
            get
            {
                return m_DBSync;
            }
            set
            {
                m_DBSync = value;
            }
        }

        /// <summary>
        /// Reads and writes m_SSDLoaded under the type lock, so it never sees a load or unload half
        /// done.
        /// </summary>
        public static bool SSDIsLoaded
        {
            get
            {
                lock (typeof(SSDManager))
                {
                    try
                    {
                        return m_SSDLoaded;
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }
                }
            }
            set
            {
                lock (typeof(SSDManager))
                {
                    try
                    {
                        m_SSDLoaded = value;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Starts the cycle thread only when SSD is loaded and not already running. Otherwise it is
        /// a no-op returning "".
        /// </summary>
        public static string StartSSD()
        {
            string sErr = "";
            lock (typeof(SSDManager))
            {
                if (!m_SSDRunning && m_SSDLoaded)
                {
                    // Must be true before the thread starts, or SSDCycle's while condition fails
                    // at once and the thread exits with no cycle run.
                    m_SsdTimerEnabled = true;

                    DataSvrDLLAppContent.m_StartTime = AOLTime.AOLTimeStamp();

                    // The thread runs SSDCycle. Because the running flag below is set while the
                    // lock is still held, another caller cannot start a second thread in between.
                    m_SsdCycleThread = new Thread(SSDCycle);
                    m_SsdCycleThread.Start();
                    // Sleep(0) gives up the rest of this time slice so the new thread can get
                    // scheduled.
                    Thread.Sleep(0);
                    m_SSDRunning = true;
                }

                if (!String.IsNullOrEmpty(sErr))
                {
                    sErr += "\r\nRoutine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                             MethodInfo.GetCurrentMethod().ToString();
                }
            }
            return sErr;
        }

        /// <summary>
        /// Clears the timer flag and then aborts the cycle thread. The finally block clears
        /// m_SSDRunning even when Abort throws, and that exception is returned as the message.
        /// </summary>
        public static string StopSSD()
        {
            string sErr = "";
            lock (typeof(SSDManager))
            {
                try
                {
                    if (m_SSDRunning)
                    {
                        m_SsdTimerEnabled = false;
                        m_SsdCycleThread.Abort();
                        m_SsdCycleThread = null;
                    }
                }
                catch (System.Exception Ex)
                {
                    sErr = Ex.Message + "\r\n" + Ex.StackTrace;
                }
                finally
                {
                    m_SSDRunning = false;

                }

                if (!String.IsNullOrEmpty(sErr))
                {
                    sErr += "\r\nRoutine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                             MethodInfo.GetCurrentMethod().ToString();
                }
            }
            return sErr;
        }

        /// <summary>
        /// Also set to false from the cycle thread when SSDCycle ends on an exception, which lets
        /// StartSSD start a new thread.
        /// </summary>
        public static bool SSDIsRunning
        {
            get
            {
                lock (typeof(SSDManager))
                {
                    return m_SSDRunning;
                }
            }
            set
            {
                lock (typeof(SSDManager))
                {
                    m_SSDRunning = value;
                }
            }
        }
       
        /// <summary>
        /// Drives SSD cycles on its own thread until m_SsdTimerEnabled turns false. Each cycle is
        /// aligned to a wall-clock boundary of m_fDataColIntervalInMins minutes, shifted by
        /// m_SSOffset seconds. Any exception ends the loop, and with it all later cycles, until
        /// StartSSD starts it again.
        /// </summary>
        static void SSDCycle()
        {    
            // Stays empty unless the loop ends on an exception, and only then is anything logged
            // at the end.
            string sErr = "";

            double dTimeNow = 0;
            double dSecsToNextCycle = 0;
            double dLastTime = 0;
            // Cycle interval in seconds
            double dCycleIntervalSecs = 0;

            try
            {
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, "SSDCycle: entering sub", true);
                // Seeding with now means the first pass takes the waiting branch, so the first
                // cycle runs at the next boundary rather than at once.
                dLastTime = DateTime.Now.ToOADate();
                while (m_SsdTimerEnabled)
                {
                    // For example, a 5 minute interval gives 300.
                    dCycleIntervalSecs = Convert.ToDouble(DataSvrDLLAppContent.m_fDataColIntervalInMins) * 60;
                    dTimeNow = DateTime.Now.ToOADate();
                    // A DateTime OADate holds days in its integer part and the time of day in its
                    // fraction. Convert.ToInt32 rounds to the nearest day, so after midday this
                    // value is negative: 18:00 gives 0.75 − 1 = −0.25. Boundaries counted from
                    // that rounded start still fall on the same clock times when the interval
                    // divides 24 hours.
                    double partialDaytemp = dTimeNow - Convert.ToInt32(dTimeNow);
                    // Subtracting m_SSOffset moves every boundary later by that many seconds. With
                    // a 300-second interval and an offset of 30, cycles land at 10:00:30, 10:05:30
                    // and so on.
                    double partialDay = (partialDaytemp * 3600 * 24) - DataSvrDLLAppContent.m_SSOffset;
                    // Seconds until the next interval boundary. For example, 36120 / 300 = 120.4,
                    // which floors to 120; then (120 + 1) * 300 - 36120 = 180 seconds to wait.
                    dSecsToNextCycle = ((Convert.ToInt32(Math.Floor(partialDay / dCycleIntervalSecs)) + 1) * dCycleIntervalSecs) - partialDay;

                    // This branch is taken when more than a full interval has passed since
                    // dLastTime, for example when SSDCycleB ran longer than the interval. Then
                    // dSecsToNextCycle − dCycleIntervalSecs is zero or negative, so dLastTime
                    // becomes the boundary just passed and SSDCycleB runs again without waiting.
                    if (dTimeNow > dLastTime + (dCycleIntervalSecs / 3600 / 24))
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, "SSDCycle: extended cycle", true);
                        // too many time ticks passed
                        dLastTime = dTimeNow + ((dSecsToNextCycle - dCycleIntervalSecs) / 3600 / 24);
                    }
                    else
                    {
                        // rough wait, delta time within .5 second precision
                        dLastTime = dTimeNow + (dSecsToNextCycle / 3600 / 24);
                        while (DateTime.Now.ToOADate() < dLastTime)
                        {
                            Thread.Sleep(500);
                        }
                    }
                    // Errors caught inside SSDCycleB are logged there and do not end this loop.
                    // The loop ends when m_SsdTimerEnabled is false or when an exception escapes
                    // to the catch below.
                    SSDCycleB();
                }
            }
            catch (System.Exception Ex)
            {
                sErr = Ex.Message + "\r\n" + Ex.StackTrace;
            }

            if (!String.IsNullOrEmpty(sErr))
            {
                sErr += "\r\nRoutine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                         MethodInfo.GetCurrentMethod().ToString();
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr, true);
                // Marks the thread as no longer running, while m_SsdTimerEnabled is left as it
                // was. StartSSD sets the timer flag to true again when it restarts.
                SSDIsRunning = false;
            }

        }

        /// <summary>
        /// SSD Cycle.  This function is executed for each SSD cycle - every n minutes. 
        /// </summary>
        static void SSDCycleB()
        {
            float fTolCTE = 0;
            float fTolRTE = 0;
            float fTolHTE = 0;
            double curtime;
            float fSigInitSS = 0;
            float fSigWriteReport = 0;
            float fSigForceSteadyStateDetection = 0;
            bool b_Resolve = false;
            float fSigResolveSS = 0;
            double doubleTimeDifference = 0;
            int iRetCode = 0;
            TagCVTB objTagCVT;
            // Filled by UpdateStatistics. Only elements 1 to 3 are read, as the three tolerances
            // passed to SsdRptNew.
            float[] arfStats = new float[4];
            TagCVTB objTagCVTOut;
            string tmpString;
            string sErr = "";
            StatisticsUpdateFlagEnum statFlag;
            // A stage marker set to a rising value before each step and appended to any error as
            // "EI=". For example, a failure while reading SigForceSS is reported with EI=70.
            int nErrInd = 0;
            try
            {
                MessageUtils.CheckSSDLogSize(AppContentBase.m_fnSSDLog, AppContentBase.m_MaxLogFileSize);
                MessageUtils.CheckSSDLstIOSize(AppContentBase.m_fnSSDLstIOLog, AppContentBase.m_MaxLogFileSize);

                nErrInd = 10;
                // Both explanation lists start empty on every cycle. They are filled only in the
                // statistics stage, and element 0 is later extended with the verdict text.
                AppContentBase.m_lstExplanationForSolutionSteadyState.Clear();
                AppContentBase.m_lstExplanationForRampSteadyState.Clear();

                curtime = DateTime.Now.ToOADate();

                // Check for irregular intervals in SSC
                if (!DataSvrDLLAppContent.m_IsFirstSsdCycle)
                {
                    // Turns the gap in days into minutes. A gap of 0.0034722 days is about 5
                    // minutes.
                    doubleTimeDifference = (curtime - DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle) * 60d * 24d;
                    // A gap is irregular when it lies outside the interval ± m_SSCycleTol. With 5
                    // minutes and a tolerance of 1, any gap below 4 or above 6 minutes counts.
                    if (((doubleTimeDifference > (DataSvrDLLAppContent.m_fDataColIntervalInMins + DataSvrDLLAppContent.m_SSCycleTol)) ||
                        (doubleTimeDifference < (DataSvrDLLAppContent.m_fDataColIntervalInMins - DataSvrDLLAppContent.m_SSCycleTol))))
                    {

                        // After a cycle that reloaded the configuration, the longer gap is
                        // expected. It is only logged, and iCntIrregular is left unchanged.
                        if (DataSvrDLLAppContent.m_AbsorbedNewConfigInfoDuringLastCycle)
                        {
                            //Ignore for resolving time (but log)
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, string.Format(AOLLocalization.Properties.Resources.BADDeltaTimeDueToResolve, doubleTimeDifference.ToString()) + "\r\n", true);
                        }
                        else
                        {
                            // iCntIrregular counts consecutive irregular cycles. A regular gap resets
                            // it to zero.
                            iCntIrregular++;
                            // Irregular cycles 1 to 5 in a row are logged and the cycle goes on
                            // normally. The sixth in a row resets the time base and the counter,
                            // flushes, and ends this cycle before any data is read.
                            if (iCntIrregular > 5)
                            {
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, string.Format(AOLLocalization.Properties.Resources.BADDeltaTimeInitializing,doubleTimeDifference.ToString())+ "\r\n", true);
                                DataSvrDLLAppContent.m_IsFirstSsdCycle = false;
                                DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle = curtime;
                                iCntIrregular = 0;
                                sErr = DataSvrDLLAppContent.SSDFlush();
                                if (sErr != "")
                                {
                                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                                    MessageUtils.EnqueueMessage(sErr, true);
                                    sErr = "";
                                }
                                goto Cleanup;
                            }
                            else
                            {
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, string.Format(AOLLocalization.Properties.Resources.BADDeltaTimeContinuing, doubleTimeDifference.ToString()) + "\r\n", true);
                            }
                        }
                    }
                    else
                        iCntIrregular = 0;
                }

                nErrInd = 20;
                // From here the next cycle's interval check measures from this cycle's start time.
                DataSvrDLLAppContent.m_IsFirstSsdCycle = false;
                DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle = curtime;
                // Onlin data collection cycle (find iCycle and isCycle)
                if (DataSvrDLLAppContent.m_iCycle == DataSvrDLLAppContent.m_nCycle)
                {
                    DataSvrDLLAppContent.m_iCycle = 1;
                }
                else
                {
                    DataSvrDLLAppContent.m_iCycle = (short)(DataSvrDLLAppContent.m_iCycle + 1);
                }
                
                // Get the write suppress flag
                nErrInd = 30;
                // A non-zero code ends the cycle with sErr still empty, so nothing is logged for
                // it at Cleanup.
                DataSvrDLLAppContent.GetWriteSuppressFlag(out iRetCode);
                if (iRetCode != 0)
                {
                    goto Cleanup;
                }
                // Get the initial SS flag - detect if first SS cycle

                nErrInd = 40;
                // ApoSigIO reads the named signal into the referenced float, and a non-empty
                // return means the read failed.
                sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigReadIO, "SigInitSS", ref fSigInitSS, out  iRetCode);
                if (sErr != "")
                {
                    sErr += "\r\n" + String.Format(AOLLocalization.Properties.Resources.ERRORGettingSignal, "SigInitSS" + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString()));
                    goto Cleanup;
                }
                           
                // While SigInitSS reads 1, each cycle flushes and stops here before any data is
                // collected. A flush error is logged and queued, and then cleared so Cleanup does
                // not report it a second time.
                if (fSigInitSS == 1f)
                {
                    sErr = DataSvrDLLAppContent.SSDFlush();
                    if (sErr != "")
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                        MessageUtils.EnqueueMessage(sErr, true);
                        sErr = "";
                    }
                    goto Cleanup;
                }
                
                // Get the SS reporting flag
                nErrInd = 50;
                // A value above zero makes the statistics stage write a report through SsdRptNew.
                sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigReadIO, "SigSSPrint", ref fSigWriteReport, out  iRetCode);
                if (sErr != "")
                {
                    sErr = sErr + "\r\n" + string.Format(AOLLocalization.Properties.Resources.ERRORGettingSignal, "SigSSPrint" + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString()));
                    goto Cleanup;
                }

                // Get the forcing SS flag
                nErrInd = 70;
                // A value of 1 runs the statistics stage whatever m_iCycle is, and also forces the
                // steady-state result to 1.
                sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigReadIO, "SigForceSS", ref fSigForceSteadyStateDetection, out  iRetCode);
                if (sErr != "")
                {
                    sErr = sErr + "\r\n" + string.Format(AOLLocalization.Properties.Resources.ERRORGettingSignal, "SigForceSS" + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString()));
                    goto Cleanup;
                }
                
                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                {
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.GettingCurrentData);
                }
                // Do the actuak cip I/O and get the data
                nErrInd = 90;
                // Both an error text and a non-zero code end the cycle. With a code and no text,
                // nothing is logged at Cleanup.
                sErr = DataSvrDLLAppContent.GetCIMIOList(1, DataSvrDLLAppContent.m_SSDRD_PDBackupStatus,
                    DataSvrDLLAppContent.m_dicDSNameUTagNameUTagPDIOSSDRD, AOLLocalization.Properties.Resources.ErrorGettingDataForSSDReadListViaCIMIOReturnedCode,
                    AOLLocalization.Properties.Resources.NonfatalErrorGettingDataForSSDReadListViaCIMIOReturnedCode, AOLLocalization.Properties.Resources.ThereWasErrorResolvingSSDAvgIOReadList,
                    DataSvrDLLAppContent.m_SSDRD_RL_Failed, out iRetCode);
                if (sErr != "" || iRetCode != 0)
                {
                    goto Cleanup;
                }

                // Reached only after a successful read, so the recorded time always belongs to
                // good data.
                DataSvrDLLAppContent.SetTimeOfLastDataServerReading();

                nErrInd = 110;
                // An Excel check failure is logged and cleared, and formulas are still evaluated
                // in the next step.
                sErr = FormulaUtils.CheckAOLExcel();
                if (sErr != "")
                {
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                    sErr = "";
                }

                AppContentBase.EvaluateAllFormula("0", AppContentBase.m_fnSSDLog);

                nErrInd = 120;
                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                {
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.CompleteGettingCurrentData);
                }

                // Update trend circular buffer pointers
                AppContentBase.m_CurrentTrendID = AppContentBase.m_CurrentTrendID + 1;
                // Wraps the trend index. With m_NumDataPoints = 100, index 99 moves to 100 and is
                // reset to 0.
                if (AppContentBase.m_CurrentTrendID >= AppContentBase.m_NumDataPoints)
                {
                    AppContentBase.m_CurrentTrendID = 0;
                }
                // The count grows by one each cycle until it reaches m_NumDataPoints and then
                // stays there, so it tells how many buffer slots hold data.
                AppContentBase.m_CurrentTrendCount = AppContentBase.m_CurrentTrendCount + 1;
                if (AppContentBase.m_CurrentTrendCount > AppContentBase.m_NumDataPoints)
                {
                    AppContentBase.m_CurrentTrendCount = AppContentBase.m_NumDataPoints;
                }

                // Put trend qualities (check for bad status...)
                nErrInd = 130;
                // Each key in the list must exist in m_dicTIDTagCVTB. A missing key throws, and
                // the outer catch reports it with EI=130.
                foreach (string tmpKey in AppContentBase.m_lstTagCVTBTID)
                {
                    objTagCVT = AppContentBase.m_dicTIDTagCVTB[tmpKey];
                    if (objTagCVT.ShouldHaveAverage || (objTagCVT.SSTimeSpan > 0) || objTagCVT.TrendOn)
                    {
                        objTagCVT.SetTrendQual(AppContentBase.m_CurrentTrendID);
                    }
                }
                nErrInd = 140;

                // Do the analysis - first check to see if we should update statistics


                nErrInd = 150;
                // Not reaching this branch ends the method through the goto after it. So the
                // detection signals, the resolve counter and the m_isCycle table save all advance
                // only on statistics cycles.
                if ((DataSvrDLLAppContent.m_iCycle == DataSvrDLLAppContent.m_nCycle) || fSigForceSteadyStateDetection == 1.0)
                {
                    // Initialize database columns and local arrays...
                    AppContentBase.ClearNonSsCols();
                    // The stage starts by assuming steady state and ramp steady state, with every
                    // status OK and no bad tags. The checks below can only lower these values.
                    AppContentBase.m_SteadyState = 1;
                    AppContentBase.m_RampSS = 1;
                    AppContentBase.m_HO_Prt = AOLLocalization.Properties.Resources.OK;
                    AppContentBase.m_HR_Prt = AOLLocalization.Properties.Resources.OK;
                    AppContentBase.m_RO_Prt = AOLLocalization.Properties.Resources.OK;
                    AppContentBase.m_RR_Prt = AOLLocalization.Properties.Resources.OK;
                    AppContentBase.m_SO_Prt = AOLLocalization.Properties.Resources.OK;
                    AppContentBase.m_SR_Prt = AOLLocalization.Properties.Resources.OK;
                    AppContentBase.m_NBadOpt = 0;
                    AppContentBase.m_NBadRpt = 0;
                    // Element 0 of both lists is this timestamp line, and later steps append the
                    // verdict text to that same element.
                    string timestamp = AOLTime.AOLTimeStamp() + "\r\n";
                    AppContentBase.m_lstExplanationForSolutionSteadyState.Add(timestamp);
                    AppContentBase.m_lstExplanationForRampSteadyState.Add(timestamp);


                    nErrInd = 160;
                    AppContentBase.ReInitSections();
                    nErrInd = 170; 
                    foreach (string tmpKey in AppContentBase.m_lstTagCVTBTID)
                    {
                        objTagCVT = AppContentBase.m_dicTIDTagCVTB[tmpKey];
                        // Only tags with a positive SSTimeSpan get a steady-state deviation
                        // calculated.
                        if (objTagCVT.SSTimeSpan > 0)
                        {
                            objTagCVT.CalcSSDev();
                        }
                    }

                    nErrInd = 180;
                    // The comparison is strict. With m_SSMaxBadTags = 2, three bad tags clear the
                    // flag and two do not. The counts are those gathered since being zeroed above.
                    if (AppContentBase.m_NBadOpt > AppContentBase.m_SSMaxBadTags)
                    {
                        AppContentBase.m_SteadyState = 0;
                    }
                    if (AppContentBase.m_NBadRpt > AppContentBase.m_SSMaxBadTags)
                    {
                        AppContentBase.m_RampSS = 0;
                    }


                    // The flag is chosen from m_SteadyState before any forced override, so forcing
                    // does not change which statistics update runs.
                    statFlag = StatisticsUpdateFlagEnum.ResetAndAccumulateStats;
                    if (AppContentBase.m_SteadyState == 1)
                        statFlag = StatisticsUpdateFlagEnum.AccumulateAndFinalizeStats;

                    nErrInd = 190;
                    DataSvrDLLAppContent.UpdateStatistics(statFlag, ref arfStats, out iRetCode);
                    nErrInd = 200;
                    fTolCTE = arfStats[1];
                    fTolRTE = arfStats[2];
                    fTolHTE = arfStats[3];

                    // The statistics return code is checked only after the tolerances are copied.
                    // A failure logs a fixed message, and sErr stays empty.
                    if (iRetCode != 0)
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.ERRORUpdatingSteadyStateStatistics);
                        goto Cleanup;
                    }

                    // Set out and Write all modififed out tags
                    nErrInd = 210;
                    // For each SSD tag whose SSOutTID is neither "0" nor empty, the output tag
                    // receives the SSD quality as an integer. Its value is the deviation, or the
                    // indicator when m_SSDevStatFlag is 1.
                    foreach (string tmpKey in AppContentBase.m_lstSSDTagTID)
                    {
                        objTagCVT = AppContentBase.m_dicTIDTagCVTB[tmpKey];

                        if (objTagCVT.SSOutTID != "0" && !String.IsNullOrEmpty(objTagCVT.SSOutTID))
                        {
                            
                            objTagCVTOut=AppContentBase.m_dicTIDTagCVTB[objTagCVT.SSOutTID];
                            objTagCVTOut.ValQual = QualUtils.QualC2Int(objTagCVT.SSDQual);
                            // default sd, otherwise std indicator
                            if (AppContentBase.m_SSDevStatFlag !=1)
                            {
                                objTagCVTOut.Value = objTagCVT.SSDev;
                            }
                            else
                            {
                                objTagCVTOut.Value = objTagCVT.SsdIndicator;
                            }
                            // one time result to datareconciliation scratch (no pd backup this time)
                            Monitor.Enter(Lstio.monitorSyncObject);
                            try
                            {
                                Lstio.apo_lstwfl(Convert.ToInt32(objTagCVT.SSOutTID), 1);

                            }
                            finally
                            {
                                Monitor.Pulse(Lstio.monitorSyncObject);
                                Monitor.Exit(Lstio.monitorSyncObject);
                            }
                            // A failure here skips the remaining output tags and the rest of the
                            // statistics stage.
                            sErr= DataSvrDLLAppContent.SetWriteOutFlag(DataSvrDLLAppContent.m_SSDWR_PDBackupStatus, DataSvrDLLAppContent.m_dicDSNameUTagNameUTagPDIOSSDWR, objTagCVTOut.DataSource, objTagCVTOut.Name, objTagCVTOut.UseDSForOnline, true);
                            if (sErr != "")
                                goto Cleanup;
                        }
                    }

                    // Now write out steady state detection flag
                    nErrInd = 220;
                    objTagCVT = null;
                    objTagCVTOut = null;
                    // The override comes after the statistics update and the output tags, so it
                    // affects CalcSectionSS, the explanations and SigSSDetect, but not statFlag.
                    if (fSigForceSteadyStateDetection == 1.0)
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " APOSSD: " + AOLLocalization.Properties.Resources.ForcingSteadyState);
                        AppContentBase.m_SteadyState = 1;
                    }
                    nErrInd = 230;
                    // Writing 0 back makes the force act on a single cycle. The outcome of this
                    // write is judged by iRetCode alone.
                    if (fSigForceSteadyStateDetection != 0)
                    {
                        fSigForceSteadyStateDetection = 0;
                        sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigWriteIO, "SigForceSS", ref fSigForceSteadyStateDetection, out iRetCode);
                        if (iRetCode != 0)
                        {
                            sErr = sErr + "\r\n" + String.Format(AOLLocalization.Properties.Resources.ERRORSettingSignal, "SigForceSS" + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString()));
                            goto Cleanup;
                        }
                    }
                    nErrInd = 240;
                    foreach (string tmpKey in AppContentBase.m_lstTagCVTBTID)
                    {
                        objTagCVT = AppContentBase.m_dicTIDTagCVTB[tmpKey];
                        // Averages are computed before CalcSectionSS and before the loop further
                        // down that copies them to the output tags.
                        if (objTagCVT.ShouldHaveAverage)
                        {
                            objTagCVT.CalcAvg();
                        }
                    }
                    nErrInd = 250;
                    // Do section computations and write to database
                    AppContentBase.CalcSectionSS();
                    DataSvrDLLAppContent.m_SSDLastAvgTime = DateTime.Now.ToOADate();

                    // Save reporting file if needed
                    if (fSigWriteReport > 0)
                    {
                        // The tolerances come from arfStats[1..3], and a non-empty return ends the
                        // cycle.
                        sErr = DataSvrDLLAppContent.SsdRptNew(fSigForceSteadyStateDetection, fTolCTE, fTolRTE, fTolHTE, ref iRetCode);
                        if (!String.IsNullOrEmpty(sErr))
                            goto Cleanup;
                    }

                    // Steady state detection details
                    if (AppContentBase.m_SteadyState == 0)
                    {
                        if (AppContentBase.m_NBadOpt > AppContentBase.m_SSMaxBadTags)
                        {
                            AppContentBase.m_lstExplanationForSolutionSteadyState[0] +=
                                string.Format(AOLLocalization.Properties.Resources.NumberOfBadTagsExceedsMaximumAllowed,
                                                       AppContentBase.m_NBadOpt.ToString(),
                                                       AppContentBase.m_SSMaxBadTags.ToString());
                        }
                        else
                        {
                            AppContentBase.m_lstExplanationForSolutionSteadyState[0] += AOLLocalization.Properties.Resources.ToleranceExceeded;
                        }
                    }
                    else
                    {

                        if (AppContentBase.m_NBadOpt == 0)
                        {
                            AppContentBase.m_lstExplanationForSolutionSteadyState[0] +=
                                AOLLocalization.Properties.Resources.AtSteady_state;
                        }
                        else
                        {
                            AppContentBase.m_lstExplanationForSolutionSteadyState[0] +=
                                string.Format(AOLLocalization.Properties.Resources.AtSteadyStateThereAreBadTags,
                                                AppContentBase.m_NBadOpt.ToString());
                        }

                           
                            // Only the steady branch adds these two lines, formatted with the UI
                            // culture of the cycle thread.
                            AppContentBase.m_lstExplanationForSolutionSteadyState.Add(String.Format(AOLLocalization.Properties.Resources.MaximumVariation, AppContentBase.m_MaximumVariation.ToString(Thread.CurrentThread.CurrentUICulture)));
                         
                            AppContentBase.m_lstExplanationForSolutionSteadyState.Add(String.Format(AOLLocalization.Properties.Resources.MaximumDeviation,AppContentBase.m_MaximumDeviation.ToString(Thread.CurrentThread.CurrentUICulture)));
                    


                    }
                    // Overwrites SolutionSSDetails.txt in the project folder on each statistics
                    // cycle, and a write error ends the cycle.
                    sErr = FileFolderUtils.ListToFile(AppContentBase.m_lstExplanationForSolutionSteadyState,
                        System.IO.Path.Combine(AppContentBase.ProjectTopDir, "SolutionSSDetails.txt"));
                    if (sErr != "")
                        goto Cleanup;


                    // Follows the solution verdict pattern but uses m_RampSS and m_NBadRpt, which
                    // the force signal never changes.
                    if (AppContentBase.m_RampSS == 0)
                    {
                        if (AppContentBase.m_NBadRpt > AppContentBase.m_SSMaxBadTags)
                        {
                            AppContentBase.m_lstExplanationForRampSteadyState[0] +=
                                string.Format(AOLLocalization.Properties.Resources.NumberOfBadTagsExceedsMaximumAllowed,
                                                       AppContentBase.m_NBadRpt.ToString(),
                                                       AppContentBase.m_SSMaxBadTags.ToString());
                        }
                        else
                        {
                            AppContentBase.m_lstExplanationForRampSteadyState[0] += AOLLocalization.Properties.Resources.ToleranceExceeded;
                        }
                                                    
                    }
                    else
                    {

                        if (AppContentBase.m_NBadRpt == 0)
                        {
                            AppContentBase.m_lstExplanationForRampSteadyState[0] +=
                                AOLLocalization.Properties.Resources.AtSteady_state;
                        }
                        else
                        {
                            AppContentBase.m_lstExplanationForRampSteadyState[0] +=
                                string.Format(AOLLocalization.Properties.Resources.AtSteadyStateThereAreBadTags,
                                                AppContentBase.m_NBadRpt.ToString());
                        }
                            

                        
                                AppContentBase.m_lstExplanationForRampSteadyState.Add(String.Format(AOLLocalization.Properties.Resources.MaximumVariation, AppContentBase.m_MaximumVariation.ToString(Thread.CurrentThread.CurrentUICulture)));
                         
                                AppContentBase.m_lstExplanationForRampSteadyState.Add(String.Format(AOLLocalization.Properties.Resources.MaximumDeviation,AppContentBase.m_MaximumDeviation.ToString(Thread.CurrentThread.CurrentUICulture)));


                    }

                    sErr = FileFolderUtils.ListToFile(AppContentBase.m_lstExplanationForRampSteadyState,
                        System.IO.Path.Combine(AppContentBase.ProjectTopDir, "RampSSDetails.txt"));
                    if (sErr != "")
                        goto Cleanup;

                    nErrInd = 260;
                    // For each averaged tag whose AvgOutTID is set to something other than "0",
                    // the result is copied to its output tag, marked for writing and flagged
                    // through SetWriteOutFlag.
                    foreach (string tmpKey in AppContentBase.m_lstAvgTagTID)
                    {
                        objTagCVT = AppContentBase.m_dicTIDTagCVTB[tmpKey];
                        if (objTagCVT.AvgOutTID != null && objTagCVT.AvgOutTID != "0"
                            && !String.IsNullOrEmpty(objTagCVT.AvgOutTID))
                        {
                            objTagCVTOut = AppContentBase.m_dicTIDTagCVTB[objTagCVT.AvgOutTID];

                            // String values are copied as text with their quality. A mismatch
                            // in only one of the two tags is logged and that tag is skipped.
                            // Numeric tags get the average and its quality.
                            if ((objTagCVT.ValueDataType == (short)TagDataType.PDString)
                                && (objTagCVTOut.ValueDataType == (short)TagDataType.PDString))
                            {
                                objTagCVTOut.ValQual = objTagCVT.ValQual;
                                objTagCVTOut.CharVal = objTagCVT.CharVal;
                            }
                            else
                                if ((objTagCVT.ValueDataType == (short)TagDataType.PDString)
                                    || (objTagCVTOut.ValueDataType == (short)TagDataType.PDString))
                                {
                                    tmpString = "Tag (" + objTagCVT.Name + ") and its average output tag (" + objTagCVTOut.Name + ") have different data types for their values.";
                                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, tmpString);
                                    continue;
                                }
                                else
                                {
                                    objTagCVTOut.ValQual = objTagCVT.AvgQual;
                                    objTagCVTOut.Value = objTagCVT.Average;
                                }
                            // Uses the same monitor pattern as the steady-state output tags above.
                            Monitor.Enter(Lstio.monitorSyncObject);
                            try
                            {
                                Lstio.apo_lstwfl(Convert.ToInt32(objTagCVT.AvgOutTID), 1);

                            }
                            finally
                            {
                                Monitor.Pulse(Lstio.monitorSyncObject);
                                Monitor.Exit(Lstio.monitorSyncObject);
                            }
                            sErr = DataSvrDLLAppContent.SetWriteOutFlag(DataSvrDLLAppContent.m_SSDWR_PDBackupStatus, DataSvrDLLAppContent.m_dicDSNameUTagNameUTagPDIOSSDWR, objTagCVTOut.DataSource, objTagCVTOut.Name, objTagCVTOut.UseDSForOnline, true);
                            if (sErr != "")
                                goto Cleanup;
                        }
                    }

                    nErrInd = 265;

                    nErrInd = 270;
                    objTagCVT = null;
                    objTagCVTOut = null;
                    // iRetCode holds whatever the last earlier call left in it: SsdRptNew when a
                    // report was written, otherwise the SigForceSS write or UpdateStatistics.
                    if (iRetCode != 0)
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.ERRORPuttingAVERAGEValuesToProcessDataBase);
                        goto Cleanup;
                    }

                    // Write all modified OUT variables during SS
                    nErrInd = 280;
                    // Only the returned text is checked here, and the code is left for the Cleanup
                    // message.
                    sErr = DataSvrDLLAppContent.WriteOutSSDList(out iRetCode);
                    if (sErr != "")
                        goto Cleanup;
                }
                else
                    goto Cleanup;

                // Put detection sig in database
                nErrInd = 310;

                nErrInd = 320;
                // Publishes 1 or 0 for solution steady state. The ramp result follows in
                // SigRmpSSDetect.
                sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigWriteIO, "SigSSDetect", ref AppContentBase.m_SteadyState, out iRetCode);
                if (sErr != "")
                {
                    sErr = sErr + "\r\n" + string.Format(AOLLocalization.Properties.Resources.ERRORSettingSignal, "SigSSDetect" + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString()));
                    goto Cleanup;
                }
                nErrInd = 340;

                sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigWriteIO, "SigRmpSSDetect", ref AppContentBase.m_RampSS, out iRetCode);
                if (sErr != "")
                {
                    sErr = sErr + "\r\n" + string.Format(AOLLocalization.Properties.Resources.ERRORSettingSignal, "SigRmpSSDetect" + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString()));
                    goto Cleanup;
                }

                b_Resolve = false;

                // Check for signal to do regular re-solve
                DataSvrDLLAppContent.m_irCycle = (short)(DataSvrDLLAppContent.m_irCycle + 1);
                if (DataSvrDLLAppContent.m_irCycle > DataSvrDLLAppContent.m_nrCycle)
                {
                    DataSvrDLLAppContent.m_irCycle = 1;
                    b_Resolve = true;
                }
                /* Check for Sig to return ASAP */
                nErrInd = 360;
                sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigReadIO, "SigResolveSS", ref fSigResolveSS, out  iRetCode);
                if (sErr != "")
                {
                    sErr = sErr+"\r\n"+AOLLocalization.Properties.Resources.ERRORGettingSignalSigResolveSS + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString());
                    goto Cleanup;
                }


                // Any positive value forces a resolve, and the signal is written back to 0 so it
                // acts once.
                if (fSigResolveSS > 0)
                {
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " APOSSD: " + AOLLocalization.Properties.Resources.ForcingPointResolution, true);
                    fSigResolveSS = 0;
                    nErrInd = 380;
                    sErr = DataSvrDLLAppContent.ApoSigIO(AOLConstants.AOLSigWriteIO, "SigResolveSS", ref fSigResolveSS, out  iRetCode);
                    if (sErr != "")
                    {
                        sErr = sErr + "\r\n" + string.Format(AOLLocalization.Properties.Resources.ERRORSettingSignal, "SigResolveSS" + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString()));
                        goto Cleanup;
                    }
                    b_Resolve = true;
                }
                // Tells the next cycle to excuse an irregular gap, since a reload may lengthen
                // this cycle. It is set to false when no resolve happens.
                DataSvrDLLAppContent.m_AbsorbedNewConfigInfoDuringLastCycle = b_Resolve;

                // Spawn full re-configuration if it is time
                if (b_Resolve)
                {
                    // m_ResolvingSSD is true only while ReLoadRTCfg runs. A reload error is logged
                    // and queued, and the cycle goes on.
                    DataSvrDLLAppContent.m_ResolvingSSD = true;
                    DataSvrDLLAppContent.m_SSDLastResolveStartTime = DateTime.Now.ToOADate();

                    nErrInd = 400;

                    sErr = DataSvrDLLAppContent.ReLoadRTCfg();
                    if (sErr != "")
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                        MessageUtils.EnqueueMessage(sErr, true);
                        sErr = "";
                    }
                    DataSvrDLLAppContent.m_ResolvingSSD = false;
                    nErrInd = 410;
                }
                // Online data collection cycle (find isCycle)
                DataSvrDLLAppContent.m_isCycle = (short)(DataSvrDLLAppContent.m_isCycle + 1);
                // Runs TagValToTable once every m_nsCycle statistics cycles, and only logs its
                // errors.
                if (DataSvrDLLAppContent.m_isCycle > DataSvrDLLAppContent.m_nsCycle)
                {
                    DataSvrDLLAppContent.m_isCycle = 1;
                    nErrInd = 420;
                    sErr = RunInfoDBInSSD.TagValToTable();
                    nErrInd = 430;
                    if (!string.IsNullOrEmpty(sErr))
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                        sErr = "";
                    }

                }
            }
            catch (System.Exception Ex)
            {
                // The stage marker left by the last step tells which part of the cycle threw.
                sErr = Ex.Message + "\r\n" + Ex.StackTrace;
                goto Cleanup;
            }

            // Only the normal path sets 440, because each goto jumps straight to the label.
            nErrInd = 440;
        Cleanup:
            //Print any error message

            if (!String.IsNullOrEmpty(sErr))
            {
                // A failure while collecting data is reported as "Routine= SSDManager.Void
                // SSDCycleB() EI=90", plus the error code when it is non-zero.
                sErr = sErr + "\r\n" + "Routine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                         MethodInfo.GetCurrentMethod().ToString()+" EI="+nErrInd.ToString() + (iRetCode == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iRetCode.ToString());
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                MessageUtils.EnqueueMessage(sErr, true);
            }
            // Runs on every path, early exits included, so non-steady-state columns are cleared
            // after each cycle.
            try
            {
                AppContentBase.ClearNonSsCols();
                MessageUtils.CheckSSDLstIOSize(AppContentBase.m_fnSSDLstIOLog, AppContentBase.m_MaxLogFileSize);
            }
            catch (System.Exception Ex)
            {
                sErr = Ex.Message + "\r\n" + Ex.StackTrace;
                sErr = sErr + "\r\nRoutine= " + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                         MethodInfo.GetCurrentMethod().ToString();
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                MessageUtils.EnqueueMessage(sErr, true);
            }
        }
        /// <summary>
        /// Unload SSD
        /// </summary>
        /// <remarks></remarks>
        static string UnloadSSDB()
        {
            // Each teardown step has its own try block with an empty catch, so one failing step
            // does not stop the next. Steps in order: end list IO, save tag values to the table,
            // clear tag columns, unload Excel, then clear the loaded flag. The GC, database close
            // and EndExe calls after that are not guarded. Any other return is an empty string.
            string sRet;
            string sErr;

            sErr = "";
            sRet = "";

            int err = 0;
            try
            {
                // GetAValueForDataServer is passed as the callback. The error code written to err
                // is not checked.
                Lstio.apo_lstio(7, 2, 0, new GetAValueDelegate(AppContentBase.GetAValueForDataServer), ref err);
            }
            catch (System.Exception)
            {

            }
            try
            {
                // Saves the current tag values before the tag columns are cleared in the next
                // step.
                sErr = RunInfoDBInSSD.TagValToTable();
                if (!string.IsNullOrEmpty(sErr))
                {
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sErr);
                }
            }
            catch (System.Exception)
            {
            }
            try
            {
                DataSvrDLLAppContent.ClearTagCols();
            }
            catch (System.Exception)
            {
            }
            try
            {
                FormulaUtils.UnloadExcel();
            }
            catch (System.Exception)
            {
            }
            try
            {
                // Cleared even when earlier steps failed, so LoadSSD can run again.
                m_SSDLoaded = false;
            }
            catch (System.Exception)
            {
            }

            sRet = string.Empty;

            // A forced collection runs before the run-info database connection is closed.
            GC.Collect();
            SQLDBUtils.CloseDBConnection(ref RunInfoDBUtils.m_cnRunInfoDBSQL, false);
            // Ends the same executable that KillSSD ends, so a failed LoadSSD also shuts it down.
            m_SsdExeAgent.EndExe();
            return sRet;
        }
    }
}
