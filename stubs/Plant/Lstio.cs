// Stand-in for the CIM-IO list I/O to the plant's DCS (BelneLia.AO.DUtils.Lstio). Each DCS device is
// a plant file (PlantFile.cs): reading an item takes its tag's last line, writing appends a line.
// The lists are kept here: 1 SSD read, 2 SSD write, 5 signal read, 6 signal write. As the real list
// I/O does, it learns each item's device, tag name, value and quality only by calling back into the
// data server through the GetAValueDelegate it is handed (AppContentBase.GetAValueForDataServer).
// Status: 0 ok, < 0 fatal, > 0 non-fatal.
using System;
using System.Collections.Generic;
using System.Linq;
using AOLUtils;

namespace BelneLia.AO.DUtils
{
    public static class Lstio
    {
        // What the callback is asked to do with an item.
        public const int ItemDescribe = 1;      // give its device and tag name
        public const int ItemGetValue = 2;      // give the value and quality to write
        public const int ItemPutValue = 3;      // take the value and quality read

        public const int StatusPlantUnreachable = -1;   // no plant folder
        public const int StatusDeviceUnreachable = -2;  // no device file
        public const int StatusListNotStarted = -3;
        public const int StatusUnknownAction = -4;
        public const int StatusItemUnknown = 1;         // the data server does not know the item
        public const int StatusTagNotInDevice = 2;      // no line for the tag, or the item did not resolve
        public const int StatusBadValue = 3;            // a value the data server cannot take

        public static object monitorSyncObject = new object();

        private class Item
        {
            public int TID;
            public string Device;
            public string TagName;
            public bool Resolved;
        }

        private static Dictionary<int, List<Item>> m_dicListIDItems = new Dictionary<int, List<Item>>();
        private static HashSet<int> m_hsWriteFlagTID = new HashSet<int>();
        private static bool m_bIgnoreWriteFailures;

        // iAct: 1 initialise, 2 start list, 3 add item iTID, 4 resolve, 5 read, 6 write the flagged
        // items (on list 6, item iTID only), 7 stop list.
        public static void apo_lstio(int iAct, int iListID, int iTID, GetAValueDelegate fnGetAValue, ref int iStatus)
        {
            lock (monitorSyncObject)
            {
                List<Item> lstItems;
                iStatus = 0;
                if (iAct == 1)
                {
                    m_dicListIDItems.Clear();
                    m_hsWriteFlagTID.Clear();
                    if (!System.IO.Directory.Exists(PlantFile.FolderPathName))
                        iStatus = StatusPlantUnreachable;
                }
                else if (iAct == 2)
                    m_dicListIDItems[iListID] = new List<Item>();
                else if (iAct == 7)
                    m_dicListIDItems.Remove(iListID);
                else if (!m_dicListIDItems.TryGetValue(iListID, out lstItems))
                    iStatus = StatusListNotStarted;
                else if (iAct == 3)
                    iStatus = AddItem(lstItems, iTID, fnGetAValue);
                else if (iAct == 4)
                    iStatus = Resolve(lstItems);
                else if (iAct == 5)
                    iStatus = Read(lstItems, fnGetAValue);
                else if (iAct == 6)
                    iStatus = Write(lstItems.Where(t => m_hsWriteFlagTID.Contains(t.TID) && (iListID != 6 || t.TID == iTID)), fnGetAValue);
                else
                    iStatus = StatusUnknownAction;
            }
        }

        // iFlag 1: the item is to be written by the next list write; 0: it is not.
        public static void apo_lstwfl(int iTID, int iFlag)
        {
            lock (monitorSyncObject)
            {
                if (iFlag != 0)
                    m_hsWriteFlagTID.Add(iTID);
                else
                    m_hsWriteFlagTID.Remove(iTID);
            }
        }

        public static void apo_lstwflcl()
        {
            lock (monitorSyncObject)
            {
                m_hsWriteFlagTID.Clear();
            }
        }

        // iFlag 1: a list write goes on past items that fail and reports only an unreachable device.
        public static void apo_ignwrfails(int iFlag)
        {
            m_bIgnoreWriteFailures = iFlag != 0;
        }

