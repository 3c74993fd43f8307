using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GARSALIX.Components.PDF4NET.Functions
{
    /// <summary>
    /// Runs the program of a PostScript calculator (type 4) function: the inputs are pushed on
    /// the operand stack, the program in braces runs with the operators PDF allows (arithmetic,
    /// relational, boolean and bitwise, if/ifelse, stack), and the stack then holds the outputs.
    /// Numbers are kept as doubles, booleans as bool.
    /// </summary>
    internal static class PostScriptCalculator
    {
        internal static double[] Run(byte[] program, double[] inputs, int outputCount)
        {
            int position = 0;
            string[] tokens = Tokenize(Encoding.ASCII.GetString(program));
            while (position < tokens.Length && tokens[position] != "{")
                position++;
            List<object> procedure = Parse(tokens, ref position);
            List<object> stack = new List<object>();
            foreach (double input in inputs)
                stack.Add(input);
            Execute(procedure, stack);
            if (stack.Count < outputCount)
                throw new InvalidOperationException("The function left " + stack.Count + " values for " + outputCount + " outputs.");
            double[] outputs = new double[outputCount];
            for (int i = 0; i < outputCount; i++)
                outputs[i] = (double)stack[stack.Count - outputCount + i];
            return outputs;
        }

        private static string[] Tokenize(string text)
        {
            return text.Replace("{", " { ").Replace("}", " } ")
                .Split(new[] { ' ', '\t', '\r', '\n', '\f', '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>A procedure from the "{" at position to its "}": numbers, operator names and nested procedures.</summary>
        private static List<object> Parse(string[] tokens, ref int position)
        {
            List<object> procedure = new List<object>();
            for (position++; position < tokens.Length; position++)
            {
                string token = tokens[position];
                double number;
                if (token == "}")
                    return procedure;
                if (token == "{")
                    procedure.Add(Parse(tokens, ref position));
                else if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    procedure.Add(number);
                else
                    procedure.Add(token);
            }
            throw new FormatException("The calculator program has no closing brace.");
        }

        private static void Execute(List<object> procedure, List<object> stack)
        {
            for (int i = 0; i < procedure.Count; i++)
            {
                string name = procedure[i] as string;
                if (name == null)
                    stack.Add(procedure[i]);
                else if (name == "if" || name == "ifelse")
                {
                    List<object> otherwise = name == "ifelse" ? (List<object>)Pop(stack) : null;
                    List<object> then = (List<object>)Pop(stack);
                    if ((bool)Pop(stack))
                        Execute(then, stack);
                    else if (otherwise != null)
                        Execute(otherwise, stack);
                }
                else
                    Apply(name, stack);
            }
        }

        private static object Pop(List<object> stack)
        {
            object top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return top;
        }

        private static double PopNumber(List<object> stack)
        {
            return (double)Pop(stack);
        }

        private static void Apply(string name, List<object> stack)
        {
            double a, b;
            switch (name)
            {
                case "true": stack.Add(true); return;
                case "false": stack.Add(false); return;
                case "pop": Pop(stack); return;
                case "dup": stack.Add(stack[stack.Count - 1]); return;
                case "exch":
                    object top = Pop(stack), below = Pop(stack);
                    stack.Add(top);
                    stack.Add(below);
                    return;
                case "copy":
                    int n = (int)PopNumber(stack);
                    stack.AddRange(stack.GetRange(stack.Count - n, n));
                    return;
                case "index":
                    stack.Add(stack[stack.Count - 1 - (int)PopNumber(stack)]);
                    return;
                case "roll":
                    int shift = (int)PopNumber(stack), count = (int)PopNumber(stack);
                    List<object> rolled = stack.GetRange(stack.Count - count, count);
                    stack.RemoveRange(stack.Count - count, count);
                    for (int i = 0; i < count; i++)
                        stack.Add(rolled[(((i - shift) % count) + count) % count]);
                    return;
                case "not":
                    object value = Pop(stack);
                    stack.Add(value is bool ? (object)!(bool)value : (double)~(long)(double)value);
                    return;
                case "and": case "or": case "xor":
                    object right = Pop(stack), left = Pop(stack);
                    if (left is bool)
                        stack.Add(name == "and" ? (bool)left & (bool)right : name == "or" ? (bool)left | (bool)right : (bool)left ^ (bool)right);
                    else
                    {
                        long l = (long)(double)left, r = (long)(double)right;
                        stack.Add((double)(name == "and" ? l & r : name == "or" ? l | r : l ^ r));
                    }
                    return;
                case "eq": case "ne":
                    object second = Pop(stack), first = Pop(stack);
                    stack.Add(first.Equals(second) == (name == "eq"));
                    return;
            }
            if (IsUnary(name))
            {
                stack.Add(Unary(name, PopNumber(stack)));
                return;
            }
            b = PopNumber(stack);
            a = PopNumber(stack);
            switch (name)
            {
                case "add": stack.Add(a + b); break;
                case "sub": stack.Add(a - b); break;
                case "mul": stack.Add(a * b); break;
                case "div": stack.Add(a / b); break;
                case "idiv": stack.Add((double)((long)a / (long)b)); break;
                case "mod": stack.Add((double)((long)a % (long)b)); break;
                case "exp": stack.Add(Math.Pow(a, b)); break;
                case "atan":
                    double angle = Math.Atan2(a, b) * 180 / Math.PI;
                    stack.Add(angle < 0 ? angle + 360 : angle);
                    break;
                case "bitshift":
                    stack.Add((double)(b >= 0 ? (long)a << (int)b : (long)a >> (int)-b));
                    break;
                case "gt": stack.Add(a > b); break;
                case "ge": stack.Add(a >= b); break;
                case "lt": stack.Add(a < b); break;
                case "le": stack.Add(a <= b); break;
                default: throw new FormatException("Unknown calculator operator " + name + ".");
            }
        }

        private static bool IsUnary(string name)
        {
            return Array.IndexOf(new[] { "abs", "neg", "ceiling", "floor", "round", "truncate", "cvi", "cvr",
                "sqrt", "sin", "cos", "ln", "log" }, name) >= 0;
        }

        /// <summary>Angles are in degrees; round takes .5 up, as PostScript does.</summary>
        private static double Unary(string name, double x)
        {
            switch (name)
            {
                case "abs": return Math.Abs(x);
                case "neg": return -x;
                case "ceiling": return Math.Ceiling(x);
                case "floor": return Math.Floor(x);
                case "round": return Math.Floor(x + 0.5);
                case "truncate": case "cvi": return Math.Truncate(x);
                case "sqrt": return Math.Sqrt(x);
                case "sin": return Math.Sin(x * Math.PI / 180);
                case "cos": return Math.Cos(x * Math.PI / 180);
                case "ln": return Math.Log(x);
                case "log": return Math.Log10(x);
                default: return x;
            }
        }
    }
}
