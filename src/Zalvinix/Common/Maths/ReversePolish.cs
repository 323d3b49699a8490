/*
 * An arithmetic expression over numbers and named variables (+, -, *, /, parentheses, unary minus),
 * kept in reverse Polish order. Variable values come from variableGetterFunction when Calculate
 * runs. A malformed expression, or a variable with no getter to read it, makes Calculate throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zalvinix.Common.Maths
{
    public class ReversePolish
    {
        public delegate double VariableGetterDelegate(string variable);

        /// <summary>
        /// One item of the expression: an operator ('~' is unary minus), a number or a variable.
        /// </summary>
        private struct Token
        {
            public char op;
            public double number;
            public string variable;
        }

        private List<Token> mTokens = new List<Token>();
        private string mError;

        public VariableGetterDelegate variableGetterFunction { get; set; }

        public ReversePolish(string expression)
        {
            mError = Parse(expression ?? "");
        }

        public void GetVariables(List<string> list)
        {
            foreach (var token in mTokens)
            {
                if (token.variable != null && !list.Contains(token.variable))
                {
                    list.Add(token.variable);
                }
            }
        }

        public double Calculate()
        {
            if (mError != null)
            {
                throw new FormatException(mError);
            }
            var stack = new Stack<double>();
            foreach (var token in mTokens)
            {
                if (token.variable != null)
                {
                    if (variableGetterFunction == null)
                    {
                        throw new InvalidOperationException("No getter for variable '" + token.variable + "'");
                    }
                    stack.Push(variableGetterFunction(token.variable));
                }
                else if (token.op == '\0')
                {
                    stack.Push(token.number);
                }
                else if (token.op == '~')
                {
                    stack.Push(-stack.Pop());
                }
                else
                {
                    double b = stack.Pop();
                    double a = stack.Pop();
                    switch (token.op)
                    {
                        case '+': stack.Push(a + b); break;
                        case '-': stack.Push(a - b); break;
                        case '*': stack.Push(a * b); break;
                        default: stack.Push(a / b); break;
                    }
                }
            }
            return stack.Pop();
        }

        private static int Priority(char op)
        {
            switch (op)
            {
                case '~': return 3;
                case '*':
                case '/': return 2;
                case '+':
                case '-': return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// Shunting-yard: operands go straight out, operators wait on a stack until one of lower
        /// priority comes. Returns the error, or null when the expression is well formed.
        /// </summary>
        private string Parse(string expression)
        {
            var ops = new Stack<char>();
            bool expectOperand = true;
            int depth = 0;
            int i = 0;
            while (i < expression.Length)
            {
                char c = expression[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (char.IsDigit(c) || c == '.')
                {
                    int start = i;
                    while (i < expression.Length && (char.IsDigit(expression[i]) || expression[i] == '.')) { i++; }
                    double number;
                    if (!expectOperand || !double.TryParse(expression.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        return "Unexpected number at " + start;
                    }
                    mTokens.Add(new Token() { number = number });
                    depth++;
                    expectOperand = false;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < expression.Length && (char.IsLetterOrDigit(expression[i]) || expression[i] == '_' || expression[i] == '.')) { i++; }
                    if (!expectOperand)
                    {
                        return "Unexpected variable at " + start;
                    }
                    mTokens.Add(new Token() { variable = expression.Substring(start, i - start) });
                    depth++;
                    expectOperand = false;
                }
                else if (c == '(')
                {
                    if (!expectOperand)
                    {
                        return "Unexpected '(' at " + i;
                    }
                    ops.Push(c);
                    i++;
                }
                else if (c == ')')
                {
                    if (expectOperand)
                    {
                        return "Unexpected ')' at " + i;
                    }
                    while (ops.Count > 0 && ops.Peek() != '(')
                    {
                        depth = Output(ops.Pop(), depth);
                    }
                    if (ops.Count == 0)
                    {
                        return "Unmatched ')' at " + i;
                    }
                    ops.Pop();
                    i++;
                }
                else if (c == '+' || c == '-' || c == '*' || c == '/')
                {
                    char op = c;
                    if (expectOperand)
                    {
                        if (c != '-')
                        {
                            return "Unexpected '" + c + "' at " + i;
                        }
                        op = '~';
                    }
                    else
                    {
                        while (ops.Count > 0 && Priority(ops.Peek()) >= Priority(op))
                        {
                            depth = Output(ops.Pop(), depth);
                        }
                    }
                    ops.Push(op);
                    expectOperand = true;
                    i++;
                }
                else
                {
                    return "Unexpected '" + c + "' at " + i;
                }
            }
            if (expectOperand)
            {
                return "Expression ends without an operand";
            }
            while (ops.Count > 0)
            {
                char op = ops.Pop();
                if (op == '(')
                {
                    return "Unmatched '('";
                }
                depth = Output(op, depth);
            }
            return depth == 1 ? null : "Malformed expression";
        }

        private int Output(char op, int depth)
        {
            mTokens.Add(new Token() { op = op });
            return op == '~' ? depth : depth - 1;
        }
    }
}
