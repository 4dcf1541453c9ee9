/*
 * Builds the steady-state diagnostic report and writes it to a status text file, loads tag values
 * from a file under the project folder, and copies run-time values from the shared tag dictionary
 * m_dicTIDTagCVTB into caller arrays. Every public method returns an error string that is empty on
 * success, with the class and method name appended on failure, and hands its real results back
 * through ref or out parameters. SsdRptNew calls the section builders in a fixed order and stops
 * at the first one that reports an error. A tag id missing from the dictionary throws, and the
 * catch blocks turn that into the returned message.
 */
using AOLLocalization;
using AOLLocalization.Properties;
using AOLServiceDLL;
using AOLUtils;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;


namespace WelveNex
{
    public partial class DataSvrDLLAppContent : ClientAppContent
    {
        /// <summary>
        /// Builds the average-problem section as CRLF-separated lines: a count line, a
        /// tab-separated header of seven columns, then one row per averaged tag whose average is
        /// unusable. arrCells is reused for the header and every row, so each of the seven cells
        /// must be set again for every row.
        /// </summary>
        private static string SSDRptAvgProblemSum(ref string sRes)
        {
            string sRet = "";
            List<string> lstRes;
            string[] arrCells = new string[ 7 ];
            string sCurrentVal;
            int WinLen;
            string sCurrentAvg = null;
            short NBadAvg=0;
            TagCVTB TagCVTB_clsCurrent;
            string sFlag;

            NBadAvg = 0;
            // sRes is only filled at the end of the try block, so after an exception the caller
            // gets an empty section together with the error text.
            sRes = "";
            try
            {
                lstRes = new List<string>();
                // Placeholder line that is overwritten with the count of problem rows once the
                // loop has finished.
                lstRes.Add("AvgProbSum");
                arrCells[0] = Resources.TagName;
                arrCells[1] = Resources.NBad;
                arrCells[2] = Resources.Flag;
                arrCells[3] = Resources.CurrentAvg;
                arrCells[4] = Resources.CurrentValue;
                arrCells[5] = Resources.Description;
                arrCells[6] = Resources.Excluded;
                lstRes.Add(string.Join("\t", arrCells));
                foreach (string CurrTID in m_lstAvgTagTID)
                {
                    TagCVTB_clsCurrent = m_dicTIDTagCVTB[CurrTID];
                    // should have an average?
                    if (TagCVTB_clsCurrent.ShouldHaveAverage)
                    {
                        WinLen = GetWinLen(TagCVTB_clsCurrent.AveragePeriod);
                        // a full enough window, or a bad current value
                        if (m_CurrentTrendCount >= WinLen - m_SSMaxBadValues 
                            || QualUtils.GoodQual(TagCVTB_clsCurrent.ValQual) != 1)
                        {
                            // A row is written when any of three things holds: the average quality
                            // is not Good, the current value quality is not good, or the count of
                            // bad trend values is above the allowed maximum.
                            if (TagCVTB_clsCurrent.AvgQual != (short)DataQuality.Good ||
                                  QualUtils.GoodQual(TagCVTB_clsCurrent.ValQual) != 1 ||
                                   TagCVTB_clsCurrent.NAvgBadTrendVals > m_SSMaxBadValues)
                            {
                                NBadAvg += 1;
                                arrCells[0] = TagCVTB_clsCurrent.Name;
                                arrCells[1] = Convert.ToString(TagCVTB_clsCurrent.NAvgBadTrendVals);
                                sCurrentVal = " ";
                                // For a bad current value, the value column shows the quality text
                                // instead of a number.
                                if (QualUtils.GoodQual(TagCVTB_clsCurrent.ValQual) != 1)
                                    {
                                     sCurrentVal = QualUtils.GetQualStr(TagCVTB_clsCurrent.ValQual);
                                    }
                                    else
                                    {
                                     sCurrentVal = Convert.ToString(TagCVTB_clsCurrent.Value);
                                    }
                                sCurrentVal = sCurrentVal.Trim();
                                if (TagCVTB_clsCurrent.AvgQual != (short)DataQuality.Good)
                                    {
                                sCurrentAvg = Resources.Bad;
                                    }
                                    else
                                    { 
                                        sCurrentAvg = Convert.ToString(TagCVTB_clsCurrent.Average);
                                    }
                                sCurrentAvg = sCurrentAvg.Trim();
                                // The "*" flag marks only the third reason, too many bad trend
                                // values. The other two reasons show up in the value and average
                                // columns.
                                if (TagCVTB_clsCurrent.NAvgBadTrendVals > m_SSMaxBadValues)
                                    {
                                        sFlag = "*";
                                    }
                                    else
                                    {
                                        sFlag = " ";
                                    }
                                arrCells[2] = sFlag;
                                arrCells[3] = sCurrentAvg;
                                arrCells[4] = sCurrentVal;
                                arrCells[5] = TagCVTB_clsCurrent.Description;
                                if (TagCVTB_clsCurrent.Excluded)
                                    {
                                        arrCells[6] = Resources.Yes;
                                    }
                                    else
                                    {
                                        arrCells[6] = Resources.No;
                                    }
                                    lstRes.Add(string.Join("\t", arrCells));
                            }        
                        }        
                    }          
                }
                // The first line of the section becomes the number of problem rows, so it matches
                // the count of rows that follow the header.
                lstRes[0] = Convert.ToString(NBadAvg);
                sRes = string.Join("\r\n", lstRes);
            }
            catch (Exception e)
            {
                sRet = e.Message;
            }
            if (!string.IsNullOrEmpty(sRet))
            {
                sRet = sRet + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return sRet;
        }
        /// <summary>
        /// Returns the optimization steady-state label. A pseudo steady-state argument of exactly 1
        /// forces the Forced label whatever m_SteadyState holds.
        /// </summary>
        private static string GetSSOptStatus(float srPseudoSS)
        {
            string sRes = null;
            if (m_SteadyState == 0)
            {
                sRes = Resources.NotSteady;
            }
            else
            {
                sRes = Resources.Steady;
            }
            if (srPseudoSS == 1)
            {
                sRes = Resources.Forced;
            }
            return sRes;
        }
        /// <summary>
        /// Maps m_RampSS to a label, where 0 means not steady and any other value means steady.
        /// </summary>
        private static string GetSSRampStatus()
        {
            string sRes = "";
            if (m_RampSS == 0)
            {
                sRes = Resources.NotSteady;
            }
            else
            {
                sRes = Resources.Steady;
            }
            return sRes;
        }
        /// <summary>
        /// Reports NotOK only when the bad-tag count is strictly greater than m_SSMaxBadTags. With
        /// a maximum of 3, three bad tags is still OK and four is NotOK.
        /// </summary>
        private static string GetOptBadPointStatus()
        {
            string sRes = "";
            if (m_NBadOpt > m_SSMaxBadTags)
            {
                sRes = Resources.NotOK;
            }
            else
            {
                sRes = Resources.OK;
            }
            return sRes;
        }
        /// <summary>
        /// Same threshold rule as the optimization check, applied to m_NBadRpt.
        /// </summary>
        private static string GetRampBadPointStatus()
        {
            string sRes = "";
            if (m_NBadRpt > m_SSMaxBadTags)
            {
                sRes = Resources.NotOK;
            }
            else
            {
                sRes = Resources.OK;
            }
            return sRes;
        }
        /// <summary>
        /// Builds the nine report sections in order into arrContent and writes them as one text to
        /// m_fnStatusTxt. If any builder returns an error, the goto skips the join and the file
        /// write, so the existing status file is left as it was.
        /// </summary>
        public static string SsdRptNew(float rPseudoSS, float PcSs24, float PcSsCm, float PcSsLm, ref int ostat)
        {
            string sRes = null;
            string[] arrContent = new string[ 9 ];
            string sRet = "";

            try
            {
                sRet=SSDOverallInputs(ref arrContent[0]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                sRet=SSDOverallOutputs(PcSs24, PcSsCm, PcSsLm, ref arrContent[1]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                sRet=SSDOverallStatus(rPseudoSS, ref arrContent[2]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                sRet=SSDRptHDevSum(ref arrContent[3]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                sRet=SSDRptHTDevSum(ref arrContent[4]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                sRet=SSDRptSDevSum(ref arrContent[5]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                sRet=SSDRptSSPointSum(ref arrContent[6]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                sRet=SSDRptAvgProblemSum(ref arrContent[7]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                // The last section uses an out parameter, so the builder must assign it even when
                // it fails.
                sRet = GetSectionSSDRpt(out arrContent[8]);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                // Sections are separated by a "Table-" line. Two sections A and B give
                // "A\r\nTable-\r\nB".
                sRes = string.Join("\r\nTable-\r\n", arrContent);

                // The old status file is removed first. The result of PutFileContent becomes this
                // method's return value, so a write failure is reported to the caller.
                if (File.Exists(m_fnStatusTxt)) { File.Delete(m_fnStatusTxt); }

                sRet = FileFolderUtils.PutFileContent(m_fnStatusTxt, sRes);

            }
            catch (Exception e)
            {
                sRet = e.Message;
            }
        // Reached by both early error exits and normal completion. Only a non-empty message gets
        // the routine name added.
        loop_exit:
            if (!string.IsNullOrEmpty(sRet))
            {
                sRet = sRet + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return sRet;
        }
        /// <summary>
        /// Checks the server password, resolves sPathName under ProjectTopDir, reads the file,
        /// splits out its culture, normalizes delimiters and parses it into parallel tag-id and
        /// value arrays. These are then handed to CVTable.LoadTagValsFromArray together with the
        /// culture taken from the file.
        /// </summary>
        public static string LoadTagValsFromFile(string sPw, string sPathName)
        {
            string sRet = "";
            string[] arrTIDs = null;
            string[] arrValue = null;
            int count = 0;
            string sContent = "";
            string sInput = "";
            string sFullPath = null;
            string theCulture = "en-US";

            try
            {
                // A wrong password returns before any path is built or any file is touched.
                if (sPw != m_PwOnServer)
                {
                    sRet = Resources.InvalidPassword;
                    goto loop_exit;
                }

                sFullPath = System.IO.Path.Combine(ProjectTopDir, sPathName);
                // If sPathName is rooted, Path.Combine returns it unchanged. The containment test
                // therefore rejects both absolute paths and ".." segments that leave the project
                // folder, and it reports them with the same message as a missing file.
                if (!IsPathInFolder(ProjectTopDir, sFullPath) || !File.Exists(sFullPath))
                {
                    sRet = string.Format(Resources.FileDoesNotExistOnServerMachine, sFullPath);
                    goto loop_exit;
                }
                if (!FileFolderUtils.GetFileContent(sFullPath, out sInput))
                {
                    sRet = string.Format(Resources.FailedToRetrieveContentFromFile, sFullPath);
                    goto loop_exit;
                }

                sRet = StringUtils.ExtractContentAndCulture(sInput, out sContent, out theCulture);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }
                // Content using the older delimiter is rewritten to use the semicolon form before
                // it is parsed.
                if (sContent.IndexOf(AOLConstants.ObsoleteDelimiter) >= 0)
                { sContent = sContent.Replace(AOLConstants.ObsoleteDelimiter, AOLConstants.StringSemicolon); }

                sRet = FileFolderUtils.FileTo2Arrays(sContent, true, out count, out arrTIDs, out arrValue);
                if (!string.IsNullOrEmpty(sRet)) { goto loop_exit; }

                // An empty file that still parsed without error is reported as having no data
                // rather than loading nothing silently.
                if (count == 0)
                {
                    sRet = string.Format(Resources.NoDataFoundInFile, sFullPath);
                    goto loop_exit;
                }

                sRet = CVTable.LoadTagValsFromArray(m_PwOnServer, arrTIDs, arrValue, theCulture);
            }
            catch (Exception e)
            {
                sRet = e.Message + "\r\n" + e.StackTrace;
            }
        loop_exit:
            if (!string.IsNullOrEmpty(sRet))
            {
                sRet = sRet + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return sRet;
        }
        /// <summary>
        /// Normalizes both paths to absolute form and checks that the target starts with the folder
        /// plus a trailing separator. The separator stops "C:\Proj" from matching
        /// "C:\Project2\a.txt". The check ignores case, and an empty folder means the current
        /// directory.
        /// </summary>
        private static bool IsPathInFolder(string sFolder, string sPath)
        {
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(sFolder) ? "." : sFolder);
            if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sBase += Path.DirectorySeparatorChar;
            }
            string sFull = Path.GetFullPath(sPath);
            return sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Copies value, text value, quality and set flag for each requested tag id into newly
        /// allocated out arrays. NTags is used only to return early with null arrays when it is 0.
        /// After an exception, the arrays may be partly filled.
        /// </summary>
        public static string GetRunTimeInfo(int NTags, string[] arrTID, out double[] arrValue, out string[] arrCharVal, out short[] arrQual,
                                  out bool[] arrIsSet, out string sMisc)
        {
            string sRet = "";
            int i = 0;
            int Ub = 0;
            TagCVTB CurrTag = null;

            sMisc = "";
            arrValue = null;
            arrCharVal = null;
            arrQual = null;
            arrIsSet = null;
            try
            {

                sMisc = "";
                if (NTags == 0) { goto loop_exit; }

                int Lb = arrTID.GetLowerBound(0);
                Ub = arrTID.GetUpperBound(0);


                // The arrays are sized Ub + 1, so each index of arrTID maps to the same index in
                // every output array.
                arrValue = new double[Ub + 1];
                arrCharVal = new string[Ub + 1];
                arrQual = new short[Ub + 1];
                arrIsSet = new bool[Ub + 1];

                for (i = Lb; i <= Ub; i++)
                {
                    CurrTag = m_dicTIDTagCVTB[arrTID[i]];
                    arrValue[i] = CurrTag.Value;
                    arrCharVal[i] = CurrTag.CharVal;
                    arrQual[i] = CurrTag.ValQual;
                    arrIsSet[i] = CurrTag.IsValueSet;
                }


            }
            catch (Exception e)
            {
                sRet = e.Message + "\r\n" + e.StackTrace;
            }
        loop_exit:
            if (!string.IsNullOrEmpty(sRet))
            {
                sRet = sRet + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return sRet;
        }

        /// <summary>
        /// Fills caller-allocated arrays at the same indexes as arrTID, so each array must be at
        /// least as long as arrTID. The three steady-state arrays are written only when bGetSSDInfo
        /// is true.
        /// </summary>
        public static string GetAllRTInfoForEng(string[] arrTID, ref float[] arrValue, ref short[] arrValQual, ref float[] arrAvgVal, ref short[] arrAvgQual,
                                             bool bGetSSDInfo, ref float[] arrSSDev, ref float[] arrSSIndicator, ref short[] arrSSQual, ref string[] arrCharVal,
                                             out string sMisc)
        {
            string sRet = "";
            TagCVTB CurrTag = null;
            int i = 0;
            int Ub = 0;
            string[] arrMisc= null;

            sMisc = "";
            try
            {

                int Lb = arrTID.GetLowerBound(0);
                Ub = arrTID.GetUpperBound(0);
                arrMisc = new string[Ub + 1];
                for (i = Lb; i <= Ub; i++)
                {
                    CurrTag = m_dicTIDTagCVTB[arrTID[i]];
                    arrValue[i] = CurrTag.Value;
                    arrValQual[i] = CurrTag.ValQual;
                    arrAvgVal[i] = CurrTag.Average;
                    arrAvgQual[i] = CurrTag.AvgQual;
                    arrCharVal[i] = CurrTag.CharVal;
                    if (bGetSSDInfo)
                    {
                        arrSSDev[i] = CurrTag.SSDev;
                        arrSSIndicator[i] = CurrTag.SsdIndicator;
                        // The steady-state quality is stored as a character-style code and
                        // converted to the short form used by the other quality arrays.
                        arrSSQual[i] = QualUtils.QualC2Int(CurrTag.SSDQual);
                    }
                    // Each tag's set flag becomes "True" or "False". These are joined with
                    // AOLConstants.StringSemicolon into sMisc in arrTID order, and sMisc stays
                    // empty if an exception occurs.
                    arrMisc[i]= Convert.ToString(CurrTag.IsValueSet);
                }
                sMisc = string.Join(AOLConstants.StringSemicolon, arrMisc);
            }
            catch (Exception e)
            {
                sRet = e.Message + "\r\n" + e.StackTrace;
            }
            if (!string.IsNullOrEmpty(sRet))
            {
                sRet = sRet + "\r\n" + "Routine=" + MethodInfo.GetCurrentMethod().ReflectedType.Name + "." + MethodInfo.GetCurrentMethod().ToString();
            }
            return sRet;
        }
    }
}
