/*
 * Exposes, to remote callers, the shared tag table, signal map and project settings held in static
 * members of Utils.AppContentBase, DataSvrDLLAppContent, SSDManager and Utils.AppUtils. Live tag
 * data sits in m_dicTIDTagCVTB keyed by TID string; named signals go through m_dicPWSigNameTID to
 * a TID and are guarded by m_SigDicLockObj, which GetSigVal, SetSigVal, SignalDefined and
 * PullInfoFromDataServer all take. The first constructor call in a process does one-time setup,
 * and setting ProjectName derives every project file path from ProjectTopDir. SetHostName must run
 * before SendSSDObjToSvc, which builds its service address from that host name. Most members wrap
 * their work in try/catch and return an error string that is empty on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Globalization;
using Utils = AOLUtils;

namespace WelveNex
{
    /// <summary>
    /// Instances keep almost no data of their own: apart from m_SSDPort, m_AutoStart and
    /// m_ProjectNameModified, every member reads or writes static state, so separately constructed
    /// instances all see the same tags, signals and paths.
    /// </summary>
    public class DMaster : MarshalByRefObject, Utils.IAOLDataServer
    {
        /// <summary>
        /// Gets/Sets the project name of the APO MPC model.
        /// </summary>
        public string ProjectName 
        { 
            get
            {
                return Utils.AppContentBase.ProjectName;
            }
            set
            {
                String sMsg = "";
                String sParentDir = "";

                // The name is stored first, and every path below is built from ProjectTopDir as it
                // reads after this assignment.
                Utils.AppContentBase.ProjectName = value;

                // The three config and log file paths are full paths under ProjectTopDir; for
                // example, a ProjectTopDir of C:\Proj gives C:\Proj joined with the
                // ConfigDataFileName value.
                DataSvrDLLAppContent.m_ConfigDataFilePathName = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, Utils.FileNames.ConfigDataFileName);
                DataSvrDLLAppContent.m_SSDRTConfigDataFilePathName = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, Utils.FileNames.SSDRTConfigDataFileName);
                DataSvrDLLAppContent.m_SSDRTConfigLogFilePathName = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, Utils.FileNames.SSDRTConfigLogFileName);

                // These log, status and statistics files use fixed names in the same top
                // directory, so two projects that share a ProjectTopDir also share these files.
                Utils.AppContentBase.m_fnSSDLstIOLog = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, "SSDLstIO.log");
                Utils.AppContentBase.m_fnSSDLog = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, "SsdLog.log");
                DataSvrDLLAppContent.m_fnStatusTxt = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, "SsdStatus.txt");
                DataSvrDLLAppContent.m_fnSsdStats = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, "ssdstats.dat");
                DataSvrDLLAppContent.m_fnSsdTStats = System.IO.Path.Combine(Utils.AppContentBase.ProjectTopDir, "ssdstats.datt");
                // A previous SsdLog.log is copied to SsdLog.log.bak, replacing any older backup,
                // and then deleted, so each project assignment starts with an empty log and only
                // one earlier generation is kept.
                if (System.IO.File.Exists(Utils.AppContentBase.m_fnSSDLog))
                {
                    System.IO.File.Copy(Utils.AppContentBase.m_fnSSDLog, Utils.AppContentBase.m_fnSSDLog + ".bak", true);
                    System.IO.File.Delete(Utils.AppContentBase.m_fnSSDLog);
                }
                // The status text file gets the same single-generation backup and delete as the
                // log above.
                if (System.IO.File.Exists(DataSvrDLLAppContent.m_fnStatusTxt))
                {
                    System.IO.File.Copy(DataSvrDLLAppContent.m_fnStatusTxt, DataSvrDLLAppContent.m_fnStatusTxt + ".bak", true);
                    System.IO.File.Delete(DataSvrDLLAppContent.m_fnStatusTxt);
                }
                // Each step that returns an error string has that string logged to SsdLog.log and
                // then cleared, so a failure is recorded but never stops the later steps or the
                // setter itself.
                sMsg = Utils.AppContentBase.InitializeNextRelatedNames(true);
                if (sMsg != "")
                {
                    Utils.MessageUtils.LogMessageToSSDLog(Utils.AppContentBase.m_fnSSDLog, sMsg, true);
                    sMsg = "";
                }
                // The adjusted name comes back through m_ProjectNameModified and is used below to
                // build the work directory path.
                sMsg = Utils.AppUtils.ModifyProjectName(Utils.AppContentBase.ProjectName, out m_ProjectNameModified);
                if (sMsg != "")
                {
                    Utils.MessageUtils.LogMessageToSSDLog(Utils.AppContentBase.m_fnSSDLog, sMsg, true);
                    sMsg = "";
                }
                // If this call reports an error, the message is logged and the setter goes on with
                // whatever sParentDir then holds.
                sMsg = Utils.AppContentBase.GetAOLSysWorkDir(out sParentDir);
                if (sMsg != "")
                {
                    Utils.MessageUtils.LogMessageToSSDLog(Utils.AppContentBase.m_fnSSDLog, sMsg, true);
                    sMsg = "";
                }
                // For a parent directory C:\Work and an adjusted project name P1, this gives
                // C:\Work\P1\SSD; Path.Combine throws ArgumentNullException if either part is
                // null, and nothing in the setter catches that.
                DataSvrDLLAppContent.m_AOLSysWorkDirTop = System.IO.Path.Combine(sParentDir, m_ProjectNameModified, "SSD");
                // This error is logged but not cleared because it is the last step.
                sMsg = Utils.SQLDBUtils.CreateRunInfoDB(Utils.AppContentBase.ProjectName, Utils.AppContentBase.ProjectTopDir);
                if (sMsg != "")
                {
                    Utils.MessageUtils.LogMessageToSSDLog(Utils.AppContentBase.m_fnSSDLog, sMsg, true);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the project path of the APO MPC model.
        /// </summary>
        public string ProjectPath 
        { 
            get
            {
                return Utils.AppContentBase.ProjectPath;
            }
            set
            {
                Utils.AppContentBase.ProjectPath = value;
            }
        }

        /// <summary>
        /// Collects the names of tags that are treated as DCS tags, have a positive SSTimeSpan and
        /// have SSDQual equal to StringQualB. It walks m_lstTagCVTBTID in list order and joins the
        /// names with StringSemicolon into sNonSSTags. The return value is an error string, which
        /// is empty on success.
        /// </summary>
        public String GetAllNonSteadyDCSTags(ref String sNonSSTags)
        {
            List<String> lstNonSSDCSTags = null;
            Utils.TagCVTB xTagCVTB;
            String sMsg = "";

            try
            {
                {
                    // The output is cleared before the scan, and it is only assigned after the
                    // loop ends, so on an exception it stays empty instead of holding part of the
                    // list.
                    sNonSSTags = "";
                    lstNonSSDCSTags = new List<String>();
                    // Each TID in the ordered list must also be a key in m_dicTIDTagCVTB; a
                    // missing one throws KeyNotFoundException, which the catch turns into the
                    // returned message.
                    foreach (String sTID in Utils.AppContentBase.m_lstTagCVTBTID)
                    {
                        xTagCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[sTID];
                        if (xTagCVTB.TreatedAsDCSTag && xTagCVTB.SSTimeSpan > 0 && xTagCVTB.SSDQual == Utils.AOLConstants.StringQualB)
                        {
                            lstNonSSDCSTags.Add(xTagCVTB.Name);
                        }
                    }
                    if (lstNonSSDCSTags.Count > 0)
                    {
                        // With matching tags A and B this produces "A" + StringSemicolon + "B";
                        // with no match sNonSSTags stays "".
                        sNonSSTags = String.Join(Utils.AOLConstants.StringSemicolon, lstNonSSDCSTags);
                    }
                }
            }
            catch (Exception exception)
            {
                // The error text is the exception message followed by its stack trace, on a new
                // line.
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                // The suffix names the class and the method signature, for example
                // "Routine=DMaster.System.String ReadSig(System.String, Single ByRef)", so a
                // logged message shows where it came from.
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }//GetAllNonSteadyDCSTags

        /// <summary>
        /// Same scan as GetAllNonSteadyDCSTags, but it selects DCS-treated tags whose ValQual
        /// equals TagValueQuality.tvqClamped, and it returns their semicolon-joined names in
        /// sClampedDCSTags.
        /// </summary>
        public String GetAllClampedDCSTags(ref String sClampedDCSTags)
        {
            List<String> lstClampedDCSTags = null;
            Utils.TagCVTB xTagCVTB;
            String sMsg = "";
            
            try
            {
                {
                    sClampedDCSTags = "";
                    lstClampedDCSTags = new List<String>();
                    foreach (String sTID in Utils.AppContentBase.m_lstTagCVTBTID)
                    {
                        xTagCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[sTID];
                        if (xTagCVTB.TreatedAsDCSTag && xTagCVTB.ValQual == (short)Utils.TagValueQuality.tvqClamped)
                        {
                            lstClampedDCSTags.Add(xTagCVTB.Name);
                        }
                    }
                    if (lstClampedDCSTags.Count > 0)
                    {
                        sClampedDCSTags = String.Join(Utils.AOLConstants.StringSemicolon, lstClampedDCSTags);
                    }
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }//GetAllClampedDCSTags

        /// <summary>
        /// Sets the project password of the APO MPC model on the server side.
        /// </summary>
        public string ProjectPassword
        {
            set
            {
                // The stored password is what SetHostName compares against; this property has no
                // getter, so the value cannot be read back through it.
                DataSvrDLLAppContent.m_PwOnServer = value;
            }
        }

        /// <summary>
        /// This property returns the process id of the data server process.
        /// </summary>
        public String GetProcInfo
        {
            get
            {
                // ProcessID is filled in by the constructor from the current process, so this
                // returns the id of the process hosting the object as text.
                return Utils.AppContentBase.ProcessID.ToString();
            }
        }

        /// <summary>
        /// This property indicates whether data should be dumped into files for RTO watch tool.
        /// </summary>
        public Boolean PerformXMLDumpForAW
        {
            get
            {
                return DataSvrDLLAppContent.m_DoXMLDumpForAW;
            }
            // Turning the flag on writes the watch file to disk at once; turning it off only
            // stores the flag.
            set
            {
                DataSvrDLLAppContent.m_DoXMLDumpForAW = value;
                if (DataSvrDLLAppContent.m_DoXMLDumpForAW == true)
                {
                    DataSvrDLLAppContent.SaveFileForRtoWatchToDisk();
                }
                return;
            }
        }

        /// <summary>
        /// The host name is replaced only when sPw exactly matches the password set through
        /// ProjectPassword; a wrong password is ignored without any result or message.
        /// </summary>
        public void SetHostName(String sPw, String sPCName)
        {
            if (sPw == DataSvrDLLAppContent.m_PwOnServer)
            {
                DataSvrDLLAppContent.m_ThisPCName = sPCName;
            }
        }
        public void SsdToEng(ref Microsoft.VisualBasic.Collection aTagCol, ref int ostat)
        {
            foreach (Object xTagInSsd in aTagCol)
            {
            }
        }//SsdToEng

        public void EngToSsd(ref Microsoft.VisualBasic.Collection aTagCol, ref int ostat)
        {
            foreach (Object xTagInSsd in aTagCol)
            {
            }
        }//EngToSsd

        /// <summary>
        /// bOneTimeInited is static, so only the first construction in a process runs the setup
        /// branch, and later instances reuse the static data that is already in place.
        /// </summary>
        public DMaster()
        {
            try
            {
                if (bOneTimeInited)
                {
                    //no work is done here.
                    //The singleton object's data is always availabe regardless of whether AOL client/server tools are restarted or not.
                }
                else
                {
                    // The application type and process id are set before the later initialisation
                    // calls run, and GetProcInfo reports this process id.
                    Utils.AppContentBase.AOLApplicationType = Utils.AOLAppTypeEnum.DataServeAppMgrNew;
                    Utils.AppContentBase.ProcessID = Process.GetCurrentProcess().Id;
                    Utils.EncryptUtils.FormulaProtectionInit();
                    // The three cached CVTB list strings that GetCVTBLists hands out start out
                    // empty here and stay empty until other code fills them.
                    DataSvrDLLAppContent.m_CvtbTids = "";
                    DataSvrDLLAppContent.m_CvtbNames = "";
                    DataSvrDLLAppContent.m_CvtbTypes = "";
                    if (Utils.AOLSystemHelper.InitializeAOLSignalInDB() != "")
                    {
                    }

                    Utils.AOLConstants.InitTTVTMTLinkFldName();
                    Utils.AOLConstants.SetApoStTxt();
                                        
                    Utils.AOLSystemHelper.InitializeCfgTimeStamp();
                    Utils.AOLSystemHelper.InitializeSchema();
                    // The shared DataSvrDLLAppContent instance is created only if none exists yet,
                    // so an existing one is kept.
                    if (DataSvrDLLAppContent.m_DataSvrDLLAppContent == null)
                    {
                        DataSvrDLLAppContent.m_DataSvrDLLAppContent = new DataSvrDLLAppContent();
                    }
                    // The flag is set only after every step above has finished; if any step
                    // throws, the flag stays false and the next construction tries the whole setup
                    // again.
                    bOneTimeInited = true;
                }
            }
            catch (Exception exception)
            {
                String sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
        }

        /// <summary>
        /// Copies a tag's live values from m_dicTIDTagCVTB into the caller's ITagInfo, keyed by
        /// xTagInfo.TID.ToString(). Configuration fields from m_dicTIDTagInSsd are copied only when
        /// RequireCfgInfo is true. An unknown TID throws inside the try, the copy stops there, and
        /// fields already assigned keep their new values.
        /// </summary>
        public void GetTagInfo(ref Utils.ITagInfo xTagInfo)
        {
            Utils.TagCVTB xTagCVTB = null;
            Utils.TagInSsd xTagInSsd = null;
            String sMsg = "";
            try
            {
                xTagCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[xTagInfo.TID.ToString()];
                
                xTagInfo.FValue = xTagCVTB.Value;
                xTagInfo.Qual = xTagCVTB.ValQual;
                xTagInfo.SsdQual = xTagCVTB.SSDQual;
                xTagInfo.CharVal = xTagCVTB.CharVal;
                xTagInfo.TagType = (Utils.TagTypeConst)xTagCVTB.TagType;
                xTagInfo.Average = xTagCVTB.Average;
                xTagInfo.AvgQual = xTagCVTB.AvgQual;
                // SSDevStatFlag comes from the single value in AppContentBase, not from the tag,
                // so every tag reports the same flag.
                xTagInfo.SSDevStatFlag = Utils.AppContentBase.m_SSDevStatFlag;
                xTagInfo.SSDev = xTagCVTB.SSDev;
                xTagInfo.SsdIndicator = xTagCVTB.SsdIndicator;
                xTagInfo.SSTimeSpan = xTagCVTB.SSTimeSpan;
                xTagInfo.AveragePeriod = xTagCVTB.AveragePeriod;
                xTagInfo.ValueDataType = xTagCVTB.ValueDataType;

                // The second dictionary lookup uses the same TID string; a TID that is present in
                // the CVTB table but missing from the TagInSsd table fails here, after all the
                // live fields have been set.
                if (xTagInfo.RequireCfgInfo == true)
                {
                    xTagInSsd = Utils.AppContentBase.m_dicTIDTagInSsd[xTagInfo.TID.ToString()];
                    xTagInfo.Description = xTagInSsd.Description;
                    xTagInfo.CIMIODevice = xTagInSsd.CIMIODevice;
                    xTagInfo.CIMIOSource = xTagInSsd.CIMIOSource;
                    xTagInfo.CIMIOUnit = xTagInSsd.CIMIOUnit;
                    xTagInfo.CIMIOFormat = xTagInSsd.CIMIOFormat;
                    xTagInfo.DataSource = xTagInSsd.DataSource;
                    xTagInfo.UseDSForOnline = xTagInSsd.UseDSForOnline;
                    xTagInfo.LowLimit = xTagInSsd.LowLimit;
                    xTagInfo.UpperLimit = xTagInSsd.UpperLimit;
                    xTagInfo.LLimitClampFlag = xTagInSsd.LLimitClampFlag;
                    xTagInfo.ULimitClampFlag = xTagInSsd.ULimitClampFlag;
                    xTagInSsd = null;
                }
                xTagCVTB = null;
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            xTagCVTB = null;
            xTagInSsd = null;
        }//GetTagInfo

        /// <summary>
        /// Writes a caller's value and quality into the tag named by xTagInfo.TID. There is no try
        /// block, so an unknown TID throws KeyNotFoundException straight to the caller. The tag's
        /// ValueDataType is written back into xTagInfo so the caller learns which value was used.
        /// </summary>
        public void SetTagInfo(ref Utils.TagInfo xTagInfo)
        {
            Utils.TagCVTB xTagCVTB = null;
            short iValueDataType;
            double dSetValue;
            string sVal = xTagInfo.CharVal;

            xTagCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[xTagInfo.TID.ToString()];
            iValueDataType = xTagCVTB.ValueDataType;
            xTagInfo.ValueDataType = iValueDataType;

            // String tags take CharVal unchanged; numeric tags parse it; tags of any other data
            // type keep both values but still get the new quality below.
            if (iValueDataType == (short)Utils.TagDataType.PDString)
            {
                xTagCVTB.CharVal = sVal;
            }
            else if(iValueDataType == (short)Utils.TagDataType.PDNumeric)
            {
                // Parsing uses the invariant culture with NumberStyles.Any, so "3.5" gives 3.5,
                // while "3,5" gives 35 because the comma is read as a thousands separator.
                if (double.TryParse(sVal, NumberStyles.Any, CultureInfo.InvariantCulture, out dSetValue))
                {
                    xTagCVTB.Value = float.Parse(sVal, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else
                {
                    // Text that does not parse ends the method before the quality is written, so
                    // the tag keeps both its old value and its old quality.
                    xTagCVTB = null;
                    return;
                }
            }
            

            xTagCVTB.ValQual = xTagInfo.Qual;
            xTagCVTB = null;
        }//SetTagInfo

        /// <summary>
        /// Uses Encoding.Default to read the file; see the overload below.
        /// </summary>
        public bool GetSSDFileContent(String sDir, String sName, out String sFileContent)
        {
            sFileContent = "";

            return GetSSDFileContent(sDir, sName, System.Text.Encoding.Default, out sFileContent);
        }

        /// <summary>
        /// Reads a file under ProjectTopDir and returns whether it was read. sDir "" means the file
        /// sits directly in ProjectTopDir; for example, sDir "Logs" and sName "a.txt" give
        /// ProjectTopDir\Logs\a.txt. The combined path must resolve inside ProjectTopDir, otherwise
        /// the method returns false and sFileContent stays "".
        /// </summary>
        public bool GetSSDFileContent(String sDir, String sName, System.Text.Encoding xEncoding, out String sFileContent)
        {
            bool bFileContentRead = false;
            sFileContent = "";
            String sPathName;

            if (sDir == "")
            {
                sPathName = Path.Combine(Utils.AppContentBase.ProjectTopDir, sName);
            }
            else
            {
                sPathName = Path.Combine(Utils.AppContentBase.ProjectTopDir, sDir, sName);
            }

            // A name such as "..\..\x.ini", or a rooted sName that Path.Combine takes as it is,
            // resolves outside ProjectTopDir and is rejected here.
            if (!IsPathUnderDir(sPathName, Utils.AppContentBase.ProjectTopDir))
            {
                return false;
            }

            bFileContentRead = Utils.FileFolderUtils.GetFileContentWithEncoding(sPathName, xEncoding, out sFileContent);
            return bFileContentRead;
        }

        /// <summary>
        /// Both paths are made absolute with GetFullPath, which also resolves ".." segments, and an
        /// empty base is taken as the current directory. A trailing separator is added to the base,
        /// so C:\Proj matches C:\Proj\f.txt but not C:\Proj2\f.txt. The prefix test ignores case.
        /// </summary>
        private static bool IsPathUnderDir(String sPathName, String sBaseDir)
        {
            String sBaseFull = Path.GetFullPath(String.IsNullOrEmpty(sBaseDir) ? "." : sBaseDir);
            String sFull = Path.GetFullPath(sPathName);
            if (!sBaseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sBaseFull += Path.DirectorySeparatorChar;
            }
            return sFull.StartsWith(sBaseFull, StringComparison.OrdinalIgnoreCase);
        }
        public String SynEngTags(String sTIDs)
        {
            // The TID list is passed unchanged to CVTable, and its result string is returned as it
            // is.
            return CVTable.SynCVTBandEngTags(sTIDs);
            
        }//SynEngTags

        /// <summary>
        /// Under the signal lock, the signal name is mapped to a TID and that tag's Value is read.
        /// An unknown name or TID is caught and returned as the message, and fValue then keeps the
        /// value the caller passed in.
        /// </summary>
        public String GetSigVal(String sSig, ref float fValue)
        {
            lock (DataSvrDLLAppContent.m_SigDicLockObj)
            {
                String sMsg = "";
                try
                {
                    fValue = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID[sSig].ToString()].Value;
                }
                catch (Exception exception)
                {
                    sMsg = exception.Message + "\r\n" + exception.StackTrace;
                }

                if (sMsg.Length > 0)
                {
                    sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                }
                return sMsg;
            }
        }//GetSigVal
        /// <summary>
        /// Under the same lock, this writes the value of the tag behind the signal name; an unknown
        /// name is caught and dropped, so the caller gets no sign that nothing was written.
        /// </summary>
        public void SetSigVal(String sSigName, float fSigVal)
        {
            lock (DataSvrDLLAppContent.m_SigDicLockObj)
            {
                try
                {
                    Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID[sSigName].ToString()].Value = fSigVal;
                }
                catch (Exception )
                {
                }
            }
        }//SetSigVal
        /// <summary>
        /// Returns the cached strings as they stand; they are "" from the constructor until other
        /// code fills them.
        /// </summary>
        public void GetCVTBLists(ref String sCvtbTids, ref String sCvtbNames, ref String sCvtbTypes)
        {
            sCvtbTids = DataSvrDLLAppContent.m_CvtbTids;
            sCvtbNames = DataSvrDLLAppContent.m_CvtbNames;
            sCvtbTypes = DataSvrDLLAppContent.m_CvtbTypes;
        }
       
        /// <summary>
        /// Builds two localized states joined by StringSemicolon: the overall state first, then the
        /// ramp state. For example, m_SteadyState 1, not resolving and m_RampSS 0 give Steady, then
        /// the separator, then NotSteady.
        /// </summary>
        public string GetOverSSDStatus()
        {
            String sOverSSDStatus = "";

            if (Utils.AppContentBase.m_SteadyState == 0)
            {
                sOverSSDStatus = AOLLocalization.Properties.Resources.NotSteady;
            }
            else
            {
                sOverSSDStatus = AOLLocalization.Properties.Resources.Steady;
            }
            // While a resolve is in progress, the first part shows ResolvingSSD whatever
            // m_SteadyState holds.
            if (DataSvrDLLAppContent.m_ResolvingSSD == true)
            {
                sOverSSDStatus = AOLLocalization.Properties.Resources.ResolvingSSD;
            }
            sOverSSDStatus += Utils.AOLConstants.StringSemicolon;

            if (Utils.AppContentBase.m_RampSS == 0)
            {
                sOverSSDStatus += AOLLocalization.Properties.Resources.NotSteady;
            }
            else
            {
                sOverSSDStatus += AOLLocalization.Properties.Resources.Steady;
            }

            return sOverSSDStatus;
        }//GetOverSSDStatus
        /// <summary>
        /// Returns whole seconds elapsed as text, measured from the resolve start while resolving
        /// and from the last average time otherwise. Both stored times are OLE Automation dates in
        /// days, like DateTime.Now.ToOADate().
        /// </summary>
        public String GetTimeSinceLastScan()
        {
            String sTimeSinceLastScan = "";
            if (DataSvrDLLAppContent.m_ResolvingSSD == true)
            {
                // Days times 1440 times 60 gives seconds, and the int cast truncates; a gap of
                // 0.001 days gives 86.4, shown as "86".
                sTimeSinceLastScan = ((int)((DateTime.Now.ToOADate() - DataSvrDLLAppContent.m_SSDLastResolveStartTime)*1440*60)).ToString();
            }
            else//SSDLastAvgTime is set at the same as SSDLastResolveStartTime. Only used when Engine is not referenced directly in the VB code.
            {
                sTimeSinceLastScan = ((int)((DateTime.Now.ToOADate() - DataSvrDLLAppContent.m_SSDLastAvgTime)*1440*60)).ToString();
            }
            return sTimeSinceLastScan;
        }//GetTimeSinceLastScan
        /// <summary>
        /// Writes the numeric value only if the TID exists; an unknown TID leaves the table
        /// unchanged and gives the caller no sign of it.
        /// </summary>
        public void SetTagValue(String sTID, float fTagVal)
        {
            
            String sMsg = "";
            try
            {
                
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    Utils.AppContentBase.m_dicTIDTagCVTB[sTID].Value = fTagVal;
                }
            }
            catch (Exception exception)
            {
                
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return;
        }//SetTagValue

        /// <summary>
        /// Returns 0 for an unknown TID, which cannot be told apart from a tag whose real value is
        /// 0.
        /// </summary>
        public float GetTagValue(String sTID)
        {
            string sMsg = "";
            float fTagVal = 0f;
            try
            {
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    fTagVal = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].Value;
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return fTagVal;
        }

        /// <summary>
        /// Same as SetTagValue, but for the tag's CharVal string.
        /// </summary>
        public void SetTagCharVal(String sTID, string sTagVal)
        {
            String sMsg = "";
            try
            {
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    Utils.AppContentBase.m_dicTIDTagCVTB[sTID].CharVal = sTagVal;
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
        }

        /// <summary>
        /// Returns "" when the TID is unknown.
        /// </summary>
        public String GetTagCharVal(String sTID)
        {
            string sMsg = "";
            string sTagVal = "";
            try
            {
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    sTagVal = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].CharVal;
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sTagVal;
        }

        /// <summary>
        /// Sets the tag's ValQual only if the TID exists, and ignores unknown TIDs.
        /// </summary>
        public void SetTagValQual(String sTID, Int16 iTagValQual)
        {

            String sMsg = "";
            try
            {

                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    Utils.AppContentBase.m_dicTIDTagCVTB[sTID].ValQual = iTagValQual;
                }
            }
            catch (Exception exception)
            {
                
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return;
        }//SetTagValQual

        /// <summary>
        /// Fills in test data only for tags whose current quality GoodQual does not count as good,
        /// that is where it returns 0. Those tags get quality Good, Item2 as their value and Item3
        /// as their CharVal, while tags that are already good keep their live data. Item1 is the
        /// TID, and TIDs missing from the table are skipped.
        /// </summary>
        public string InitializeTagValueByTestValue(List<Tuple<string, float, string>> lstTIDTestValue)
        {
            string sMsg = "";
            try
            {
                foreach (var xTIDTestValue in lstTIDTestValue)
                {
                    // The inner catch keeps one failing entry from stopping the rest of the list;
                    // a null list fails at the foreach and is reported through the outer catch.
                    try
                    {
                        string sTagID = xTIDTestValue.Item1;
                        if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTagID))
                        {
                            Utils.TagCVTB xTagTIDCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[sTagID];
                            if (Utils.QualUtils.GoodQual(xTagTIDCVTB.ValQual) == 0)
                            {
                                xTagTIDCVTB.ValQual = (short)Utils.DataQuality.Good;
                                xTagTIDCVTB.Value = xTIDTestValue.Item2;
                                xTagTIDCVTB.CharVal = xTIDTestValue.Item3;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }//InitializeTagValueByTestValue

        public Int16 GetTagValQual(String sTID)
        {
            
            String sMsg = "";
            // 9999 is returned when the TID is unknown, so callers can tell a missing tag from any
            // real quality.
            short iTagValQual = 9999;
            try
            {
                
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    iTagValQual = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].ValQual;
                }
            }
            catch (Exception exception)
            {
                
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return iTagValQual;
        }
        /// <summary>
        /// The integer quality is stored through QualInt2C in the form SSDQual holds, and
        /// GetTagSSDQual converts it back with QualC2Int.
        /// </summary>
        public void SetTagSSDQual(String sTID, Int16 iTagSSDQual)
        {
            
            String sMsg = "";
            try
            {
                
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    Utils.AppContentBase.m_dicTIDTagCVTB[sTID].SSDQual = Utils.QualUtils.QualInt2C(iTagSSDQual);
                }
            }
            catch (Exception exception)
            {
                
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return;
        }//SetTagSSDQual

        public Int16 GetTagSSDQual(String sTID)
        {
            
            String sMsg = "";
            // The same 9999 sentinel as GetTagValQual marks an unknown TID.
            short iTagSSDQual = 9999;
            try
            {
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    iTagSSDQual = Utils.QualUtils.QualC2Int(Utils.AppContentBase.m_dicTIDTagCVTB[sTID].SSDQual);
                }
            }
            catch (Exception exception)
            {
                
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return iTagSSDQual;
        }
        /// <summary>
        /// Returns the localized OpenLoop when the model-wise SigRmpOnOff value is exactly 0 and
        /// ClosedLoop for any other value. If the signal read fails, the goto skips both and "" is
        /// returned.
        /// </summary>
        public String GetRmpSwitch()
        {
            
            string sMsg = "";
            String sRmpSwitch = "";
            try
            {
                {
                    float fRmpSwitch;
                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue(Utils.AOLConstants.SigRmpOnOff, out fRmpSwitch);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    if (fRmpSwitch == 0)
                    {
                        sRmpSwitch = AOLLocalization.Properties.Resources.OpenLoop;
                    }
                    else
                    {
                        sRmpSwitch = AOLLocalization.Properties.Resources.ClosedLoop;
                    }
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            L0:
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sRmpSwitch;
        }//GetRmpSwitch

        /// <summary>
        /// Maps iType 1 to SigRmpDate and SigRmpTime, 2 to SigOptDate and SigOptTime, and 3 to
        /// SigFullDate and SigFullTime. It reads both signals and returns "date time" as formatted
        /// by AOLDcsDTm. Any other iType, or a failed signal read, returns "".
        /// </summary>
        public String GetTimeStamp(Int16 iType)
        {
            
            string sMsg = "";
            float fStamp1, fStamp2;
            string sDateCache="", sTimeCache="";
            string sTimeStamp = "";

            string sStamp1 = "", sStamp2 = "";
            try
            {
                {
                    switch (iType)
                    {
                        case 2:
                            {
                                sStamp1 = "SigOptDate";
                                sStamp2 = "SigOptTime";
                                break;
                            }
                        case 3:
                            {
                                sStamp1 = "SigFullDate";
                                sStamp2 = "SigFullTime";
                                break;
                            }
                        case 1:
                            {
                                sStamp1 = "SigRmpDate";
                                sStamp2 = "SigRmpTime";
                                break;
                            }
                        default:
                            {
                                goto L0;
                            }
                    }
                    if (sStamp1 == "")
                    {
                        goto L0;
                    }
                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue(sStamp1, out fStamp1);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue(sStamp2, out fStamp2);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    // Mode 1 converts the two float signal values into date and time strings in
                    // the two cache variables, which are then joined with one space.
                    Utils.AOLTime.AOLDcsDTm(1, ref fStamp1, ref fStamp2, ref sDateCache, ref sTimeCache);
                    sTimeStamp = sDateCache + " " + sTimeCache;

                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            L0:
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sTimeStamp;
        }
        /// <summary>
        /// Returns false for an unknown TID; otherwise it returns the tag's own IsTrended result.
        /// </summary>
        public bool IsTagTrended(String sTID)
        {
            string sMsg = "";
            bool bIsTagTrended = false;
            try
            {
                
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    bIsTagTrended = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].IsTrended();
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return bIsTagTrended;
        }
        /// <summary>
        /// Returns 0 for an unknown TID; otherwise it returns the tag's CanBeTrended code.
        /// </summary>
        public Int16 TagCanBeTrended(String sTID)
        {
            string sMsg = "";
            short iTagCanBeTrended = 0;
            try
            {
                
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    iTagCanBeTrended = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].CanBeTrended();
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return iTagCanBeTrended;
        }
        /// <summary>
        /// Resolves the tag name to a TID first and returns that TID through sTID. An unknown name
        /// returns 0 with sTID "". A name whose TID is missing from the CVTB table throws inside
        /// the try and also returns 0, but sTID keeps the looked-up TID.
        /// </summary>
        public Int16 TagCanBeTrendedByTagName(String sTagName, out string sTID)
        {

            string sMsg = "";
            short iTagCanBeTrended = 0;
            sTID = "";
            try
            {
                sTID = GetTIDByName(sTagName);
                if(sTID == "") {
                    goto L0;
                }                
                iTagCanBeTrended = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].CanBeTrended();
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            L0:
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return iTagCanBeTrended;
        }

        /// <summary>
        /// A name missing from m_dicTagNameUTID throws, the exception is swallowed, and "" is
        /// returned, which callers treat as not found.
        /// </summary>
        private static string GetTIDByName(String sName)
        {
            string sTID = "";
            try
            {                
                sTID = Utils.AppContentBase.m_dicTagNameUTID[sName];
            }
            catch (Exception )
            {
                
            }
            return sTID;
        }

        public Int16 TagValueDataType(String sTID)
        {
            
            string sMsg = "";
            short iValueDataType = 0;
            try
            {
                
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    iValueDataType = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].ValueDataType;
                }
            }
            catch (Exception exception)
            {
                
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return iValueDataType;
        }

        /// <summary>
        /// Copies recent trend history for NTags tags into one flat TVals array, where tag i
        /// occupies the indexes from i*iSampleNum up to (i+1)*iSampleNum, oldest first and newest
        /// last. TIDs and TNames must hold at least NTags entries, and TNames is filled with each
        /// tag's name. The return value is an error string; unlike most methods here, it gets no
        /// Routine suffix.
        /// </summary>
        public String GetTrendValsForTags(Int16 NTags, ref String[] TNames, ref String[] TIDs, out float[] TVals, out float fSSCalcFreq)
        {
            
            string sMsg = "";
            int iSampleNum, i;
            Utils.TagCVTB xTagCVTB;
            int iTrendID, iOffset;
            TVals = null;
            // The calculation frequency is assigned before the try, so callers receive it even
            // when the method fails or the data is not ready.
            fSSCalcFreq = Utils.AppContentBase.m_SSCalcFreq;
            try
            {
                
                // A negative current trend id means no sample has been stored yet; the method then
                // returns the localized not-ready text and TVals stays null.
                if (Utils.AppContentBase.m_CurrentTrendID < 0)
                {
                    sMsg = string.Format(AOLLocalization.Properties.Resources.DataAreNotReadyYetPleaseTryAgainLater);   
                    goto L0;
                }
                iSampleNum = Utils.AppContentBase.m_NumDataPoints;
                
                for (i = 0; i < NTags; i++)
                {
                    xTagCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[TIDs[i]];
                    // The sample count is the smallest of the buffer size and every requested
                    // tag's stored count, so no tag is read past the data it holds.
                    iSampleNum = Math.Min(iSampleNum, xTagCVTB.m_TrendValueCount);
                }
                // At most 1440 samples per tag are returned; for example, a buffer of 2000 with
                // each tag holding 1800 values gives 1440.
                iSampleNum = Math.Min(1440, iSampleNum);
                TVals = new float[NTags * iSampleNum];
                for (i = 0; i < NTags; i++)
                {
                    xTagCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[TIDs[i]];
                    TNames[i] = xTagCVTB.Name;
                    // Every tag starts again from the same current slot, so index k refers to the
                    // same moment for all tags.
                    iTrendID = Utils.AppContentBase.m_CurrentTrendID;
                    iOffset = i * iSampleNum;
                    for (int iE = iSampleNum-1; iE >= 0; iE--)
                    {
                        TVals[iE + iOffset] = xTagCVTB.GetTrendVal(iTrendID);
                        iTrendID--;
                        // The history is a ring buffer of m_NumDataPoints slots, read backwards.
                        // With 5 slots, current slot 1 and 4 samples, positions 3, 2, 1 and 0 take
                        // slots 1, 0, 4 and 3.
                        if (iTrendID == -1)
                        {
                            iTrendID = Utils.AppContentBase.m_NumDataPoints - 1;
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            L0:
            return sMsg;
        }//GetTrendValsForTags

        public bool IsTagValueSet(String sTID)
        {
            
            string sMsg = "";
            bool bSet = false;
            try
            {
                if (Utils.AppContentBase.m_dicTIDTagCVTB.ContainsKey(sTID))
                {
                    // Returns the tag's IsValueSet flag, or false when the TID is unknown.
                    bSet = Utils.AppContentBase.m_dicTIDTagCVTB[sTID].IsValueSet;
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg.Length > 0)
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return bSet;
        }//IsTagValueSet

        /// <summary>
        /// Reads a signal through ApoSigIO in read mode into fSigVal. On failure the message gets
        /// the localized error-reading text for that signal, plus the error code when err is not 0;
        /// for example, err 5 adds the ErrorCode text followed by " 5".
        /// </summary>
        public String ReadSig(String sSigName, ref float fSigVal)
        {
            
            string sMsg="";
            try
            {
                int err;
                sMsg = DataSvrDLLAppContent.ApoSigIO(Utils.AOLConstants.AOLSigReadIO, sSigName, ref fSigVal, out err);
                if (sMsg != "")
                {
                    sMsg += "\r\n" + string.Format(AOLLocalization.Properties.Resources.ErrorReadingSignalTag, sSigName) + (err == 0 ? "" : ".  " + AOLLocalization.Properties.Resources.ErrorCode + " " + err.ToString());
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }//ReadSig

        /// <summary>
        /// Checks only whether the name is a key of the signal map, under the same lock that guards
        /// the other signal lookups.
        /// </summary>
        public bool SignalDefined(String SigName)
        {
            lock (DataSvrDLLAppContent.m_SigDicLockObj)
            {
                bool bDefined = false;
                String sMsg = "";
                try
                {
                    bDefined = DataSvrDLLAppContent.m_dicPWSigNameTID.ContainsKey(SigName);
                }
                catch (Exception exception)
                {
                    sMsg = exception.Message + "\r\n" + exception.StackTrace;
                }
                if (sMsg.Length > 0)
                {
                    sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                }
                return bDefined;
            }
        }//SignalDefined
        /// <summary>
        /// Returns true unconditionally, so a remote call that completes is itself the answer.
        /// </summary>
        public bool IsALife()
        {
            return true;
        }

        /// <summary>
        /// Refreshes tag values from the process value table through CVTable and returns its error
        /// string; exceptions are returned as text without a Routine suffix.
        /// </summary>
        public String RestoreFromProcVals()
        {
            string sMsg = "";
            try
            {
                //if the app is just started (process value table only contains data recently updated by DMaster), update tag values from process value table.
                sMsg = CVTable.TagValFromProcValTable();
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }                
            return sMsg;
        }//RestoreFromProcVals
        /// <summary>
        /// Writes a signal through ApoSigIO in write mode, and ostat receives its status code. An
        /// error message is written to SsdLog.log and queued as a message, then cleared, so the
        /// caller learns of a failure only through ostat.
        /// </summary>
        public void SigPut(String sSigName, float fSigVal, out int ostat)
        {
            String sMsg = "";
            ostat = (int)ErrorCode.DLL_OK;
            try
            {
                sMsg = DataSvrDLLAppContent.ApoSigIO(Utils.AOLConstants.AOLSigWriteIO, sSigName, ref fSigVal, out ostat);

                if (sMsg != "")
                {
                    Utils.MessageUtils.LogMessageToSSDLog(Utils.AppContentBase.m_fnSSDLog, sMsg);
                    Utils.MessageUtils.EnqueueMessage(sMsg, true);

                    sMsg = "";
                }
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return;
        }

        public String DumpTagValsFromTagPageOnControlPanel(String sPw, String sNameFilter, Int16 iTagTypeFilter, Boolean bUseAvgVal, Boolean bDisplayResults, out String sFileContent)
        {
            // Passes the control panel's filters through with the final flag false; the export
            // method below passes true for it.
            return CVTable.DumpTagValsToFile(sPw, sNameFilter, iTagTypeFilter, bUseAvgVal, bDisplayResults, false, out sFileContent);
        }

        public String LoadTagValsFromFile(String sPw, String sPathName)
        {
            return DataSvrDLLAppContent.LoadTagValsFromFile(sPw, sPathName);
        }

        public String LoadTagValsFromArray(string sPw, String[] arrS0, String[] arrS1, String sCultureOfDataSource)
        {
            return CVTable.LoadTagValsFromArray(sPw, arrS0, arrS1, sCultureOfDataSource);
        }

        public String GetTagNameValQualForProjectExport(String sPw, out String sFileContent)//used by "Save Small for production"
        {
            // Exports every tag through the "*" name filter with type filter 0, using current
            // rather than average values and no display.
            return CVTable.DumpTagValsToFile(sPw, "*", 0, false, false, true, out sFileContent);
        }//GetTagNameValQualForProjectExport

        public String ProcessValues(Int16 iAct, string CliPCName, Boolean bOverride, out Boolean bFileExist, out String sFileContent)
        {
            // Passes the action code, client PC name and override flag through to RunInfoDBInSSD
            // and returns its result unchanged.
            return RunInfoDBInSSD.ProcessValues(iAct, CliPCName, bOverride, out bFileExist, out sFileContent);
        }

        public String GetUGUIInteractiveFlag(String sClientName, out Boolean bUGUIInteractive)
        {
            // The per-client interactive flag is kept by RunInfoDBInSSD; this method and
            // UpdateUGUIInteractiveFlag pass the client name straight through.
            return RunInfoDBInSSD.GetUGUIInteractiveFlag(sClientName, out bUGUIInteractive);
        }

        public String UpdateUGUIInteractiveFlag(String sClientName, Boolean bUGUIInteractive)
        {
            return RunInfoDBInSSD.UpdateUGUIInteractiveFlag(sClientName, bUGUIInteractive);
        }

        public String GetRunTimeInfo(Int32 NTags, String[] arrTID, out Double[] arrValue, out String[] arrCharVal, out Int16[] arrQual,
                                      out Boolean[] arrIsSet, out String sMisc)
        {
            // Fills one entry in each output array for each of the NTags TIDs in arrTID; all of
            // the work is done in DataSvrDLLAppContent.
            return DataSvrDLLAppContent.GetRunTimeInfo(NTags, arrTID, out arrValue, out arrCharVal, out arrQual, out arrIsSet, out sMisc);
        }

        public String GetAllRTInfo(out String sTIDs, out String sTagVals,
                                      out String sQualities, out String sAvgVals, out String sAvgQuals,
                                      out String sSSDevs, out String sSSIndicators, out String sSSQuals, out String sCharVals, out Boolean bLocked)
        {
            // Returns every tag's runtime fields as strings through CVTable, together with a lock
            // flag in bLocked.
            return CVTable.GetAllRTInfo(out sTIDs, out sTagVals, out sQualities,
                                      out sAvgVals, out sAvgQuals, out sSSDevs, out sSSIndicators, out sSSQuals, out sCharVals, out bLocked);
        }
        
        public String GetAllRTInfoForEng(String[] arrTID, ref float[] arrValue, ref Int16[] arrValQual, ref float[] arrAvgVal, 
                                      ref Int16[] arrAvgQual, Boolean bGetSSDInfo, ref float[] arrSSDev, ref float[] arrSSIndicator, 
                                      ref Int16[] arrSSQual, ref String[] arrCharVal, out String sMisc)
        {
            // The caller supplies the arrays by ref for DataSvrDLLAppContent to fill; bGetSSDInfo
            // is passed on as it is.
            return DataSvrDLLAppContent.GetAllRTInfoForEng(arrTID, ref arrValue, ref arrValQual, ref arrAvgVal,
                                      ref arrAvgQual, bGetSSDInfo,  ref arrSSDev, ref arrSSIndicator,
                                      ref arrSSQual, ref arrCharVal, out sMisc);
        }

        /// <summary>
        /// The port lives in this instance's field, unlike most state here, so separately
        /// constructed instances can hold different values.
        /// </summary>
        public Int32 SSDPort 
        { 
            get 
            {
                return m_SSDPort;
            }
            set
            {
                m_SSDPort = value;
            }
        }
        private String GetDebugFilePathName()
        {
            // The debug file goes under ProjectPath, not under ProjectTopDir where the other
            // project files go.
            return Path.Combine(ProjectPath, Utils.FileNames.GetProcessDebugFileName());
        }

        public String SendSSDObjToSvc(Int32 iTCPPort, ref Object oSSDObj)
        {
            String sMsg = "";

            try
            {
                String sMsgL;
                String sDebugFilePathName = GetDebugFilePathName();
                sMsgL = "ApoDSvr: SendSSDObjToSvc: " + AOLLocalization.Properties.Resources.CreatingObjectToContactService;
                Utils.AppUtils.LogDebugInfo(sDebugFilePathName, sMsgL);
                // Activator.GetObject only builds a proxy, and no connection is made until the
                // first member access below, so an unreachable service shows up there as an
                // exception.
                DataSvrDLLAppContent.m_AOLDCOM = (AOLServiceDLL.TheAOLDCOM)Activator.GetObject(
                                                                     typeof(AOLServiceDLL.TheAOLDCOM),
                                                                     "tcp://" + DataSvrDLLAppContent.m_ThisPCName + ":" + iTCPPort.ToString() + "/AOLService");


                if (DataSvrDLLAppContent.m_AOLDCOM == null)
                {
                    sMsg = AOLLocalization.Properties.Resources.FailedToCreateTheSingletonRemoteObject;
                    Utils.AppUtils.LogDebugInfo(sDebugFilePathName, sMsg);
                    goto L0;
                }

                // The service's UI culture is applied to this thread and set as the default for
                // new threads, so localized strings produced later match the service.
                Utils.L10nUtils.ServerUICulture = DataSvrDLLAppContent.m_AOLDCOM.ServerUICulture;
                Thread.CurrentThread.CurrentUICulture = Utils.L10nUtils.ServerUICulture;
                CultureInfo.DefaultThreadCurrentUICulture = Utils.L10nUtils.ServerUICulture;

                sMsgL = "ApoDSvr: SendSSDObjToSvc: " + AOLLocalization.Properties.Resources.ObjectForContactingServiceCreated;
                Utils.AppUtils.LogDebugInfo(sDebugFilePathName, sMsgL);

                // A non-empty reply from SetSSDObj is treated as an error and returned as it is.
                String sErr = DataSvrDLLAppContent.m_AOLDCOM.SetSSDObj(Utils.AppContentBase.ProjectName, ref oSSDObj);
                if (sErr != "")
                {
                    sMsg = sErr;
                    Utils.AppUtils.LogDebugInfo(sDebugFilePathName, sMsg);
                    goto L0;
                }
                sMsgL = "ApoDSvr: SendSSDObjToSvc: " + AOLLocalization.Properties.Resources.SSDObjectSentToService;
                Utils.AppUtils.LogDebugInfo(sDebugFilePathName, sMsgL);
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
        L0:
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }//SendSSDObjToSvc

        public Boolean AutoStart 
        { 
            get 
            {
                 // Like SSDPort, this flag is stored per instance.
                 return m_AutoStart;
            }
            set
            {
                m_AutoStart = value;
            }
        }

        public Utils.IAOLExeAgent ExeAgent
        {
            set
            {
                // The agent is handed to SSDManager's static slot, so it applies to all instances.
                SSDManager.ExeAgent = value;
            }
        }

        /// <summary>
        /// Returning null gives this remoted object an unlimited lifetime lease, so the remoting
        /// infrastructure does not drop it while clients still hold references.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }//InitializeLifetimeService

        /// <summary>
        /// Looks up each of NTags tags by name and copies its attributes into the caller's arrays
        /// at the same index. arrIErr[i] records the outcome: TagInPersistentBase_G when found,
        /// TagNotInPersistentBase_B when the name or TID is missing, and ERR_TAGNOTSSTAG_P when the
        /// copy fails partway. Every array must hold at least NTags entries.
        /// </summary>
        public String GetTagAttributes2(Int32 NTags, String[] arrTagName,
                                           ref Int16[] arrQual, ref Int16[] arrDataType, ref float[] arrValue, ref String[] arCValue,
                                           ref Int16[] arrSSMethod, ref Int16[] arrSSTimeSpan, ref Int16[] arrAveragePeriod, ref Int16[] arrSSType,
                                           ref double[] arrSSTrendTol, ref double[] arrSSTol,
                                           ref double[] arrHeavyFilter, ref double[] arrLightFilter, ref double[] arrUpperLimit, ref double[] arrLowerLimit,
                                           ref Int16[] arrUpperLimitFlag, ref Int16[] arrLowerLimitFlag, ref Int16[] arrBadFlagFrozenVal, ref Int16[] arrIErr, ref Int16 ierror)
        {
            Utils.TagCVTB xTagCVTB;
            string sMsg = "";
            try
            {
                
                // ierror reports DLL_OK unless an exception escapes the per-tag handling, for
                // example an arrIErr shorter than NTags, in which case the outer catch sets
                // NO_CORRESPONDENT_MEMORY_ERROR.
                ierror = (short)ErrorCode.DLL_OK;
                for (int i = 0; i < NTags; i++)
                {
                    
                    try
                    {
                        // This is a two-step lookup, name to TID and then TID to tag, and either
                        // missing key lands in the catch below.
                        xTagCVTB = Utils.AppContentBase.m_dicTIDTagCVTB[Utils.AppContentBase.m_dicTagNameUTID[arrTagName[i]].ToString()];
                    }
                    catch (Exception )
                    {
                        arrIErr[i] = (short)ErrorCode.TagNotInPersistentBase_B;
                        continue;
                    }
                    try
                    {
                        // The good code is written first; if a later copy throws, it is replaced,
                        // but fields copied before the failure keep their new values.
                        arrIErr[i] = (short)ErrorCode.TagInPersistentBase_G;
                        arrQual[i] = xTagCVTB.ValQual;
                        arrDataType[i] = xTagCVTB.ValueDataType;
                        
                        arrValue[i] = xTagCVTB.Value;
                        arCValue[i] = xTagCVTB.CharVal;
                        arrSSMethod[i] = xTagCVTB.SSMethod;
                        arrSSTimeSpan[i] = (short)xTagCVTB.SSTimeSpan;
                        arrAveragePeriod[i] = xTagCVTB.AveragePeriod;
                        arrSSType[i] = xTagCVTB.SSType;
                        arrSSTrendTol[i] = xTagCVTB.SSTrendTol;
                        arrSSTol[i] = xTagCVTB.SSTolDouble;
                        arrHeavyFilter[i] = xTagCVTB.HeavyFilter;
                        arrLightFilter[i] = xTagCVTB.LightFilter;
                        arrUpperLimit[i] = xTagCVTB.UpperLimit;
                        arrLowerLimit[i] = xTagCVTB.LowerLimit;
                        arrUpperLimitFlag[i] = xTagCVTB.UpperLimitClampFlag;
                        arrLowerLimitFlag[i] = xTagCVTB.LowerLimitClampFlag;
                        arrBadFlagFrozenVal[i] = xTagCVTB.BadFlagFrozenVal;

                    }
                    catch (Exception )
                    {
                        arrIErr[i] = (short)ErrorCode.ERR_TAGNOTSSTAG_P;
                    }
                }

            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
                ierror = (short)ErrorCode.NO_CORRESPONDENT_MEMORY_ERROR;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }//GetTagAttributes2
        #region SSD Manager

        /// <summary>
        /// Like StartSSD, StopSSD and UnloadSSD, this passes the call to SSDManager and adds the
        /// Routine suffix to any error.
        /// </summary>
        public String LoadSSD()
        {
            String sMsg = "";
            try
            {
                sMsg = SSDManager.LoadSSD();
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }

        public String StartSSD()
        {
            String sMsg = "";
            try
            {
                sMsg = SSDManager.StartSSD();
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }

        /// <summary>
        /// Reads and writes SSDManager's flag directly; setting it does not go through StartSSD or
        /// StopSSD.
        /// </summary>
        public Boolean SSDRunning
        {
            get 
            {
                return SSDManager.SSDIsRunning;
            }
            set
            {
                SSDManager.SSDIsRunning = value;
            }
        }

        /// <summary>
        /// Reads and writes SSDManager's loaded flag directly, without LoadSSD or UnloadSSD.
        /// </summary>
        public Boolean SSDLoaded
        {
            get 
            {
                return SSDManager.SSDIsLoaded;
            }
            set
            {
                SSDManager.SSDIsLoaded = value;
            }
        }

        public String StopSSD()
        {
            String sMsg = "";
            try
            {
                sMsg = SSDManager.StopSSD();
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }

        public String UnloadSSD()
        {
            String sMsg = "";
            try
            {
                sMsg = SSDManager.UnloadSSD();
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }

        public Boolean DBSync 
        { 
            // DBSync is a straight pass-through to SSDManager's static flag.
            get
            {
                return SSDManager.DBSync;
            }
            set
            {
                SSDManager.DBSync = value;
            }
        }

        /// <summary>
        /// Gathers one snapshot for the data server display while holding the signal lock. The EO
        /// model settings are always returned. arrDataServerFlag[0] reports whether a resolve is
        /// running. When a resolve is running or nothing is loaded, the method returns early with
        /// arrSignalValue untouched and arrLine null. Otherwise it fills signal slots, state flags,
        /// elapsed seconds and queued messages.
        /// </summary>
        public string PullInfoFromDataServer(ref Boolean[] arrDataServerFlag, ref float[] arrSignalValue, out String sSecondsSinceLastResolve,
                                              out String[] arrLine, out Int16 iEOModelType, out Int16 iCase1SolutionMode, out Int16 iCase2SolutionMode,
                                              out String sHEOCase1SolutionMode, out String sHEOCase2SolutionMode)
        {
            lock (DataSvrDLLAppContent.m_SigDicLockObj)
            {
                String sMsg = "";
                float fVal;
                int head;
                sSecondsSinceLastResolve = "";
                
                arrLine = null;
                iCase1SolutionMode = -1;
                iCase2SolutionMode = -1;
                iEOModelType = 0;

                sHEOCase1SolutionMode = "";
                sHEOCase2SolutionMode = "";

                try
                {
                    iEOModelType = Utils.AppUtils.m_EOModelType;
                    iCase1SolutionMode = Utils.AppUtils.m_Case1_Solution_Mode;
                    iCase2SolutionMode = Utils.AppUtils.m_Case2_Solution_Mode;
                    sHEOCase1SolutionMode = Utils.AppUtils.m_HEOCase1_Solution_Mode;
                    sHEOCase2SolutionMode = Utils.AppUtils.m_HEOCase2_Solution_Mode;

                    arrDataServerFlag[0] = DataSvrDLLAppContent.m_ResolvingSSD;
                    if (DataSvrDLLAppContent.m_ResolvingSSD == true)
                    {
                        goto L0;
                    }
                    if (SSDManager.SSDIsLoaded == false)
                    {
                        // An unloaded state is reported to the display as resolving, so both early
                        // exits look the same to the caller.
                        arrDataServerFlag[0] = true;//it is not loaded, treat it as resolving for displaying now!
                        goto L0;
                    }
                    
                    // The first slots follow the order of m_nvcSigNameWithStatID; a failed read
                    // returns at once and leaves this and every later slot as the caller passed
                    // them.
                    for (int i = 0; i < Utils.AOLSystemHelper.m_nvcSigNameWithStatID.Count; i++)
                    {
                        sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue(Utils.AOLSystemHelper.m_nvcSigNameWithStatID[i], out fVal);
                        if (sMsg != "")
                        {
                            goto L0;
                        }
                        arrSignalValue[i] = fVal;
                    }
                    // These fixed-index slots read the signal names directly; a name missing from
                    // the map throws and is reported through the catch.
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigSSPrint] = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID["SigSSPrint"].ToString()].Value;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigResolveSS] = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID["SigResolveSS"].ToString()].Value;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigForceSS] = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID["SigForceSS"].ToString()].Value;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigApoWakeUp] = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID["SigApoWakeUp"].ToString()].Value;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigReadSup] = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID["SigReadSup"].ToString()].Value;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigWriteSup] = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID["SigWriteSup"].ToString()].Value;

                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue(Utils.AOLConstants.SigRmpOnOff, out fVal);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigRmpOnOff] = fVal;
                    
                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue("SigOptDate", out fVal);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigOptDate] = fVal;

                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue("SigOptTime", out fVal);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigOptTime] = fVal;

                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue("SigFullDate", out fVal);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigFullDate] = fVal;

                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue("SigFullTime", out fVal);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigFullTime] = fVal;

                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue("SigRmpDate", out fVal);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigRmpDate] = fVal;

                    sMsg = DataSvrDLLAppContent.GetModelWiseSignalValue("SigRmpTime", out fVal);
                    if (sMsg != "")
                    {
                        goto L0;
                    }
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigRmpTime] = fVal;

                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SigApoStatus] = Utils.AppContentBase.m_dicTIDTagCVTB[DataSvrDLLAppContent.m_dicPWSigNameTID["SigApoStatus"].ToString()].Value;
                    // The steady-state and ramp flags go in as numbers, and the XML dump flag
                    // becomes 1 or 0.
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_SteadyState] = Utils.AppContentBase.m_SteadyState;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_RampSS] = Utils.AppContentBase.m_RampSS;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_DoXMLForAW] = DataSvrDLLAppContent.m_DoXMLDumpForAW == true ? 1 : 0;
                    arrSignalValue[Utils.AOLConstants.Index_DS_Data_PDBackInUseForReading] = DataSvrDLLAppContent.m_PDBackupInUseForReading;

                    // This is read while the signal lock is held; GetTimeSinceLastScan takes no
                    // lock of its own.
                    sSecondsSinceLastResolve = GetTimeSinceLastScan();
                    
                    // The messages are returned through arrLine for the caller to show, and an
                    // error from this call is left in sMsg but not acted on here.
                    sMsg = Utils.MessageUtils.GetAllMessagesForDataServerUI(out arrLine, out head);
                    if (sMsg != "")
                    {
                        //do not process message here - AOLSsd is blocked in progress msg widget;
                    }
                }
                catch (Exception exception)
                {
                    sMsg = exception.Message + "\r\n" + exception.StackTrace;
                }
            L0:
                if (sMsg != "")
                {
                    sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
                }
                return sMsg;
            }
        }//PullInfoFromDataServer

        /// <summary>
        /// Delegates to DataSvrDLLAppContent and returns its error string unchanged.
        /// </summary>
        public String CopySSDRTConfigToEngRTConfig()
        {
            return DataSvrDLLAppContent.CopySSDRTConfigToEngRTConfig();
        }
    
        /// <summary>
        /// Stores the EO model type and both sets of case solution modes in Utils.AppUtils static
        /// fields, where PullInfoFromDataServer reads them back.
        /// </summary>
        public string PushEOModelInfoToDataServer(short iEOModelType, short iCase1SolutionMode, short iCase2SolutionMode, string sHEOCase1SolutionMode, string sHEOCase2SolutionMode)
        {
            string sMsg = "";
            try
            {
                Utils.AppUtils.m_EOModelType = iEOModelType;
                Utils.AppUtils.m_Case1_Solution_Mode = iCase1SolutionMode;
                Utils.AppUtils.m_Case2_Solution_Mode = iCase2SolutionMode;
                Utils.AppUtils.m_HEOCase1_Solution_Mode = sHEOCase1SolutionMode;
                Utils.AppUtils.m_HEOCase2_Solution_Mode = sHEOCase2SolutionMode;
            }
            catch (Exception exception)
            {
                sMsg = exception.Message + "\r\n" + exception.StackTrace;
            }
            if (sMsg != "")
            {
                sMsg += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sMsg;
        }//PushEOModelInfoToDataServer

        public Int32 EngineCycleInterval 
        { 
            get
            {
                // Read-only view of the cycle interval kept in DataSvrDLLAppContent.
                return DataSvrDLLAppContent.m_EngineCycleInterval_B;
            }
        }
        #endregion
        
        public Utils.IAOLProject TheAOLProject
        {
            set
            {
                // The project object is stored in AppContentBase's static slot, so it applies to
                // all instances.
                Utils.AppContentBase.theAOLProject = value;
                
            }
        }

        Int32 m_SSDPort;
        Boolean m_AutoStart;
        /// <summary>
        /// Static and shared by every instance; only the constructor sets it, after the first
        /// successful setup.
        /// </summary>
        static bool bOneTimeInited=false;
        /// <summary>
        /// Set by the ProjectName setter and used there to build m_AOLSysWorkDirTop.
        /// </summary>
        private String m_ProjectNameModified;
    } 

}
