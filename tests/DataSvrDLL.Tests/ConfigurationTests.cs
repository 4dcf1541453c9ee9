/*
 * Checks how the sample project's configuration is read into the static tables of AppContentBase
 * and DataSvrDLLAppContent, how reloads and broken rows are handled, and how the RunInfo database,
 * process-value actions and per-client flags behave. Each test builds a TestProject in a using
 * block, so the project is disposed even when an assertion throws. Each test then calls Open, and
 * LoadConfig where tables are needed, before anything else. Library calls report success as an
 * empty string and failure as a non-empty message.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using AOLUtils;
using WelveNex;
using Xunit;

namespace DataSvrDLL.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Loads once and samples every table the load fills. The counts 38, 14 and 24 and the
        /// listed TIDs come from the sample database, so changing its rows means changing these
        /// expectations.
        /// </summary>
        [Fact]
        public void LoadingTheSampleConfigurationFillsTheTables()
        {
            using (TestProject xP = new TestProject())
            {
                DMaster xDM = xP.Open();
                Assert.Equal("", TestProject.LoadConfig());

                Assert.Equal(1f, AppContentBase.m_SSColFreq);
                Assert.Equal(0, AppContentBase.m_DisableCimio);
                Assert.False(AppContentBase.m_dicSectionIDSection[1].Excluded);
                Assert.True(AppContentBase.m_dicSectionIDSection[2].Excluded);
                Assert.Equal(505, DataSvrDLLAppContent.m_dicMIDModelRT[1].m_dicSigNameUAOLSignal["SIGOPTDATE"].TID);

                Assert.Equal(38, AppContentBase.m_dicTIDTagCVTB.Count);
                // Assert.Equal on two lists compares element by element, so both lists must hold
                // the same TIDs in the same order.
                Assert.Equal(AppContentBase.m_lstTagCVTBTID, AppContentBase.m_lstTIDOfTagInSsd);
                Assert.Equal(new[] { "101", "102", "103" }, AppContentBase.m_lstSSDTagTID);
                Assert.Equal(new[] { "101", "102", "103" }, AppContentBase.m_lstAvgTagTID);
                Assert.Equal(new[] { "105" }, AppContentBase.m_lstFormulaTID);
                Assert.Equal("[FI101] * 2 + 1", AppContentBase.m_dicTIDFormulaTag["105"]);
                Assert.Equal("103", AppContentBase.m_dicTagNameUTID["PI103"]);
                TagCVTB xPI = AppContentBase.m_dicTIDTagCVTB["103"];
                Assert.True(xPI.Excluded);
                Assert.False(AppContentBase.m_dicTIDTagCVTB["101"].Excluded);
                Assert.Equal("203", xPI.SSOutTID);
                Assert.Equal(10d, xPI.UpperLimit);
                Assert.Equal(1, xPI.UpperLimitClampFlag);
                // Tag 104 is the text tag; its CIMIO device is read from the SSD-side table
                // m_dicTIDTagInSsd, not from the CVTB entry.
                Assert.Equal((short)TagDataType.String, AppContentBase.m_dicTIDTagCVTB["104"].ValueDataType);
                Assert.Equal("DCS1", AppContentBase.m_dicTIDTagInSsd["104"].CIMIODevice);

                Assert.Equal(14, DataSvrDLLAppContent.m_dicPWSigNameTID.Count);
                Assert.Equal(405, DataSvrDLLAppContent.m_dicPWSigNameTID["SigWriteSup"]);
                Assert.Equal(24, DataSvrDLLAppContent.m_dicSigTIDSignal.Count);
                Assert.Equal("D", DataSvrDLLAppContent.m_dicSigTIDSignal[405].SrcFlag);
                Assert.Equal("A", DataSvrDLLAppContent.m_dicSigTIDSignal[408].SrcFlag);

                // Variable 1 is FEED_RATE, and its RTO results value points at tag 602, which the
                // process-values test fills with 122.5 to see it in the FEED_RTO row.
                Assert.Equal("FEED_RATE", AppContentBase.m_dicVIDVar["1"].NameWORoot);
                Assert.Equal(602, AppContentBase.m_dicVIDVar["1"].RTOResultsValue);

                string sTids = "", sNames = "", sTypes = "";
                // GetCVTBLists fills three semicolon-joined strings by ref. The TID string must
                // equal m_lstTagCVTBTID joined the same way, and names and types line up by
                // position, so the fifth tag FX105 has type 4.
                xDM.GetCVTBLists(ref sTids, ref sNames, ref sTypes);
                Assert.Equal(string.Join(";", AppContentBase.m_lstTagCVTBTID), sTids);
                Assert.StartsWith("FI101;TI102;PI103;AI104;FX105;", sNames);
                Assert.StartsWith("1;1;1;1;4;2;", sTypes);
            }
        }

        /// <summary>
        /// Values set in memory on a tag that is still configured must survive a second LoadConfig,
        /// while its configuration fields are refreshed from the database and deleted rows leave
        /// every index.
        /// </summary>
        [Fact]
        public void ReloadKeepsTheValuesOfTagsStillConfiguredAndDropsTheOthers()
        {
            using (TestProject xP = new TestProject())
            {
                xP.Open();
                Assert.Equal("", TestProject.LoadConfig());
                TagCVTB xFI = AppContentBase.m_dicTIDTagCVTB["101"];
                xFI.Value = 7f;
                xFI.ValQual = 0;
                xP.Sql("DELETE FROM Vars WHERE VID = 2; DELETE FROM Tags WHERE TID = 603; " +
                       "UPDATE Tags SET Description = 'Feed' WHERE TID = 101; UPDATE Sections SET Excluded = 1 WHERE SectionID = 1");

                Assert.Equal("", TestProject.LoadConfig());
                // Assert.Same checks object identity: the reload must update the existing TagCVTB
                // in place rather than replace it, which is how the Value and ValQual set above
                // are still there.
                Assert.Same(xFI, AppContentBase.m_dicTIDTagCVTB["101"]);
                Assert.Equal(7f, xFI.Value);
                Assert.Equal(0, xFI.ValQual);
                Assert.Equal("Feed", xFI.Description);
                Assert.True(xFI.Excluded);
                Assert.False(AppContentBase.m_dicTIDTagCVTB.ContainsKey("603"));
                Assert.False(AppContentBase.m_dicTIDTagInSsd.ContainsKey("603"));
                Assert.False(AppContentBase.m_dicTagNameUTID.ContainsKey("TEMP_TARGET"));
                // m_CvtbTids is one semicolon-joined string, so it is split before checking that
                // 603 is gone.
                Assert.DoesNotContain("603", DataSvrDLLAppContent.m_CvtbTids.Split(';'));
                Assert.Equal(new[] { "1" }, AppContentBase.m_lstVID);
            }
        }

        /// <summary>
        /// Each loader is called on its own after one broken change and must return a message
        /// naming the bad value instead of throwing. Where it matters, the test also checks that
        /// the tables from the last good load stay in place.
        /// </summary>
        [Fact]
        public void LoadersRefuseABrokenConfiguration()
        {
            using (TestProject xP = new TestProject())
            {
                xP.Open();
                Assert.Equal("", TestProject.LoadConfig());
                var cn = DataSvrDLLAppContent.GetSSDRTCfgDBCn();
                int iStatus;

                xP.Sql("UPDATE Tags SET AvgOutTID = 999 WHERE TID = 101");
                // An AvgOutTID pointing at no configured tag makes LoadTags fail, and tag 101
                // keeps the 301 it had from the good load.
                Assert.Contains("999", CVTable.LoadTags(cn));
                Assert.Equal("301", AppContentBase.m_dicTIDTagCVTB["101"].AvgOutTID);
                // The bad reference is put back and a duplicate name is made instead, TI102
                // renamed FI101; the failed load leaves TI102 mapped to 102.
                xP.Sql("UPDATE Tags SET AvgOutTID = 301 WHERE TID = 101; UPDATE Tags SET TagName = 'FI101' WHERE TID = 102");
                Assert.NotEqual("", CVTable.LoadTags(cn));
                Assert.Equal("102", AppContentBase.m_dicTagNameUTID["TI102"]);

                xP.Sql("UPDATE Vars SET ImplFlag = 998 WHERE VID = 1");
                Assert.Contains("998", CVTable.LoadVars(cn));
                Assert.Equal(2, AppContentBase.m_dicVIDVar.Count);

                xP.Sql("INSERT INTO SigTIDs (SigName, TID) VALUES ('SigNoSuch', 601)");
                Assert.Contains("SigNoSuch", DataSvrDLLAppContent.LoadSigs(cn));

                xP.Sql("INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigInitSS', 401)");
                Assert.Contains("SigInitSS", DataSvrDLLAppContent.LoadModels());

                // With Setup empty, LoadSetup returns a message containing the localized no-record
                // text; the status out value is not checked.
                xP.Sql("DELETE FROM Setup");
                Assert.Contains(AOLLocalization.Properties.Resources.ThereIsNoRecordInSetupTable, DataSvrDLLAppContent.LoadSetup(cn, out iStatus));
            }
        }

        [Fact]
        public void NamingTheProjectCreatesAndOpensItsRunInfoDB()
        {
            using (TestProject xP = new TestProject())
            {
                xP.Open();
                string sRunInfo = Path.Combine(xP.TopDir, "RunInfo.mdf");
                Assert.True(File.Exists(sRunInfo));
                Assert.True(File.Exists(Path.Combine(xP.TopDir, "RunInfo_log.ldf")));
                Assert.Equal(ConnectionState.Open, RunInfoDBUtils.m_cnRunInfoDBSQL.State);
                double dTime;
                // A missing DBChange row is not an error: the call returns empty with a time of 0.
                // After a row is written through a separate connection, the same open connection
                // reads 45000.5, so the time is read from the database on each call.
                Assert.Equal("", SQLDBUtils.GetGlobalTimeStampByCN(RunInfoDBUtils.m_cnRunInfoDBSQL, "DBChange", out dTime));
                Assert.Equal(0d, dTime);
                TestProject.Exec(sRunInfo, "INSERT INTO GlobalTimeStamps (Name, OADate) VALUES ('DBChange', 45000.5)");
                Assert.Equal("", SQLDBUtils.GetGlobalTimeStampByCN(RunInfoDBUtils.m_cnRunInfoDBSQL, "DBChange", out dTime));
                Assert.Equal(45000.5, dTime);
            }
        }

        /// <summary>
        /// The action codes, as this sequence shows: 4 writes rows into the RunInfo ProcessValues
        /// table, 2 writes ProcessValues.txt and reports through bExist whether it was already
        /// there, 5 empties the table, 3 reloads the rows from the file, and 1 returns the text in
        /// sContent.
        /// </summary>
        [Fact]
        public void ProcessValuesActionsCreateDumpDisplayLoadAndDelete()
        {
            using (TestProject xP = new TestProject())
            {
                DMaster xDM = xP.Open();
                Assert.Equal("", TestProject.LoadConfig());
                // Tag 602 gets a good value so the FEED_RTO row carries 122.5; the stored quality
                // is the character QualUtils.QualInt2C gives for 0.
                AppContentBase.m_dicTIDTagCVTB["602"].Value = 122.5f;
                AppContentBase.m_dicTIDTagCVTB["602"].ValQual = 0;
                string sRunInfo = Path.Combine(xP.TopDir, "RunInfo.mdf");
                string sFile = Path.Combine(xP.TopDir, "ProcessValues.txt");
                string sSelect = "SELECT TagName, Value, Quality, Linktype, VariableName FROM ProcessValues ORDER BY ID";
                bool bExist;
                string sContent;

                Assert.Equal("", xDM.ProcessValues(4, "PC1", false, out bExist, out sContent));
                DataTable rs = TestProject.Query(sRunInfo, sSelect);
                Assert.Equal(3, rs.Rows.Count);
                Assert.Equal(new object[] { "FEED_RTO", 122.5, QualUtils.QualInt2C(0), "RTOResultsValue", "V1:FEED_RATE" }, rs.Rows[1].ItemArray);

                Assert.Equal("", xDM.ProcessValues(2, "PC1", false, out bExist, out sContent));
                Assert.False(bExist);
                Assert.Equal(4, File.ReadAllLines(sFile).Length);

                // After the table is emptied, action 2 finds the file present and it still has
                // four lines, so the earlier dump is what action 3 reads back.
                Assert.Equal("", xDM.ProcessValues(5, "PC1", false, out bExist, out sContent));
                Assert.Equal(0, TestProject.Query(sRunInfo, sSelect).Rows.Count);
                Assert.Equal("", xDM.ProcessValues(2, "PC1", false, out bExist, out sContent));
                Assert.True(bExist);
                Assert.Equal(4, File.ReadAllLines(sFile).Length);

                Assert.Equal("", xDM.ProcessValues(3, "PC1", false, out bExist, out sContent));
                rs = TestProject.Query(sRunInfo, sSelect);
                Assert.Equal(3, rs.Rows.Count);
                Assert.Equal(new object[] { "FEED_RTO", 122.5, QualUtils.QualInt2C(0), "RTOResultsValue", "V1:FEED_RATE" }, rs.Rows[1].ItemArray);

                // Lines end in CRLF, and the variable column drops the V1: prefix the table keeps.
                Assert.Equal("", xDM.ProcessValues(1, "PC1", false, out bExist, out sContent));
                string[] arrLines = sContent.Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Equal(4, arrLines.Length);
                Assert.EndsWith("\tRTOResultsValue\tFEED_RATE", arrLines[2]);
                Assert.DoesNotContain("V1:", sContent);
            }
        }

        /// <summary>
        /// A client folder given as a relative path that climbs above the work folder must be
        /// refused by actions 1 to 4, and no folder may exist at the resolved location afterwards.
        /// The project's name is appended so the checked folder belongs to this project.
        /// </summary>
        [Fact]
        public void AClientFolderOutsideTheWorkFolderIsRefused()
        {
            using (TestProject xP = new TestProject())
            {
                DMaster xDM = xP.Open();
                Assert.Equal("", TestProject.LoadConfig());
                bool bExist;
                string sContent;
                string sOutside = Path.Combine("..", "..", "Escaped" + xP.Name);
                foreach (short iAct in new short[] { 1, 2, 3, 4 })
                {
                    Assert.NotEqual("", xDM.ProcessValues(iAct, sOutside, true, out bExist, out sContent));
                }
                // Path.GetFullPath resolves the .. parts, giving the folder an accepted path would
                // have created.
                Assert.False(Directory.Exists(Path.GetFullPath(Path.Combine(DataSvrDLLAppContent.m_AOLSysWorkDirTop, sOutside))));
            }
        }

        /// <summary>
        /// TagValToTable stores the current values in the RunInfo database and RestoreFromProcVals
        /// puts them back, for numeric tag 101 and text tag 104. The values are overwritten in
        /// between so the restore is visible.
        /// </summary>
        [Fact]
        public void SavedTagValuesAreRestoredFromTheRunInfoDB()
        {
            using (TestProject xP = new TestProject())
            {
                DMaster xDM = xP.Open();
                Assert.Equal("", TestProject.LoadConfig());
                TagCVTB xFI = AppContentBase.m_dicTIDTagCVTB["101"];
                TagCVTB xAI = AppContentBase.m_dicTIDTagCVTB["104"];
                xFI.Value = 42.25f;
                xFI.ValQual = 0;
                xAI.CharVal = "GRADE-B";
                xAI.ValQual = 0;
                Assert.Equal("", RunInfoDBInSSD.TagValToTable());

                xFI.Value = 1f;
                xFI.ValQual = 1;
                xAI.CharVal = "X";
                xAI.ValQual = 1;
                Assert.Equal("", xDM.RestoreFromProcVals());
                Assert.Equal(42.25f, xFI.Value);
                Assert.Equal(0, xFI.ValQual);
                Assert.Equal("GRADE-B", xAI.CharVal);
                Assert.Equal(0, xAI.ValQual);
                // Tag 102 was left unset before the save and comes back with the InitialValue
                // quality.
                Assert.Equal((short)DataQuality.InitialValue, AppContentBase.m_dicTIDTagCVTB["102"].ValQual);

                // A tag listed in the CVTB without its entry fails the save, and says so.
                AppContentBase.m_lstTagCVTBTID.Add("999");
                Assert.Contains("TagValToTable", RunInfoDBInSSD.TagValToTable());
            }
        }

        /// <summary>
        /// The flag is kept per client name: a client never set reads false, and setting PC1 does
        /// not change PC2.
        /// </summary>
        [Fact]
        public void UGUIInteractiveFlagIsKeptPerClient()
        {
            using (TestProject xP = new TestProject())
            {
                DMaster xDM = xP.Open();
                bool bInteractive;
                Assert.Equal("", xDM.GetUGUIInteractiveFlag("PC1", out bInteractive));
                Assert.False(bInteractive);
                Assert.Equal("", xDM.UpdateUGUIInteractiveFlag("PC1", true));
                Assert.Equal("", xDM.GetUGUIInteractiveFlag("PC1", out bInteractive));
                Assert.True(bInteractive);
                Assert.Equal("", xDM.GetUGUIInteractiveFlag("PC2", out bInteractive));
                Assert.False(bInteractive);
            }
        }
    }
}
