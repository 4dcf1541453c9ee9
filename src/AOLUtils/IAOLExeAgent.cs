/*
 * Lets a holder end the executable through a single EndExe call.
 */
namespace AOLUtils
{
    public interface IAOLExeAgent
    {
        void EndExe();
    }
}
