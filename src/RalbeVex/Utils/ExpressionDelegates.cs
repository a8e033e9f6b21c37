/*
 * Delegates for functions that take any number of doubles and return one value or an array.
 */
namespace RalbeVex.Utils
{
    public delegate double ExpressionDelegate(params double[] aParams);

    public delegate double[] MultiResultDelegate(params double[] aParams);
}
