/*
 * Empty interface used to pass a project object; it declares no members.
 */
namespace AOLUtils
{
    public interface IAOLProject
    {
    }
}
