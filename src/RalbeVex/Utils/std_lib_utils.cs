/*
 * Builds arithmetic expressions as trees of IValue nodes. A Number leaf holds a double, and each
 * operation node computes Value from its children on every read, so changing a Number changes
 * every expression that contains it. ToString prints the tree fully parenthesized: a sum of 1 and
 * the negation of 2 prints "( 1 + ( -2 ) )" and evaluates to -1.
 */
namespace RalbeVex.Utils
{
    public class Number : IValue
    {
        private double m_Value;

        public Number(double aValue)
        {
            m_Value = aValue;
        }

        public double Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override string ToString()
        {
            // Uses the current culture's number format, so 1.5 may print as "1,5".
            return "" + m_Value + "";
        }
    }

    public class OperationSum : IValue
    {
        private IValue[] m_Values;

        /// <summary>
        /// Flattens nested sums when built: a sum of a and a sum of b and c stores [a, b, c]. One
        /// level is enough because the inner sum was already flat. A new array is stored, whereas
        /// OperationProduct keeps the caller's array.
        /// </summary>
        public OperationSum(params IValue[] aValues)
        {
            var values = new System.Collections.Generic.List<IValue>(aValues.Length);
            foreach (var value in aValues)
            {
                var vSum = value as OperationSum;
                if (vSum == null)
                    values.Add(value);
                else
                    values.AddRange(vSum.m_Values);
            }
            m_Values = values.ToArray();
        }

        public double Value
        {
            // An empty sum evaluates to 0.
            get { return System.Linq.Enumerable.Sum(System.Linq.Enumerable.Select(m_Values, v => v.Value)); }
        }

        public override string ToString()
        {
            return "( " +
                string.Join(" + ",
                System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(m_Values, v => v.ToString())))
                + " )";
        }
    }

    public class OperationProduct : IValue
    {
        private IValue[] m_Values;

        public OperationProduct(params IValue[] aValues)
        {
            m_Values = aValues;
        }

        public double Value
        {
            // Aggregate has no seed, so a product with no operands throws
            // InvalidOperationException; with one operand it returns that operand's value.
            get { return System.Linq.Enumerable.Aggregate(System.Linq.Enumerable.Select(m_Values, v => { return v.Value; }), (v1, v2) => { return v1 * v2; }); }
        }

        public override string ToString()
        {
            return "( " +
                string.Join(" * ",
                System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(m_Values, v => v.ToString())))
                + " )";
        }
    }

    public class OperationPower : IValue
    {
        private IValue m_Value;
        private IValue m_Power;

        public OperationPower(IValue aValue, IValue aPower)
        {
            m_Value = aValue;
            m_Power = aPower;
        }

        public double Value
        {
            get { return System.Math.Pow(m_Value.Value, m_Power.Value); }
        }

        public override string ToString()
        {
            return "( " + m_Value + "^" + m_Power + " )";
        }
    }

    public class OperationNegate : IValue
    {
        private IValue m_Value;

        public OperationNegate(IValue aValue)
        {
            m_Value = aValue;
        }

        public double Value
        {
            get { return -m_Value.Value; }
        }

        public override string ToString()
        {
            return "( -" + m_Value + " )";
        }
    }

    public class OperationReciprocal : IValue
    {
        private IValue m_Value;

        public OperationReciprocal(IValue aValue)
        {
            m_Value = aValue;
        }

        public double Value
        {
            // A zero operand gives infinity under double division, not an exception.
            get { return 1.0 / m_Value.Value; }
        }

        public override string ToString()
        {
            return "( 1/" + m_Value + " )";
        }
    }

}
