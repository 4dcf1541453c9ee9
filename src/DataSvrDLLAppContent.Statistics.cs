using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters.Binary; // For serialization into a file
using System.IO; // For serialization into a file
using System.Reflection;
using AOLUtils;
using AOLServiceDLL;
using BelneLia.AO.DUtils;

namespace WelveNex
{
  // Contains the configuration program logic of the Data Server and Engine Server
  public partial class DataSvrDLLAppContent : ClientAppContent
  {
    public static int m_EngineCycleInterval_B = 2000; // (in ms) cycle interval of the Engine during burst mode.
    public static DataSvrDLLAppContent m_DataSvrDLLAppContent = null;

    // SST Statistics data
    public static int m_CounterForStatisticsPersistence = 0;
    public static SSDStatistics m_SSDStatistics = null;
    public static bool m_StatisticsInitialized = false; // Set this to false if the statistics need to be reloaded

    // Local variables
    public static bool m_ListStarted = false;
    public static bool m_FirstTimeCfgLoading = true;
    public static string m_fnStatusTxt = "";
    public static string m_fnSsdStats = "";
    public static string m_fnSsdTStats = "";
    // Local variables end here

    // VRS 1.1 starts here
    public static bool m_InitSignalValues = false;
    public static string m_ThisPCName = "";
    public static string m_CvtbTids = "";
    public static string m_CvtbNames = "";
    public static string m_CvtbTypes = "";
    public static bool m_DoXMLDumpForAW = false;
    public static string m_DmpForRtoWatch = "";
    public static string m_IniForRtoWatch = "";

    public static string m_AOLSysWorkDirTop = "";

    public static TheAOLDCOM m_AOLDCOM = null;

    // For counting up data collection times
    public static short m_SigOnline = 0;
    public static bool m_IsFirstSsdCycle = false;
    public static double m_TimeOfPreviousSSDCycle = 0.0;

    public static float m_fDataColIntervalInMins = 0;

    public static string m_ConfigScanTime = "";
    public static bool m_PreScanConsistencyCheckFailed = false;
    public static string m_PreScanConsistencyCheckTime = "";

    public static string m_StartTime = "";
    public static string m_PwOnServer = "";

    public static bool m_ResolvingSSD = false;

    public static double m_SSDLastAvgTime = DateTime.Now.ToOADate();
    public static double m_SSDLastResolveStartTime = DateTime.Now.ToOADate();

    public static bool m_AbsorbedNewConfigInfoDuringLastCycle = false;

    public static Int16 m_isCycle = 0;
    public static Int16 m_irCycle = 0;

    public static Int16 m_RWSup = 1;
    // VRS 1.1 ends here

    public static object m_SigDicLockObj = new object();
    public static Dictionary<String, int> m_dicPWSigNameTID = null;

    // Following member added to save the duplicate creation of AOLSSDSigInfo
    public static Dictionary<int, AOLSignal> m_dicSigTIDSignal = null;

    /// <summary>Object that we can lock on to guard Consumption of RT engineering config from the "next" dictionary.</summary>
    public static object m_LockObjEngRTConfigNext = new object();
    /// <summary>container for constructing the "next" model realtime config</summary>
    public static Dictionary<int, ModelRT> m_dicMIDModelRT = new Dictionary<int, ModelRT>();

    public static DateTime m_TimeOfLastDataServerReading = DateTime.Now;

    // These are for synchronization of Start-Serve, Pause-Serve and Terminating of Serving Job Params
    public static Int32 m_ST_Status = 0;

    // Backup PIO control attributes starts here

    public static bool m_SIGRD_SL_Failed = false;
    public static bool m_SIGWR_SL_Failed = false;
    public static bool m_SSDRD_SL_Failed = false;
    public static bool m_SSDWR_SL_Failed = false;

    public static bool m_SIGRD_AI_Failed = false;
    public static bool m_SIGWR_AI_Failed = false;
    public static bool m_SSDRD_AI_Failed = false;
    public static bool m_SSDWR_AI_Failed = false;

    public static bool m_SIGRD_RL_Failed = false;
    public static bool m_SIGWR_RL_Failed = false;
    public static bool m_SSDRD_RL_Failed = false;
    public static bool m_SSDWR_RL_Failed = false;

    public static float m_PDBackupInUseForReading = (float)0.0;

    public static PDBackupStatusEnum m_SSDRD_PDBackupStatus = PDBackupStatusEnum.noPDBackupActive;
    public static PDBackupStatusEnum m_SSDWR_PDBackupStatus = PDBackupStatusEnum.noPDBackupActive;
    public static PDBackupStatusEnum m_SIGRD_PDBackupStatus = PDBackupStatusEnum.noPDBackupActive;
    public static PDBackupStatusEnum m_SIGWR_PDBackupStatus = PDBackupStatusEnum.noPDBackupActive;

