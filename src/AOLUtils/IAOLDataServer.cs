/*
 * Declares what the data server offers: project settings, per-tag values, qualities and character
 * values keyed by a TID string, signal reads and writes, loading, starting, stopping and unloading
 * of the SSD, bulk run-time queries, and write-only hooks through which the server is handed its
 * executable agent and project. Most operations return a string and pass their results back
 * through ref or out parameters rather than as return values.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AOLUtils
{
    // What a client may call on the data server (DMaster) over remoting.
    public interface IAOLDataServer
    {
        string ProjectName { get; set; }
        string ProjectPath { get; set; }
        string GetAllNonSteadyDCSTags(ref string sNonSSTags);
        string GetAllClampedDCSTags(ref string sClampedDCSTags);
        /// <summary>
        /// Write-only: a client can set the password but cannot read it back through this
        /// interface.
        /// </summary>
        string ProjectPassword { set; }
        string GetProcInfo { get; }
        bool PerformXMLDumpForAW { get; set; }
        void SetHostName(string sPw, string sPCName);
        /// <summary>
        /// Both conversions take the tags as a Microsoft.VisualBasic.Collection by ref and give a
        /// status in the ref int ostat.
        /// </summary>
        void SsdToEng(ref Microsoft.VisualBasic.Collection aTagCol, ref int ostat);
        void EngToSsd(ref Microsoft.VisualBasic.Collection aTagCol, ref int ostat);
        /// <summary>
        /// Get takes the ITagInfo interface, while Set takes the concrete TagInfo class; both are
        /// passed by ref.
        /// </summary>
        void GetTagInfo(ref ITagInfo xTagInfo);
        void SetTagInfo(ref TagInfo xTagInfo);
        bool GetSSDFileContent(string sDir, string sName, out string sFileContent);
        /// <summary>
        /// Does the same lookup as the overload above, with the text encoding given by the caller.
        /// </summary>
        bool GetSSDFileContent(string sDir, string sName, Encoding xEncoding, out string sFileContent);
        string SynEngTags(string sTIDs);
        string GetSigVal(string sSig, ref float fValue);
        void SetSigVal(string sSigName, float fSigVal);
        void GetCVTBLists(ref string sCvtbTids, ref string sCvtbNames, ref string sCvtbTypes);
        string GetOverSSDStatus();
        string GetTimeSinceLastScan();
        void SetTagValue(string sTID, float fTagVal);
        float GetTagValue(string sTID);
        void SetTagCharVal(string sTID, string sTagVal);
        string GetTagCharVal(string sTID);
        void SetTagValQual(string sTID, short iTagValQual);
        /// <summary>
        /// Each tuple holds a TID string, a float test value and a third string.
        /// </summary>
        string InitializeTagValueByTestValue(List<Tuple<string, float, string>> lstTIDTestValue);
        short GetTagValQual(string sTID);
        void SetTagSSDQual(string sTID, short iTagSSDQual);
        short GetTagSSDQual(string sTID);
        string GetRmpSwitch();
        string GetTimeStamp(short iType);
        bool IsTagTrended(string sTID);
        short TagCanBeTrended(string sTID);
        short TagCanBeTrendedByTagName(string sTagName, out string sTID);
        short TagValueDataType(string sTID);
        /// <summary>
        /// NTags is the count for the TNames and TIDs arrays; the values come back in TVals, with
        /// fSSCalcFreq as a second output.
        /// </summary>
        string GetTrendValsForTags(short NTags, ref string[] TNames, ref string[] TIDs, out float[] TVals, out float fSSCalcFreq);
        bool IsTagValueSet(string sTID);
        string ReadSig(string sSigName, ref float fSigVal);
        bool SignalDefined(string SigName);
        bool IsALife();
        string RestoreFromProcVals();
        void SigPut(string sSigName, float fSigVal, out int ostat);
        string DumpTagValsFromTagPageOnControlPanel(string sPw, string sNameFilter, short iTagTypeFilter, bool bUseAvgVal, bool bDisplayResults, out string sFileContent);
        string LoadTagValsFromFile(string sPw, string sPathName);
        string LoadTagValsFromArray(string sPw, string[] arrS0, string[] arrS1, string sCultureOfDataSource);
        string GetTagNameValQualForProjectExport(string sPw, out string sFileContent);
        string ProcessValues(short iAct, string CliPCName, bool bOverride, out bool bFileExist, out string sFileContent);
        string GetUGUIInteractiveFlag(string sClientName, out bool bUGUIInteractive);
        string UpdateUGUIInteractiveFlag(string sClientName, bool bUGUIInteractive);
        string GetRunTimeInfo(int NTags, string[] arrTID, out double[] arrValue, out string[] arrCharVal, out short[] arrQual, out bool[] arrIsSet, out string sMisc);
        string GetAllRTInfo(out string sTIDs, out string sTagVals, out string sQualities, out string sAvgVals, out string sAvgQuals, out string sSSDevs, out string sSSIndicators, out string sSSQuals, out string sCharVals, out bool bLocked);
        /// <summary>
        /// The result arrays are ref rather than out, so the caller must pass assigned variables
        /// for them.
        /// </summary>
        string GetAllRTInfoForEng(string[] arrTID, ref float[] arrValue, ref short[] arrValQual, ref float[] arrAvgVal, ref short[] arrAvgQual, bool bGetSSDInfo, ref float[] arrSSDev, ref float[] arrSSIndicator, ref short[] arrSSQual, ref string[] arrCharVal, out string sMisc);
        int SSDPort { get; set; }
        string SendSSDObjToSvc(int iTCPPort, ref object oSSDObj);
        bool AutoStart { get; set; }
        /// <summary>
        /// Write-only, like TheAOLProject: the server receives the agent whose EndExe it can call,
        /// and the interface exposes no getter.
        /// </summary>
        IAOLExeAgent ExeAgent { set; }
        /// <summary>
        /// Returns the single short ierror next to the per-tag arrIErr array.
        /// </summary>
        string GetTagAttributes2(int NTags, string[] arrTagName, ref short[] arrQual, ref short[] arrDataType, ref float[] arrValue, ref string[] arCValue, ref short[] arrSSMethod, ref short[] arrSSTimeSpan, ref short[] arrAveragePeriod, ref short[] arrSSType, ref double[] arrSSTrendTol, ref double[] arrSSTol, ref double[] arrHeavyFilter, ref double[] arrLightFilter, ref double[] arrUpperLimit, ref double[] arrLowerLimit, ref short[] arrUpperLimitFlag, ref short[] arrLowerLimitFlag, ref short[] arrBadFlagFrozenVal, ref short[] arrIErr, ref short ierror);
        string LoadSSD();
        string StartSSD();
        bool SSDRunning { get; set; }
        bool SSDLoaded { get; set; }
        string StopSSD();
        string UnloadSSD();
        bool DBSync { get; set; }
        /// <summary>
        /// Hands back the EO model type and the case solution modes, the same five values that
        /// PushEOModelInfoToDataServer takes as inputs.
        /// </summary>
        string PullInfoFromDataServer(ref bool[] arrDataServerFlag, ref float[] arrSignalValue, out string sSecondsSinceLastResolve, out string[] arrLine, out short iEOModelType, out short iCase1SolutionMode, out short iCase2SolutionMode, out string sHEOCase1SolutionMode, out string sHEOCase2SolutionMode);
        string CopySSDRTConfigToEngRTConfig();
        string PushEOModelInfoToDataServer(short iEOModelType, short iCase1SolutionMode, short iCase2SolutionMode, string sHEOCase1SolutionMode, string sHEOCase2SolutionMode);
        int EngineCycleInterval { get; }
        IAOLProject TheAOLProject { set; }
    }
}
