/*
 * Loads the sample project through DMaster and checks plant reads and writes against plain-text
 * plant files, one per device or data source. Each line is tab-separated: tag name, timestamp,
 * value, quality. Feed appends lines that a read then returns as the tags' latest values, and
 * writes append lines of their own. Load, ReadSSDList and SetOutput repeat what the host and the
 * analysis cycle do. Dispose unloads only when a data server is loaded and resets the two statics
 * that loads change. The tests cover clamping, tags missing from their device, signals, write-out
 * flags, write suppression and the historian backup.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AOLUtils;
using BelneLia.AO.DUtils;
using WelveNex;
using Xunit;
using Res = AOLLocalization.Properties.Resources;

namespace DataSvrDLL.Tests
{
    // Plant I/O: the CIM-IO lists (device DCS1) and the historian backup (data source HIST1) of the
    // sample project, loaded as the host loads it.
    public class PlantTests : IDisposable
    {
        private readonly TestProject m_Project = new TestProject();
        /// <summary>
        /// Null until Load runs. Tests that unload the data server themselves set this back to null
        /// so Dispose does not unload it again.
        /// </summary>
        private DMaster m_DM;

        private class ExeAgent : IAOLExeAgent
        {
            /// <summary>
            /// Left empty: these tests do not check whether the host was ended.
            /// </summary>
            public void EndExe()
            {
            }
        }

        public void Dispose()
        {
            if (m_DM != null)
            {
                m_DM.UnloadSSD();
            }
            // These statics are set during load and reading, and they outlive the test instance,
            // so they are reset here.
            DataSvrDLLAppContent.m_RWSup = 1;
            DataSvrDLLAppContent.m_PDBackupInUseForReading = 0;
            m_Project.Dispose();
        }

        private void Load()
        {
            m_DM = m_Project.Open();
            m_DM.ExeAgent = new ExeAgent();
            Assert.Equal("", m_DM.LoadSSD());
        }

        private void Feed(string sSource, string sTag, string sValue, int iQual)
        {
            // Appends a line such as FI101, now, 130.25, 0, with an invariant timestamp so the
            // format does not depend on the thread's culture.
            File.AppendAllText(m_Project.PlantFile(sSource), sTag + "\t" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) +
                "\t" + sValue + "\t" + iQual + Environment.NewLine);
        }

        private string[] Lines(string sSource)
        {
            return File.ReadAllLines(m_Project.PlantFile(sSource));
        }

        private static TagCVTB Tag(string sTID)
        {
            // Loaded tags are keyed by their TID as a string, so this only works after a load.
            return AppContentBase.m_dicTIDTagCVTB[sTID];
        }

        // The SSD cycle's read of list 1.
        private static string ReadSSDList(bool bResolveFailed, out int iStatus)
        {
            // Passes the SSD read list's backup status and its data-source dictionary, plus the
            // messages for fatal, non-fatal and resolve errors. With bResolveFailed true, the list
            // is not read and the resolve error comes back instead.
            return DataSvrDLLAppContent.GetCIMIOList(1, DataSvrDLLAppContent.m_SSDRD_PDBackupStatus, DataSvrDLLAppContent.m_dicDSNameUTagNameUTagPDIOSSDRD,
                Res.ErrorGettingDataForSSDReadListViaCIMIOReturnedCode, Res.NonfatalErrorGettingDataForSSDReadListViaCIMIOReturnedCode,
                Res.ThereWasErrorResolvingSSDAvgIOReadList, bResolveFailed, out iStatus);
        }

        // As the analysis cycle marks an output tag that it has set.
        private static void SetOutput(string sTID, float fValue)
        {
            TagCVTB xTag = Tag(sTID);
            xTag.Value = fValue;
            xTag.ValQual = 0;
            // The TID is flagged in Lstio under its monitor lock; SetWriteOutFlag then records the
            // flag for the tag's data source in the SSD write list.
            lock (Lstio.monitorSyncObject)
            {
                Lstio.apo_lstwfl(xTag.TID, 1);
            }
            Assert.Equal("", DataSvrDLLAppContent.SetWriteOutFlag(DataSvrDLLAppContent.m_SSDWR_PDBackupStatus, DataSvrDLLAppContent.m_dicDSNameUTagNameUTagPDIOSSDWR,
                xTag.DataSource, xTag.Name, xTag.UseDSForOnline, true));
        }

        [Fact]
        public void LoadBuildsTheListsAndTheSSDReadBringsTheLatestPlantValues()
        {
            Load();
            Assert.False(DataSvrDLLAppContent.m_SSDRD_RL_Failed);
            Assert.False(DataSvrDLLAppContent.m_SSDWR_RL_Failed);
            Feed("DCS1", "FI101", "130.25", 0);
            Feed("DCS1", "TI102", "351", 2);
            Feed("DCS1", "AI104", "GRADE-B", 0);

            int iStatus;
            // The fed lines come back as values and qualities: 130.25 with quality 0, 351 with
            // quality 2, and the string tag AI104 in CharVal rather than in Value.
            Assert.Equal("", ReadSSDList(DataSvrDLLAppContent.m_SSDRD_RL_Failed, out iStatus));
            Assert.Equal(0, iStatus);
            Assert.Equal(130.25f, Tag("101").Value);
            Assert.Equal((short)0, Tag("101").ValQual);
            Assert.Equal(351f, Tag("102").Value);
            Assert.Equal((short)2, Tag("102").ValQual);
            Assert.Equal("GRADE-B", Tag("104").CharVal);
            // 0 means the values came from the DCS device, not from the backup.
            Assert.Equal(0f, DataSvrDLLAppContent.m_PDBackupInUseForReading);
        }

        [Fact]
        public void ReadValuesAreClampedAndATagMissingFromItsDeviceIsNotRead()
        {
            // Adds tag 106 on DCS1. The plant has no FI106 entry, so resolving the list reports
            // StatusTagNotInDevice.
            m_Project.Sql("INSERT INTO Tags (TID, TagName, SectionID, TagType, ValueDataType, CIMIODevice, CIMIOSource, TrendOn) " +
                "VALUES (106, 'FI106', 1, 1, 2, 'DCS1', 'FI106', 1)");
            Load();
            // The missing tag is a non-fatal resolve status: logged, and the cycle does not read the list.
            Assert.True(DataSvrDLLAppContent.m_SSDRD_RL_Failed);
            Assert.Contains(string.Format(Res.NonfatalErrorResolvingSSDAvgIOReadListReturnedCode, Lstio.StatusTagNotInDevice),
                File.ReadAllText(AppContentBase.m_fnSSDLog));
            int iStatus;
            Assert.Contains(Res.ThereWasErrorResolvingSSDAvgIOReadList, ReadSSDList(DataSvrDLLAppContent.m_SSDRD_RL_Failed, out iStatus));

            // PI103 clamps to 0..10, FI101 (0..500) does not clamp.
            Feed("DCS1", "PI103", "12.5", 0);
            Feed("DCS1", "FI101", "600", 0);
            // Passing false ignores the resolve flag so the list is read anyway, and the missing
            // tag 106 comes back with quality 6.
            Assert.Equal("", ReadSSDList(false, out iStatus));
            // 12.5 is above PI103's maximum of 10, so it becomes 10 with quality 3.
            Assert.Equal(10f, Tag("103").Value);
            Assert.Equal((short)3, Tag("103").ValQual);
            Assert.Equal(600f, Tag("101").Value);
            Assert.Equal((short)0, Tag("101").ValQual);
            Assert.Equal((short)6, Tag("106").ValQual);
            string sClamped = "";
            Assert.Equal("", m_DM.GetAllClampedDCSTags(ref sClamped));
            // Lists the names of the tags clamped in the last read, here only PI103.
            Assert.Equal("PI103", sClamped);

            Feed("DCS1", "PI103", "-1", 0);
            Assert.Equal("", ReadSSDList(false, out iStatus));
            // -1 is below the minimum of 0, so it becomes 0, again with quality 3.
            Assert.Equal(0f, Tag("103").Value);
            Assert.Equal((short)3, Tag("103").ValQual);
            // A bad value is left as it is.
            Feed("DCS1", "PI103", "20", 1);
            Assert.Equal("", ReadSSDList(false, out iStatus));
            Assert.Equal(20f, Tag("103").Value);
            Assert.Equal((short)1, Tag("103").ValQual);
        }

        [Fact]
        public void DcsSignalIsReadFromThePlantAndAolSignalIsWrittenBack()
        {
            // ApoSigIO refreshes read signals through the SSD read list (1), so SigWriteSup's tag is
            // trended to be on it.
            m_Project.Sql("UPDATE Tags SET TrendOn = 1 WHERE TID = 405");
            Load();
            Feed("DCS1", "APO_WRITESUP", "0.5", 0);
            float fValue = 0;
            // ReadSig reads through the plant, while GetSigVal returns the value already held in
            // memory; both give the fed 0.5.
            Assert.Equal("", m_DM.ReadSig("SigWriteSup", ref fValue));
            Assert.Equal(0.5f, fValue);
            fValue = 0;
            Assert.Equal("", m_DM.GetSigVal("SigWriteSup", ref fValue));
            Assert.Equal(0.5f, fValue);
            // Signal names are found whatever their letter case.
            fValue = 0;
            Assert.Equal("", m_DM.ReadSig("SIGWRITESUP", ref fValue));
            Assert.Equal(0.5f, fValue);

            int iLines = Lines("DCS1").Length;
            int iStatus;
            // SigPut appends exactly one line for the signal's tag, APO_SSDETECT, with value 1 and
            // quality 0; the Where below drops the timestamp field.
            m_DM.SigPut("SigSSDetect", 1f, out iStatus);
            Assert.Equal(0, iStatus);
            string[] arrLines = Lines("DCS1");
            Assert.Equal(iLines + 1, arrLines.Length);
            Assert.Equal(new[] { "APO_SSDETECT", "1", "0" }, arrLines.Last().Split('\t').Where((s, i) => i != 1));
        }

        [Fact]
        public void FlaggedOutputsGoOutOnceThroughWriteOutSSDList()
        {
            Load();
            int iLines = Lines("DCS1").Length;
            // Only tag 201 is flagged, so 202's changed value is not written. FI101_SS is the name
            // 201 is written under on DCS1.
            SetOutput("201", 0.75f);
            Tag("202").Value = 3;
            Tag("202").ValQual = 0;
            int iStatus;
            Assert.Equal("", DataSvrDLLAppContent.WriteOutSSDList(out iStatus));
            Assert.Equal(0, iStatus);
            string[] arrLines = Lines("DCS1");
            Assert.Equal(iLines + 1, arrLines.Length);
            Assert.StartsWith("FI101_SS\t", arrLines.Last());
            Assert.EndsWith("\t0.75\t0", arrLines.Last());

            // The flags were cleared: a second write sends nothing.
            Assert.Equal("", DataSvrDLLAppContent.WriteOutSSDList(out iStatus));
            Assert.Equal(iLines + 1, Lines("DCS1").Length);
        }

        [Fact]
        public void WithWriteSuppressionNothingIsWritten()
        {
            // Suppression counts only while no RTO model is watched.
            m_Project.Sql("UPDATE Setup SET EOModel = 0; UPDATE Tags SET TrendOn = 1 WHERE TID = 405");
            Feed("DCS1", "APO_WRITESUP", "1", 0);
            Load();
            Assert.True(DataSvrDLLAppContent.WritebackSuppressed);
            string sBefore = File.ReadAllText(m_Project.PlantFile("DCS1"));
            int iStatus;
            m_DM.SigPut("SigSSDetect", 1f, out iStatus);
            Assert.Equal(0, iStatus);
            SetOutput("201", 0.75f);
            Assert.Equal("", DataSvrDLLAppContent.WriteOutSSDList(out iStatus));
            // The plant file is unchanged, byte for byte, after both the signal write and the
            // flagged output.
            Assert.Equal(sBefore, File.ReadAllText(m_Project.PlantFile("DCS1")));
            // The signal's CVTB value is still set.
            float fValue = 0;
            Assert.Equal("", m_DM.GetSigVal("SigSSDetect", ref fValue));
            Assert.Equal(1f, fValue);
        }

        [Fact]
        public void WithoutTheDeviceTheHistorianIsUsedOnlyWhenTheBackupIsReady()
        {
            // Backup not ready: the sample's string tag AI104 has no process-data backup.
            Load();
            // With AI104 lacking a backup, the read list's backup status is CIMIOInvalid.
            Assert.Equal(PDBackupStatusEnum.CIMIOInvalid, DataSvrDLLAppContent.m_SSDRD_PDBackupStatus);
            File.Delete(m_Project.PlantFile("DCS1"));
            int iStatus;
            string sErr = ReadSSDList(DataSvrDLLAppContent.m_SSDRD_RL_Failed, out iStatus);
            // Deleting the device's file makes it unreachable. The error names that status and the
            // unavailable backup, and it also contains the method name GetCIMIOList.
            Assert.StartsWith(string.Format(Res.ErrorGettingDataForSSDReadListViaCIMIOReturnedCode, Lstio.StatusDeviceUnreachable) + "  " + Res.ProcessDataBackupIsNotAvailable, sErr);
            Assert.Contains("GetCIMIOList", sErr);
            Assert.Equal(0f, DataSvrDLLAppContent.m_PDBackupInUseForReading);
            m_DM.UnloadSSD();
            m_DM = null;

            // Backup ready: every SSD input tag with a device can use HIST1; FI101_SS is written there
            // when the DCS is out.
            using (TestProject xProject = new TestProject())
            {
                // With AI104 ready on HIST1, the backup status becomes InUse. UseDSForOnline on
                // 201 sends its writes to its data source.
                xProject.Sql("UPDATE Tags SET ReadyToBackup = 1, DataSource = 'HIST1' WHERE TID = 104; UPDATE Tags SET UseDSForOnline = 1 WHERE TID = 201");
                m_DM = xProject.Open();
                m_DM.ExeAgent = new ExeAgent();
                Assert.Equal("", m_DM.LoadSSD());
                Assert.Equal(PDBackupStatusEnum.InUse, DataSvrDLLAppContent.m_SSDRD_PDBackupStatus);
                File.Delete(xProject.PlantFile("DCS1"));
                File.AppendAllText(xProject.PlantFile("HIST1"), "FI101\t2030-01-01 00:00:00\t140\t0\nPI103\t2030-01-01 00:00:00\t12\t0\n");
                Assert.Equal("", ReadSSDList(DataSvrDLLAppContent.m_SSDRD_RL_Failed, out iStatus));
                Assert.Equal(0, iStatus);
                // 1 marks the backup as in use for reading, after the DCS read failed.
                Assert.Equal(1f, DataSvrDLLAppContent.m_PDBackupInUseForReading);
                Assert.Equal(140f, Tag("101").Value);
                // Clamping applies to backup values too: 12 becomes 10 with quality 3.
                Assert.Equal(10f, Tag("103").Value);
                Assert.Equal((short)3, Tag("103").ValQual);
                // HIST1 has no AI104 line.
                Assert.Equal((short)1, Tag("104").ValQual);

                SetOutput("201", 0.75f);
                Assert.Equal("", DataSvrDLLAppContent.WriteOutSSDList(out iStatus));
                Assert.Equal(0, iStatus);
                // The flagged output is written to HIST1 rather than to the missing DCS1 file.
                Assert.Equal(new[] { "FI101_SS", "0.75", "0" }, File.ReadAllLines(xProject.PlantFile("HIST1")).Last().Split('\t').Where((s, i) => i != 1));
                m_DM.UnloadSSD();
                m_DM = null;
            }
        }
    }
}
