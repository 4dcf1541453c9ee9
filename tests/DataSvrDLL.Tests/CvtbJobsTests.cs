/*
 * Tests the DMaster calls that read and write tag data held in memory, using the tags the class
 * comment lists. xUnit builds a new instance for each test, so the constructor opens a fresh
 * project and loads its configuration every time. Dispose sets the static flags some tests change
 * back to 0 or false before disposing the project, so later tests start from the same state. Tag
 * reads the CVTB entry directly, letting tests arrange state without going through DMaster.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AOLUtils;
using WelveNex;
using Xunit;
using Res = AOLLocalization.Properties.Resources;

namespace DataSvrDLL.Tests
{
    // The client jobs that work on the in-memory current value table (CVTB) alone, on the sample
    // project's tags: 101 FI101 numeric DCS tag, 103 PI103 DCS tag with clamp limits, 104 AI104 text
    // DCS tag, 105 FX105 formula tag, 201 FI101_SS result tag.
    public class CvtbJobsTests : IDisposable
    {
        /// <summary>
        /// Created per test by the constructor; m_DM is the DMaster that Open returns for this
        /// project.
        /// </summary>
        private readonly TestProject m_P;
        private readonly DMaster m_DM;

        public CvtbJobsTests()
        {
            m_P = new TestProject();
            m_DM = m_P.Open();
            Assert.Equal("", TestProject.LoadConfig());
        }

        /// <summary>
        /// These statics outlive the instance, so without the reset a later test would see the
        /// steady, ramp or resolving flag still on, or suspect values still counted as good.
        /// </summary>
        public void Dispose()
        {
            AppContentBase.m_SteadyState = 0;
            AppContentBase.m_RampSS = 0;
            DataSvrDLLAppContent.m_ResolvingSSD = false;
            ClientAppContent.m_TreatSuspectedAsGood = 0;
            m_P.Dispose();
        }

        private static TagCVTB Tag(string sTID)
        {
            return AppContentBase.m_dicTIDTagCVTB[sTID];
        }

        /// <summary>
        /// An unset tag reads as not set, with quality 6 for both value and SSD. SetTagSSDQual
        /// stores the number as a letter, 3 as C, and the getter turns it back; the code 42 reads
        /// back as 1.
        /// </summary>
        [Fact]
        public void TagValueCharValueAndQualitiesAreSetAndRead()
        {
            Assert.False(m_DM.IsTagValueSet("101"));
            Assert.Equal((short)6, m_DM.GetTagValQual("101"));
            Assert.Equal((short)6, m_DM.GetTagSSDQual("101"));

            m_DM.SetTagValue("101", 12.5f);
            m_DM.SetTagCharVal("104", "open");
            m_DM.SetTagValQual("101", 0);
            m_DM.SetTagSSDQual("101", 3);
            Assert.Equal(12.5f, m_DM.GetTagValue("101"));
            Assert.Equal("open", m_DM.GetTagCharVal("104"));
            Assert.Equal((short)0, m_DM.GetTagValQual("101"));
            Assert.True(m_DM.IsTagValueSet("101"));
            Assert.Equal("C", Tag("101").SSDQual);
            Assert.Equal((short)3, m_DM.GetTagSSDQual("101"));
            m_DM.SetTagSSDQual("101", 42);
            Assert.Equal((short)1, m_DM.GetTagSSDQual("101"));

            // An unknown TID changes nothing and reads as the defaults.
            int iCount = AppContentBase.m_dicTIDTagCVTB.Count;
            m_DM.SetTagValue("99", 1f);
            m_DM.SetTagCharVal("99", "x");
            m_DM.SetTagValQual("99", 1);
            m_DM.SetTagSSDQual("99", 1);
            Assert.Equal(iCount, AppContentBase.m_dicTIDTagCVTB.Count);
            // Reads of an unknown TID give 0, empty text and 9999 rather than throwing.
            Assert.Equal(0f, m_DM.GetTagValue("99"));
            Assert.Equal("", m_DM.GetTagCharVal("99"));
            Assert.Equal((short)9999, m_DM.GetTagValQual("99"));
            Assert.Equal((short)9999, m_DM.GetTagSSDQual("99"));
        }

        /// <summary>
        /// GetTagInfo fills the TagInfo passed by ref from the CVTB entry with TID 101.
        /// RequireCfgInfo is set so that configuration fields such as description, device, data
        /// source and upper limit come back too.
        /// </summary>
        [Fact]
        public void GetTagInfoAndSetTagInfo()
        {
            Tag("101").Value = 7f;
            Tag("101").ValQual = 2;
            ITagInfo xInfo = new TagInfo { TID = 101, RequireCfgInfo = true };
            m_DM.GetTagInfo(ref xInfo);
            Assert.Equal(7f, xInfo.FValue);
            Assert.Equal((short)2, xInfo.Qual);
            Assert.Equal("I", xInfo.SsdQual);
            Assert.Equal(5, xInfo.AveragePeriod);
            Assert.Equal("Feed flow", xInfo.Description);
            Assert.Equal("DCS1", xInfo.CIMIODevice);
            Assert.Equal("HIST1", xInfo.DataSource);
            Assert.Equal(500d, xInfo.UpperLimit);

            // SetTagInfo takes the value as text in CharVal. For numeric tag 101 the text is
            // parsed into Value, and the passed object's ValueDataType is set to 2 on return.
            TagInfo xSet = new TagInfo { TID = 101, CharVal = "3.25", Qual = 0 };
            m_DM.SetTagInfo(ref xSet);
            Assert.Equal(3.25f, Tag("101").Value);
            Assert.Equal((short)0, Tag("101").ValQual);
            Assert.Equal((short)2, xSet.ValueDataType);

            // A numeric tag given text that is not a number keeps its value and quality.
            xSet = new TagInfo { TID = 101, CharVal = "abc", Qual = 1 };
            m_DM.SetTagInfo(ref xSet);
            Assert.Equal(3.25f, Tag("101").Value);
            Assert.Equal((short)0, Tag("101").ValQual);

            // For text tag 104, CharVal is stored as given and marks the tag as set.
            xSet = new TagInfo { TID = 104, CharVal = "closed", Qual = 0 };
            m_DM.SetTagInfo(ref xSet);
            Assert.Equal("closed", Tag("104").CharVal);
            Assert.True(Tag("104").IsValueSet);
        }

        /// <summary>
        /// Results come in parallel arrays in the order of the requested TIDs, with the count as
        /// the first argument. Setting CharVal directly on 104 does not mark it set, unlike
        /// SetTagInfo, so it reports value 0 and quality 6. Tag 105 counts as set after its Value
        /// was assigned.
        /// </summary>
        [Fact]
        public void GetRunTimeInfo()
        {
            Tag("105").Value = 4.5f;
            Tag("105").ValQual = 0;
            Tag("104").CharVal = "on";
            double[] arrValue;
            string[] arrCharVal;
            short[] arrQual;
            bool[] arrIsSet;
            string sMisc;
            Assert.Equal("", m_DM.GetRunTimeInfo(2, new[] { "105", "104" }, out arrValue, out arrCharVal, out arrQual, out arrIsSet, out sMisc));
            Assert.Equal(new double[] { 4.5, 0 }, arrValue);
            Assert.Equal("on", arrCharVal[1]);
            Assert.Equal(new short[] { 0, 6 }, arrQual);
            Assert.Equal(new[] { true, false }, arrIsSet);

            // One unknown TID makes the whole call return a message.
            Assert.NotEqual("", m_DM.GetRunTimeInfo(1, new[] { "99" }, out arrValue, out arrCharVal, out arrQual, out arrIsSet, out sMisc));
        }

        /// <summary>
        /// The caller allocates each array with one slot per TID and passes it by ref. The SSD
        /// letter B comes back as quality 1 and unset tag 104 as 6, and sMisc lists each tag's set
        /// flag as True or False joined by semicolons.
        /// </summary>
        [Fact]
        public void GetAllRTInfoForEng()
        {
            TagCVTB xTag = Tag("101");
            xTag.Value = 2f;
            xTag.ValQual = 0;
            xTag.Average = 1.5f;
            xTag.AvgQual = 0;
            xTag.SSDev = 0.25f;
            xTag.SsdIndicator = 0.5f;
            xTag.SSDQual = "B";
            float[] arrValue = new float[2], arrAvg = new float[2], arrDev = new float[2], arrInd = new float[2];
            short[] arrQual = new short[2], arrAvgQual = new short[2], arrSSQual = new short[2];
            string[] arrCharVal = new string[2];
            string sMisc;
            Assert.Equal("", m_DM.GetAllRTInfoForEng(new[] { "101", "104" }, ref arrValue, ref arrQual, ref arrAvg, ref arrAvgQual, true,
                ref arrDev, ref arrInd, ref arrSSQual, ref arrCharVal, out sMisc));
            Assert.Equal(new float[] { 2f, 0f }, arrValue);
            Assert.Equal(new short[] { 0, 6 }, arrQual);
            Assert.Equal(1.5f, arrAvg[0]);
            Assert.Equal(new float[] { 0.25f, 0f }, arrDev);
            Assert.Equal(0.5f, arrInd[0]);
            Assert.Equal(new short[] { 1, 6 }, arrSSQual);
            Assert.Equal("True;False", sMisc);
        }

        /// <summary>
        /// Tags are looked up by name. An unknown name does not fail the call, which leaves iErr at
        /// DLL_OK, but it gets its own code in arrErr and its slots stay zero, as arrUF and arrLF
        /// show: 0 for NOSUCHTAG, 1 for PI103.
        /// </summary>
        [Fact]
        public void GetTagAttributes2()
        {
            Tag("103").Value = 9f;
            Tag("103").ValQual = 0;
            short[] arrQual = new short[2], arrType = new short[2], arrMeth = new short[2], arrSpan = new short[2], arrAvgP = new short[2], arrSSType = new short[2];
            short[] arrUF = new short[2], arrLF = new short[2], arrFrz = new short[2], arrErr = new short[2];
            double[] arrTrend = new double[2], arrTol = new double[2], arrHF = new double[2], arrLF2 = new double[2], arrUL = new double[2], arrLL = new double[2];
            float[] arrValue = new float[2];
            string[] arrCVal = new string[2];
            // Starting at -1 proves that the call wrote iErr.
            short iErr = -1;
            Assert.Equal("", m_DM.GetTagAttributes2(2, new[] { "NOSUCHTAG", "PI103" }, ref arrQual, ref arrType, ref arrValue, ref arrCVal, ref arrMeth,
                ref arrSpan, ref arrAvgP, ref arrSSType, ref arrTrend, ref arrTol, ref arrHF, ref arrLF2, ref arrUL, ref arrLL, ref arrUF, ref arrLF,
                ref arrFrz, ref arrErr, ref iErr));
            Assert.Equal((short)ErrorCode.DLL_OK, iErr);
            Assert.Equal((short)ErrorCode.TagNotInPersistentBase_B, arrErr[0]);
            Assert.Equal((short)ErrorCode.TagInPersistentBase_G, arrErr[1]);
            Assert.Equal(9f, arrValue[1]);
            Assert.Equal((short)0, arrQual[1]);
            Assert.Equal((short)2, arrType[1]);
            Assert.Equal((short)10, arrSpan[1]);
            Assert.Equal((short)5, arrAvgP[1]);
            Assert.Equal(0.5, arrTol[1]);
            Assert.Equal(0.1, arrHF[1]);
            Assert.Equal(10d, arrUL[1]);
            Assert.Equal(new short[] { 0, 1 }, arrUF);
            Assert.Equal(new short[] { 0, 1 }, arrLF);
        }

        /// <summary>
        /// Each tuple holds a TID, a test value and a text; the unknown TID 99 must not make the
        /// call fail. The same list is applied twice, before and after m_TreatSuspectedAsGood is
        /// turned on.
        /// </summary>
        [Fact]
        public void InitializeTagValueByTestValueFillsOnlyTagsWithoutAGoodValue()
        {
            Tag("101").Value = 5f;
            Tag("101").ValQual = 0;
            Tag("103").ValQual = 3;
            Tag("103").Value = 10f;
            Tag("105").ValQual = 2;
            Tag("105").Value = 8f;
            var lst = new List<Tuple<string, float, string>>
            {
                Tuple.Create("101", 50f, "a"), Tuple.Create("103", 60f, "b"), Tuple.Create("105", 70f, "c"), Tuple.Create("99", 1f, "z")
            };
            Assert.Equal("", m_DM.InitializeTagValueByTestValue(lst));
            // Good and clamped values stay; a suspect value takes the test value and good quality.
            Assert.Equal(5f, Tag("101").Value);
            Assert.Equal(10f, Tag("103").Value);
            Assert.Equal((short)3, Tag("103").ValQual);
            Assert.Equal(70f, Tag("105").Value);
            Assert.Equal("c", Tag("105").CharVal);
            Assert.Equal((short)0, Tag("105").ValQual);

            // With TreatSuspectedAsGood on, a suspect value counts as good; an initial one does not.
            ClientAppContent.m_TreatSuspectedAsGood = 1;
            Tag("105").ValQual = 2;
            Tag("103").ValQual = 6;
            m_DM.InitializeTagValueByTestValue(lst);
            Assert.Equal((short)2, Tag("105").ValQual);
            Assert.Equal(60f, Tag("103").Value);
            Assert.Equal((short)0, Tag("103").ValQual);
        }

        /// <summary>
        /// Before any SSD or quality change both lists come back empty, and the ref string is set
        /// even when passed in as null. Then 101, 103, 104 and result tag 201 get SSD letter B and
        /// quality 3, and 102 gets letter G. Matching names come back joined by semicolons.
        /// </summary>
        [Fact]
        public void GetAllNonSteadyAndClampedDCSTags()
        {
            string sTags = null;
            Assert.Equal("", m_DM.GetAllNonSteadyDCSTags(ref sTags));
            Assert.Equal("", sTags);
            Assert.Equal("", m_DM.GetAllClampedDCSTags(ref sTags));
            Assert.Equal("", sTags);

            // Only DCS tags count, and for steadiness only those with a steady-state time span.
            foreach (string sTID in new[] { "101", "103", "104", "201" })
            {
                Tag(sTID).SSDQual = "B";
                Tag(sTID).ValQual = 3;
            }
            Tag("102").SSDQual = "G";
            m_DM.GetAllNonSteadyDCSTags(ref sTags);
            Assert.Equal("FI101;PI103", sTags);
            m_DM.GetAllClampedDCSTags(ref sTags);
            Assert.Equal("FI101;PI103;AI104", sTags);
        }

        /// <summary>
        /// The subfolder and file name are taken relative to the project top folder. Anything that
        /// resolves outside it returns false with sContent empty, whether the climb is in the name
        /// or passes through the subfolder. secret.txt sits one level above the top folder, where
        /// both .. paths lead. A missing file also returns false.
        /// </summary>
        [Fact]
        public void GetSSDFileContentReadsOnlyInsideTheProjectFolder()
        {
            string sTop = AppContentBase.ProjectTopDir;
            Assert.Equal(m_P.TopDir, sTop);
            Directory.CreateDirectory(Path.Combine(sTop, "Sub"));
            File.WriteAllText(Path.Combine(sTop, "SsdStatus.txt"), "status");
            File.WriteAllText(Path.Combine(sTop, "Sub", "a.txt"), "in sub");
            File.WriteAllText(Path.Combine(m_P.ProjectsDir, "secret.txt"), "outside");
            string sContent;
            Assert.True(m_DM.GetSSDFileContent("", "SsdStatus.txt", out sContent));
            Assert.Equal("status", sContent);
            Assert.True(m_DM.GetSSDFileContent("Sub", "a.txt", out sContent));
            Assert.Equal("in sub", sContent);
            Assert.False(m_DM.GetSSDFileContent("", Path.Combine("..", "secret.txt"), out sContent));
            Assert.False(m_DM.GetSSDFileContent("Sub", Path.Combine("..", "..", "secret.txt"), out sContent));
            Assert.Equal("", sContent);
            Assert.False(m_DM.GetSSDFileContent("", "missing.txt", out sContent));
        }

        /// <summary>
        /// The result is two localized words joined by a semicolon. The first becomes Steady when
        /// m_SteadyState is 1, but ResolvingSSD takes its place while m_ResolvingSSD is true; the
        /// second becomes Steady once m_RampSS is 1.
        /// </summary>
        [Fact]
        public void GetOverSSDStatus()
        {
            Assert.Equal(Res.NotSteady + ";" + Res.NotSteady, m_DM.GetOverSSDStatus());
            AppContentBase.m_SteadyState = 1;
            Assert.Equal(Res.Steady + ";" + Res.NotSteady, m_DM.GetOverSSDStatus());
            AppContentBase.m_RampSS = 1;
            DataSvrDLLAppContent.m_ResolvingSSD = true;
            Assert.Equal(Res.ResolvingSSD + ";" + Res.Steady, m_DM.GetOverSSDStatus());
        }
    }
}
