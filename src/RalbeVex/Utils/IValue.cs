/*
 * Anything that gives a double on demand through its Value getter.
 */
namespace RalbeVex.Utils
{
    public interface IValue
    {
        double Value { get; }
    }
}
