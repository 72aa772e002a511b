using System;
using System.Collections.Generic;

namespace dvmcc
{
    ///@file TExprEval.cs

    /// <summary>
    /// Expression parser and constant folder. A token group is parsed with C precedence into a
    /// tree of TOKEN_METHODCALL nodes: s is the operator or name, SubTokens[0] the receiver or
    /// left operand (null for a plain name or call) and SubTokens[1..] the arguments. A comma
    /// list is a node with s "", and a call without arguments gets one empty "" node, so "f()"
    /// and the name "f" stay apart.
    /// </summary>
    public class TExprEval
    {
        public List<TParseError> ParseErrors = new List<TParseError>();
        public TToken CompiledExpr;

        private List<TToken> tks;
        private int tki;

        // Binary operators from the lowest precedence to the highest; all are left-associative.
        private static readonly string[][] BinaryOps = new string[][] {
            new string[] { "||" }, new string[] { "&&" }, new string[] { "|" }, new string[] { "^" },
            new string[] { "&" }, new string[] { "==", "!=" }, new string[] { "<", "<=", ">", ">=" },
            new string[] { "<<", ">>" }, new string[] { "+", "-" }, new string[] { "*", "/", "%" } };
        private static readonly string[] AssignOps = new string[] { "=", "+=", "-=", "*=", "/=", "%=", "^=" };
        private static readonly string[] UnaryOps = new string[] { "!", "~", "-", "+", "++", "--" };

        /// <summary>
        /// Parses a token group (raw or already bracket-grouped tokens) or takes an already
        /// compiled tree, folds its constants into CompiledExpr and returns its value, or null
        /// when it is not constant.
        /// </summary>
        public object EvaluateExpr(TToken tk)
        {
            CompiledExpr = tk;
            if (tk.Type == TTokenType.TOKEN_GROUP)
                CompiledExpr = ParseList(tk.SubTokens, tk);

            bool ConstantExpr;
            return EvaluateAll(ref CompiledExpr, out ConstantExpr);
        }

        public static int GetInt(object v)
        {
            if (v is int) return (int)v;
            if (v is long) return (int)(long)v;
            if (v is double) return (int)(double)v;
            if (v is bool) return (bool)v ? 1 : 0;
            return 0;
        }

        /// <summary>
        /// Handles the calls that the evaluator does not know; true means handled, with the value
        /// in ret. parlst holds the evaluated receiver and arguments.
        /// </summary>
        public virtual bool EvaluateUserMeth(TToken tk, string cMeth, object[] parlst, out object ret)
        {
            ret = null;
            return false;
        }

        /// <summary>
        /// Returns the value of tk. Sub-nodes are evaluated through this virtual method by
        /// reference, so a subclass may replace them. Names, calls and assignments are not
        /// constant.
        /// </summary>
        protected virtual object EvaluateAll(ref TToken tk, out bool ConstantExpr)
        {
            ConstantExpr = false;
            if (tk == null)
                return null;

            ConstantExpr = true;
            if (tk is TCompiledConstExpr) return ((TCompiledConstExpr)tk).val;
            if (tk.Type == TTokenType.TOKEN_INTEGER) return unchecked((int)tk.GetInt64());
            if (tk.Type == TTokenType.TOKEN_DOUBLE) return tk.GetDouble();
            if (tk.Type == TTokenType.TOKEN_STRING) return tk.GetString();
            // A char literal is its character code, as in C.
            if (tk.Type == TTokenType.TOKEN_CHAR) return tk.GetString().Length > 0 ? (int)tk.GetString()[0] : 0;
            ConstantExpr = false;
            if (tk.Type != TTokenType.TOKEN_METHODCALL)
                return null;

            object[] vals = new object[tk.SubTokens.Count];
            bool allConst = true, firstConst = false;
            for (int i = 0; i < tk.SubTokens.Count; i++)
            {
                TToken sub = tk.SubTokens[i];
                bool c = false;
                if (sub != null)
                    vals[i] = EvaluateAll(ref sub, out c);
                tk.SubTokens[i] = sub;
                allConst &= c;
                firstConst |= c && i == 0;
            }

            object ret = null;
            if (tk.s == "")
            {
                ConstantExpr = allConst && vals.Length > 0;
                return vals.Length > 0 ? vals[vals.Length - 1] : null;
            }
            // A constant left side may decide "&&" and "||" alone: 0 && x is 0, 1 || x is 1.
            if (firstConst && vals.Length == 2 && (tk.s == "&&" || tk.s == "||") && (GetInt(vals[0]) != 0) == (tk.s == "||"))
                ret = tk.s == "||" ? 1 : 0;
            else if (allConst && vals.Length > 0 && IsOperator(tk.s))
            {
                if (tk.s == "?")
                    ret = GetInt(vals[0]) != 0 ? vals[1] : vals[2];
                else
                    ret = Fold(tk.s, vals[0], vals.Length > 1 ? vals[1] : null);
            }
            else if (!IsOperator(tk.s) && EvaluateUserMeth(tk, tk.s, vals, out ret))
            {
                ConstantExpr = true;
                return ret;
            }
            ConstantExpr = ret != null;
            return ret;
        }

