/*
 * Covers the password-guarded dump and load calls, project export, whole-table listings, model
 * info exchange and model-signal readouts through DMaster after LoadSSD. The constructor fixes the
 * thread culture to en-US, sets the project password and an ExeAgent, then loads. Dispose undoes
 * each of these and disposes the project, so every test starts and ends in the same state. The
 * fixed culture makes the Culture=en-US header and the decimal points in expected strings
 * predictable.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AOLUtils;
using WelveNex;
using Xunit;
using Res = AOLLocalization.Properties.Resources;

namespace DataSvrDLL.Tests
{
    // The remaining client calls, through DMaster, on the sample project loaded as the host loads it.
    public class HostJobsTests : IDisposable
    {
        /// <summary>
        /// Passed to every guarded call; wrong-password cases expect the InvalidPassword text at
        /// the start of the result.
        /// </summary>
        private const string Pw = "secret";
        private readonly TestProject m_Project;
        private readonly DMaster m_DM;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the culture from
        /// before the switch to en-US, and Dispose can restore it.
        /// </summary>
        private readonly CultureInfo m_OldCulture = Thread.CurrentThread.CurrentCulture;

        /// <summary>
        /// EndExe is left empty, so a call to it has no effect in these tests.
        /// </summary>
        private class ExeAgent : IAOLExeAgent
        {
            public void EndExe()
            {
            }
        }

        public HostJobsTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            m_Project = new TestProject();
            m_DM = m_Project.Open();
            m_DM.ProjectPassword = Pw;
            m_DM.ExeAgent = new ExeAgent();
            Assert.Equal("", m_DM.LoadSSD());
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = m_OldCulture;
            DataSvrDLLAppContent.m_ResolvingSSD = false;
            m_DM.UnloadSSD();
            m_DM.ProjectPassword = "";
            m_Project.Dispose();
        }

        /// <summary>
        /// Gives a tag a value and quality 0 together, the state the dump, export and listing tests
        /// start from.
        /// </summary>
        private void Set(string sTID, float fValue)
        {
            m_DM.SetTagValue(sTID, fValue);
            m_DM.SetTagValQual(sTID, 0);
        }

        /// <summary>
        /// The dump is written under a culture with a decimal comma and loaded under en-US. The
        /// file begins with a Culture line, as the next test shows, and 120.5 must still load after
        /// the switch. With the last flag false, sContent stays empty and the values go only to
        /// TagValsDump.txt in the project folder.
        /// </summary>
        [Fact]
        public void DumpedTagValuesAreRestoredFromTheFile()
        {
            Set("101", 120.5f);
            m_DM.SetTagCharVal("104", "GRADE-A");
            m_DM.SetTagValQual("104", 0);
            string sContent;
            // Dumped in a culture with a decimal comma, read back after the culture changed.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            Assert.Equal("", m_DM.DumpTagValsFromTagPageOnControlPanel(Pw, "*", 0, false, false, out sContent));
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            Assert.Equal("", sContent);
            Set("101", 1f);
            m_DM.SetTagCharVal("104", "X");

            Assert.Equal("", m_DM.LoadTagValsFromFile(Pw, "TagValsDump.txt"));
            Assert.Equal(120.5f, m_DM.GetTagValue("101"));
            Assert.Equal("GRADE-A", m_DM.GetTagCharVal("104"));

            Assert.StartsWith(Res.InvalidPassword, m_DM.LoadTagValsFromFile("wrong", "TagValsDump.txt"));
            string sEmpty = Path.Combine(m_Project.TopDir, "Empty.txt");
            File.WriteAllText(sEmpty, "");
            // The no-data message is formatted with the file's full path, so the expected text
            // builds the path the same way.
            Assert.StartsWith(string.Format(Res.NoDataFoundInFile, sEmpty), m_DM.LoadTagValsFromFile(Pw, "Empty.txt"));
            // A file with only its culture line holds no data either.
            File.WriteAllText(sEmpty, "Culture=en-US\r\n");
            Assert.StartsWith(string.Format(Res.NoDataFoundInFile, sEmpty), m_DM.LoadTagValsFromFile(Pw, "Empty.txt"));
        }

        /// <summary>
        /// The pattern is matched regardless of case, with ? standing for one character, so fi10?
        /// selects FI101 but not FI101_SS. The fourth argument picks the average over the value, so
        /// FI101 is dumped as 119.75. The result is a Culture line followed by Name;Value lines,
        /// each ending in CRLF, and the same text goes to TagValsDump.txt.
        /// </summary>
        [Fact]
        public void DumpTakesTheSetTagsMatchingNameAndTypeWithValueOrAverage()
        {
            Set("101", 120.5f);
            Set("102", 350f);
            Set("201", 0.25f);
            AppContentBase.m_dicTIDTagCVTB["101"].Average = 119.75f;
            string sContent;

            Assert.Equal("", m_DM.DumpTagValsFromTagPageOnControlPanel(Pw, "fi10?", 0, true, true, out sContent));
            Assert.Equal("Culture=en-US\r\nFI101;119.75\r\n", sContent);
            Assert.Equal(sContent, File.ReadAllText(Path.Combine(m_Project.TopDir, "TagValsDump.txt")));

            // Type 2 (output tags) only, current values; TI102 is of type 1 and unset tags are left out.
            Assert.Equal("", m_DM.DumpTagValsFromTagPageOnControlPanel(Pw, "*", 2, false, true, out sContent));
            Assert.Equal("Culture=en-US\r\nFI101_SS;0.25\r\n", sContent);

            Assert.StartsWith(Res.InvalidPassword, m_DM.DumpTagValsFromTagPageOnControlPanel("wrong", "*", 0, false, true, out sContent));
            Assert.Equal("", sContent);
        }

        /// <summary>
        /// Names match regardless of case, and a bare TID such as 102 is accepted. Numbers parse in
        /// the culture named by the last argument, so 1,5 is 1.5 under de-DE, while text tag 104
        /// takes its value as given.
        /// </summary>
        [Fact]
        public void LoadTagValsFromArrayParsesInTheGivenCulture()
        {
            Assert.Equal("", m_DM.LoadTagValsFromArray(Pw, new[] { "fi101", "102", "AI104" }, new[] { "1,5", "1234,5", "GRADE-B" }, "de-DE"));
            Assert.Equal(1.5f, m_DM.GetTagValue("101"));
            Assert.Equal(1234.5f, m_DM.GetTagValue("102"));
            Assert.Equal("GRADE-B", m_DM.GetTagCharVal("104"));
            Assert.True(new[] { "101", "102", "104" }.All(s => m_DM.GetTagValQual(s) == 0));

            // An unknown name and a value that does not parse are reported; the other entries load.
            string sMsg = m_DM.LoadTagValsFromArray(Pw, new[] { "NOPE", "101", "103" }, new[] { "1", "abc", "4,25" }, "de-DE");
            Assert.Contains(string.Format(Res.DoesNotContainTagName, "CVTB", "NOPE"), sMsg);
            Assert.Contains("101;abc", sMsg);
            Assert.Equal(1.5f, m_DM.GetTagValue("101"));
            Assert.Equal(4.25f, m_DM.GetTagValue("103"));

            Assert.StartsWith(Res.InvalidPassword, m_DM.LoadTagValsFromArray("wrong", new[] { "101" }, new[] { "9" }, "de-DE"));
            Assert.Equal(1.5f, m_DM.GetTagValue("101"));
        }

        /// <summary>
        /// The export text is a Culture line and one Name;Value;quality-letter line for every CVTB
        /// tag, set or not: unset TI102 appears with 0 and I.
        /// </summary>
        [Fact]
        public void ProjectExportListsEveryTagWithValueAndQuality()
        {
            Set("101", 2.5f);
            string sContent;
            Assert.Equal("", m_DM.GetTagNameValQualForProjectExport(Pw, out sContent));
            string[] arrLine = sContent.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Culture=en-US", arrLine[0]);
            Assert.Equal(AppContentBase.m_lstTagCVTBTID.Count + 1, arrLine.Length);
            Assert.Contains("FI101;2.5;G", arrLine);
            Assert.Contains("TI102;0;I", arrLine);
            Assert.StartsWith(Res.InvalidPassword, m_DM.GetTagNameValQualForProjectExport("wrong", out sContent));
        }

        /// <summary>
        /// Each output is one semicolon-joined string in m_lstTagCVTBTID order, so tag 101's fields
        /// sit at the same index in each. While m_ResolvingSSD is true the call still returns
        /// empty, but it sets bLocked and leaves the lists empty.
        /// </summary>
        [Fact]
        public void GetAllRTInfoListsTheCVTBUnlessBusy()
        {
            Set("101", 2.5f);
            TagCVTB xTag = AppContentBase.m_dicTIDTagCVTB["101"];
            xTag.Average = 2.25f;
            xTag.AvgQual = 1;
            xTag.SSDev = 0.5f;
            xTag.SsdIndicator = 0.125f;
            xTag.SSDQual = "B";
            string sTIDs, sVals, sQuals, sAvgs, sAvgQuals, sDevs, sInds, sSSQuals, sChars;
            bool bLocked;
            Assert.Equal("", m_DM.GetAllRTInfo(out sTIDs, out sVals, out sQuals, out sAvgs, out sAvgQuals, out sDevs, out sInds, out sSSQuals, out sChars, out bLocked));
            Assert.False(bLocked);
            Assert.Equal(string.Join(";", AppContentBase.m_lstTagCVTBTID), sTIDs);
            int i = AppContentBase.m_lstTagCVTBTID.IndexOf("101");
            Assert.Equal(new[] { "2.5", "0", "2.25", "1", "0.5", "0.125", "B" },
                         new[] { sVals, sQuals, sAvgs, sAvgQuals, sDevs, sInds, sSSQuals }.Select(s => s.Split(';')[i]).ToArray());
            Assert.Equal(AppContentBase.m_lstTagCVTBTID.Count, sChars.Split(';').Length);

            DataSvrDLLAppContent.m_ResolvingSSD = true;
            Assert.Equal("", m_DM.GetAllRTInfo(out sTIDs, out sVals, out sQuals, out sAvgs, out sAvgQuals, out sDevs, out sInds, out sSSQuals, out sChars, out bLocked));
            Assert.True(bLocked);
            Assert.Equal("", sTIDs);
        }

        /// <summary>
        /// The argument is a semicolon-joined TID list. When all are in the CVTB the result is
        /// empty; otherwise the message names the missing TID.
        /// </summary>
        [Fact]
        public void SynEngTagsReportsTheTIDsTheCVTBLacks()
        {
            Assert.Equal("", m_DM.SynEngTags("101;102;504"));
            string sMsg = m_DM.SynEngTags("101;99999;102");
            Assert.StartsWith(string.Format(Res.DoesNotContainTagName, "CVTB", "99999"), sMsg);
        }

        /// <summary>
        /// The model type, cases and names pushed in come back unchanged. The values of model
        /// signal tags 504, 505 and 414 land at their AOLConstants indexes in the caller's 64-slot
        /// array, and queued messages come back as lines.
        /// </summary>
        [Fact]
        public void PulledInfoHasThePushedModelInfoSignalsAndMessages()
        {
            Assert.Equal("", m_DM.PushEOModelInfoToDataServer(2, 1, 3, "HEO-A", "HEO-B"));
            Set("504", 1f);
            Set("505", 240115f);
            Set("414", 7f);
            MessageUtils.EnqueueMessage("message for the UI", true);
            bool[] arrFlag = new bool[1];
            float[] arrSig = new float[64];
            string sSeconds, sHEO1, sHEO2;
            string[] arrLine;
            short iModelType, iCase1, iCase2;

            Assert.Equal("", m_DM.PullInfoFromDataServer(ref arrFlag, ref arrSig, out sSeconds, out arrLine, out iModelType, out iCase1, out iCase2, out sHEO1, out sHEO2));
            Assert.Equal(new object[] { (short)2, (short)1, (short)3, "HEO-A", "HEO-B" }, new object[] { iModelType, iCase1, iCase2, sHEO1, sHEO2 });
            Assert.False(arrFlag[0]);
            Assert.Equal(1f, arrSig[AOLConstants.Index_DS_Data_SigRmpOnOff]);
            Assert.Equal(240115f, arrSig[AOLConstants.Index_DS_Data_SigOptDate]);
            Assert.Equal(7f, arrSig[AOLConstants.Index_DS_Data_SigApoStatus]);
            Assert.Contains(arrLine, s => s.Contains("message for the UI"));
            Assert.NotEqual("", sSeconds);

            // Not loaded: reported as resolving, with the model info but no signal values.
            m_DM.UnloadSSD();
            // The flag and array are reset so the second pull's own effects can be seen.
            arrFlag[0] = false;
            arrSig = new float[64];
            Assert.Equal("", m_DM.PullInfoFromDataServer(ref arrFlag, ref arrSig, out sSeconds, out arrLine, out iModelType, out iCase1, out iCase2, out sHEO1, out sHEO2));
            Assert.True(arrFlag[0]);
            Assert.Equal((short)2, iModelType);
            Assert.Equal(0f, arrSig[AOLConstants.Index_DS_Data_SigRmpOnOff]);
        }

        /// <summary>
        /// GetRmpSwitch reads tag 504: 0 gives OpenLoop and 1 gives ClosedLoop. GetTimeStamp joins
        /// a six-digit yymmdd date tag with a six-digit hhmmss time tag: index 2 uses 505 and 506,
        /// index 1 uses 509 and 510, and index 4 gives an empty string.
        /// </summary>
        [Fact]
        public void RmpSwitchAndTimeStampsComeFromTheWatchedModelSignals()
        {
            Set("504", 0f);
            Assert.Equal(Res.OpenLoop, m_DM.GetRmpSwitch());
            Set("504", 1f);
            Assert.Equal(Res.ClosedLoop, m_DM.GetRmpSwitch());

            Set("505", 240115f);
            Set("506", 134501f);
            Set("509", 231231f);
            Set("510", 235959f);
            Assert.Equal("2024-01-15 13:45:01", m_DM.GetTimeStamp(2));
            Assert.Equal("2023-12-31 23:59:59", m_DM.GetTimeStamp(1));
            Assert.Equal("", m_DM.GetTimeStamp(4));
        }
    }
}
