/*
 * Shared static state of the application: where the project is and the paths built from it,
 * logging and steady-state settings, and tables that map tag, variable and formula IDs (kept as
 * strings) to their objects. The paths are built from ProjectPath and ProjectName on every read,
 * so setting either one moves every derived path at once. Methods that touch the file system do
 * not throw; they return a message that ends with the routine's name, and an empty string means
 * success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace AOLUtils
{
    public partial class AppContentBase
    {
        public static string ProjectName { get; set; }
        public static string ProjectPath { get; set; }
        public static string ProjectTopDir
        {
            get
            {
                // A null path or name counts as empty, so with no project name the result is
                // ProjectPath itself and RunInfo.mdf lands directly in that folder.
                return Path.Combine(ProjectPath ?? "", ProjectName ?? "");
            }
        }
        public static string RunInfoDBPathName
        {
            get
            {
                return Path.Combine(ProjectTopDir, "RunInfo.mdf");
            }
        }
        public static string AOLSysWorkDir
        {
            get
            {
                // The work folder lives under the current user's temporary folder and does not
                // depend on the project.
                return Path.Combine(Path.GetTempPath(), "AOLSysWork");
            }
        }
        public static int ProcessID { get; set; }
        public static AOLAppTypeEnum AOLApplicationType { get; set; }
        public static IAOLProject theAOLProject;
        public const string vbCrLf = "\r\n";
        public static string m_fnSSDLog = "";
        public static string m_fnSSDLstIOLog = "";
        public static int m_MaxLogFileSize;
        public static short m_MessageLevel;
        public const short MessageLevelValueUserInfo = 2;
        public static short m_DisableCimio;
        public static float m_SSColFreq;
        public static float m_SSCalcFreq;
        public static short m_SSDevStatFlag;
        public static short m_SSMaxBadTags;
        public static short m_SSMaxBadValues;
        public static short m_SSFlatLineCount;
        public static int m_NumDataPoints;
        /// <summary>
        /// -1 means there is no current trend; ReinitializeTrendIDAndCount puts it back to -1.
        /// </summary>
        public static int m_CurrentTrendID = -1;
        public static int m_CurrentTrendCount;
        public static float m_SteadyState;
        public static float m_RampSS;
        public static int m_NBadOpt;
        public static int m_NBadRpt;
        public static string m_HO_Prt = "";
        public static string m_HR_Prt = "";
        public static string m_RO_Prt = "";
        public static string m_RR_Prt = "";
        public static string m_SO_Prt = "";
        public static string m_SR_Prt = "";
        public static double m_MaximumVariation;
        public static double m_MaximumDeviation;
        public static float[] m_arrHeavy;
        public static float[] m_arrLight;
        public static double[] m_arrSSPV;
        public static List<string> m_lstExplanationForSolutionSteadyState = new List<string>();
        public static List<string> m_lstExplanationForRampSteadyState = new List<string>();
        public static Dictionary<string, TagCVTB> m_dicTIDTagCVTB = new Dictionary<string, TagCVTB>();
        public static List<string> m_lstTagCVTBTID = new List<string>();
        public static Dictionary<string, TagInSsd> m_dicTIDTagInSsd = new Dictionary<string, TagInSsd>();
        public static List<string> m_lstTIDOfTagInSsd = new List<string>();
        /// <summary>
        /// Names match ignoring case, so Feed and FEED give the same TID.
        /// </summary>
        public static Dictionary<string, string> m_dicTagNameUTID = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static Dictionary<string, AOLVar> m_dicVIDVar = new Dictionary<string, AOLVar>();
        public static List<string> m_lstVID = new List<string>();
        public static Dictionary<string, object> m_dicTIDFormulaTag = new Dictionary<string, object>();
        public static List<string> m_lstFormulaTID = new List<string>();
        public static List<string> m_lstSSDTagTID = new List<string>();
        public static List<string> m_lstAvgTagTID = new List<string>();
        public static List<string> m_lstHNonSSTagTID = new List<string>();
        public static List<string> m_lstTNonSSTagTID = new List<string>();
        public static List<string> m_lstSNonSSTagTID = new List<string>();

        // The "_Next" files are the engine's hand-over copies of the runtime configuration and
        // the lockers guarding them; all of them live in the project folder.
        public static string InitializeNextRelatedNames(bool bFlag)
        {
            string sMsg = "";
            try
            {
                // Only four static names are set here and nothing is created on disk, so this
                // works before the project folder exists; bFlag is not used. If Path.Combine
                // rejects the path or name, its exception comes back as the message.
                ClientAppContent.Engine_Next_LockerFilePathName = Path.Combine(ProjectTopDir, "Engine_Next.lck");
                ClientAppContent.SSD_Next_LockerFilePathName = Path.Combine(ProjectTopDir, "SSD_Next.lck");
                ClientAppContent.m_EngRTConfigDataFilePathName_Next = Path.Combine(ProjectTopDir, "EngRTConfig_Next.mdf");
                ClientAppContent.m_EngRTConfigLogFilePathName_Next = Path.Combine(ProjectTopDir, "EngRTConfig_Next_log.ldf");
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sMsg != "")
            {
                // The routine suffix is added only on failure, so callers can test the result
                // against an empty string.
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }

        public static string GetAOLSysWorkDir(out string sParentDir)
        {
            string sMsg = "";
            sParentDir = AOLSysWorkDir;
            try
            {
                // CreateDirectory does nothing for a folder that already exists, so repeated calls
                // are fine; sParentDir is set even when creation fails.
                Directory.CreateDirectory(sParentDir);
            }
            catch (Exception ex)
            {
                sMsg = ex.Message + "\r\n" + ex.StackTrace + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }

        public void Initialize()
        {
            // This is an instance method, but it only resets static state, so its effect is shared
            // by all instances: the trend ID goes back to -1, and the trend count and both
            // steady-state values go to 0.
            ReinitializeTrendIDAndCount();
            m_SteadyState = 0;
            m_RampSS = 0;
        }
    }
}