        /// <summary>
        /// Operators that fold when their operands are constant; assignments, "++", "--", "[",
        /// "-&gt;" and casts never do.
        /// </summary>
        private static bool IsOperator(string s)
        {
            return s == "?" || Array.IndexOf(UnaryOps, s) >= 0 && s != "++" && s != "--" ||
                Array.Exists(BinaryOps, l => Array.IndexOf(l, s) >= 0);
        }

        /// <summary>
        /// Folds one operator on int or double values; gives null when it cannot (strings,
        /// division by zero).
        /// </summary>
        private static object Fold(string op, object a, object b)
        {
            if (!(a is int || a is double) || (b != null && !(b is int || b is double)))
                return null;

            // Comparisons and logic give 1 or 0; ints compare exactly as doubles.
            double x = Convert.ToDouble(a), y = Convert.ToDouble(b);
            switch (op)
            {
                case "!": return x == 0 ? 1 : 0;
                case "==": return x == y ? 1 : 0;
                case "!=": return x != y ? 1 : 0;
                case "<": return x < y ? 1 : 0;
                case "<=": return x <= y ? 1 : 0;
                case ">": return x > y ? 1 : 0;
                case ">=": return x >= y ? 1 : 0;
                case "&&": return x != 0 && y != 0 ? 1 : 0;
                case "||": return x != 0 || y != 0 ? 1 : 0;
            }

            if (a is double || b is double)
            {
                switch (op)
                {
                    case "+": return b == null ? x : x + y;
                    case "-": return b == null ? -x : x - y;
                    case "*": return x * y;
                    case "/": return y == 0 ? (object)null : x / y;
                }
                return null;
            }

            int i = (int)a, j = b == null ? 0 : (int)b;
            switch (op)
            {
                case "+": return b == null ? i : unchecked(i + j);
                case "-": return b == null ? unchecked(-i) : unchecked(i - j);
                case "*": return unchecked(i * j);
                case "/": return j == 0 ? (object)null : i / j;
                case "%": return j == 0 ? (object)null : i % j;
                case "~": return ~i;
                case "<<": return i << j;
                case ">>": return i >> j;
                case "&": return i & j;
                case "|": return i | j;
                case "^": return i ^ j;
            }
            return null;
        }

        #region Parser
        private TToken NewNode(string s, TToken pos, params TToken[] sub)
        {
            TToken n = new TToken();
            n.Type = TTokenType.TOKEN_METHODCALL;
            n.s = s;
            if (pos != null)
            {
                n.Line = pos.Line;
                n.Column = pos.Column;
            }
            n.SubTokens = new List<TToken>(sub);
            return n;
        }

        private void AddParseError(TToken pos, string msg)
        {
            if (pos == null && tks.Count > 0) pos = tks[tks.Count - 1];
            ParseErrors.Add(new TParseError("", pos == null ? 0 : pos.Line, pos == null ? 0 : pos.Column, TParseError.SEVERITY_ERROR, msg));
        }

        private bool MatchSymbol(int index, params string[] s)
        {
            return index < tks.Count && tks[index].Type == TTokenType.TOKEN_SYMBOL && Array.IndexOf(s, tks[index].s) >= 0;
        }

        private static bool IsOperandEnd(TToken t)
        {
            return t.Type != TTokenType.TOKEN_SYMBOL || t.s == "++" || t.s == "--";
        }