    public static Dictionary<String, Dictionary<String, TagPDIO>> m_dicDSNameUTagNameUTagPDIOSSDRD = new Dictionary<String, Dictionary<String, TagPDIO>>();
    public static Dictionary<String, Dictionary<String, TagPDIO>> m_dicDSNameUTagNameUTagPDIOSSDWR = new Dictionary<String, Dictionary<String, TagPDIO>>();
    public static Dictionary<String, Dictionary<String, TagPDIO>> m_dicDSNameUTagNameUTagPDIOSIGRD = new Dictionary<String, Dictionary<String, TagPDIO>>();
    public static Dictionary<String, Dictionary<String, TagPDIO>> m_dicDSNameUTagNameUTagPDIOSIGWR = new Dictionary<String, Dictionary<String, TagPDIO>>();

    public static String m_ConfigDataFilePathName = "";
    public static String m_SSDRTConfigDataFilePathName = "";
    public static String m_SSDRTConfigLogFilePathName = "";

    public static SqlConnection m_cnSSDRTCfgDBSQL = null;
    public static Object m_cnSSDRTCfgDBSQLLockObject = new object();

    public static int m_RTOModelID_ForRTOWatch = 0;
    public static int m_RTOModelID_ForRTOWatch_FromSetupLoading = 0;

    // Backup PIO control attributes ends here

