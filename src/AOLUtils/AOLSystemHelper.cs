using System.Collections.Generic;
using System.Collections.Specialized;

namespace AOLUtils
{
    public static class AOLSystemHelper
    {
        public static NameValueCollection m_nvcSigNameWithStatID;
        // The configuration client's time stamp (OLE date); -1 = not set.
        public static double m_dCfgClientTimeStamp = -1d;

        // The model-wise status signals, in the order of the first slots of the signal values a
        // client pulls (DMaster.PullInfoFromDataServer): status ID -> signal name.
        public static string InitializeAOLSignalInDB()
        {
            NameValueCollection nvcSigNameWithStatID = new NameValueCollection();
            nvcSigNameWithStatID.Add("0", "SigOptStat");
            nvcSigNameWithStatID.Add("1", "SigFullStat");
            nvcSigNameWithStatID.Add("2", "SigRmpStat");
            m_nvcSigNameWithStatID = nvcSigNameWithStatID;
            return "";
        }
        public static void InitializeCfgTimeStamp()
        {
            m_dCfgClientTimeStamp = -1d;
        }
        public static void InitializeSchema()
        {
            // TagValsTemp stages the rows of TagVals, so the two have the same columns.
            string sTagVals = "TID int NOT NULL, [Value] float NULL, CharVal nvarchar(255) NULL, Quality nvarchar(10) NULL";
            Dictionary<string, string> dicSchema = new Dictionary<string, string>();
            dicSchema.Add("ProcessValues", SchemaUtils.GetProcValsSchema());
            dicSchema.Add("TagVals", sTagVals);
            dicSchema.Add("TagValsTemp", sTagVals);
            dicSchema.Add("CliSettings", "ComputerName nvarchar(255) NOT NULL PRIMARY KEY, UGUIInteractive bit NOT NULL DEFAULT 0");
            dicSchema.Add("GlobalTimeStamps", "Name nvarchar(255) NOT NULL PRIMARY KEY, OADate float NOT NULL");
            SchemaUtils.m_dicRunInfoTableSchema = dicSchema;
        }
        public static void ResetCfgClientTimeStamp(double dTime)
        {
            m_dCfgClientTimeStamp = dTime;
        }
    }
}