        private static bool IsOperandStart(TToken t)
        {
            return t.Type == TTokenType.TOKEN_WORD || t.Type == TTokenType.TOKEN_INTEGER || t.Type == TTokenType.TOKEN_DOUBLE ||
                t.Type == TTokenType.TOKEN_STRING || t.Type == TTokenType.TOKEN_CHAR || t.Type == TTokenType.TOKEN_METHODCALL ||
                (t.Type == TTokenType.TOKEN_GROUP && t.s == "(");
        }

        /// <summary>
        /// Copies a token list for parsing: raw brackets become groups, a macro value given as
        /// raw text (-D, predefined macros) is tokenized, and a signed literal that follows an
        /// operand is split into the operator and the literal ("b-1" is b - 1).
        /// </summary>
        private List<TToken> Prepare(List<TToken> src, ref int i, string cClose)
        {
            List<TToken> l = new List<TToken>();
            while (i < src.Count)
            {
                TToken t = src[i++];
                if (t.Type == TTokenType.TOKEN_CLOSE_BRACKET)
                {
                    if (t.s != cClose) AddParseError(t, "Unexpected '" + t.s + "'");
                    return l;
                }
                if (t.Type == TTokenType.TOKEN_OPEN_BRACKET)
                {
                    TToken g = new TToken(Prepare(src, ref i, TTokenizer.GetCloseBracket(t.s)));
                    g.s = t.s;
                    g.Line = t.Line;
                    g.Column = t.Column;
                    t = g;
                }
                else if (t.Type == TTokenType.TOKEN_METHODCALL && !(t is TCompiledConstExpr) && t.SubTokens.Count == 0)
                {
                    TCTokenizer tz = new TCTokenizer();
                    tz.IgnoreSPACE = tz.IgnoreCOMMENT = tz.IgnoreNEWLINE = true;
                    tz.ParseAll(t.s);
                    foreach (TToken x in tz.Token.SubTokens)
                    {
                        x.Line = t.Line;
                        x.Column = t.Column;
                    }
                    int j = 0;
                    l.AddRange(Prepare(tz.Token.SubTokens, ref j, null));
                    continue;
                }
                else if ((t.Type == TTokenType.TOKEN_INTEGER || t.Type == TTokenType.TOKEN_DOUBLE) && (t.s[0] == '-' || t.s[0] == '+')
                         && l.Count > 0 && IsOperandEnd(l[l.Count - 1]))
                {
                    TToken sign = new TToken(t);
                    sign.Type = TTokenType.TOKEN_SYMBOL;
                    sign.s = t.s.Substring(0, 1);
                    l.Add(sign);
                    t = new TToken(t);
                    t.s = t.s.Substring(1);
                }
                l.Add(t);
            }
            if (cClose != null)
                AddParseError(src[src.Count - 1], "Expected '" + cClose + "'");
            return l;
        }

        /// <summary>
        /// Parses a comma list into a "" node with one sub-node per item.
        /// </summary>
        private TToken ParseList(List<TToken> list, TToken pos)
        {
            List<TToken> PrevList = tks;
            int PrevIndex = tki;
            int i = 0;

            tks = Prepare(list, ref i, null);
            tki = 0;
            TToken seq = NewNode("", pos);
            while (tki < tks.Count)
            {
                seq.SubTokens.Add(ParseAssign());
                if (!MatchSymbol(tki, ","))
                    break;
                tki++;
            }
            if (tki < tks.Count)
                AddParseError(tks[tki], "Syntax error.");

            tks = PrevList;
            tki = PrevIndex;
            return seq;
        }

        // Assignments are right-associative: a = b = c is a = (b = c).
        private TToken ParseAssign()
        {
            TToken left = ParseCond();
            if (!MatchSymbol(tki, AssignOps))
                return left;
            TToken op = tks[tki++];
            return NewNode(op.s, op, left, ParseAssign());
        }

        private TToken ParseCond()
        {
            TToken cond = ParseBinary(0);
            if (!MatchSymbol(tki, "?"))
                return cond;
            TToken op = tks[tki++];
            TToken a = ParseAssign();
            if (!MatchSymbol(tki, ":"))
                AddParseError(tki < tks.Count ? tks[tki] : null, "Expected ':'");
            else
                tki++;
            return NewNode("?", op, cond, a, ParseCond());
        }

        private TToken ParseBinary(int level)
        {
            if (level == BinaryOps.Length)
                return ParseUnary();

            TToken left = ParseBinary(level + 1);
            while (MatchSymbol(tki, BinaryOps[level]))
            {
                TToken op = tks[tki++];
                left = NewNode(op.s, op, left, ParseBinary(level + 1));
            }
            return left;
        }

