using BelneLia.AO.DUtils;

namespace AOLUtils
{
    public partial class AppContentBase
    {
        // The data server's side of the list I/O callback: gives an item's device and tag name
        // (Lstio.ItemDescribe), gives the value to write (ItemGetValue) or takes a value read into
        // the CVTB (ItemPutValue). Returns 0 or a non-fatal Lstio status.
        public static int GetAValueForDataServer(int iAct, int iTID, ref string sDevice, ref string sTagName, ref string sValue, ref short iQual)
        {
            TagInSsd tagIn;
            TagCVTB tagCVTB;
            float fValue;
            string sTID = iTID.ToString();
            if (!m_dicTIDTagInSsd.TryGetValue(sTID, out tagIn) || !m_dicTIDTagCVTB.TryGetValue(sTID, out tagCVTB))
                return Lstio.StatusItemUnknown;
            bool bString = tagCVTB.ValueDataType == (short)TagDataType.String;
            if (iAct == Lstio.ItemDescribe)
            {
                sDevice = tagIn.CIMIODevice;
                sTagName = string.IsNullOrEmpty(tagIn.CIMIOSource) ? tagIn.Name : tagIn.CIMIOSource;
            }
            else if (iAct == Lstio.ItemGetValue)
            {
                sValue = bString ? tagCVTB.CharVal ?? "" : PlantFile.FormatValue(tagCVTB.Value);
                iQual = tagCVTB.ValQual;
            }
            else if (iAct != Lstio.ItemPutValue)
                return Lstio.StatusItemUnknown;
            // Output tags are written by this server and never read back.
            else if (tagIn.DCSReadIgnore != 0)
                return 0;
            else if (bString)
            {
                tagCVTB.CharVal = sValue;
                tagCVTB.ValQual = iQual;
            }
            else if (PlantFile.ParseValue(sValue, out fValue))
            {
                ClampToLimits(tagCVTB, ref fValue, ref iQual);
                tagCVTB.Value = fValue;
                tagCVTB.ValQual = iQual;
            }
            else
                return Lstio.StatusBadValue;
            return 0;
        }

        // A good numeric value beyond a limit whose clamp flag is set takes that limit, quality
        // clamped.
        public static void ClampToLimits(TagCVTB tagCVTB, ref float fValue, ref short iQual)
        {
            if (iQual != (short)DataQuality.Good || tagCVTB.ValueDataType == (short)TagDataType.String)
                return;
            if (tagCVTB.UpperLimitClampFlag != 0 && fValue > tagCVTB.UpperLimit)
                fValue = (float)tagCVTB.UpperLimit;
            else if (tagCVTB.LowerLimitClampFlag != 0 && fValue < tagCVTB.LowerLimit)
                fValue = (float)tagCVTB.LowerLimit;
            else
                return;
            iQual = (short)TagValueQuality.tvqClamped;
        }
    }
}
