/*
 * Result of a word query: success, error, timeout or empty.
 */
namespace RalbeVex.Public
{
    public enum AY_QueryWordStatus
    {
        QueryWordSuccess,
        QueryWordError,
        QueryWordTimeout,
        QueryWordEmpty
    }
}
