/*
 * Tests a DMaster data server through hand-over to the service, load, reload, pre-scan check,
 * unload, XML dump, engine copy and locker wait. The constructor registers one process-wide TCP
 * channel on an OS-chosen loopback port and publishes a TheAOLDCOM instance under "AOLService". It
 * then opens a new TestProject and hands the DMaster to that service, so every test starts with
 * the data server registered. Dispose undoes this and resets the static fields and cultures that
 * tests change, because those statics outlive each test instance. Empty strings from the data
 * server's methods mean success throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Xml.Linq;
using AOLServiceDLL;
using AOLUtils;
using WelveNex;
using Xunit;
using Res = AOLLocalization.Properties.Resources;

namespace DataSvrDLL.Tests
{
    // The service hand-over, the configuration copy and check, load, reload and unload, served as
    // the host serves them: the service stand-in listens on a free loopback port of this process.
    public class LifecycleTests : IDisposable
    {
        /// <summary>
        /// Static and built once, because xUnit makes a new instance for every test and a second
        /// channel with the same name cannot be registered in one process.
        /// </summary>
        private static TcpChannel s_Channel;
        /// <summary>
        /// The port the OS picked, read back from the channel's URL, and passed to SendSSDObjToSvc
        /// so the data server reaches the service on it.
        /// </summary>
        private static int s_Port;

        /// <summary>
        /// Each test instance gets its own project; Dispose disposes it last, after the data server
        /// is unloaded.
        /// </summary>
        private readonly TestProject m_Project = new TestProject(false);
        private readonly TheAOLDCOM m_Svc = new TheAOLDCOM();
        private readonly ExeAgent m_Agent = new ExeAgent();
        private readonly DMaster m_DM;
        /// <summary>
        /// Captured before any hand-over, because SendSSDObjToSvc switches the thread's UI culture
        /// and L10nUtils.ServerUICulture to the service's culture; Dispose puts both back.
        /// </summary>
        private readonly CultureInfo m_UICulture = Thread.CurrentThread.CurrentUICulture;
        private readonly CultureInfo m_ServerUICulture = L10nUtils.ServerUICulture;

        /// <summary>
        /// Counts EndExe calls so tests can see whether the host was ended: loading leaves the
        /// count at 0 and UnloadSSD raises it to 1.
        /// </summary>
        private class ExeAgent : IAOLExeAgent
        {
            public int m_Count;

            public void EndExe()
            {
                m_Count++;
            }
        }

        public LifecycleTests()
        {
            // Only the first test instance in the process builds the channel; later instances
            // reuse s_Channel and s_Port.
            if (s_Channel == null)
            {
                IDictionary dicProps = new Hashtable();
                dicProps["name"] = "LifecycleTests";
                // Port 0 lets the OS choose a free port, and bindTo keeps the listener on loopback
                // only.
                dicProps["port"] = 0;
                dicProps["bindTo"] = "127.0.0.1";
                dicProps["machineName"] = "localhost";
                BinaryServerFormatterSinkProvider xSinks = new BinaryServerFormatterSinkProvider();
                // The server formatter needs the Full filter level for calls that pass object
                // references, such as the DMaster handed to the service; the default Low level
                // rejects them.
                xSinks.TypeFilterLevel = TypeFilterLevel.Full;
                s_Channel = new TcpChannel(dicProps, new BinaryClientFormatterSinkProvider(), xSinks);
                ChannelServices.RegisterChannel(s_Channel, false);
                s_Port = new Uri(s_Channel.GetUrlsForUri("AOLService")[0]).Port;
            }
            // Set before the service is published so it looks for projects in this test's folder;
            // the field is static, so each test overwrites it.
            TheAOLDCOM.m_ProjectsFolder = m_Project.ProjectsDir;
            // Dispose disconnects this object, which frees the URI so the next test's instance can
            // publish its own service under the same name.
            RemotingServices.Marshal(m_Svc, "AOLService");
            m_DM = m_Project.Open();
            m_DM.ProjectPassword = "pw";
            // SetHostName takes the same password just set on ProjectPassword; setting it after
            // the password keeps the two in step.
            m_DM.SetHostName("pw", "localhost");
            m_DM.ExeAgent = m_Agent;
            object oSSDObj = m_DM;
            // The hand-over takes an object by ref, so the data server is passed through a local
            // of type object.
            Assert.Equal("", m_DM.SendSSDObjToSvc(s_Port, ref oSSDObj));
        }

        public void Dispose()
        {
            // UnloadSSD runs before the service is disconnected, and it also runs after tests that
            // have already unloaded.
            m_DM.UnloadSSD();
            RemotingServices.Disconnect(m_Svc);
            DataSvrDLLAppContent.m_AOLDCOM = null;
            DataSvrDLLAppContent.m_DoXMLDumpForAW = false;
            DataSvrDLLAppContent.m_PreScanConsistencyCheckFailed = false;
            ClientAppContent.m_LockerWaitMilliseconds = 30000;
            // Null returns new threads to the system default UI culture.
            CultureInfo.DefaultThreadCurrentUICulture = null;
            Thread.CurrentThread.CurrentUICulture = m_UICulture;
            L10nUtils.ServerUICulture = m_ServerUICulture;
            m_Project.Dispose();
        }

        private string InTop(string sFileName)
        {
            return Path.Combine(m_Project.TopDir, sFileName);
        }

        private string[] PlantLines()
        {
            // Writes to device DCS1 append tab-separated lines to this file, so counting lines
            // before and after an action shows what it wrote.
            return File.ReadAllLines(m_Project.PlantFile("DCS1"));
        }

        // What the configuration tools do after they change the configuration DB.
        private static void SetDBChange(DateTime dtTime)
        {
            // Delete-then-insert keeps a single DBChange row. The "R" invariant format keeps the
            // OADate exact and stops a comma decimal separator under cultures such as fr-FR from
            // breaking the SQL.
            TestProject.Exec(AppContentBase.RunInfoDBPathName, "DELETE FROM GlobalTimeStamps WHERE Name = 'DBChange'; " +
                "INSERT INTO GlobalTimeStamps (Name, OADate) VALUES ('DBChange', " + dtTime.ToOADate().ToString("R", CultureInfo.InvariantCulture) + ")");
        }

        [Fact]
        public void SendSSDObjToSvcTakesTheServiceCultureAndTheServiceHoldsTheDataServer()
        {
            // The service's culture is set before this second hand-over, so the asserts show that
            // SendSSDObjToSvc adopts it.
            m_Svc.ServerUICulture = new CultureInfo("fr-FR");
            object oSSDObj = m_DM;
            Assert.Equal("", m_DM.SendSSDObjToSvc(s_Port, ref oSSDObj));

            Assert.Equal("fr-FR", L10nUtils.ServerUICulture.Name);
            Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);
            // The service keys the data servers it holds by project name.
            Assert.Same(m_DM, m_Svc.m_dicProjectSSDObj[m_Project.Name]);
        }

        [Fact]
        public void LoadSSDCopiesChecksAndLoadsTheConfigurationAndWritesTheSignals()
        {
            // The line count before loading marks where the lines written by the load begin.
            int iPlantLines = PlantLines().Length;
            Assert.Equal("", m_DM.LoadSSD());

            Assert.True(m_DM.SSDLoaded);
            Assert.False(DataSvrDLLAppContent.m_PreScanConsistencyCheckFailed);
            Assert.Equal("", DataSvrDLLAppContent.m_PreScanConsistencyCheckTime);
            // The service's copy became the runtime copy and the engine's next configuration.
            byte[] arrConfig = File.ReadAllBytes(m_Project.ConfigDB);
            Assert.Equal(arrConfig, File.ReadAllBytes(m_Project.RuntimeDB));
            Assert.Equal(arrConfig, File.ReadAllBytes(ClientAppContent.m_EngRTConfigDataFilePathName_Next));
            Assert.False(File.Exists(InTop(FileNames.TempConfigDataFileName)));
            Assert.False(File.Exists(ClientAppContent.SSD_Next_LockerFilePathName));

            Assert.Equal(38, AppContentBase.m_dicTIDTagCVTB.Count);
            Assert.Equal(14, DataSvrDLLAppContent.m_dicPWSigNameTID.Count);
            // The signals the data server owns get their initial values: requests, run mode, SS flags.
            string[] arrWritten = PlantLines().Skip(iPlantLines).Select(s => s.Split('\t')[0] + "=" + s.Split('\t')[2]).ToArray();
            Assert.Equal(new[] { "APO_FORCESS=0", "APO_INITSS=0", "APO_RESOLVESS=0", "APO_RMPSSDETECT=0", "APO_RUNMODE=0", "APO_SSDETECT=0" }, arrWritten.OrderBy(s => s));

            // A second load finds it loaded and does nothing.
            DataSvrDLLAppContent.m_ConfigScanTime = "first";
            iPlantLines = PlantLines().Length;
            Assert.Equal("", m_DM.LoadSSD());
            Assert.Equal("first", DataSvrDLLAppContent.m_ConfigScanTime);
            Assert.Equal(iPlantLines, PlantLines().Length);
            Assert.Equal(0, m_Agent.m_Count);
        }

        [Fact]
        public void AReloadAbsorbsTheConfigurationOnlyOnceTheDBChangeTimeMovesForward()
        {
            Assert.Equal("", m_DM.LoadSSD());
            // The configuration DB changes, but DBChange is not moved yet.
            TestProject.Exec(m_Project.ConfigDB, "UPDATE Tags SET Description = 'Feed' WHERE TID = 101");

            DataSvrDLLAppContent.m_ConfigScanTime = "before";
            // Without a newer DBChange time, the reload leaves both the scan time and the loaded
            // description ("Feed flow") as they were.
            Assert.Equal("", DataSvrDLLAppContent.ReLoadRTCfg());
            Assert.Equal("before", DataSvrDLLAppContent.m_ConfigScanTime);
            Assert.Equal("Feed flow", AppContentBase.m_dicTIDTagCVTB["101"].Description);

            // DBChange now lies after the load, so the next reload copies the configuration,
            // rescans it and takes the new description.
            SetDBChange(DateTime.Now);
            Assert.Equal("", DataSvrDLLAppContent.ReLoadRTCfg());
            Assert.NotEqual("before", DataSvrDLLAppContent.m_ConfigScanTime);
            Assert.Equal("Feed", AppContentBase.m_dicTIDTagCVTB["101"].Description);
            Assert.Equal(File.ReadAllBytes(m_Project.ConfigDB), File.ReadAllBytes(m_Project.RuntimeDB));
            Assert.False(DataSvrDLLAppContent.m_PreScanConsistencyCheckFailed);
        }

        [Fact]
        public void AConfigurationWithASignalTagUsedTwiceFailsThePreScanAndIsNotTaken()
        {
            Assert.Equal("", m_DM.LoadSSD());
            byte[] arrRuntime = File.ReadAllBytes(m_Project.RuntimeDB);
            byte[] arrEngineNext = File.ReadAllBytes(ClientAppContent.m_EngRTConfigDataFilePathName_Next);
            // SigSSPrint now points at TID 401, the tag APO_INITSS that SigInitSS already uses,
            // which the pre-scan reports as a tag used twice.
            TestProject.Exec(m_Project.ConfigDB, "UPDATE SigTIDs SET TID = 401 WHERE SigName = 'SigSSPrint'");
            SetDBChange(DateTime.Now);

            DataSvrDLLAppContent.m_ConfigScanTime = "before";
            // The reload still returns "" here; the failure shows only in the flag, the failure
            // time and the SSD log.
            Assert.Equal("", DataSvrDLLAppContent.ReLoadRTCfg());

            Assert.True(DataSvrDLLAppContent.m_PreScanConsistencyCheckFailed);
            // The failure time is stored as invariant "yyyy-MM-dd HH:mm:ss" text and must lie
            // within a minute of now.
            DateTime dtFailed = DateTime.ParseExact(DataSvrDLLAppContent.m_PreScanConsistencyCheckTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((DateTime.Now - dtFailed).TotalMinutes) < 1);
            Assert.Equal("before", DataSvrDLLAppContent.m_ConfigScanTime);
            // The rejected configuration replaces neither the runtime copy nor the engine's next
            // configuration.
            Assert.Equal(arrRuntime, File.ReadAllBytes(m_Project.RuntimeDB));
            Assert.Equal(arrEngineNext, File.ReadAllBytes(ClientAppContent.m_EngRTConfigDataFilePathName_Next));
            Assert.Contains(string.Format(Res.TagIsUsedForMoreThanOnceAnd, "APO_INITSS", "signal SigInitSS", "signal SigSSPrint"),
                File.ReadAllText(AppContentBase.m_fnSSDLog));
        }

        [Fact]
        public void UnloadSSDSavesTheTagValuesClearsTheTablesAndEndsTheHost()
        {
            Assert.Equal("", m_DM.LoadSSD());
            int iTags = AppContentBase.m_dicTIDTagCVTB.Count;

            Assert.Equal("", m_DM.UnloadSSD());

            Assert.False(m_DM.SSDLoaded);
            Assert.Empty(AppContentBase.m_dicTIDTagCVTB);
            Assert.Equal(1, m_Agent.m_Count);
            // Unloading writes one TagVals row in the run-info DB for each tag that was loaded.
            Assert.Equal(iTags, Convert.ToInt32(TestProject.Query(AppContentBase.RunInfoDBPathName, "SELECT COUNT(*) FROM TagVals").Rows[0][0]));
        }

        [Fact]
        public void PerformXMLDumpForAWWritesTheWatchConfigurationAndTheCurrentValues()
        {
            Assert.Equal("", m_DM.LoadSSD());
            TagCVTB xFI = AppContentBase.m_dicTIDTagCVTB["101"];
            xFI.Value = 125.5f;
            xFI.ValQual = 2;

            // Setting the property does the dump itself, writing RtoWatchCfg.xml and
            // RtoWatchDmp.xml into the project's top folder.
            m_DM.PerformXMLDumpForAW = true;

            XElement xCfg = XElement.Load(InTop("RtoWatchCfg.xml"));
            // Only TIDs 101 to 103 appear in the watch configuration, in this order.
            Assert.Equal(new[] { "101", "102", "103" }, xCfg.Elements("Tag").Select(x => (string)x.Attribute("TID")));
            XElement xCfgFI = xCfg.Elements("Tag").First();
            Assert.Equal("FI101", (string)xCfgFI.Attribute("Name"));
            Assert.Equal("SSD,Average", (string)xCfgFI.Attribute("Type"));
            Assert.Equal(2.0, (double)xCfgFI.Attribute("SSTol"));
            Assert.Equal(3.0, (double)xCfgFI.Attribute("SSTrendTol"));

            XElement xDmpFI = XElement.Load(InTop("RtoWatchDmp.xml")).Elements("Tag").First();
            // The dump holds the value and quality set on the tag in memory just before it, not
            // values read from the plant.
            Assert.Equal(125.5f, (float)xDmpFI.Attribute("Value"));
            Assert.Equal(2, (int)xDmpFI.Attribute("Quality"));
        }

        [Fact]
        public void CopySSDRTConfigToEngRTConfigCopiesTheRuntimeFilesOnceThereAreSome()
        {
            // Before any load there is no runtime DB. Only the first line of the returned error,
            // split at '\r', is compared, and nothing is copied.
            Assert.Equal(string.Format(Res.FileDoesNotExist, m_Project.RuntimeDB), m_DM.CopySSDRTConfigToEngRTConfig().Split('\r')[0]);
            Assert.False(File.Exists(InTop(FileNames.EngRTConfigDataFileName)));

            Assert.Equal("", m_DM.LoadSSD());
            Assert.Equal("", m_DM.CopySSDRTConfigToEngRTConfig());
            Assert.Equal(File.ReadAllBytes(m_Project.RuntimeDB), File.ReadAllBytes(InTop(FileNames.EngRTConfigDataFileName)));
            Assert.True(File.Exists(InTop(FileNames.EngRTConfigLogFileName)));
        }

        [Fact]
        public void TheConsistencyCheckCountsEachCategoryThatItsFlagsChoose()
        {
            // Breaks the configuration in several ways at once: references to TIDs 901, 902 and
            // 903 that are not in Tags, a model signal reusing TID 401, and an empty Setup table.
            TestProject.Exec(m_Project.ConfigDB, "UPDATE Tags SET SSOutTID = 901 WHERE TID = 101; UPDATE Tags SET AvgOutTID = 902 WHERE TID = 102; " +
                "UPDATE SigTIDs SET TID = 903 WHERE SigName = 'SigApoStatus'; INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigBogus', 401); " +
                "DELETE FROM Setup");
            bool[] arrAll;
            // The category flags that the pre-scan uses; the counts below show that here they
            // select all four categories.
            Assert.Equal("", ClientAppContent.SetArraysPreScanCC(out arrAll));
            var xCheck = DataSvrDLLAppContent.m_DataSvrDLLAppContent;
            Assert.Equal("", SQLDBUtils.ConnectToDBByProjectNameDataFilePathName(m_Project.Name, m_Project.ConfigDB, out var cn));
            try
            {
                List<string> listRes = new List<string>();
                int[] nErrors;
                Assert.Equal("", xCheck.ConfigDBConsistencyCheck(m_Project.Name, cn, "", "", ref listRes, arrAll, false, out nErrors));
                // One count per category, in flag order. They sum to 3 + 1 + 1 + 1 = 6, which
                // matches the six messages.
                Assert.Equal(new[] { 3, 1, 1, 1 }, nErrors);
                Assert.Equal(6, listRes.Count);
                Assert.Contains("Tag TID 903 of signal SigApoStatus is not in the Tags table.", listRes);
                Assert.Contains(string.Format(Res.TagIsUsedForMoreThanOnceAnd, "APO_INITSS", "signal SigInitSS", "signal SigBogus of model MID 1"), listRes);
                Assert.Contains(Res.ThereIsNoRecordInSetupTable, listRes);

                // With the second and fourth categories switched off, their counts become 0 and
                // the messages drop from 6 to 4.
                bool[] arrSome = { true, false, true, false };
                listRes.Clear();
                Assert.Equal("", xCheck.ConfigDBConsistencyCheck(m_Project.Name, cn, "", "", ref listRes, arrSome, false, out nErrors));
                Assert.Equal(new[] { 3, 0, 1, 0 }, nErrors);
                Assert.Equal(4, listRes.Count);

                // A check that cannot run says so, with no counts.
                TestProject.Exec(m_Project.ConfigDB, "DROP TABLE SigTIDMIDs");
                Assert.NotEqual("", xCheck.ConfigDBConsistencyCheck(m_Project.Name, cn, "", "", ref listRes, arrAll, false, out nErrors));
                Assert.Null(nErrors);
            }
            finally
            {
                // The finally block closes the connection even when an assertion inside fails.
                SQLDBUtils.CloseDBConnection(ref cn);
            }
        }

        [Fact]
        public void TheEngineGetsTheNewCopyOnlyWhenTheConfigurationItWillUseDiffers()
        {
            // The runtime copy equals the configuration, and the engine has neither a current nor
            // a next configuration file yet.
            File.Copy(m_Project.ConfigDB, m_Project.RuntimeDB);
            string sEngineLocker = ClientAppContent.Engine_Next_LockerFilePathName;
            string sSSDLocker = ClientAppContent.SSD_Next_LockerFilePathName;
            string sNext = ClientAppContent.m_EngRTConfigDataFilePathName_Next;
            bool bChanged;

            // The wait lasts until the engine's locker goes; the engine has no configuration yet.
            File.WriteAllText(sEngineLocker, "");
            // The helper thread deletes the engine's locker after 300 ms; the check for at least
            // 250 ms allows for timer slack.
            Thread xEngine = new Thread(() => { Thread.Sleep(300); File.Delete(sEngineLocker); });
            DateTime dtStart = DateTime.Now;
            xEngine.Start();
            // With no engine configuration, the wait reports a change and creates the SSD locker,
            // which the caller must delete afterwards.
            Assert.Equal("", ClientAppContent.WaitForLockerFileToDisappear(sEngineLocker, sSSDLocker, out bChanged));
            Assert.True((DateTime.Now - dtStart).TotalMilliseconds >= 250);
            Assert.True(bChanged);
            Assert.True(File.Exists(sSSDLocker));
            File.Delete(sSSDLocker);

            // The engine's current configuration is the same and nothing is pending.
            File.Copy(m_Project.RuntimeDB, InTop(FileNames.EngRTConfigDataFileName));
            // The engine's current file equals the runtime copy and no next file exists, so
            // nothing changes and no SSD locker is created.
            Assert.Equal("", ClientAppContent.WaitForLockerFileToDisappear(sEngineLocker, sSSDLocker, out bChanged));
            Assert.False(bChanged);
            Assert.False(File.Exists(sSSDLocker));

            // An older configuration is pending: it would replace the current one.
            File.WriteAllText(sNext, "older");
            Assert.Equal("", ClientAppContent.WaitForLockerFileToDisappear(sEngineLocker, sSSDLocker, out bChanged));
            Assert.True(bChanged);
            File.Delete(sSSDLocker);

            // Now the next file equals the runtime copy while the current file differs, so no
            // change is reported: when a next file is pending, the comparison is made against it.
            File.Copy(m_Project.RuntimeDB, sNext, true);
            File.WriteAllText(InTop(FileNames.EngRTConfigDataFileName), "older");
            Assert.Equal("", ClientAppContent.WaitForLockerFileToDisappear(sEngineLocker, sSSDLocker, out bChanged));
            Assert.False(bChanged);

            // A locker that stays ends the wait with an error.
            ClientAppContent.m_LockerWaitMilliseconds = 200;
            File.WriteAllText(sEngineLocker, "");
            Assert.NotEqual("", ClientAppContent.WaitForLockerFileToDisappear(sEngineLocker, sSSDLocker, out bChanged));
            // A wait that fails creates no SSD locker.
            Assert.False(File.Exists(sSSDLocker));
        }
    }
}
