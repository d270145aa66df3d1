// Replacement for the outside expression evaluator OracleEvaluator, which can't be had here. It is
// written from its callers in the covenant module alone: an expression is parsed by Analyze into a
// symbol table and a root, and EvaluateExpression computes the root in decimal arithmetic
// (+ - * /, parentheses, unary minus, numbers) from the values given for the symbols. A symbol is
// written between '#' (#EBITDA#) or as a bare name (VALUE_1).
using System;
using System.Collections;
using System.Globalization;

namespace OracleEvaluator
{
    /// <summary>
    /// Result of Analyze: the symbols of the expression as written, each once, and the root to
    /// evaluate.
    /// </summary>
    public class ExpressionInfo
    {
        public Hashtable SymbolTable = new Hashtable();
        public object Root;
    }

    public class Evaluator
    {
        private readonly string mExpression;
        private int mPos;
        private ExpressionInfo mInfo;

        public Evaluator(string expression)
        {
            mExpression = expression ?? string.Empty;
        }

        /// <summary>
        /// Parses the expression; throws on a syntax error.
        /// </summary>
        public ExpressionInfo Analyze()
        {
            mPos = 0;
            mInfo = new ExpressionInfo();
            mInfo.Root = ParseSum();
            SkipSpaces();
            if (mPos < mExpression.Length)
                throw new FormatException("Unexpected '" + mExpression[mPos] + "' at position " + mPos + ".");
            return mInfo;
        }

        /// <summary>
        /// Computes a root given by Analyze. A symbol missing from values, or a division by zero,
        /// throws.
        /// </summary>
        public static object EvaluateExpression(object root, Hashtable values)
        {
            return ((Func<Hashtable, decimal>)root)(values);
        }

        private Func<Hashtable, decimal> ParseSum()
        {
            Func<Hashtable, decimal> left = ParseProduct();
            while (Next('+') || Next('-'))
            {
                char op = mExpression[mPos - 1];
                Func<Hashtable, decimal> l = left, r = ParseProduct();
                left = op == '+' ? (Func<Hashtable, decimal>)(v => l(v) + r(v)) : v => l(v) - r(v);
            }
            return left;
        }

        private Func<Hashtable, decimal> ParseProduct()
        {
            Func<Hashtable, decimal> left = ParseUnary();
            while (Next('*') || Next('/'))
            {
                char op = mExpression[mPos - 1];
                Func<Hashtable, decimal> l = left, r = ParseUnary();
                left = op == '*' ? (Func<Hashtable, decimal>)(v => l(v) * r(v)) : v => l(v) / r(v);
            }
            return left;
        }

        private Func<Hashtable, decimal> ParseUnary()
        {
            if (Next('-'))
            {
                Func<Hashtable, decimal> operand = ParseUnary();
                return v => -operand(v);
            }
            if (Next('('))
            {
                Func<Hashtable, decimal> inner = ParseSum();
                if (!Next(')'))
                    throw new FormatException("Missing ')' at position " + mPos + ".");
                return inner;
            }
            int start = mPos;
            if (start < mExpression.Length && mExpression[start] == '#')
            {
                int end = mExpression.IndexOf('#', start + 1);
                if (end < 0)
                    throw new FormatException("Unclosed symbol at position " + start + ".");
                mPos = end + 1;
                return Symbol(mExpression.Substring(start, mPos - start));
            }
            while (mPos < mExpression.Length && (char.IsLetterOrDigit(mExpression[mPos]) || mExpression[mPos] == '_' || mExpression[mPos] == '.'))
                mPos++;
            string token = mExpression.Substring(start, mPos - start);
            if (token.Length == 0)
                throw new FormatException("Operand expected at position " + start + ".");
            if (char.IsDigit(token[0]) || token[0] == '.')
            {
                decimal number = decimal.Parse(token, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                return v => number;
            }
            return Symbol(token);
        }

        private Func<Hashtable, decimal> Symbol(string symbol)
        {
            mInfo.SymbolTable[symbol] = symbol;
            return v =>
            {
                if (!v.ContainsKey(symbol))
                    throw new ArgumentException("No value for the symbol " + symbol + ".");
                return Convert.ToDecimal(v[symbol], CultureInfo.InvariantCulture);
            };
        }

        private bool Next(char c)
        {
            SkipSpaces();
            if (mPos < mExpression.Length && mExpression[mPos] == c)
            {
                mPos++;
                return true;
            }
            return false;
        }

        private void SkipSpaces()
        {
            while (mPos < mExpression.Length && char.IsWhiteSpace(mExpression[mPos]))
                mPos++;
        }
    }
}
