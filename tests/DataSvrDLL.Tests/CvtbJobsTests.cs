using System;
using System.Collections.Generic;
using System.IO;
using AOLUtils;
using WelveNex;
using Xunit;
using Res = AOLLocalization.Properties.Resources;

namespace DataSvrDLL.Tests
{
    // The client jobs that work on the in-memory current value table (CVTB) alone.
    public class CvtbJobsTests : IDisposable
    {
        private readonly string m_Dir;
        private readonly DMaster m_DM;

        public CvtbJobsTests()
        {
            m_Dir = Path.Combine(Path.GetTempPath(), "CvtbJobs_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(m_Dir, "P1"));
            m_DM = new DMaster();
            m_DM.ProjectPath = m_Dir;
            m_DM.ProjectName = "P1";
            DataSvrDLLAppContent.ClearTagCols();
            // TID 1 numeric DCS tag, 2 text tag, 3 numeric tag read from a data source.
            AddTag(1, "FI101", 2, true);
            AddTag(2, "TXT1", 4, true);
            AddTag(3, "TI300", 2, false);
        }

        public void Dispose()
        {
            DataSvrDLLAppContent.ClearTagCols();
            AppContentBase.m_SteadyState = 0;
            AppContentBase.m_RampSS = 0;
            DataSvrDLLAppContent.m_ResolvingSSD = false;
            ClientAppContent.m_TreatSuspectedAsGood = 0;
            Directory.Delete(m_Dir, true);
        }

        private static TagCVTB AddTag(int iTID, string sName, short iType, bool bDCS)
        {
            TagCVTB xTag = new TagCVTB { TID = iTID, Name = sName, ValueDataType = iType, TreatedAsDCSTag = bDCS, SSTimeSpan = 30, AveragePeriod = 15,
                SSMethod = 1, SSType = 2, SSTolDouble = 0.5, UpperLimit = 100, LowerLimit = -5, UpperLimitClampFlag = 1 };
            string sTID = iTID.ToString();
            AppContentBase.m_dicTIDTagCVTB[sTID] = xTag;
            AppContentBase.m_lstTagCVTBTID.Add(sTID);
            AppContentBase.m_dicTagNameUTID[sName.ToUpper()] = sTID;
            AppContentBase.m_dicTIDTagInSsd[sTID] = new TagInSsd { TID = iTID, Name = sName, Description = sName + " desc", CIMIODevice = bDCS ? "DCS1" : "",
                DataSource = "HIS1", UpperLimit = 100, ULimitClampFlag = 1 };
            AppContentBase.m_lstTIDOfTagInSsd.Add(sTID);
            return xTag;
        }

        private static TagCVTB Tag(string sTID)
        {
            return AppContentBase.m_dicTIDTagCVTB[sTID];
        }

        [Fact]
        public void TagValueCharValueAndQualitiesAreSetAndRead()
        {
            Assert.False(m_DM.IsTagValueSet("1"));
            Assert.Equal((short)6, m_DM.GetTagValQual("1"));
            Assert.Equal((short)6, m_DM.GetTagSSDQual("1"));

            m_DM.SetTagValue("1", 12.5f);
            m_DM.SetTagCharVal("2", "open");
            m_DM.SetTagValQual("1", 0);
            m_DM.SetTagSSDQual("1", 3);
            Assert.Equal(12.5f, m_DM.GetTagValue("1"));
            Assert.Equal("open", m_DM.GetTagCharVal("2"));
            Assert.Equal((short)0, m_DM.GetTagValQual("1"));
            Assert.True(m_DM.IsTagValueSet("1"));
            Assert.Equal("C", Tag("1").SSDQual);
            Assert.Equal((short)3, m_DM.GetTagSSDQual("1"));
            m_DM.SetTagSSDQual("1", 42);
            Assert.Equal((short)1, m_DM.GetTagSSDQual("1"));

            // An unknown TID changes nothing and reads as the defaults.
            m_DM.SetTagValue("99", 1f);
            m_DM.SetTagCharVal("99", "x");
            m_DM.SetTagValQual("99", 1);
            m_DM.SetTagSSDQual("99", 1);
            Assert.Equal(3, AppContentBase.m_dicTIDTagCVTB.Count);
            Assert.Equal(0f, m_DM.GetTagValue("99"));
            Assert.Equal("", m_DM.GetTagCharVal("99"));
            Assert.Equal((short)9999, m_DM.GetTagValQual("99"));
            Assert.Equal((short)9999, m_DM.GetTagSSDQual("99"));
        }

        [Fact]
        public void GetTagInfoAndSetTagInfo()
        {
            Tag("1").Value = 7f;
            Tag("1").ValQual = 2;
            ITagInfo xInfo = new TagInfo { TID = 1, RequireCfgInfo = true };
            m_DM.GetTagInfo(ref xInfo);
            Assert.Equal(7f, xInfo.FValue);
            Assert.Equal((short)2, xInfo.Qual);
            Assert.Equal("I", xInfo.SsdQual);
            Assert.Equal(15, xInfo.AveragePeriod);
            Assert.Equal("FI101 desc", xInfo.Description);
            Assert.Equal("DCS1", xInfo.CIMIODevice);
            Assert.Equal((short)1, xInfo.ULimitClampFlag);

            TagInfo xSet = new TagInfo { TID = 1, CharVal = "3.25", Qual = 0 };
            m_DM.SetTagInfo(ref xSet);
            Assert.Equal(3.25f, Tag("1").Value);
            Assert.Equal((short)0, Tag("1").ValQual);
            Assert.Equal((short)2, xSet.ValueDataType);

            // A numeric tag given text that is not a number keeps its value and quality.
            xSet = new TagInfo { TID = 1, CharVal = "abc", Qual = 1 };
            m_DM.SetTagInfo(ref xSet);
            Assert.Equal(3.25f, Tag("1").Value);
            Assert.Equal((short)0, Tag("1").ValQual);

            xSet = new TagInfo { TID = 2, CharVal = "closed", Qual = 0 };
            m_DM.SetTagInfo(ref xSet);
            Assert.Equal("closed", Tag("2").CharVal);
            Assert.True(Tag("2").IsValueSet);
        }

        [Fact]
        public void GetRunTimeInfo()
        {
            Tag("3").Value = 4.5f;
            Tag("3").ValQual = 0;
            Tag("2").CharVal = "on";
            double[] arrValue;
            string[] arrCharVal;
            short[] arrQual;
            bool[] arrIsSet;
            string sMisc;
            Assert.Equal("", m_DM.GetRunTimeInfo(2, new[] { "3", "2" }, out arrValue, out arrCharVal, out arrQual, out arrIsSet, out sMisc));
            Assert.Equal(new double[] { 4.5, 0 }, arrValue);
            Assert.Equal("on", arrCharVal[1]);
            Assert.Equal(new short[] { 0, 6 }, arrQual);
            Assert.Equal(new[] { true, false }, arrIsSet);

            Assert.NotEqual("", m_DM.GetRunTimeInfo(1, new[] { "99" }, out arrValue, out arrCharVal, out arrQual, out arrIsSet, out sMisc));
        }

        [Fact]
        public void GetAllRTInfoForEng()
        {
            TagCVTB xTag = Tag("1");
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
            Assert.Equal("", m_DM.GetAllRTInfoForEng(new[] { "1", "2" }, ref arrValue, ref arrQual, ref arrAvg, ref arrAvgQual, true,
                ref arrDev, ref arrInd, ref arrSSQual, ref arrCharVal, out sMisc));
            Assert.Equal(new float[] { 2f, 0f }, arrValue);
            Assert.Equal(new short[] { 0, 6 }, arrQual);
            Assert.Equal(1.5f, arrAvg[0]);
            Assert.Equal(new float[] { 0.25f, 0f }, arrDev);
            Assert.Equal(0.5f, arrInd[0]);
            Assert.Equal(new short[] { 1, 6 }, arrSSQual);
            Assert.Equal("True;False", sMisc);
        }

        [Fact]
        public void GetTagAttributes2()
        {
            Tag("1").Value = 9f;
            Tag("1").ValQual = 0;
            short[] arrQual = new short[2], arrType = new short[2], arrMeth = new short[2], arrSpan = new short[2], arrAvgP = new short[2], arrSSType = new short[2];
            short[] arrUF = new short[2], arrLF = new short[2], arrFrz = new short[2], arrErr = new short[2];
            double[] arrTrend = new double[2], arrTol = new double[2], arrHF = new double[2], arrLF2 = new double[2], arrUL = new double[2], arrLL = new double[2];
            float[] arrValue = new float[2];
            string[] arrCVal = new string[2];
            short iErr = -1;
            Assert.Equal("", m_DM.GetTagAttributes2(2, new[] { "NOSUCHTAG", "FI101" }, ref arrQual, ref arrType, ref arrValue, ref arrCVal, ref arrMeth,
                ref arrSpan, ref arrAvgP, ref arrSSType, ref arrTrend, ref arrTol, ref arrHF, ref arrLF2, ref arrUL, ref arrLL, ref arrUF, ref arrLF,
                ref arrFrz, ref arrErr, ref iErr));
            Assert.Equal((short)ErrorCode.DLL_OK, iErr);
            Assert.Equal((short)ErrorCode.TagNotInPersistentBase_B, arrErr[0]);
            Assert.Equal((short)ErrorCode.TagInPersistentBase_G, arrErr[1]);
            Assert.Equal(9f, arrValue[1]);
            Assert.Equal((short)2, arrType[1]);
            Assert.Equal((short)30, arrSpan[1]);
            Assert.Equal((short)2, arrSSType[1]);
            Assert.Equal(0.5, arrTol[1]);
            Assert.Equal(-5, arrLL[1]);
            Assert.Equal((short)1, arrUF[1]);
        }

        [Fact]
        public void InitializeTagValueByTestValueFillsOnlyTagsWithoutAGoodValue()
        {
            Tag("1").Value = 5f;
            Tag("1").ValQual = 0;
            Tag("2").ValQual = 3;
            Tag("2").Value = 100f;
            Tag("3").ValQual = 2;
            Tag("3").Value = 8f;
            var lst = new List<Tuple<string, float, string>>
            {
                Tuple.Create("1", 50f, "a"), Tuple.Create("2", 60f, "b"), Tuple.Create("3", 70f, "c"), Tuple.Create("99", 1f, "z")
            };
            Assert.Equal("", m_DM.InitializeTagValueByTestValue(lst));
            // Good and clamped values stay; a suspect value takes the test value and good quality.
            Assert.Equal(5f, Tag("1").Value);
            Assert.Equal(100f, Tag("2").Value);
            Assert.Equal((short)3, Tag("2").ValQual);
            Assert.Equal(70f, Tag("3").Value);
            Assert.Equal("c", Tag("3").CharVal);
            Assert.Equal((short)0, Tag("3").ValQual);

            // With TreatSuspectedAsGood on, a suspect value counts as good; an initial one does not.
            ClientAppContent.m_TreatSuspectedAsGood = 1;
            Tag("3").ValQual = 2;
            Tag("2").ValQual = 6;
            m_DM.InitializeTagValueByTestValue(lst);
            Assert.Equal((short)2, Tag("3").ValQual);
            Assert.Equal(60f, Tag("2").Value);
            Assert.Equal((short)0, Tag("2").ValQual);
        }

        [Fact]
        public void GetAllNonSteadyAndClampedDCSTags()
        {
            string sTags = null;
            Assert.Equal("", m_DM.GetAllNonSteadyDCSTags(ref sTags));
            Assert.Equal("", sTags);
            Assert.Equal("", m_DM.GetAllClampedDCSTags(ref sTags));
            Assert.Equal("", sTags);

            Tag("1").SSDQual = "B";
            Tag("2").SSDQual = "B";
            Tag("3").SSDQual = "B";
            AddTag(4, "FI400", 2, true).SSDQual = "B";
            Tag("4").SSTimeSpan = 0;
            Tag("2").ValQual = 3;
            Tag("3").ValQual = 3;
            m_DM.GetAllNonSteadyDCSTags(ref sTags);
            Assert.Equal("FI101;TXT1", sTags);
            m_DM.GetAllClampedDCSTags(ref sTags);
            Assert.Equal("TXT1", sTags);
        }

        [Fact]
        public void GetSSDFileContentReadsOnlyInsideTheProjectFolder()
        {
            string sTop = AppContentBase.ProjectTopDir;
            Assert.Equal(Path.Combine(m_Dir, "P1"), sTop);
            Directory.CreateDirectory(Path.Combine(sTop, "Sub"));
            File.WriteAllText(Path.Combine(sTop, "SsdStatus.txt"), "status");
            File.WriteAllText(Path.Combine(sTop, "Sub", "a.txt"), "in sub");
            File.WriteAllText(Path.Combine(m_Dir, "secret.txt"), "outside");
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
