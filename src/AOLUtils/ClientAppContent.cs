using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AOLLocalization.Properties;

namespace AOLUtils
{
    public class ClientAppContent : AppContentBase
    {
        public const int TIDBuffer = 0;

        // Categories of the consistency check, one error count each in nErrors.
        public const int CCTagReferences = 0;
        public const int CCSignalTagUsedTwice = 1;
        public const int CCSetupRow = 2;
        public const int CCModelWiseSignals = 3;
        public const int CCCount = 4;

        // Longest wait for the engine's "next" locker file to go.
        public static int m_LockerWaitMilliseconds = 30000;

        public static string Engine_Next_LockerFilePathName = "";
        public static string SSD_Next_LockerFilePathName = "";
        public static string m_EngRTConfigDataFilePathName_Next = "";
        public static string m_EngRTConfigLogFilePathName_Next = "";
        public static short m_ConnectListSize = 0;
        public static string m_CimioSmartDesc = "";
        public static string m_CimioSmartUnits = "";
        public static string m_CimioAGDesc = "";
        public static string m_CimioAGUnits = "";
        public static short m_DebugPrintLevel = 0;
        public static short m_TreatSuspectedAsGood = 0;
        public static bool m_bOneRTOModelOnly = false;

        /// <summary>
        /// The checks the pre-rescan runs on a fresh configuration copy: all of them.
        /// </summary>
        public static string SetArraysPreScanCC(out bool[] arrPreScanCC)
        {
            arrPreScanCC = new bool[CCCount];
            for (int i = 0; i < CCCount; i++)
            {
                arrPreScanCC[i] = true;
            }
            return "";
        }

