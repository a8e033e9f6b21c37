/*
 * Choice of data location: project, persistent storage, or either.
 */
namespace RalbeVex.Public
{
    public enum DataType
    {
        Project,
        Persistent,
        PersistentOrProject
    }
}
