using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace AOLUtils
{
    public static class MessageUtils
    {
        public static void LogMessageToSSDLog(string sLogFile, string sMsg, bool bFlag = false)
        {
            throw new NotImplementedException();
        }
        public static void LogMessage(string sLogFile, string sMsg)
        {
            throw new NotImplementedException();
        }
        public static void EnqueueMessage(string sMsg, bool bFlag)
        {
            throw new NotImplementedException();
        }
        public static void CheckSSDLogSize(string sLogFile, int iMaxSize)
        {
            throw new NotImplementedException();
        }
        public static void CheckSSDLstIOSize(string sLogFile, int iMaxSize)
        {
            throw new NotImplementedException();
        }
        public static void DeleteSSDLog(string sLogFile)
        {
            throw new NotImplementedException();
        }
        public static string GetAllMessagesForDataServerUI(out string[] arrLine, out int head)
        {
            throw new NotImplementedException();
        }
    }
}