        private static int Worse(int iStatus, int iNew)
        {
            return iStatus < 0 || iNew == 0 || (iStatus > 0 && iNew > 0) ? iStatus : iNew;
        }

        private static int AddItem(List<Item> lstItems, int iTID, GetAValueDelegate fnGetAValue)
        {
            string sDevice = "", sTagName = "", sValue = "";
            short iQual = 0;
            int iStatus = fnGetAValue(ItemDescribe, iTID, ref sDevice, ref sTagName, ref sValue, ref iQual);
            if (iStatus != 0 || string.IsNullOrEmpty(sDevice))
                return StatusItemUnknown;
            if (!lstItems.Exists(t => t.TID == iTID))
                lstItems.Add(new Item { TID = iTID, Device = sDevice, TagName = sTagName });
            return 0;
        }

        private static int Resolve(List<Item> lstItems)
        {
            int iStatus = 0;
            Dictionary<string, List<PlantSample>> dicDevice = new Dictionary<string, List<PlantSample>>(StringComparer.OrdinalIgnoreCase);
            foreach (Item item in lstItems)
            {
                List<PlantSample> lstSamples = ReadDevice(dicDevice, item.Device);
                item.Resolved = lstSamples != null && PlantFile.Latest(lstSamples, item.TagName) != null;
                if (!item.Resolved)
                    iStatus = Worse(iStatus, lstSamples == null ? StatusDeviceUnreachable : StatusTagNotInDevice);
            }
            return iStatus;
        }

        // Items that did not resolve are not read.
        private static int Read(List<Item> lstItems, GetAValueDelegate fnGetAValue)
        {
            int iStatus = 0;
            Dictionary<string, List<PlantSample>> dicDevice = new Dictionary<string, List<PlantSample>>(StringComparer.OrdinalIgnoreCase);
            foreach (Item item in lstItems.Where(t => t.Resolved))
            {
                List<PlantSample> lstSamples = ReadDevice(dicDevice, item.Device);
                PlantSample sample = lstSamples == null ? null : PlantFile.Latest(lstSamples, item.TagName);
                if (sample == null)
                {
                    iStatus = Worse(iStatus, lstSamples == null ? StatusDeviceUnreachable : StatusTagNotInDevice);
                    continue;
                }
                string sDevice = item.Device, sTagName = item.TagName, sValue = sample.Value;
                short iQual = sample.Qual;
                iStatus = Worse(iStatus, fnGetAValue(ItemPutValue, item.TID, ref sDevice, ref sTagName, ref sValue, ref iQual));
            }
            return iStatus;
        }

        private static int Write(IEnumerable<Item> items, GetAValueDelegate fnGetAValue)
        {
            int iStatus = 0;
            foreach (Item item in items)
            {
                int iItemStatus = StatusTagNotInDevice;
                if (item.Resolved)
                {
                    string sDevice = item.Device, sTagName = item.TagName, sValue = "";
                    short iQual = 0;
                    iItemStatus = fnGetAValue(ItemGetValue, item.TID, ref sDevice, ref sTagName, ref sValue, ref iQual);
                    if (iItemStatus == 0 && !PlantFile.Append(item.Device, new List<PlantSample> { new PlantSample { Tag = item.TagName, Value = sValue, Qual = iQual } }))
                        iItemStatus = StatusDeviceUnreachable;
                }
                if (iItemStatus == 0 || (m_bIgnoreWriteFailures && iItemStatus > 0))
                    continue;
                iStatus = Worse(iStatus, iItemStatus);
                if (!m_bIgnoreWriteFailures)
                    break;
            }
            return iStatus;
        }

        private static List<PlantSample> ReadDevice(Dictionary<string, List<PlantSample>> dicDevice, string sDevice)
        {
            List<PlantSample> lstSamples;
            if (!dicDevice.TryGetValue(sDevice, out lstSamples))
            {
                lstSamples = PlantFile.ReadSamples(sDevice);
                dicDevice.Add(sDevice, lstSamples);
            }
            return lstSamples;
        }
    }

    // The data server's callback for one item of a list (Lstio.Item* actions); returns 0 or a
    // positive (non-fatal) Lstio status.
    public delegate int GetAValueDelegate(int iAct, int iTID, ref string sDevice, ref string sTagName, ref string sValue, ref short iQual);
}
