/*
 * Parses an arithmetic expression into a tree of IValue nodes (std_lib_utils.cs): numbers
 * (invariant format, with an optional exponent such as 1E-05), + - * / ^, unary minus and
 * parentheses, with the usual precedence; ^ binds tightest and groups to the right. a - b is
 * built as a sum with a negated b, a / b as a product with the reciprocal of b. Spaces are
 * ignored. "2*(3-1)^2" evaluates to 8. Text that is not such an expression throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RalbeVex.Utils
{
    public class ExpressionParser
    {
        private string text;
        private int pos;

        public IValue EvaluateExpression(string expression)
        {
            text = expression ?? string.Empty;
            pos = 0;
            IValue value = ParseSum();
            SkipSpaces();
            if (pos < text.Length)
                throw Error("unexpected '" + text[pos] + "'");
            return value;
        }

        // sum := product (('+' | '-') product)*
        private IValue ParseSum()
        {
            List<IValue> terms = new List<IValue>();
            terms.Add(ParseProduct());
            while (true)
            {
                char op = Peek();
                if (op == '+')
                {
                    pos++;
                    terms.Add(ParseProduct());
                }
                else if (op == '-')
                {
                    pos++;
                    terms.Add(new OperationNegate(ParseProduct()));
                }
                else
                {
                    break;
                }
            }
            return terms.Count == 1 ? terms[0] : new OperationSum(terms.ToArray());
        }

        // product := unary (('*' | '/') unary)*
        private IValue ParseProduct()
        {
            List<IValue> factors = new List<IValue>();
            factors.Add(ParseUnary());
            while (true)
            {
                char op = Peek();
                if (op == '*')
                {
                    pos++;
                    factors.Add(ParseUnary());
                }
                else if (op == '/')
                {
                    pos++;
                    factors.Add(new OperationReciprocal(ParseUnary()));
                }
                else
                {
                    break;
                }
            }
            return factors.Count == 1 ? factors[0] : new OperationProduct(factors.ToArray());
        }

        // unary := ('-' | '+') unary | power
        private IValue ParseUnary()
        {
            char op = Peek();
            if (op == '-')
            {
                pos++;
                return new OperationNegate(ParseUnary());
            }
            if (op == '+')
            {
                pos++;
                return ParseUnary();
            }
            return ParsePower();
        }

        // power := primary ('^' unary)?
        private IValue ParsePower()
        {
            IValue value = ParsePrimary();
            if (Peek() == '^')
            {
                pos++;
                return new OperationPower(value, ParseUnary());
            }
            return value;
        }

        // primary := number | '(' sum ')'
        private IValue ParsePrimary()
        {
            char c = Peek();
            if (c == '(')
            {
                pos++;
                IValue value = ParseSum();
                if (Peek() != ')')
                    throw Error("missing ')'");
                pos++;
                return value;
            }
            return ParseNumber();
        }

        private IValue ParseNumber()
        {
            SkipSpaces();
            int start = pos;
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                pos++;
            if (pos > start && pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
            {
                int exponent = pos + 1;
                if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
                    exponent++;
                if (exponent < text.Length && char.IsDigit(text[exponent]))
                {
                    pos = exponent;
                    while (pos < text.Length && char.IsDigit(text[pos]))
                        pos++;
                }
            }

            double number;
            string numberText = text.Substring(start, pos - start);
            if (numberText.Length == 0 || !double.TryParse(numberText, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw Error(start < text.Length ? "unexpected '" + text[start] + "'" : "unexpected end");
            return new Number(number);
        }

        // The next character that is not a space, or '\0' at the end.
        private char Peek()
        {
            SkipSpaces();
            return pos < text.Length ? text[pos] : '\0';
        }

        private void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        private FormatException Error(string message)
        {
            return new FormatException("Bad expression \"" + text + "\" at " + pos + ": " + message);
        }
    }
}