        /// <summary>
        /// Waits (bounded) until the engine's "next" locker file is gone. bCfgDBChanged tells
        /// whether the engine should get the new copy: true when the configuration the engine
        /// will use next (its pending "next" file, else its current file) is missing or differs
        /// from the SSD runtime copy. Only then is the SSD "next" locker taken; the caller removes
        /// it after writing the engine's "next" files.
        /// </summary>
        public static string WaitForLockerFileToDisappear(string sEngineLocker, string sSSDLocker, out bool bCfgDBChanged)
        {
            string sRet = "";
            bCfgDBChanged = false;
            try
            {
                DateTime dtEnd = DateTime.Now.AddMilliseconds(m_LockerWaitMilliseconds);
                while (File.Exists(sEngineLocker))
                {
                    if (DateTime.Now > dtEnd)
                    {
                        sRet = string.Format("The engine's locker file {0} is still there after {1} ms.", sEngineLocker, m_LockerWaitMilliseconds);
                        goto errLabel;
                    }
                    Thread.Sleep(100);
                }

                string sNewCopy = Path.Combine(ProjectTopDir, FileNames.SSDRTConfigDataFileName);
                string sEngineCfg = File.Exists(m_EngRTConfigDataFilePathName_Next)
                    ? m_EngRTConfigDataFilePathName_Next
                    : Path.Combine(ProjectTopDir, FileNames.EngRTConfigDataFileName);
                bCfgDBChanged = !FilesEqual(sNewCopy, sEngineCfg);
                if (bCfgDBChanged)
                {
                    File.WriteAllText(sSSDLocker, ProcessID.ToString());
                }
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
        errLabel:
            if (sRet != "")
            {
                sRet += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sRet;
        }

        private static bool FilesEqual(string sFile1, string sFile2)
        {
            return File.Exists(sFile1) && File.Exists(sFile2) && File.ReadAllBytes(sFile1).SequenceEqual(File.ReadAllBytes(sFile2));
        }

        /// <summary>
        /// Checks the configuration database on cn. arrPreScanCC[i] says whether category i runs:
        /// CCTagReferences (every SSOutTID, AvgOutTID and signal TID names a tag),
        /// CCSignalTagUsedTwice (no tag serves two signals), CCSetupRow (Setup has a row),
        /// CCModelWiseSignals (every SigTIDMIDs name is a signal the models know). Each problem adds
        /// a line to listRes and one to its category's count in nErrors. Returns "" unless the
        /// check could not run.
        /// </summary>
        public string ConfigDBConsistencyCheck(string sProjectName, SqlConnection cn, string sPw, string sClientFolderName, ref List<string> listRes, bool[] arrPreScanCC, bool bCfgClientFolderChanged, out int[] nErrors)
        {
            string sRet = "";
            DataTable dtTags = null;
            DataTable dtSigTIDs = null;
            DataTable dtSigTIDMIDs = null;
            DataTable dtSetup = null;
            nErrors = new int[CCCount];
            try
            {
                sRet = SQLDBUtils.GetCliRS(cn, "SELECT TID, TagName, SSOutTID, AvgOutTID FROM Tags", out dtTags);
                if (sRet != "") goto errLabel;
                sRet = SQLDBUtils.GetCliRS(cn, "SELECT SigName, TID FROM SigTIDs", out dtSigTIDs);
                if (sRet != "") goto errLabel;
                sRet = SQLDBUtils.GetCliRS(cn, "SELECT MID, SigName, TID FROM SigTIDMIDs", out dtSigTIDMIDs);
                if (sRet != "") goto errLabel;

                Dictionary<int, string> dicTIDTagName = new Dictionary<int, string>();
                foreach (DataRow dr in dtTags.Rows)
                {
                    dicTIDTagName[Convert.ToInt32(dr["TID"])] = dr["TagName"].ToString();
                }

                // Signals with a tag, in table order: "signal X" or "signal X of model MID n".
                List<KeyValuePair<int, string>> lstSigTIDUse = new List<KeyValuePair<int, string>>();
                foreach (DataRow dr in dtSigTIDs.Rows)
                {
                    lstSigTIDUse.Add(new KeyValuePair<int, string>(IntOrZero(dr["TID"]), "signal " + dr["SigName"]));
                }
                foreach (DataRow dr in dtSigTIDMIDs.Rows)
                {
                    lstSigTIDUse.Add(new KeyValuePair<int, string>(IntOrZero(dr["TID"]), "signal " + dr["SigName"] + " of model MID " + dr["MID"]));
                }

                if (arrPreScanCC[CCTagReferences])
                {
                    foreach (DataRow dr in dtTags.Rows)
                    {
                        foreach (string sColumn in new string[] { "SSOutTID", "AvgOutTID" })
                        {
                            CheckTagReference(IntOrZero(dr[sColumn]), "tag " + dr["TagName"] + " " + sColumn, dicTIDTagName, listRes, nErrors);
                        }
                    }
                    foreach (KeyValuePair<int, string> kvp in lstSigTIDUse)
                    {
                        CheckTagReference(kvp.Key, kvp.Value, dicTIDTagName, listRes, nErrors);
                    }
                }

                if (arrPreScanCC[CCSignalTagUsedTwice])
                {
                    Dictionary<int, string> dicTIDFirstUse = new Dictionary<int, string>();
                    foreach (KeyValuePair<int, string> kvp in lstSigTIDUse)
                    {
                        if (kvp.Key == 0)
                        {
                            continue;
                        }
                        if (dicTIDFirstUse.ContainsKey(kvp.Key))
                        {
                            string sTagName;
                            if (!dicTIDTagName.TryGetValue(kvp.Key, out sTagName))
                            {
                                sTagName = "TID " + kvp.Key;
                            }
                            listRes.Add(string.Format(Resources.TagIsUsedForMoreThanOnceAnd, sTagName, dicTIDFirstUse[kvp.Key], kvp.Value));
                            nErrors[CCSignalTagUsedTwice]++;
                        }
                        else
                        {
                            dicTIDFirstUse.Add(kvp.Key, kvp.Value);
                        }
                    }
                }

                if (arrPreScanCC[CCSetupRow])
                {
                    sRet = SQLDBUtils.GetCliRS(cn, "SELECT * FROM Setup", out dtSetup);
                    if (sRet != "") goto errLabel;
                    if (dtSetup.Rows.Count <= 0)
                    {
                        listRes.Add(Resources.ThereIsNoRecordInSetupTable);
                        nErrors[CCSetupRow]++;
                    }
                }

                if (arrPreScanCC[CCModelWiseSignals])
                {
                    // The signals a model knows come from the ModelRT constructor.
                    Dictionary<string, AOLSignal> dicModelSignals = new ModelRT().m_dicSigNameUAOLSignal;
                    foreach (DataRow dr in dtSigTIDMIDs.Rows)
                    {
                        string sSigName = dr["SigName"].ToString();
                        if (!dicModelSignals.ContainsKey(sSigName.ToUpper()))
                        {
                            listRes.Add("Model MID " + dr["MID"] + string.Format(Resources.DoesNotContainSignal, sSigName));
                            nErrors[CCModelWiseSignals]++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sRet = ex.Message + "\r\n" + ex.StackTrace;
            }
        errLabel:
            foreach (DataTable dt in new DataTable[] { dtTags, dtSigTIDs, dtSigTIDMIDs, dtSetup })
            {
                if (dt != null)
                {
                    dt.Dispose();
                }
            }
            if (sRet != "")
            {
                nErrors = null;
                sRet += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sRet;
        }

        private static int IntOrZero(object oValue)
        {
            return oValue == DBNull.Value ? 0 : Convert.ToInt32(oValue);
        }

        // A TID of 0 names no tag; any other must be in the Tags table.
        private static void CheckTagReference(int iTID, string sUser, Dictionary<int, string> dicTIDTagName, List<string> listRes, int[] nErrors)
        {
            if (iTID != 0 && !dicTIDTagName.ContainsKey(iTID))
            {
                listRes.Add(string.Format("Tag TID {0} of {1} is not in the Tags table.", iTID, sUser));
                nErrors[CCTagReferences]++;
            }
        }
    }
}
