// Stand-in for the product's Windows service, which the data server reaches by .NET remoting at
// tcp://<host>:<port>/AOLService (DMaster.SendSSDObjToSvc). It keeps the data server object handed
// to it per project and makes the temporary copy of a project's configuration database.
// stubs/AOLService hosts it; its host sets m_ProjectsFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using AOLUtils;

namespace AOLServiceDLL
{
    public class TheAOLDCOM : MarshalByRefObject
    {
        // The folder holding one sub-folder per project.
        public static string m_ProjectsFolder = "";

        // The data server object last handed in, per project.
        public readonly Dictionary<string, object> m_dicProjectSSDObj = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public CultureInfo ServerUICulture { get; set; } = CultureInfo.CurrentUICulture;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string SetSSDObj(string sProjectName, ref object oSSDObj)
        {
            lock (m_dicProjectSSDObj)
            {
                m_dicProjectSSDObj[sProjectName] = oSSDObj;
            }
            return "";
        }

        public string CreateACopyOfCfgDB(string sProjectName)
        {
            string sRet = "";
            try
            {
                string sProjectDir = Path.Combine(m_ProjectsFolder, sProjectName);
                string sDataFile = Path.Combine(sProjectDir, FileNames.ConfigDataFileName);
                string sLogFile = Path.Combine(sProjectDir, Path.GetFileNameWithoutExtension(FileNames.ConfigDataFileName) + "_log.ldf");
                foreach (string sFile in new string[] { sDataFile, sLogFile })
                {
                    if (!File.Exists(sFile))
                    {
                        sRet = string.Format(AOLLocalization.Properties.Resources.FileDoesNotExist, sFile);
                        goto errLabel;
                    }
                }
                // The copy carries the time it is made, not the source's: the reload compares the
                // DBChange time with the runtime copy made from it.
                string sTempDataFile = Path.Combine(sProjectDir, FileNames.TempConfigDataFileName);
                string sTempLogFile = Path.Combine(sProjectDir, FileNames.TempConfigLogFileName);
                File.Copy(sDataFile, sTempDataFile, true);
                File.Copy(sLogFile, sTempLogFile, true);
                File.SetLastWriteTime(sTempDataFile, DateTime.Now);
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
    }
}