        private TToken ParseUnary()
        {
            if (MatchSymbol(tki, UnaryOps))
            {
                TToken op = tks[tki++];
                string s = (op.s == "++" || op.s == "--") ? "pre" + op.s : op.s;
                return NewNode(s, op, ParseUnary());
            }

            // "(type) expr": a group of type words, maybe ending in "*", before an operand.
            if (tki + 1 < tks.Count && tks[tki].Type == TTokenType.TOKEN_GROUP && tks[tki].s == "(" && IsOperandStart(tks[tki + 1]))
            {
                List<TToken> tl = tks[tki].SubTokens;
                int n = tl.Count;
                if (n > 0 && tl[n - 1].Type == TTokenType.TOKEN_SYMBOL && tl[n - 1].s == "*")
                    n--;
                if (n > 0 && tl.GetRange(0, n).TrueForAll(t => t.Type == TTokenType.TOKEN_WORD))
                {
                    TToken type = NewNode("", tks[tki++]);
                    foreach (TToken t in tl)
                    {
                        type.s += (type.s == "" ? "" : " ") + t.s;
                        type.SubTokens.Add(t.Type == TTokenType.TOKEN_WORD ? NewNode(t.s, t) : t);
                    }
                    if (tl.Count == 1)
                        type.SubTokens.Clear();
                    return NewNode("dvmcc_CAST", type, null, type, ParseUnary());
                }
            }

            return ParsePostfix(ParsePrimary());
        }

        private TToken ParsePrimary()
        {
            if (tki >= tks.Count)
            {
                AddParseError(null, "Expression expected.");
                return NewNode("", null);
            }

            TToken t = tks[tki++];
            switch (t.Type)
            {
                case TTokenType.TOKEN_WORD:
                    return NewNode(t.s, t, new TToken[] { null });
                case TTokenType.TOKEN_INTEGER:
                case TTokenType.TOKEN_DOUBLE:
                case TTokenType.TOKEN_STRING:
                case TTokenType.TOKEN_CHAR:
                case TTokenType.TOKEN_METHODCALL:
                    return t;
                case TTokenType.TOKEN_GROUP:
                    // Brackets only group: "(a)" is a, "(a, b)" and "{...}" stay lists.
                    TToken seq = ParseList(t.SubTokens, t);
                    if (t.s != "{" && seq.SubTokens.Count == 1)
                        return seq.SubTokens[0];
                    return seq;
            }
            AddParseError(t, "Syntax error.");
            return NewNode("", t);
        }

        private TToken ParsePostfix(TToken e)
        {
            while (tki < tks.Count)
            {
                TToken t = tks[tki];
                if (t.Type == TTokenType.TOKEN_GROUP && t.s == "(")
                {
                    // A call: the arguments follow the receiver of the name (or of the member
                    // right of "->").
                    TToken fn = (e.s == "->") ? e.SubTokens[1] : e;
                    if (fn.Type != TTokenType.TOKEN_METHODCALL || fn is TCompiledConstExpr || fn.SubTokens.Count != 1 ||
                        fn.s == "" || !(Char.IsLetter(fn.s[0]) || fn.s[0] == '_'))
                        break;
                    tki++;
                    TToken args = ParseList(t.SubTokens, t);
                    if (args.SubTokens.Count == 0)
                        args.SubTokens.Add(NewNode("", t));
                    fn.SubTokens.AddRange(args.SubTokens);
                }
                else if (t.Type == TTokenType.TOKEN_GROUP && t.s == "[")
                {
                    tki++;
                    TToken index = ParseList(t.SubTokens, t);
                    e = NewNode("[", t, e, index.SubTokens.Count == 1 ? index.SubTokens[0] : index);
                }
                else if (MatchSymbol(tki, ".", "->") && tki + 1 < tks.Count && tks[tki + 1].Type == TTokenType.TOKEN_WORD)
                {
                    TToken member = tks[tki + 1];
                    if (t.s == ".")
                        e = NewNode(member.s, member, e);
                    else
                        e = NewNode("->", t, e, NewNode(member.s, member, new TToken[] { null }));
                    tki += 2;
                }
                else if (MatchSymbol(tki, "++", "--"))
                {
                    tki++;
                    e = NewNode(t.s, t, e);
                }
                else break;
            }
            return e;
        }
        #endregion
    }
}
