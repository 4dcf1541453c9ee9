/*
 * Keeps a fixed ring of byte samples that a caller fills one slot at a time: AdvancePointer moves
 * a cursor forward and wraps it to zero past the last slot, and SetValue writes into the slot
 * under the cursor. The cursor starts at -1, so AdvancePointer must run before the first SetValue.
 * AdvancePointer and SetValue return any error as text with the routine name, while InitializeData
 * throws it.
 */
using System;
namespace WelveNex
{
    [Serializable]
    public class SSDStatistics
    {
        public double TimeOfLastUpdateStatisticsCall = 0;
        public int StatisticsDataPointer = -1;
        /// <summary>
        /// The buffer holds 62*24*6*10 = 89,280 bytes, so valid indexes run from 0 to 89,279.
        /// </summary>
        public byte[] m_arrData = new byte[(62 * 24 * 6 * 10)];
        public SSDStatistics()
        {
            InitializeData();
        }
        public void InitializeData()
        {
            string ret = "";
            try
            {
                int l;
                for (l = 0; l < (62 * 24 * 6 * 10); l++)
                {
                    m_arrData[l] = 0;
                }
            }
            catch (Exception excep) { ret = excep.Message + Environment.NewLine + excep.StackTrace; }
            if (ret.Length > 0) { ret += Environment.NewLine + "Routine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().ToString(); throw new Exception(ret); }
        }
        public string AdvancePointer()
        {
            string ret = "";
            try
            {
                StatisticsDataPointer++;
                // At 89,279 the increment gives 89,280, which resets to 0, so the next write lands
                // on the oldest slot.
                if (StatisticsDataPointer >= (62 * 24 * 6 * 10))
                {
                    StatisticsDataPointer = 0;
                }
            }
            catch (Exception excep)
            {
                ret = excep.Message + Environment.NewLine + excep.StackTrace;
            }
            if (ret.Length > 0) { ret += Environment.NewLine + "Routine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().ToString(); }
            return ret;
        }
        public string SetValue(byte byteIn)
        {
            string ret = "";
            try
            {
                // While the pointer is still -1, this index is out of range, and the exception
                // comes back as the returned message.
                m_arrData[StatisticsDataPointer] = byteIn;
            }
            catch (Exception excep)
            {
                ret = excep.Message + Environment.NewLine + excep.StackTrace;
            }
            if (ret.Length > 0) { ret += Environment.NewLine + "Routine=" + System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().ToString(); }
            return ret;
        }
    }
}
