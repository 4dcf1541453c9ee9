/*
 * Moves values between the program and an external list interface, and reloads the runtime
 * configuration database. The list methods wrap Lstio.apo_lstio. Each one turns a nonzero status
 * into either a logged message or a returned error text. It is only a logged message when the
 * list's PDBackupStatusEnum is InUse, because the stored process-data dictionary can then stand in
 * through ReadCurrentValues or WriteCurrentValues. Failure flags passed by ref let an earlier
 * failed step make later steps skip their list call. ReLoadRTCfg copies the configuration database
 * when it is newer than the runtime copy, reloads it under m_cnSSDRTCfgDBSQLLockObject, then
 * derives cycle counts and rebuilds the lists. Most methods return an empty string on success and,
 * on error, a message ending in a Routine= suffix; GetSSDRTCfgDBCn throws instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;
using System.Threading;
using BelneLia.AO.DUtils;
using AOLUtils;
using AOLLocalization;
using AOLServiceDLL;

namespace WelveNex
{
    // This class is to hold things that otherwise could not be global variables
    // It is okay to have global variables if we have only one exe and everything
    // is compiled into one assembly.
    // After we introduce DLLs that are used across multiple exes, we can no longer
    // have global variables because all the exes will be sharing one instance of it.
    // This is the special thing about .NET DLLs
    public partial class DataSvrDLLAppContent : ClientAppContent
    {
        // write out SSD's values
        public static string WriteOutSSDList(out int stat)
        {
            // Sends the write list through Lstio unless writeback is suppressed. The result string
            // is empty both on success and on a list failure without backup; in the second case
            // the caller learns of the failure only through the nonzero stat. nExitIndex marks how
            // far the method got. An error text ending in EI=300 means the failure came during the
            // flush step, and EI=0 means it came before or inside the list call.
            string sReturn = "";
            string sStatusMessage = "";
            int nExitIndex = 0;
            stat = 0;

            try
            {
                // With suppression on, nothing is written and stat stays 0; the notice is logged
                // only at Verbose level.
                if (WritebackSuppressed == true)
                {
                    if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                    {
                        sStatusMessage = AOLLocalization.Properties.Resources.WriteSuppressIsEnabledSteadyStateDetectionAndAverageOutputValuesAreNotSentBackToHistorian;
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage, true);
                    }
                }
                else
                {
                    // m_SSDWR_RL_Failed records that the write list did not resolve; in that case
                    // the list call is skipped and only the process-data backup can carry the
                    // values.
                    if (m_SSDWR_RL_Failed == false)
                    {
                        // The list call reports its outcome through stat; any nonzero value is
                        // treated as a failure below, whatever its sign.
                        Lstio.apo_lstio(6, 2, 1, GetAValueForDataServer, ref stat);

                        nExitIndex = 290;
                        if (stat != 0)
                        {
                            // With backup in use, the values are written from
                            // m_dicDSNameUTagNameUTagPDIOSSDWR instead. stat is then reset to 0 so
                            // the caller sees success, and the method still goes on to the flush
                            // step below.
                            if (m_SSDWR_PDBackupStatus == PDBackupStatusEnum.InUse)
                            {
                                sReturn = WriteCurrentValues(m_dicDSNameUTagNameUTagPDIOSSDWR);
                                if (sReturn != "")
                                {
                                    // A backup write error skips both the status message and the
                                    // flush, and is returned with exit index 290.
                                    goto NormalReturn;
                                }

                                stat = 0;
                                sStatusMessage = AOLLocalization.Properties.Resources.ErrorWritingOutputListViaCIMIOProcessDataIsUsed;
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage);
                                MessageUtils.EnqueueMessage(sStatusMessage, true);
                            }
                            else
                            {
                                // Without backup the error is only logged. An empty string is
                                // returned with stat still nonzero, and the flush step is not
                                // reached.
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog,
                                    AOLLocalization.Properties.Resources.ERRORWritingOutputList);
                                return sReturn;
                            }
                        }

                        nExitIndex = 300;
                        // The flush runs while holding Lstio.monitorSyncObject. Pulse sits in the
                        // finally block so it wakes one thread waiting on that object even when
                        // apo_lstwflcl throws, and it can be called there only because the lock is
                        // still held.
                        lock (Lstio.monitorSyncObject)
                        {
                            try
                            {
                                Lstio.apo_lstwflcl();
                            }
                            finally
                            {
                                Monitor.Pulse(Lstio.monitorSyncObject);
                            }
                        }

                    }
                    else
                    {
                        // With the write list unresolved, the backup write is tried, and its own
                        // error string takes precedence over the status message. Neither branch
                        // here changes stat, which is still 0 from the start.
                        if (m_SSDWR_PDBackupStatus == PDBackupStatusEnum.InUse)
                        {
                            sReturn = WriteCurrentValues(m_dicDSNameUTagNameUTagPDIOSSDWR);
                            if (sReturn != "")
                            {
                                goto NormalReturn;
                            }

                            sStatusMessage = AOLLocalization.Properties.Resources.SSDWRListFailedToResolveViaCIMIOProcessDataIsUsed;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage);
                            MessageUtils.EnqueueMessage(sStatusMessage, true);
                        }
                        else
                        {
                            // With no backup either, the problem is logged and queued, yet the
                            // method returns an empty string and stat 0.
                            sStatusMessage = AOLLocalization.Properties.Resources.SSDWRListFailedToResolveViaCIMIOAndProcessDataCannotBeUsedAsBackup;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage);
                            MessageUtils.EnqueueMessage(sStatusMessage, true);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // The exception text and stack trace become the result; the label below appends
                // the routine name and exit index.
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
                goto NormalReturn;
            }

        NormalReturn:
            if (sReturn != "")
            {
                // The suffix carries the class name, the method's signature text and the exit
                // index, for example ending in EI=300 when the flush step threw.
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString() + ".  EI=" + nExitIndex.ToString();
            }

            return sReturn;
        }

        /// <summary>
        /// Starts the list given by iListID, only when m_ST_Status is 0; otherwise it does nothing
        /// and returns success. A nonzero status sets both b_SL_Failed and b_RL_Failed, so
        /// ResolveCIMIOList, AddItemToCIMIOList and GetCIMIOList skip their list calls. The flags
        /// are only ever set here, never cleared. With backup in use, the failure is only logged
        /// and iOutStatus is reset to 0. Without backup, the formatted message is returned and
        /// iOutStatus keeps the failing code. sFormat needs a {0} slot for the status.
        /// </summary>
        public static string StartCIMIOList(int iListID, PDBackupStatusEnum iPDBackupStatus, string sFormat,
            ref bool b_SL_Failed, ref bool b_RL_Failed, out int iOutStatus)
        {
            string sReturn = "";
            string sStatusMessage = "";
            iOutStatus = 0;
            try
            {
                if (m_ST_Status == 0)
                {
                    Lstio.apo_lstio(2, iListID, 0, AppContentBase.GetAValueForDataServer, ref iOutStatus);
                    if (iOutStatus != 0)
                    {
                        b_SL_Failed = true;
                        b_RL_Failed = true;
                        if (iPDBackupStatus == PDBackupStatusEnum.InUse)
                        {
                            // Example: with sFormat "Start failed, status {0}" and status -3, the
                            // message reads "Start failed, status -3", then two spaces and the
                            // backup notice.
                            sStatusMessage = string.Format(sFormat, iOutStatus.ToString()) + "  " + AOLLocalization.Properties.Resources.ProcessDataWillBeUsedAsBackup;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage, true);
                            if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                            {
                                MessageUtils.EnqueueMessage(sStatusMessage, true);
                            }
                            iOutStatus = 0;
                        }
                        else
                        {
                            sReturn = string.Format(sFormat, iOutStatus.ToString()) + "  " +
                                AOLLocalization.Properties.Resources.ProcessDataBackupIsNotAvailable;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
                goto NormalReturn;
            }

        NormalReturn:
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }

            return sReturn;
        }

        /// <summary>
        /// Resolves a started list, only when neither b_SL_Failed nor b_RL_Failed is already set;
        /// b_SL_Failed is taken by value because this step never changes it. Any nonzero status
        /// sets b_RL_Failed. A negative status uses sFormatFatal and, without backup, is returned
        /// as an error with iOutStatus left nonzero. A positive status uses sFormatNonFatal and,
        /// with or without backup, is only logged, with iOutStatus reset to 0, so the caller
        /// carries on.
        /// </summary>
        public static string ResolveCIMIOList(int iListID, PDBackupStatusEnum iPDBackupStatus, string sFormatFatal,
            string sFormatNonFatal, bool b_SL_Failed, ref bool b_RL_Failed, out int iOutStatus)
        {
            string sReturn = "";
            iOutStatus = 0;
            string sStatusMessage = "";
            try
            {
                if (b_SL_Failed == false && b_RL_Failed == false)
                {
                    Lstio.apo_lstio(4, iListID, 0, AppContentBase.GetAValueForDataServer, ref iOutStatus);
                    if (iOutStatus != 0)
                    {
                        b_RL_Failed = true;
                        // The sign decides severity: for example, -2 takes the fatal path and 2
                        // the non-fatal one.
                        if (iOutStatus < 0)
                        {
                            if (iPDBackupStatus == PDBackupStatusEnum.InUse)
                            {
                                sStatusMessage = string.Format(sFormatFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataWillBeUsedAsBackup;
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage, true);
                                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                                {
                                    MessageUtils.EnqueueMessage(sStatusMessage, true);
                                }
                                iOutStatus = 0;
                            }
                            else
                            {
                                sReturn = string.Format(sFormatFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataBackupIsNotAvailable;
                            }
                        }
                        else
                        {
                            if (iPDBackupStatus == PDBackupStatusEnum.InUse)
                            {
                                sStatusMessage = string.Format(sFormatNonFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataWillBeUsedAsBackup;
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage, true);
                                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                                {
                                    MessageUtils.EnqueueMessage(sStatusMessage, true);
                                }

                                iOutStatus = 0;
                            }
                            else
                            {
                                // A non-fatal status without backup is still not an error for the
                                // caller: the message goes only to the SSD log, not to the message
                                // queue, and nothing is returned.
                                sStatusMessage = string.Format(sFormatNonFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataBackupIsNotAvailable;
                                iOutStatus = 0;
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
                goto NormalReturn;
            }

        NormalReturn:
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }

            return sReturn;
        }
        /// <summary>
        /// Adds one item, iTID, to the list. sName appears only in messages, filling slot {0} of
        /// sFormat, while the status fills {1}. The call is skipped if the start failed or an
        /// earlier item already failed, so after the first bad item the rest are not attempted. A
        /// failure sets both b_AI_Failed and b_RL_Failed, which keeps ResolveCIMIOList and
        /// GetCIMIOList from calling the list. With backup in use, the failure becomes a log entry
        /// and iOutStatus 0; otherwise the message is returned and iOutStatus keeps the code.
        /// </summary>
        public static string AddItemToCIMIOList(int iListID, PDBackupStatusEnum iPDBackupStatus, int iTID,
            string sName, string sFormat, bool b_SL_Failed, ref bool b_RL_Failed, ref bool b_AI_Failed, out int iOutStatus)
        {
            string sReturn = "";
            iOutStatus = 0;
            string sStatusMessage = "";
            try
            {
                if (b_SL_Failed == false && b_AI_Failed == false)
                {
                    Lstio.apo_lstio(3, iListID, iTID, AppContentBase.GetAValueForDataServer, ref iOutStatus);
                    if (iOutStatus != 0)
                    {
                        b_RL_Failed = true;
                        b_AI_Failed = true;
                        if (iPDBackupStatus == PDBackupStatusEnum.InUse)
                        {
                            sStatusMessage = string.Format(sFormat, sName, iOutStatus.ToString()) + "  " +
                                AOLLocalization.Properties.Resources.ProcessDataWillBeUsedAsBackup;
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage, true);
                            if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                            {
                                MessageUtils.EnqueueMessage(sStatusMessage, true);
                            }
                            iOutStatus = 0;
                        }
                        else
                        {
                            sReturn = string.Format(sFormat, sName, iOutStatus.ToString()) + "  " +
                                AOLLocalization.Properties.Resources.ProcessDataBackupIsNotAvailable;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
                goto NormalReturn;
            }

        NormalReturn:
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }

            return sReturn;
        }

        /// <summary>
        /// Reads the list's current values, or falls back to ReadCurrentValues over
        /// dicDSNameUTagNameUTagPDIO when backup is in use. If b_RL_Failed is set, the list call is
        /// skipped entirely. The result is then the backup read or, without backup,
        /// sDidNotResolveMessage joined to the not-available notice. iOutStatus is reset to 0
        /// whenever backup is used or the status is positive; it stays nonzero only for a negative
        /// status with no backup.
        /// </summary>
        public static string GetCIMIOList(int iListID, PDBackupStatusEnum iPDBackupStatus, Dictionary<string,
            Dictionary<string, TagPDIO>> dicDSNameUTagNameUTagPDIO, string sFormatFatal, string sFormatNonFatal,
            string sDidNotResolveMessage, bool b_RL_Failed, out int iOutStatus)
        {
            string sReturn = "";
            iOutStatus = 0;
            string sStatusMessage = "";
            try
            {
                if (b_RL_Failed == false)
                {
                    Lstio.apo_lstio(5, iListID, 0, AppContentBase.GetAValueForDataServer, ref iOutStatus);
                    if (iOutStatus != 0)
                    {
                        if (iOutStatus < 0)
                        {
                            if (iPDBackupStatus == PDBackupStatusEnum.InUse)
                            {
                                sStatusMessage = string.Format(sFormatFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataWillBeUsedAsBackup;
                                iOutStatus = 0;
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage);
                                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                                {
                                    MessageUtils.EnqueueMessage(sStatusMessage, true);
                                }
                                // On the fatal path, any error text from the backup read becomes
                                // the return value, so the caller sees a failure even though
                                // iOutStatus is 0.
                                sReturn = ReadCurrentValues(dicDSNameUTagNameUTagPDIO);
                            }
                            else
                            {
                                sReturn = string.Format(sFormatFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataBackupIsNotAvailable;
                            }
                        }
                        else
                        {
                            if (iPDBackupStatus == PDBackupStatusEnum.InUse)
                            {
                                sStatusMessage = string.Format(sFormatNonFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataWillBeUsedAsBackup;
                                iOutStatus = 0;
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage);
                                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                                {
                                    MessageUtils.EnqueueMessage(sStatusMessage, true);
                                }
                                // On the non-fatal path, a backup read error is logged, queued at
                                // Verbose level and then cleared, so the method still returns
                                // success.
                                sReturn = ReadCurrentValues(dicDSNameUTagNameUTagPDIO);
                                if (sReturn != "")
                                {
                                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sReturn);
                                    if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                                    {
                                        MessageUtils.EnqueueMessage(sReturn, true);
                                    }
                                    sReturn = "";
                                }
                            }
                            else
                            {
                                sStatusMessage = string.Format(sFormatNonFatal, iOutStatus.ToString()) + "  " +
                                    AOLLocalization.Properties.Resources.ProcessDataBackupIsNotAvailable;
                                iOutStatus = 0;
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sStatusMessage);
                                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                                {
                                    MessageUtils.EnqueueMessage(sStatusMessage, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only a successful list read clears m_PDBackupInUseForReading; the
                        // fallback paths leave it as it was.
                        m_PDBackupInUseForReading = 0;
                    }
                }
                else
                {
                    if (iPDBackupStatus == PDBackupStatusEnum.InUse)
                    {
                        sReturn = ReadCurrentValues(dicDSNameUTagNameUTagPDIO);
                    }
                    else
                    {
                        sReturn = sDidNotResolveMessage + "  " + AOLLocalization.Properties.Resources.ProcessDataBackupIsNotAvailable;
                    }
                }
            }
            catch (Exception exc)
            {
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
            }

            // This method has no goto, so the exception path falls straight through to this suffix
            // step.
            if (sReturn.Length > 0)
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }

            return sReturn;
        }

        /// <summary>
        /// Sets the WriteOut flag of one tag in the nested dictionary, keyed first by upper-cased
        /// data source name and then by upper-cased tag name, so both levels of keys must already
        /// be stored in upper case. Nothing changes unless backup is in use, bUseDSForOnline is
        /// true and sDataSource is non-empty. A data source or tag missing from the dictionary
        /// throws KeyNotFoundException, which is caught and returned as the error text; a null
        /// sTagName fails the same way through ToUpper.
        /// </summary>
        public static string SetWriteOutFlag(PDBackupStatusEnum iPDBackupStatus, Dictionary<string, Dictionary<string, TagPDIO>> dicDSNameUTagNameUTagPDIO,
            string sDataSource, string sTagName, bool bUseDSForOnline, bool bWriteOut)
        {
            string sReturn = "";

            try
            {
                if (iPDBackupStatus == PDBackupStatusEnum.InUse && bUseDSForOnline == true && !string.IsNullOrEmpty(sDataSource))
                {
                    string sDSNameForDictionary = sDataSource.ToUpper();
                    string sTagNameForDictionary = sTagName.ToUpper();
                    dicDSNameUTagNameUTagPDIO[sDSNameForDictionary][sTagNameForDictionary].WriteOut = bWriteOut;
                }
            }
            catch (Exception exc)
            {
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
                goto NormalReturn;
            }

        NormalReturn:
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }
            return sReturn;
        }

        /// <summary>
        /// Opens the runtime configuration database on first use and caches the connection in
        /// m_cnSSDRTCfgDBSQL. Later calls return the cached object without checking its state. The
        /// database is first created from the existing data and log files under ProjectName, then
        /// connected, and a creation error stops before the connect attempt. Any error is raised as
        /// an Exception whose message carries the Routine= suffix, so callers must catch it rather
        /// than test a return string.
        /// </summary>
        public static SqlConnection GetSSDRTCfgDBCn()
        {
            string sReturn = "";
            try
            {
                if (m_cnSSDRTCfgDBSQL == null)
                {
                    sReturn = SQLDBUtils.CreateSqlDBFromProjectNameExistingFiles(ProjectName,
                        m_SSDRTConfigDataFilePathName, m_SSDRTConfigLogFilePathName);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }

                    sReturn = SQLDBUtils.ConnectToDBByProjectNameDataFilePathName(ProjectName,
                        m_SSDRTConfigDataFilePathName, out m_cnSSDRTCfgDBSQL);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }
                }
            }
            catch (Exception exc)
            {
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
                goto NormalReturn;
            }

            NormalReturn:
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
                // Exceptions caught above are rethrown here as a plain Exception, with the
                // original stack trace kept only inside the message text.
                throw new Exception(sReturn);
            }

            return m_cnSSDRTCfgDBSQL;
        }

        /// <summary>
        /// Closes the cached connection through SQLDBUtils.CloseDBConnection, which receives the
        /// field by ref; a null field means there is nothing to do, and success is returned.
        /// </summary>
        public static string CloseSSDRTCfgDBCn()
        {
            string sReturn = "";

            try
            {
                if (m_cnSSDRTCfgDBSQL != null)
                {
                    sReturn = SQLDBUtils.CloseDBConnection(ref m_cnSSDRTCfgDBSQL, true);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }
                }
            }
            catch (Exception exc)
            {
                sReturn = exc.Message + "\r\n" + exc.StackTrace;
                goto NormalReturn;
            }

        NormalReturn:
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }

            return sReturn;
        }

        /// <summary>
        /// Reloads the runtime configuration when needed and rebuilds everything derived from it.
        /// The decision compares the DBChange timestamp stored in the run-info database with the
        /// runtime file's last write time. A newer timestamp copies the configuration database
        /// over; an equal or older one skips the reload unless this is the first load. Loading
        /// stops at the first non-empty error string. m_FirstTimeCfgLoading becomes false only when
        /// every step has succeeded, so a failed first load takes the full path again on the next
        /// call.
        /// </summary>
        public static string ReLoadRTCfg()
        {
            string sReturn = "";
            int iResult = 0;

            DateTime dtRTCfgTime;
            DateTime dtCfgTime;

            try
            {
                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                {
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " ReLoadRTCFG: " +
                                                               "CfgDB name    = " + m_ConfigDataFilePathName, true);
                }

                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                {
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " ReLoadRTCFG: " +
                                                               "RTCfg DB name = " + m_SSDRTConfigDataFilePathName, true);
                }

                // Everything from the file checks to closing the connection runs under this lock;
                // NormalReturn takes the same lock again to close the connection on every exit.
                lock (m_cnSSDRTCfgDBSQLLockObject)
                {
                    // If there is no runtime copy yet, it is made from the configuration database.
                    // A copy error is logged and then discarded, so the method returns an empty
                    // string without loading anything.
                    if (File.Exists(m_SSDRTConfigDataFilePathName) == false)
                    {
                        sReturn = CopyCfgDB();
                        if (sReturn != "")
                        {
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sReturn, true);
                            sReturn = "";
                            goto NormalReturn;
                        }
                        else
                        {
                            // A failed pre-scan consistency check also ends the reload quietly,
                            // with an empty result.
                            if (m_PreScanConsistencyCheckFailed)
                            {
                                goto NormalReturn;
                            }
                        }
                    }
                    else
                    {
                        // A missing configuration database is returned as an error naming the
                        // file, and nothing is reloaded.
                        if (File.Exists(m_ConfigDataFilePathName) == false)
                        {
                            sReturn = string.Format(AOLLocalization.Properties.Resources.FileDoesNotExistReLoadingSkipped,
                                m_ConfigDataFilePathName);
                            goto NormalReturn;
                        }

                        // Use Time recorded in Database instead of File LastWriteTime
                        sReturn = SQLDBUtils.GetGlobalTimeStampByCN(RunInfoDBUtils.m_cnRunInfoDBSQL,
                                                                    "DBChange",
                                                                    out double dDBTime);
                        if (sReturn != "")
                        {
                            goto NormalReturn;
                        }
                        // The stored value is an OLE Automation date number. File.GetLastWriteTime
                        // returns local time, and DateTime comparison ignores Kind, so the two
                        // values are compared as plain clock readings.
                        dtCfgTime = DateTime.FromOADate(dDBTime);
                        dtRTCfgTime = File.GetLastWriteTime(m_SSDRTConfigDataFilePathName);
                        if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                        {
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " ReLoadRTCFG: " +
                                "CfgDBTime     = " + dtCfgTime.ToString(), true);
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " ReLoadRTCFG: " +
                                "RTCfgDBTime   = " + dtRTCfgTime.ToString(), true);
                            MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " ReLoadRTCFG: " +
                                "Now           = " + DateTime.Now.ToString(), true);
                        }

                        // The test is strictly greater. Example: a DBChange time one minute after
                        // the runtime file's write time triggers a fresh copy, while equal times
                        // do not.
                        if (dtCfgTime > dtRTCfgTime)
                        {
                            sReturn = CopyCfgDB();
                            if (sReturn != "")
                            {
                                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sReturn, true);
                                sReturn = "";
                                goto NormalReturn;
                            }
                            else
                            {
                                if (m_PreScanConsistencyCheckFailed)
                                {
                                    goto NormalReturn;
                                }
                            }

                        }
                        else
                        {
                            // If the configuration is unchanged after an earlier load, nothing is
                            // reloaded and the result is empty; the two notices are written only
                            // at Verbose level.
                            if (m_FirstTimeCfgLoading == false)
                            {
                                if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                                {
                                    MessageUtils.CheckSSDLogSize(AppContentBase.m_fnSSDLog, AppContentBase.m_MaxLogFileSize);
                                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " APOSSD: " +
                                        AOLLocalization.Properties.Resources.ThereIsNoChangeSinceThePreviousConfigurationDatabaseAbsorption, true);
                                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " APOSSD: " +
                                        AOLLocalization.Properties.Resources.ThereIsNoNeedToAbsorbConfigurationDatabaseAgain, true);
                                    sReturn = "";
                                }
                                goto NormalReturn;
                            }
                            else
                            {
                                // On a first load with an unchanged database, control falls
                                // through and loads the existing runtime copy.
                                dtRTCfgTime = dtCfgTime;
                            }
                        }
                    }

                    if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                    {
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, " ReLoadRTCFG: " +
                            string.Format(AOLLocalization.Properties.Resources.NewCFGFileInPlaceAt, DateTime.Now), true);
                    }

                    // Even when SSDRTConfigDataFile is the first time created, it exists, it is connectable.
                    GetSSDRTCfgDBCn();

                    // The list I/O log is only size-checked, while the SSD log is then deleted
                    // outright, so messages logged earlier in this call are not kept.
                    MessageUtils.CheckSSDLstIOSize(AppContentBase.m_fnSSDLstIOLog, AppContentBase.m_MaxLogFileSize);

                    // This will get rid of the old APO_SSD.LST.LOG.  So the new one can start with any history messages it generates.
                    MessageUtils.DeleteSSDLog(AppContentBase.m_fnSSDLog);
                    m_DmpForRtoWatch = "";
                    m_IniForRtoWatch = "";
                    // Load active setup and initialize list PD Backup Status
                    sReturn = InitializeListPDBackupStatus();
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }

                    // The iResult from LoadSetup is not checked here; it is passed on by ref to
                    // InitializeSSDLists further down.
                    sReturn = LoadSetup(m_cnSSDRTCfgDBSQL, out iResult);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }

                    MessageUtils.CheckSSDLogSize(AppContentBase.m_fnSSDLog, AppContentBase.m_MaxLogFileSize);
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.SetupLoadedSuccessfully, true);

                    // Each loader below uses the connection opened by GetSSDRTCfgDBCn. An error
                    // from any of them jumps to NormalReturn, which leaves m_FirstTimeCfgLoading
                    // unchanged and closes the connection.
                    sReturn = LoadSections(m_cnSSDRTCfgDBSQL);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }

                    MessageUtils.CheckSSDLogSize(AppContentBase.m_fnSSDLog, AppContentBase.m_MaxLogFileSize);
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.SectionsLoadedSuccessfully, true);

                    sReturn = LoadModels();
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }

                    if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
                    {
                        MessageUtils.CheckSSDLogSize(AppContentBase.m_fnSSDLog, AppContentBase.m_MaxLogFileSize);
                        MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.ModelParametersSuccessfullySet, true);
                    }

                    sReturn = CVTable.LoadTags(m_cnSSDRTCfgDBSQL);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }
                    sReturn = LoadSigs(m_cnSSDRTCfgDBSQL);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }

                    MessageUtils.CheckSSDLogSize(AppContentBase.m_fnSSDLog, AppContentBase.m_MaxLogFileSize);
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.TagsLoadedSuccessfully, true);

                    sReturn = CVTable.LoadVars(m_cnSSDRTCfgDBSQL);
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }

                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.VariablesLoadedSuccessfully, true);

                    sReturn = SetReadIgnore();
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }
                    MessageUtils.CheckSSDLogSize(AppContentBase.m_fnSSDLog, AppContentBase.m_MaxLogFileSize);
                    MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.ReadIgnoreSuccessfullySet, true);
                    // The model id for RTO watching becomes current only after every loader has
                    // succeeded; an earlier failure keeps the previous value.
                    m_RTOModelID_ForRTOWatch = m_RTOModelID_ForRTOWatch_FromSetupLoading;

                    // The connection is closed before the lock is left, and NormalReturn calls
                    // CloseSSDRTCfgDBCn again under the lock, ignoring its result.
                    sReturn = CloseSSDRTCfgDBCn();
                    if (sReturn != "")
                    {
                        goto NormalReturn;
                    }
                }

            // The code from here runs after the lock is released but still inside the try, so its
            // exceptions still reach the catch below.
            GenCfgXMLForAW();
            if (m_DoXMLDumpForAW == true)
            {
                SaveFileForRtoWatchToDisk();
            }

            // Calculate Cycle Frequency
            // m_NumDataPoints identifies the number of 
            // steady state data points and is calculated by dividing 20160 minutes by the 
            // current collection interval.
            AppContentBase.m_NumDataPoints = (int)(20160f / AppContentBase.m_SSColFreq);
            // Example: with m_SSColFreq 5, m_NumDataPoints is 20160 / 5 = 4032; the int cast
            // truncates any fraction.
            m_fDataColIntervalInMins = AppContentBase.m_SSColFreq;
            // m_nCycle identifies the number of cycles that have passed in determining if Steady State
            // has been achieved and is calculated by dividing the calculation frequency by the data
            // collection frequency
            m_nCycle = (Int16)(AppContentBase.m_SSCalcFreq / AppContentBase.m_SSColFreq);
            if (m_nCycle < 1)
            {
                m_nCycle = 1;
            }
            // m_nr_Cycle identifies the number of cycles that have passed in writing results to disk and
            // is calculated by dividing the residual generation frequency by the data collection frequency
            // m_SSResFreq is obtained from the configuration db
            m_nrCycle = (Int16)(m_SSResFreq / AppContentBase.m_SSColFreq);
            if (m_nrCycle < 1)
            {
                m_nrCycle = 1;
            }
            // m_nsCycle identifies the number of cycles that have passed in writing CVTB variables
            // to disk and is calculated by dividing the save frequency by the data collection frequency.
            m_nsCycle = (Int16)(m_CVTBSaveFreq / AppContentBase.m_SSColFreq);
            if (m_nsCycle < 1)
            {
                m_nsCycle = 1;
            }

            m_ConfigScanTime = AOLTime.AOLTimeStamp();

            // Backup readiness is re-checked after InitializeListPDBackupStatus reset it, and the SSD
            // read and write lists (1 and 2) are built before the signal lists.
            sReturn = CheckPDBackupReadiness(out List<string> lstPDBackupMessages);
            // The readiness messages are logged whatever the outcome. The SSD lists are
            // initialized only when the readiness check returned no error, and an error from
            // either step ends the reload.
            lstPDBackupMessages.ForEach(s => MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, s));
            if (sReturn == "")
                sReturn = InitializeSSDLists(AppContentBase.m_fnSSDLog, ref iResult);
            if (sReturn != "")
                goto NormalReturn;

            // Initialize Signal Lists
            sReturn = InitializeSignalLists(out iResult);
            // On a signal list failure, the code in iResult is appended to the message before
            // returning.
            if (sReturn != "")
            {
                sReturn += "\r\n" + string.Format(AOLLocalization.Properties.Resources.ErrorEncounteredWhileCallingLstIniReturnedCode,
                    iResult.ToString());
                goto NormalReturn;
            }

            // Now write the Disable Cimio flag
            float fValue = AppContentBase.m_DisableCimio;
            // m_DisableCimio is copied into a local float because ApoSigIO takes the value by ref.
            // A write failure is logged and cleared, so it does not stop the reload, and the error
            // code is appended only when iResult is nonzero.
            sReturn = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigRunMode",
                ref fValue, out iResult);
            if (sReturn != "")
            {
                sReturn += "\r\n" + AOLLocalization.Properties.Resources.ERRORWritingToSignal + " SigRunMode" +
                (iResult == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + iResult.ToString());
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, sReturn);
                sReturn = "";
            }

            // Initialize Arrays
            if (AppContentBase.m_arrHeavy == null)
                AppContentBase.m_arrHeavy = new float[AppContentBase.m_NumDataPoints];
            // Each array is allocated only when null, so on later reloads it keeps its length from
            // the first load, even if m_NumDataPoints has changed.
            if (AppContentBase.m_arrLight == null)
                AppContentBase.m_arrLight = new float[AppContentBase.m_NumDataPoints];
            if (AppContentBase.m_arrSSPV == null)
                AppContentBase.m_arrSSPV = new double[AppContentBase.m_NumDataPoints];

            if (AppContentBase.m_MessageLevel >= Enums.MessageLevel.Verbose)
            {
                MessageUtils.LogMessageToSSDLog(AppContentBase.m_fnSSDLog, AOLLocalization.Properties.Resources.Initializing, true);
            }

            // The trend data is checked last. If that check fails, m_FirstTimeCfgLoading stays
            // true and the next call treats the load as a first load again.
            sReturn = EnsureEnoughTrendData();
            if (sReturn != "")
            {
                goto NormalReturn;
            }
            m_FirstTimeCfgLoading = false;
        }
        catch (Exception exc)
        {
            // This falls through to NormalReturn, so the connection is closed on the exception
            // path too.
            sReturn = exc.Message + "\r\n" + exc.StackTrace;
        }

        NormalReturn:
        lock (m_cnSSDRTCfgDBSQLLockObject)
        {
            // This runs on every exit, including the jumps out of the first lock. Its result is
            // discarded so it cannot replace the error being returned.
            CloseSSDRTCfgDBCn();
        }

            // A successful reload returns an empty string; any error text from the paths above
            // gets the routine suffix.
            if (sReturn.Length > 0)
            {
                sReturn += "\r\nRoutine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." +
                    MethodInfo.GetCurrentMethod().ToString();
            }

            return sReturn;
        }
    }

}