    public static void UpdateStatistics(StatisticsUpdateFlagEnum iFlag, ref float[] arrRes, out int ostat)
    {
      // Shares the lock with the signal dictionaries, so concurrent calls and dictionary updates
      // are serialized.
      lock (m_SigDicLockObj)
      {
        String strTemp = "";
        int iCurMonMinutes, iLastMonMinutes, iMinutesIn24Hours;
        double dNow, dMinutesPerDay;
        DateTime dtNow;
        float fPercentageLast24, fPercentageCurMon, fPercentageLastMon;
        int iCyclesPassed;
        int iSSCount, iEntriesWalked, iLastMonthCount, iLastMonthSSCount, iCutOff;
        Stream streamWrite = null;
        byte byValue;

        int errorCode = 0;

        ostat = 0;

        try
        {
          // Check if the SSD state change request is valid
          if ((iFlag < StatisticsUpdateFlagEnum.NormalUpdateOnly) || (iFlag > StatisticsUpdateFlagEnum.ConnectedUpdateWithSS))
          {
            ostat = -1;

            // Write log messages, since this error occurred
            AOLUtils.MessageUtils.CheckSSDLogSize(m_fnSSDLog, m_MaxLogFileSize);
            AOLUtils.MessageUtils.LogMessageToSSDLog(m_fnSSDLog, AOLLocalization.Properties.Resources.InvalidRequestFlag);

            // Finish all processing and return to the caller
            return;
          }

          // This is time since Dec 30 1899 (number of days w/ decimals representing percent of day)
          dtNow = System.DateTime.Now;
          dNow = dtNow.ToOADate();

          if (!m_StatisticsInitialized)
          {
            // Load the statistics saved earlier, or start new ones
            if (!File.Exists(m_fnSsdStats))
            {
              m_SSDStatistics = new SSDStatistics();
            }
            else
            {
              streamWrite = File.OpenRead(m_fnSsdStats);
              BinaryFormatter formatter = new BinaryFormatter();
              m_SSDStatistics = (SSDStatistics)formatter.Deserialize(streamWrite);
              streamWrite.Close();streamWrite = null;
            }
            // Set once the statistics are loaded, so a load that failed is tried again on the
            // next call.
            m_StatisticsInitialized = true;

            // Minutes passed since the last call are recorded as not steady state
            iCyclesPassed = (int)((dNow - m_SSDStatistics.TimeOfLastUpdateStatisticsCall) * 24.0 * 60.0);
            // 89280 is 62 × 1440, so the ring holds one entry per minute for 62 days. A gap of at
            // least that long would overwrite every slot, so the ring is cleared instead of
            // stepping through it.
            if (iCyclesPassed >= 89280)
            {
              m_SSDStatistics.StatisticsDataPointer = -1;
              m_SSDStatistics.InitializeData();
            }
            else
            {
              // Each minute missed while the service was down is stored as 0 (not steady). If
              // AdvancePointer or SetValue returns an error, the method returns early and leaves
              // that text in strTemp so the finally block logs it, and the call time is not updated.
              for (int iCycle = 0; iCycle < iCyclesPassed; iCycle++)
              {
                strTemp = m_SSDStatistics.AdvancePointer();
                if (strTemp != "") return;

                strTemp = m_SSDStatistics.SetValue(0);
                if (strTemp != "") return;
              }
            }
          }
          else
          {
            // Record the minutes passed since the last call, at most the SS calculation frequency and at least one
            iCutOff = (int)m_SSCalcFreq;
            // Records at most m_SSCalcFreq minutes per call and at least one. A second call within
            // the same minute still advances the ring by one entry.
            iCyclesPassed = Math.Min((int)((dNow - m_SSDStatistics.TimeOfLastUpdateStatisticsCall) * 24.0 * 60.0), iCutOff);
            if (iCyclesPassed <= 0)
            {
              iCyclesPassed = 1;
            }

            for (int iCycle = 0; iCycle < iCyclesPassed; iCycle++)
            {
              // Only ConnectedUpdateWithSS counts as a steady minute. Both other accepted flags
              // store 0.
              byValue = (byte)(iFlag == StatisticsUpdateFlagEnum.ConnectedUpdateWithSS ? 1 : 0);

              strTemp = m_SSDStatistics.AdvancePointer();
              if (strTemp != "") return;

              strTemp = m_SSDStatistics.SetValue(byValue);
              if (strTemp != "") return;
            }

            m_SSDStatistics.TimeOfLastUpdateStatisticsCall = dNow;
          }

          // Number of minutes in the last 24 hours, and the minutes passed since the start of the current month and of the last month
          iMinutesIn24Hours = 1440;
          // Converts OADate days to minutes. For example, 2.5 days after the month start gives
          // 3600 minutes.
          dMinutesPerDay = 1440.0;

          iCurMonMinutes = (int)((dNow - AOLTime.MonthStart(dNow)) * dMinutesPerDay);
          iLastMonMinutes = (int)((dNow - AOLTime.LastMonthStart(dNow)) * dMinutesPerDay);

          int j;

          fPercentageLast24 = 0;
          fPercentageCurMon = 0;
          fPercentageLastMon = 0;

          iSSCount = 0;
          iEntriesWalked = 0; // Entries walked so far, to determine when to stop
          iLastMonthCount = 0; // Entries older than the current month's start
          iLastMonthSSCount = 0;

          // Compute Current pointer for data
          j = m_SSDStatistics.StatisticsDataPointer;// Get the global pointer (points to the most recent data entered)
          // A pointer of -1 after a reset wraps to the last slot, so the walk starts at the ring's
          // end.
          if (j < 0)
          {
            j = 89279;
          }

          // Walks the ring backwards from the newest entry. The percentages are fixed at the
          // moment the walk count equals each window length. If iCurMonMinutes is 0 (the exact
          // month start), fPercentageCurMon keeps its initial 0.
          for (int iCount = 0; iCount < 89280; iCount++)
          {
            iEntriesWalked++;

            if (m_SSDStatistics.m_arrData[j] == 1)
            {
              iSSCount++;
            }

            if (iEntriesWalked == iMinutesIn24Hours)
            {
              // Covers the newest 1440 entries, which is the last 24 hours.
              fPercentageLast24 = (float)(iSSCount / (double)iEntriesWalked * 100);
            }
            // For showing Current Month
            if (iEntriesWalked == iCurMonMinutes)
            {
              fPercentageCurMon = (float)((double)iSSCount / iEntriesWalked * 100);
            }
            // Entries older than the current month's start belong to last month. On the 10th at
            // 00:00 in a month after a 30-day month, iCurMonMinutes = 9 × 1440 = 12960 and
            // iLastMonMinutes = 39 × 1440 = 56160. Last month's figure therefore covers 43200
            // minutes.
            if (iEntriesWalked > iCurMonMinutes)
            {
              iLastMonthCount++;
              if (m_SSDStatistics.m_arrData[j] == 1) iLastMonthSSCount++;
              if (iEntriesWalked == iLastMonMinutes)
              {
                fPercentageLastMon = (float)((double)iLastMonthSSCount / iLastMonthCount * 100);
                break;
              }
            }

            j--;
            if (j < 0)
            {
              j = 89279;
            }
          }

          // Write back statistics to memory tags
          if (m_dicPWSigNameTID["SigPcntSSLast24"] > 0)
          {
            // An error of each write is both logged and queued as a message, and strTemp is
            // cleared so the finally block does not log it again.
            strTemp = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigPcntSSLast24", ref fPercentageLast24, out errorCode);
            if (strTemp != "")
            {
              if (errorCode != 0) strTemp += "\r\n" + AOLLocalization.Properties.Resources.ErrorCode + " " + errorCode;

              AOLUtils.MessageUtils.LogMessageToSSDLog(m_fnSSDLog, strTemp);
              MessageUtils.EnqueueMessage(strTemp, true);
              strTemp = "";
            }
          }
          if (m_dicPWSigNameTID["SigPcntSSCurMon"] > 0)
          {
            strTemp = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigPcntSSCurMon", ref fPercentageCurMon, out errorCode);
            if (strTemp != "")
            {
              if (errorCode != 0) strTemp += "\r\n" + AOLLocalization.Properties.Resources.ErrorCode + " " + errorCode;

              AOLUtils.MessageUtils.LogMessageToSSDLog(m_fnSSDLog, strTemp);
              MessageUtils.EnqueueMessage(strTemp, true);
              strTemp = "";
            }
          }
          if (m_dicPWSigNameTID["SigPcntSSLastMon"] > 0)
          {
            strTemp = ApoSigIO(AOLConstants.AOLSigWriteIO, "SigPcntSSLastMon", ref fPercentageLastMon, out errorCode);
            if (strTemp != "")
            {
              if (errorCode != 0) strTemp += "\r\n" + AOLLocalization.Properties.Resources.ErrorCode + " " + errorCode;

              AOLUtils.MessageUtils.LogMessageToSSDLog(m_fnSSDLog, strTemp);
              MessageUtils.EnqueueMessage(strTemp, true);
              strTemp = "";
            }
          }

          // arrRes needs at least four elements. Index 0 is left unchanged.
          arrRes[1] = fPercentageLast24;
          arrRes[2] = fPercentageCurMon;
          arrRes[3] = fPercentageLastMon;

          // Save data every fifth time this function is executed
          m_CounterForStatisticsPersistence++;

          // The data is written to the T file first and then moved over the main file. A failure
          // during serialization therefore leaves the previously saved file in place.
          if (m_CounterForStatisticsPersistence >= 5)
          {
            m_CounterForStatisticsPersistence = 0;

            // Write data to the system status statistics file (in binary form, serialize everything)
            streamWrite = File.Create(m_fnSsdTStats);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(streamWrite, m_SSDStatistics);
            streamWrite.Close();streamWrite = null;

            // Copy over T file
            errorCode = 0;
            try
            {
              if (File.Exists(m_fnSsdStats)) File.Delete(m_fnSsdStats);
              File.Move(m_fnSsdTStats, m_fnSsdStats);
            }
            catch (Exception)
            {
              errorCode = -15;
            }

            if (errorCode != 0)
            {
              ostat = -15;

              // Write log messages, since this error occurred
              AOLUtils.MessageUtils.CheckSSDLogSize(m_fnSSDLog, m_MaxLogFileSize);
              AOLUtils.MessageUtils.LogMessageToSSDLog(m_fnSSDLog, AOLLocalization.Properties.Resources.ErrorRenamingTemperaryFile);
            }
          }

          // Runs after the save, so the file written above holds the timestamp from the previous
          // call. On the first call after loading, this is also the only place where the timestamp
          // is set.
          m_SSDStatistics.TimeOfLastUpdateStatisticsCall = dNow;
        }
        catch (Exception Ex)
        {
          // Exceptions are not rethrown. They are only logged in the finally block, and ostat
          // stays 0.
          strTemp = Ex.Message + "\r\n" + Ex.StackTrace;
        }
        finally
        {
          // Close the .NET serialized file stream, if it is open
          if (streamWrite != null)
          {
            // Closes the stream if an exception occurred while reading or writing the statistics
            // file.
            streamWrite.Close();streamWrite = null;
          }

          if (strTemp.Length > 0)
          {
            strTemp += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            AOLUtils.MessageUtils.LogMessageToSSDLog(m_fnSSDLog, strTemp, true);
          }
        }
      }
    }
    /// <summary>
    /// Returns the name (without root) of the variable with the given ID, or an empty string if it is unknown
    /// </summary>
    /// <param name="iVID">ID of the variable</param>
    /// <returns>Name of the variable without root</returns>
    public static string GetVarNameByID(Int32 iVID)
    {
      string strRes = "";
      string sVarName = "";

      // Returns an empty string for an unknown ID. Any exception is rethrown with the routine name
      // appended.
      try
      {
        string strKey = iVID.ToString();
        if (m_dicVIDVar.ContainsKey(strKey) == true)
        {
          sVarName = m_dicVIDVar[strKey].NameWORoot;
        }
      }
      catch (Exception Ex)
      {
        strRes = Ex.Message + "\r\n" + Ex.StackTrace;
      }

      if (strRes.Length > 0)
      {
        strRes += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
        throw new System.Exception(strRes);
      }

      return sVarName;
    }


  }
}
