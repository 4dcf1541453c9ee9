// Stand-in for the Excel host that the product used for formula tags. There is no Excel here:
// formula tags are evaluated by AppContentBase.EvaluateAllFormula itself, so there is nothing to
// start or to release.
namespace AOLUtils
{
    public static class FormulaUtils
    {
        public static string CheckAOLExcel()
        {
            return "";
        }
        public static void UnloadExcel()
        {
        }
    }
}
