/*
 * Supplies the fixed names of the configuration database and log files, and a debug-log name that
 * is unique to the running process.
 */
using System.Diagnostics;

namespace AOLUtils
{
    // Names of the project's files; the callers combine them with the project folder.
    public static class FileNames
    {
        public static string ConfigDataFileName = "AOLConfig.mdf";
        public static string SSDRTConfigDataFileName = "SSDRTConfig.mdf";
        public static string SSDRTConfigLogFileName = "SSDRTConfig_log.ldf";
        public static string TempConfigDataFileName = "TempConfig.mdf";
        public static string TempConfigLogFileName = "TempConfig_log.ldf";
        public static string EngRTConfigDataFileName = "EngRTConfig.mdf";
        public static string EngRTConfigLogFileName = "EngRTConfig_log.ldf";

        public static string GetProcessDebugFileName()
        {
            // The process ID keeps concurrent processes apart, e.g. PID 4312 gives
            // DataSvrDebug_4312.log.
            return "DataSvrDebug_" + Process.GetCurrentProcess().Id.ToString() + ".log";
        }
    }
}
