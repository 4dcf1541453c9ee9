/*
 * Builds a two-level index of TagPDIO entries, keyed first by sDSNameU and then by the upper-cased
 * tag name, and returns "" or an error message with the routine name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AOLUtils
{
    public static class ArrayUtils
    {
        public static string AddTagNameToDicDSNameUTagNameList(string sDSNameU, string sTagName, TagDataType eType, Dictionary<string, Dictionary<string, TagPDIO>> dic)
        {
            string sReturn = "";
            try
            {
                Dictionary<string, TagPDIO> dicTagNameUTagPDIO;
                // The inner dictionary is created the first time a key is used; sDSNameU is used
                // exactly as given, and only the tag name is upper-cased.
                if (!dic.TryGetValue(sDSNameU, out dicTagNameUTagPDIO))
                {
                    dicTagNameUTagPDIO = new Dictionary<string, TagPDIO>();
                    dic.Add(sDSNameU, dicTagNameUTagPDIO);
                }
                string sTagNameU = sTagName.ToUpper();
                // A name that repeats in any case keeps its first entry and data type, and the
                // later call is ignored without an error.
                if (!dicTagNameUTagPDIO.ContainsKey(sTagNameU))
                {
                    dicTagNameUTagPDIO.Add(sTagNameU, new TagPDIO { TagName = sTagName, DataType = eType });
                }
            }
            catch (Exception ex)
            {
                sReturn = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sReturn != "")
            {
                sReturn += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sReturn;
        }
    }
}
