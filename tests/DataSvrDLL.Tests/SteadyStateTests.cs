/*
 * Tests the steady-state library at two levels. The rule tests set its static AppContentBase state
 * by hand (ResetRules, NewTag), push values into each tag's trend ring with Collect, and call
 * CalcSSDev, CalcAvg and CalcSectionSS directly. The cycle tests build a TestProject with Load,
 * feed tab-separated plant files, start the SSD thread through DMaster, then poll files and static
 * fields with WaitFor until the expected result appears. Every reader and writer of the plant
 * files takes Lstio.monitorSyncObject, the lock the cycle thread also uses. Dispose stops and
 * unloads the cycle before deleting the project folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AOLUtils;
using BelneLia.AO.DUtils;
using WelveNex;
using Xunit;
using Res = AOLLocalization.Properties.Resources;

namespace DataSvrDLL.Tests
{
    // The steady-state rules on hand-fed trend rings, then the SSD cycle jobs on the sample project.
    public class SteadyStateTests : IDisposable
    {
        // A collection every 1.2 s, an analysis every cycle, a one-minute window (50 slots) that
        // may miss 48 values, no history backfill and no flat-line rule.
        private const string FastSetup = "UPDATE Setup SET SSColFreq = 0.02, SSCalcFreq = 0.02, SSCycleTol = 100, SSResFreq = 100, " +
            "SSMaxBADVALues = 48, SSFlatLineCount = 0; UPDATE Tags SET ReadyToBackup = 0; " +
            "UPDATE Tags SET SSTimeSpan = 1 WHERE SSTimeSpan > 0; UPDATE Tags SET AveragePeriod = 1 WHERE ShouldHaveAverage = 1;";

        /// <summary>
        /// Null in the rule tests, which never call Load; Dispose and the helpers that use it
        /// depend on that.
        /// </summary>
        private TestProject m_Project;
        private DMaster m_DM;

        /// <summary>
        /// An agent whose EndExe does nothing; Load and the backfill test give one to each DMaster
        /// before LoadSSD.
        /// </summary>
        private class ExeAgent : IAOLExeAgent
        {
            public void EndExe()
            {
            }
        }

        /// <summary>
        /// Runs after each test. The cycle is stopped and unloaded first, so its thread no longer
        /// writes into the folder that m_Project.Dispose deletes.
        /// </summary>
        public void Dispose()
        {
            if (m_DM != null)
            {
                m_DM.StopSSD();
                m_DM.UnloadSSD();
            }
            if (m_Project != null)
            {
                m_Project.Dispose();
            }
        }

        /// <summary>
        /// The SQL and fnBeforeLoad (the historian feed of the backfill test) run before the
        /// DMaster exists, so LoadSSD sees the changed rows and the fed history.
        /// </summary>
        private void Load(string sSql, Action fnBeforeLoad = null)
        {
            m_Project = new TestProject();
            if (sSql != "")
            {
                m_Project.Sql(sSql);
            }
            if (fnBeforeLoad != null)
            {
                fnBeforeLoad();
            }
            // A static flag that would otherwise carry over from an earlier test in the same
            // process.
            DataSvrDLLAppContent.m_StatisticsInitialized = false;
            m_DM = m_Project.Open();
            m_DM.ExeAgent = new ExeAgent();
            // A load that works returns ""; any other text fails the test and shows up in its
            // message.
            Assert.Equal("", m_DM.LoadSSD());
        }

        // The cycle thread writes the same file: both sides hold the list I/O lock.
        private void Feed(string sSource, string sTag, string sValue, DateTime dtTime)
        {
            lock (Lstio.monitorSyncObject)
            {
                // One line per value: tag, invariant time to the second, value and quality 0,
                // separated by tabs.
                File.AppendAllText(m_Project.PlantFile(sSource), sTag + "\t" + dtTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) +
                    "\t" + sValue + "\t0" + Environment.NewLine);
            }
        }

        // The value and quality of each DCS1 line of the tag, oldest first.
        private string[] Written(string sTag)
        {
            lock (Lstio.monitorSyncObject)
            {
                // Field 0 is the tag, 2 the value and 3 the quality, so a line
                // "FI101_SS<tab>time<tab>0<tab>0" gives "0/0". The file also holds the sample's
                // own lines, so tests look only at Last() or Skip past a count taken beforehand.
                return File.ReadAllLines(m_Project.PlantFile("DCS1")).Select(s => s.Split('\t'))
                    .Where(a => a[0] == sTag).Select(a => a[2] + "/" + a[3]).ToArray();
            }
        }

        // A client's request: SigPut writes 1 to the signal's plant tag.
        private void SetSignal(string sSigName)
        {
            int iStatus;
            // Status 0 is the only result the tests accept.
            m_DM.SigPut(sSigName, 1, out iStatus);
            Assert.Equal(0, iStatus);
        }

        // What a wait that timed out leaves to read: the plant's DCS file and the SSD log.
        private static string PlantAndLog()
        {
            lock (Lstio.monitorSyncObject)
            {
                // Static, so it uses the library's path for DCS1 instead of m_Project. The log is
                // read only when it exists.
                return "\n" + File.ReadAllText(PlantFile.FilePathName("DCS1")) + "\n" +
                    (File.Exists(AppContentBase.m_fnSSDLog) ? File.ReadAllText(AppContentBase.m_fnSSDLog) : "");
            }
        }

        private static void WaitFor(Func<bool> fnDone)
        {
            // Polls every 50 ms for at most 40 s. A timeout fails the test with the plant file and
            // the log appended to the message.
            DateTime dtEnd = DateTime.Now.AddSeconds(40);
            while (!fnDone())
            {
                Assert.True(DateTime.Now < dtEnd, "timed out" + PlantAndLog());
                Thread.Sleep(50);
            }
        }

        private string InTop(string sFileName)
        {
            return Path.Combine(m_Project.TopDir, sFileName);
        }

        /// <summary>
        /// Opening with FileShare.ReadWrite | FileShare.Delete lets the read work while the cycle
        /// thread holds or replaces the file. An IOException, including a file that is not there
        /// yet, returns "", which the WaitFor predicates treat as not ready.
        /// </summary>
        private string ReadWhole(string sFileName)
        {
            try
            {
                using (StreamReader xReader = new StreamReader(new FileStream(InTop(sFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    return xReader.ReadToEnd();
                }
            }
            catch (IOException)
            {
                return "";
            }
        }

        // The rule tests: a ring of 100 one-minute slots and no project loaded.
        private static void ResetRules()
        {
            // Collection every minute, a ring of 100 slots, at most 2 bad values per window and no
            // bad tag allowed per section.
            AppContentBase.m_SSColFreq = 1;
            AppContentBase.m_NumDataPoints = 100;
            AppContentBase.m_SSMaxBadValues = 2;
            AppContentBase.m_SSMaxBadTags = 0;
            AppContentBase.m_SSFlatLineCount = 0;
            AppContentBase.m_NBadOpt = 0;
            AppContentBase.m_NBadRpt = 0;
            AppContentBase.m_HO_Prt = AppContentBase.m_HR_Prt = AppContentBase.m_RO_Prt = "OK";
            AppContentBase.m_RR_Prt = AppContentBase.m_SO_Prt = AppContentBase.m_SR_Prt = "OK";
            // Each list starts with one "time" entry; the Count assertions expect one more entry
            // per counted bad tag.
            AppContentBase.m_lstExplanationForSolutionSteadyState = new List<string> { "time" };
            AppContentBase.m_lstExplanationForRampSteadyState = new List<string> { "time" };
            AppContentBase.m_dicSectionIDSection.Clear();
            AppContentBase.m_dicTIDTagCVTB.Clear();
            AppContentBase.m_lstSSDTagTID.Clear();
            AppContentBase.m_lstAvgTagTID.Clear();
            // The ring index restarts here, so the first Collect cycle writes slot 0, as the
            // flat-line test's slot comment shows.
            AppContentBase.ReinitializeTrendIDAndCount();
            AppContentBase.ClearNonSsCols();
        }

        private static TagCVTB NewTag(int iTID, short iMethod, short iType = 0, int iSectionID = 0)
        {
            // A 10-minute window (10 slots at one per minute) and a tolerance of 0.5. In these
            // tests SSMethod 0 puts unsteady tags in the H and T lists and 1 puts them in the S
            // list. SSType 0 counts for both results, 2 for ramping only and 3 for neither. The
            // tag is registered under its TID as a string.
            TagCVTB xTag = new TagCVTB
            {
                TID = iTID, Name = "T" + iTID, SSTimeSpan = 10, SSMethod = iMethod, SSType = iType,
                HeavyFilter = 0.1, LightFilter = 0.7, SSTolDouble = 0.5, SSTrendTol = 1, MinTol = 0.01,
                SectionID = iSectionID, ValueDataType = (short)TagDataType.PDNumeric
            };
            AppContentBase.m_dicTIDTagCVTB[iTID.ToString()] = xTag;
            return xTag;
        }

        // One collection cycle per row: advance the ring and store each tag's value (NaN = bad).
        private static void Collect(TagCVTB[] arrTags, Func<int, int, float> fnValue, int iCycles)
        {
            for (int c = 0; c < iCycles; c++)
            {
                // The index moves before the values are stored and wraps modulo the ring size, so
                // with 100 slots index 99 is followed by 0. The count stops at the ring size.
                AppContentBase.m_CurrentTrendID = (AppContentBase.m_CurrentTrendID + 1) % AppContentBase.m_NumDataPoints;
                AppContentBase.m_CurrentTrendCount = Math.Min(AppContentBase.m_CurrentTrendCount + 1, AppContentBase.m_NumDataPoints);
                for (int t = 0; t < arrTags.Length; t++)
                {
                    float f = fnValue(t, c);
                    // NaN is stored as value 0 with quality 1. SetTrendQual then puts the tag's
                    // current value and quality into the current slot.
                    arrTags[t].Value = float.IsNaN(f) ? 0 : f;
                    arrTags[t].ValQual = (short)(float.IsNaN(f) ? 1 : 0);
                    arrTags[t].SetTrendQual(AppContentBase.m_CurrentTrendID);
                }
            }
        }

        [Fact]
        public void CalcSSDevJudgesSteadyAndUnsteadySeriesByBothMethods()
        {
            ResetRules();
            TagCVTB[] arrTags = { NewTag(1, 0), NewTag(2, 0), NewTag(3, 1), NewTag(4, 1), NewTag(5, 1) };
            arrTags[4].MinTol = 1;
            // 1 flat, 2 steps up late in the window, 3 varies by 0.01%, 4 swings 10..20,
            // 5 swings by 0.1 around 0.1 (far above 0.5% but below its MinTol of 1).
            float[][] arrSeries =
            {
                new float[] { 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50 },
                new float[] { 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 60, 60 },
                new float[] { 100, 100.01f, 100, 100.01f, 100, 100.01f, 100, 100.01f, 100, 100.01f, 100, 100.01f },
                new float[] { 10, 20, 10, 20, 10, 20, 10, 20, 10, 20, 10, 20 },
                new float[] { 0.1f, 0.2f, 0, 0.1f, 0.2f, 0, 0.1f, 0.2f, 0, 0.1f, 0.2f, 0 },
            };
            // Twelve collections into 10-slot windows: each tag is judged on its last ten values,
            // so tag 2's step to 60 falls in the last two slots.
            Collect(arrTags, (t, c) => arrSeries[t][c], 12);
            foreach (TagCVTB xTag in arrTags)
            {
                xTag.CalcSSDev();
            }

            // Tag 3 moves by 0.01%, far below its tolerance of 0.5. Tag 5 stays G because its
            // swing does not reach its MinTol of 1.
            Assert.Equal(new[] { "G", "B", "G", "B", "G" }, Array.ConvertAll(arrTags, x => x.SSDQual));
            Assert.Equal(new[] { "2" }, AppContentBase.m_lstHNonSSTagTID.ToArray());
            Assert.Equal(new[] { "2" }, AppContentBase.m_lstTNonSSTagTID.ToArray());
            Assert.Equal(new[] { "4" }, AppContentBase.m_lstSNonSSTagTID.ToArray());
            Assert.True(arrTags[2].SSDev < 0.01f && arrTags[4].SSDev > 50f);
            // Deviation in percent of the mean: 5 / 15 for the swinging tag.
            Assert.InRange(arrTags[3].SSDev, 33f, 37f);
            // The indicator is the deviation divided by SSTolDouble, about 33.3 / 0.5 = 66.7 here.
            Assert.Equal(arrTags[3].SSDev / 0.5f, arrTags[3].SsdIndicator, 3);
            // Both status strings that ResetRules set to "OK" change once a counted tag is
            // unsteady.
            Assert.NotEqual("OK", AppContentBase.m_HO_Prt);
            Assert.NotEqual("OK", AppContentBase.m_SR_Prt);
            // Entry 0 is the "time" header, so entry 1 is the first unsteady tag, T2.
            Assert.Contains("T2", AppContentBase.m_lstExplanationForSolutionSteadyState[1]);
            // The largest deviation is tag 5's, which is above 50.
            Assert.Equal(arrTags[4].SSDev, AppContentBase.m_MaximumDeviation, 3);
        }

        [Fact]
        public void CalcSSDevCountsOnlyCountedTypesAndIncludedSections()
        {
            ResetRules();
            AppContentBase.m_dicSectionIDSection[1] = new SectionSS { SectionID = 1, SectionName = "Main" };
            AppContentBase.m_dicSectionIDSection[2] = new SectionSS { SectionID = 2, SectionName = "Aside", Excluded = true };
            // 1 has 3 bad values (2 allowed), 2 is unsteady but of type None, 3 is unsteady in
            // an excluded section, 4 is unsteady and counts for ramping only, 5 is steady.
            TagCVTB[] arrTags = { NewTag(1, 1, 0, 1), NewTag(2, 1, 3, 1), NewTag(3, 1, 0, 2), NewTag(4, 1, 2, 1), NewTag(5, 1, 0, 1) };
            arrTags[2].Excluded = true;
            // Tag 1 is bad at cycles 0, 3 and 6; tag 5 stays at 10; the others alternate 10 and
            // 20.
            Collect(arrTags, (t, c) => t == 0 && c % 3 == 0 ? float.NaN : (t == 4 ? 10 : 10 + 10 * (c % 2)), 9);
            AppContentBase.m_lstSSDTagTID.AddRange(new[] { "1", "2", "3", "4", "5" });
            // Sections are reset before the tags are judged. CalcSectionSS comes after every tag's
            // CalcSSDev, because it sums their results.
            AppContentBase.ReInitSections();
            foreach (TagCVTB xTag in arrTags)
            {
                xTag.CalcSSDev();
            }
            AppContentBase.CalcSectionSS();

            // The window of 10 slots holds 9 collections: the empty slot is a bad value too.
            Assert.Equal(4, arrTags[0].NSSDBadTrendVals);
            Assert.Equal("B", arrTags[0].SSDQual);
            Assert.Equal("B", arrTags[1].SSDQual);
            // Tag 1 is bad for its missing values, not unsteady, so it is not in the list. The
            // list takes tags 2, 3 and 4 whatever their type or exclusion.
            Assert.Equal(new[] { "2", "3", "4" }, AppContentBase.m_lstSNonSSTagTID.ToArray());
            // Optimization counts tag 1 only: 2 is of type None, 3 is excluded, 5 is steady.
            // Ramping counts tags 1 and 4.
            Assert.Equal(1, AppContentBase.m_NBadOpt);
            Assert.Equal(2, AppContentBase.m_NBadRpt);
            Assert.Equal("OK", AppContentBase.m_SO_Prt);
            Assert.Equal(2, AppContentBase.m_lstExplanationForSolutionSteadyState.Count);
            Assert.Equal(3, AppContentBase.m_lstExplanationForRampSteadyState.Count);
            SectionSS xMain = AppContentBase.m_dicSectionIDSection[1];
            SectionSS xAside = AppContentBase.m_dicSectionIDSection[2];
            // Main holds tags 1 and 4. Aside counts its excluded tag 3 for both results in its own
            // totals.
            Assert.Equal(new[] { 1, 2 }, new[] { xMain.NBadOpt, xMain.NBadRpt });
            Assert.Equal(new[] { 1, 1 }, new[] { xAside.NBadOpt, xAside.NBadRpt });
            Assert.False(xMain.OptSS || xMain.RampSS || xAside.OptSS);

            int iNeh, iNeavg, iNehor, iNehtd, iNehsd;
            DataSvrDLLAppContent.GetExcludedCount(out iNeh, out iNeavg, out iNehor, out iNehtd, out iNehsd);
            Assert.Equal(new[] { 1, 0, 0, 0, 1 }, new[] { iNeh, iNeavg, iNehor, iNehtd, iNehsd });

            // With two bad tags allowed, Main's counts of 1 and 2 fit, and the recomputed flags
            // turn true.
            AppContentBase.m_SSMaxBadTags = 2;
            AppContentBase.CalcSectionSS();
            Assert.True(xMain.OptSS && xMain.RampSS);
        }

        [Fact]
        public void CalcAvgNeedsEnoughGoodValues()
        {
            ResetRules();
            TagCVTB xTag = NewTag(1, 0);
            xTag.AveragePeriod = 5;
            // After 10 cycles slots 0 to 9 hold 0 to 9, with slot 7 bad.
            Collect(new[] { xTag }, (t, c) => c == 7 ? float.NaN : c, 10);
            xTag.CalcAvg();
            // The last 5 slots hold 5, 6, bad, 8, 9.
            Assert.Equal(0, xTag.AvgQual);
            Assert.Equal(1, xTag.NAvgBadTrendVals);
            // (5 + 6 + 8 + 9) / 4 = 7; one bad value of five is within the 2 allowed.
            Assert.Equal(7f, xTag.Average);

            // Slots 10 and 11 are bad, so the window 7..11 holds three bad values. That is more
            // than 2, the quality turns bad and the last good average of 7 is kept.
            Collect(new[] { xTag }, (t, c) => float.NaN, 2);
            xTag.CalcAvg();
            Assert.Equal(1, xTag.AvgQual);
            Assert.Equal(3, xTag.NAvgBadTrendVals);
            Assert.Equal(7f, xTag.Average);

            // A window at a fractional frequency: 5 minutes of 6 s.
            AppContentBase.m_SSColFreq = 0.1f;
            // 5 minutes / 0.1 minute = 50 slots.
            Assert.Equal(50, AppContentBase.GetWinLen(5));
        }

        [Fact]
        public void TheAverageProblemTableListsABadAverageOfATagWhoseValueIsGood()
        {
            ResetRules();
            TagCVTB xTag = NewTag(1, 0);
            xTag.AveragePeriod = 5;
            xTag.ShouldHaveAverage = true;
            AppContentBase.m_lstAvgTagTID.Add("1");
            // The window holds 1, bad, bad, bad, 1: a bad average while the current value is good.
            Collect(new[] { xTag }, (t, c) => c == 0 || c == 4 ? 1 : float.NaN, 5);
            xTag.CalcAvg();
            Assert.Equal(1, xTag.AvgQual);
            // The report is written to a temporary file, deleted in the finally block.
            DataSvrDLLAppContent.m_fnStatusTxt = Path.Combine(Path.GetTempPath(), "SsdStatus" + Guid.NewGuid().ToString("N") + ".txt");
            int iStatus = 0;
            try
            {
                Assert.Equal("", DataSvrDLLAppContent.SsdRptNew(0, 0, 0, 0, ref iStatus));
                // The report's tables are separated by "\r\nTable-\r\n"; piece 7 is the average
                // problem table. Its first row is the count of listed tags, and the tag's row
                // starts on the third row.
                string[] arrRows = File.ReadAllText(DataSvrDLLAppContent.m_fnStatusTxt).Split(new[] { "\r\nTable-\r\n" }, StringSplitOptions.None)[7]
                    .Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Equal("1", arrRows[0]);
                // The 3 matches the three bad slots of the window.
                Assert.StartsWith("T1\t3\t*\t" + Res.Bad + "\t1\t", arrRows[2]);
            }
            finally
            {
                File.Delete(DataSvrDLLAppContent.m_fnStatusTxt);
            }
        }

        [Fact]
        public void FlatLineRuleMarksRepeatedValuesFrozen()
        {
            ResetRules();
            // The third equal value in a row is marked frozen.
            AppContentBase.m_SSFlatLineCount = 3;
            TagCVTB xTag = NewTag(1, 0);
            xTag.AveragePeriod = 5;
            Collect(new[] { xTag }, (t, c) => c < 2 ? c : 5, 5);
            // Slots 0..4 hold 0, 1, 5, 5, 5(frozen).
            xTag.CalcAvg();
            Assert.Equal(0, xTag.NAvgBadTrendVals);
            // The frozen slot now counts as bad and is left out of the mean: (0 + 1 + 5 + 5) / 4 =
            // 11/4.
            xTag.BadFlagFrozenVal = 1;
            xTag.CalcAvg();
            Assert.Equal(1, xTag.NAvgBadTrendVals);
            Assert.Equal(11f / 4, xTag.Average, 4);

            // A missing sample takes the previous slot's value: frozen when that makes three in a
            // row, bad otherwise; with no previous sample it is bad.
            xTag.SetHistoricalTrendValueAndQuality(10, 7, 0);
            Assert.Equal("", xTag.CheckForFrozenValues(11));
            xTag.SetHistoricalTrendValueAndQuality(20, 8, 0);
            xTag.SetHistoricalTrendValueAndQuality(21, 8, 0);
            // Slots 20, 21 and 22 hold three 8s, so slot 22 is frozen. Slot 29 is empty, so slot
            // 30 is bad.
            Assert.Equal("", xTag.CheckForFrozenValues(22));
            Assert.Equal("", xTag.CheckForFrozenValues(30));
            Assert.Equal(7f, xTag.GetTrendVal(11));
            Assert.Equal(8f, xTag.GetTrendVal(22));
            AppContentBase.m_CurrentTrendID = 22;
            xTag.BadFlagFrozenVal = 0;
            xTag.AveragePeriod = 13;
            xTag.CalcAvg();
            // Slots 10..22: 7, 7(bad), 8 empty slots, 8, 8, 8(frozen).
            Assert.Equal(9, xTag.NAvgBadTrendVals);
            AppContentBase.m_CurrentTrendID = 30;
            xTag.AveragePeriod = 1;
            xTag.CalcAvg();
            // A one-slot window at slot 30, which is bad.
            Assert.Equal(1, xTag.NAvgBadTrendVals);
        }

        [Fact]
        public void StartSSDCyclesJudgeTheFlatAndTheSteppingTagAndWriteTheResults()
        {
            string[] arrNames = new string[2];
            string[] arrTIDs = { "101", "102" };
            float[] arrVals;
            float fCalcFreq;
            string sTID;
            // FX106's formula refers to a tag that does not exist.
            Load(FastSetup + " INSERT INTO Tags (TID, TagName, SectionID, TagType, Formula) VALUES (106, 'FX106', 1, 4, '[FI101] + [NOSUCH]');");
            // Before any cycle has run, the trend request returns the not-ready text and no tag is
            // trended.
            Assert.Equal(Res.DataAreNotReadyYetPleaseTryAgainLater, m_DM.GetTrendValsForTags(2, ref arrNames, ref arrTIDs, out arrVals, out fCalcFreq));
            Assert.False(m_DM.IsTagTrended("101"));
            Feed("DCS1", "APO_SSPRINT", "1", DateTime.Now);
            Assert.Equal("", m_DM.StartSSD());
            // Two collections at the sample's TI102 value come first, so the trend holds 350.2
            // before the step to 450.
            WaitFor(() => AppContentBase.m_CurrentTrendCount >= 2);
            Feed("DCS1", "TI102", "450", DateTime.Now);
            // FI101 stays at 120.5 (heuristic); TI102 (statistical, optimization only) steps.
            WaitFor(() => Written("TI102_SS").Last().EndsWith("/1") && AppContentBase.m_CurrentTrendCount >= 4);
            // The cycle rewrites its files while it runs: read them whole before stopping it. The
            // statistics are saved every fifth analysis.
            string sSolution = "", sRamp = "";
            string[] arrTables = null;
            WaitFor(() =>
            {
                sSolution = ReadWhole("SolutionSSDetails.txt");
                sRamp = ReadWhole("RampSSDetails.txt");
                arrTables = ReadWhole("SsdStatus.txt").Split(new[] { "\r\nTable-\r\n" }, StringSplitOptions.None);
                return sSolution.Contains("TI102") && sRamp.Contains(Res.AtSteady_state) && arrTables.Length == 9
                    && arrTables[8].Contains("Column") && File.Exists(InTop("ssdstats.dat"));
            });
            // The count and line total are kept, so the check at the end can show that nothing ran
            // after the stop.
            Assert.Equal("", m_DM.StopSSD());
            int iCount = AppContentBase.m_CurrentTrendCount;
            int iLines = Written("APO_SSDETECT").Length;

            Assert.Equal("0/0", Written("FI101_SS").Last());
            Assert.Equal("120.5/0", Written("FI101_AV").Last());
            // The step of TI102, which counts for optimization only, leaves the optimization
            // result unsteady (0) and the ramping result steady (1).
            Assert.Equal("0/0", Written("APO_SSDETECT").Last());
            Assert.Equal("1/0", Written("APO_RMPSSDETECT").Last());
            Assert.Equal(242f, AppContentBase.m_dicTIDTagCVTB["105"].Value);
            // The formula tag with the unknown reference gets quality 1, and the log names the
            // reference.
            Assert.Equal(1, AppContentBase.m_dicTIDTagCVTB["106"].ValQual);
            Assert.Contains("NOSUCH", File.ReadAllText(AppContentBase.m_fnSSDLog));
            Assert.DoesNotContain("FI101", sSolution);
            Assert.Contains("Reactor\t" + Res.NotSteady + "\t" + Res.Steady + "\t" + Res.No, arrTables[8]);
            Assert.Contains("Column\t" + Res.Steady + "\t" + Res.Steady + "\t" + Res.Yes, arrTables[8]);

            // The stored trend, oldest first.
            Assert.Equal("", m_DM.GetTrendValsForTags(2, ref arrNames, ref arrTIDs, out arrVals, out fCalcFreq));
            // The trend array holds iN values of the first tag, then iN of the second, in the
            // order of arrTIDs.
            int iN = AppContentBase.m_dicTIDTagCVTB["101"].m_TrendValueCount;
            Assert.Equal(2 * iN, arrVals.Length);
            Assert.Equal(new[] { "FI101", "TI102" }, arrNames);
            Assert.All(arrVals.Take(iN), f => Assert.Equal(120.5f, f));
            Assert.Equal(350.2f, arrVals[iN]);
            Assert.Equal(450f, arrVals.Last());
            // Numeric tags that keep a trend can be trended; the string tag and an output tag not.
            Assert.True(m_DM.IsTagTrended("101"));
            Assert.False(m_DM.IsTagTrended("104"));
            // 1 for a tag that can be trended, 0 otherwise.
            Assert.Equal(new short[] { 1, 1, 0, 0 }, new[] { "101", "105", "104", "201" }.Select(s => m_DM.TagCanBeTrended(s)).ToArray());
            Assert.Equal(1, m_DM.TagCanBeTrendedByTagName("FI101", out sTID));
            Assert.Equal("101", sTID);

            // 2.5 s is more than two 1.2 s collection intervals, so a cycle still running would
            // have changed both values.
            Thread.Sleep(2500);
            Assert.Equal(iCount, AppContentBase.m_CurrentTrendCount);
            Assert.Equal(iLines, Written("APO_SSDETECT").Length);
        }

        [Fact]
        public void TheCycleComesAtTheNextBoundaryAndALoopThatFailedCanBeStartedAgain()
        {
            // A collection every 6 s, counted from the top of the minute.
            Load(FastSetup + " UPDATE Setup SET SSColFreq = 0.1, SSCalcFreq = 0.1, SSOffset = 0;");
            // Started late in an interval, the first cycle comes at the next boundary.
            while (DateTime.Now.TimeOfDay.TotalSeconds % 6 < 4.5 || DateTime.Now.TimeOfDay.TotalSeconds % 6 > 5)
            {
                // Waits until 4.5 to 5 s into a 6 s interval, so the start falls 1 to 1.5 s before
                // the next boundary.
                Thread.Sleep(20);
            }
            double dStart = DateTime.Now.ToOADate();
            double dBefore = DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle;
            Assert.Equal("", m_DM.StartSSD());
            WaitFor(() => DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle != dBefore);
            // OLE dates are in days, so times 86400 gives seconds. The first cycle must come
            // within 3 s, which means at the next boundary and not a whole interval later.
            Assert.InRange((DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle - dStart) * 86400, 0, 3);
            Assert.Equal("", m_DM.StopSSD());

            // A failure in the timing loop is logged and ends the run, so it can be started again.
            DataSvrDLLAppContent.m_fDataColIntervalInMins = 0;
            Assert.Equal("", m_DM.StartSSD());
            WaitFor(() => !SSDManager.SSDIsRunning);
            Assert.Contains("SSDManager.Void SSDCycle()", File.ReadAllText(AppContentBase.m_fnSSDLog));
            DataSvrDLLAppContent.m_fDataColIntervalInMins = 0.1f;
            dBefore = DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle;
            Assert.Equal("", m_DM.StartSSD());
            WaitFor(() => DataSvrDLLAppContent.m_TimeOfPreviousSSDCycle != dBefore);
        }

        [Fact]
        public void StatisticsThatCouldNotBeReadAreReadAgainOnTheNextCall()
        {
            Load(FastSetup);
            DataSvrDLLAppContent.m_SSDStatistics = null;
            // Content that cannot be read as statistics makes UpdateStatistics log its failure.
            File.WriteAllText(InTop("ssdstats.dat"), "not statistics");
            float[] arrStats = new float[4];
            int iStatus;
            DataSvrDLLAppContent.UpdateStatistics(StatisticsUpdateFlagEnum.ConnectedUpdateWithSS, ref arrStats, out iStatus);
            Assert.Contains("UpdateStatistics", File.ReadAllText(AppContentBase.m_fnSSDLog));
            // Once the file is gone, new statistics start and are saved within five calls.
            File.Delete(InTop("ssdstats.dat"));
            // The statistics are saved every fifth call, so five calls are enough for the file to
            // reappear.
            for (int i = 0; i < 5; i++)
            {
                DataSvrDLLAppContent.UpdateStatistics(StatisticsUpdateFlagEnum.ConnectedUpdateWithSS, ref arrStats, out iStatus);
                Assert.Equal(0, iStatus);
            }
            Assert.True(File.Exists(InTop("ssdstats.dat")));
        }

        [Fact]
        public void SigForceSSForcesASteadyResultAndIsWrittenBackAsZero()
        {
            // Analyses only when forced; with one sample in a window of 50 every tag is bad.
            Load(FastSetup + " UPDATE Setup SET SSCalcFreq = 1, SSMaxBADVALues = 2;");
            int iDetects = Written("APO_SSDETECT").Length;
            int iForces = Written("APO_FORCESS").Length;
            // The request is set before the start, so it is served by the first cycle.
            SetSignal("SigForceSS");
            Assert.Equal("", m_DM.StartSSD());
            WaitFor(() => Written("APO_SSDETECT").Length > iDetects);
            // A few more collections, so a second forced analysis would have shown up as another
            // line.
            WaitFor(() => AppContentBase.m_CurrentTrendCount >= 3);
            Assert.Equal("", m_DM.StopSSD());

            // One forced analysis only, steady although both counted tags are bad.
            Assert.Equal(2, AppContentBase.m_NBadOpt);
            Assert.Equal(new[] { "1/0" }, Written("APO_SSDETECT").Skip(iDetects).ToArray());
            // SigPut's 1, then the 0 the cycle writes back once it has served the request.
            Assert.Equal(new[] { "1/0", "0/0" }, Written("APO_FORCESS").Skip(iForces).ToArray());
        }

        [Fact]
        public void SigInitSSFlushesTheCollectedData()
        {
            Load(FastSetup);
            TagCVTB xTag = AppContentBase.m_dicTIDTagCVTB["101"];
            int iInits = Written("APO_INITSS").Length;
            Assert.Equal("", m_DM.StartSSD());
            // At least three samples first, so the flush visibly empties the ring.
            WaitFor(() => xTag.m_TrendValueCount >= 3);
            SetSignal("SigInitSS");
            // The flush resets the trend index first, then each tag's ring.
            WaitFor(() => AppContentBase.m_CurrentTrendID == -1 && xTag.m_TrendValueCount == 0);
            // The request is served once: written back as 0, collection goes on.
            WaitFor(() => xTag.m_TrendValueCount >= 2);
            Assert.Equal("", m_DM.StopSSD());
            Assert.Equal(new[] { "1/0", "0/0" }, Written("APO_INITSS").Skip(iInits).ToArray());
        }

        [Fact]
        public void LoadBackfillsTheTrendFromTheHistorian()
        {
            // The sample project collects every whole minute; FI101's historian has the last half
            // hour, one sample a minute (value 100 + minutes ago).
            DateTime dtMinute = DateTime.Now;
            // Cuts the time down to the whole minute, so the historian samples fall on the
            // collection minutes.
            dtMinute = dtMinute.AddTicks(-(dtMinute.Ticks % TimeSpan.TicksPerMinute));
            Load("", () =>
            {
                for (int k = 30; k >= 0; k--)
                {
                    Feed("HIST1", "FI101", (100 + k).ToString(CultureInfo.InvariantCulture), dtMinute.AddMinutes(-k));
                }
            });

            // The window (10 minutes) plus one and 15 minutes more, ending at the load's whole
            // minute in the ring's last slot, where the first cycle continues at slot 0.
            TagCVTB xTag = AppContentBase.m_dicTIDTagCVTB["101"];
            int iLast = AppContentBase.m_NumDataPoints - 1;
            // Whole minutes between the feed's minute and the load's reading, nonzero only when a
            // minute boundary passed meanwhile. With iLate 0 the slots hold 100, 101 and 125; each
            // late minute shifts older values down by 1.
            int iLate = (int)(DataSvrDLLAppContent.m_TimeOfLastDataServerReading - dtMinute).TotalMinutes;
            Assert.Equal(-1, AppContentBase.m_CurrentTrendID);
            Assert.Equal(26, xTag.m_TrendValueCount);
            Assert.Equal(new[] { 100f, 100 + Math.Max(0, 1 - iLate), 125 - iLate },
                new[] { xTag.GetTrendVal(iLast), xTag.GetTrendVal(iLast - 1), xTag.GetTrendVal(iLast - 25) });
            // TI102 has no history, so its ring stays empty.
            Assert.Equal(0, AppContentBase.m_dicTIDTagCVTB["102"].m_TrendValueCount);
            m_DM.UnloadSSD();
            m_Project.Dispose();

            // At half a minute a collection: one sample every 30 s (value 100 + half minutes ago),
            // 20 + 1 + 15 slots, half a minute apart.
            m_Project = new TestProject();
            // A collection every 30 s: the 10-minute window becomes 20 slots, and 20 + 1 + 15 =
            // 36.
            m_Project.Sql("UPDATE Setup SET SSColFreq = 0.5");
            for (int k = 60; k >= 0; k--)
            {
                Feed("HIST1", "FI101", (100 + k).ToString(CultureInfo.InvariantCulture), dtMinute.AddSeconds(-30 * k));
            }
            m_DM = m_Project.Open();
            m_DM.ExeAgent = new ExeAgent();
            string sLoad = null;
            // The load runs on its own thread, so a backfill that never ends fails the test after
            // 60 s instead of hanging the run.
            Thread xLoad = new Thread(() => sLoad = m_DM.LoadSSD()) { IsBackground = true };
            xLoad.Start();
            bool bEnded = xLoad.Join(TimeSpan.FromSeconds(60));
            if (!bEnded)
            {
                xLoad.Abort();
            }
            Assert.True(bEnded, "the backfill does not end");
            Assert.Equal("", sLoad);
            xTag = AppContentBase.m_dicTIDTagCVTB["101"];
            iLast = AppContentBase.m_NumDataPoints - 1;
            iLate = (int)(DataSvrDLLAppContent.m_TimeOfLastDataServerReading - dtMinute).TotalMinutes;
            Assert.Equal(36, xTag.m_TrendValueCount);
            // The oldest of the 36 slots is 35 half-minutes back, so its value is 135; each late
            // minute takes 2 off.
            Assert.Equal(new[] { 100f, 135 - 2 * iLate }, new[] { xTag.GetTrendVal(iLast), xTag.GetTrendVal(iLast - 35) });
        }
    }
}
