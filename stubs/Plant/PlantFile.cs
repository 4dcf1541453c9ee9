// Stand-in for the plant itself: the files that the DCS list I/O stand-in (Lstio.cs) and the
// historian stand-in (PlantHistorian.cs) share. Each device or data source NAME is the text file
// <ProjectTopDir>/Plant/<NAME>.txt with one line per sample:
//     TAG<TAB>yyyy-MM-dd HH:mm:ss<TAB>value<TAB>quality code (0 good, 1 bad, ... 6 initial value)
// A tag's last line is its current value; a write appends a line; a missing file is a device or
// data source that cannot be reached. Lines that do not parse are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace AOLUtils
{
    public class PlantSample
    {
        public string Tag;
        public DateTime Time;
        public string Value;
        public short Qual;
    }

    public static class PlantFile
    {
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        public static string FolderPathName
        {
            get { return Path.Combine(AppContentBase.ProjectTopDir, "Plant"); }
        }

        public static string FilePathName(string sName)
        {
            return Path.Combine(FolderPathName, sName + ".txt");
        }

        // The samples of one device or data source in file order; null when its file is missing.
        public static List<PlantSample> ReadSamples(string sName)
        {
            string sFile = FilePathName(sName);
            if (!File.Exists(sFile))
                return null;
            List<PlantSample> lstSamples = new List<PlantSample>();
            DateTime dt;
            short iQual;
            foreach (string sLine in File.ReadAllLines(sFile))
            {
                string[] arrFields = sLine.Split('\t');
                if (arrFields.Length == 4 && arrFields[0] != ""
                    && DateTime.TryParseExact(arrFields[1], TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                    && short.TryParse(arrFields[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out iQual))
                {
                    lstSamples.Add(new PlantSample { Tag = arrFields[0], Time = dt, Value = arrFields[2], Qual = iQual });
                }
            }
            return lstSamples;
        }

        public static PlantSample Latest(List<PlantSample> lstSamples, string sTag)
        {
            return lstSamples.FindLast(s => string.Equals(s.Tag, sTag, StringComparison.OrdinalIgnoreCase));
        }

        // Appends the samples stamped now; false when the file is missing (nothing is written).
        public static bool Append(string sName, List<PlantSample> lstSamples)
        {
            string sFile = FilePathName(sName);
            if (!File.Exists(sFile))
                return false;
            StringBuilder sb = new StringBuilder();
            string sNow = DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture);
            foreach (PlantSample s in lstSamples)
            {
                sb.Append(s.Tag + "\t" + sNow + "\t" + s.Value + "\t" + s.Qual.ToString(CultureInfo.InvariantCulture) + Environment.NewLine);
            }
            File.AppendAllText(sFile, sb.ToString());
            return true;
        }

        public static string FormatValue(float fValue)
        {
            return fValue.ToString("R", CultureInfo.InvariantCulture);
        }

        public static bool ParseValue(string sValue, out float fValue)
        {
            return float.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
        }
    }
}
