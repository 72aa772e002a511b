using System;
using System.Collections.Generic;
using System.Globalization;

namespace dvmcc
{
    partial class export_nvmcc
    {
        /// <summary>
        /// Writes a statement or an expression of the compiled tree as text and moves SourcePos to
        /// its line, so the line map and the #line markers point at the original source.
        /// firstToken 0 means "not inside an expression", so the caller may add a ";". The result
        /// tells whether the caller must add it (0), whether it is written (1) or whether the
        /// construct ended its own line (2). Operators nested in an expression are written in
        /// brackets, so the tree's precedence is kept.
        /// </summary>
        int SaveCode(TToken tk, int firstToken)
        {
            if (IsNull(tk))
            {
                return SemiColonNeedAdded;
            }
            if (tk.Line != 0)
            {
                SourcePos.SourceLine = tk.Line;
            }
            if (tk is TExprVarDecl)
            {
                SaveInstanceVarList((TExprVarDecl)tk, false);
                return SemiColonNeedAdded;
            }
            if (tk is TCompiledConstExpr)
            {
                Write(GetConstText(((TCompiledConstExpr)tk).val));
                return SemiColonNeedAdded;
            }
            if (tk.Type == TTokenType.TOKEN_GROUP)// a block of statements
            {
                if (tk.SubTokens.Count == 0)
                {
                    return SemiColonNeedAdded;
                }
                WriteLine("{");
                IndentLevel++;
                foreach (TToken st in tk.SubTokens)
                {
                    if (SaveSingleInstruction(st) != GenSemiColonHandled)
                    {
                        WriteLine(";");
                    }
                }
                IndentLevel--;
                Write("}");
                return SemiColonAlreadyPresent;
            }
            if (tk.Type != TTokenType.TOKEN_METHODCALL)
            {
                Write(tk.s);
                return SemiColonNeedAdded;
            }
            short ret = GenerateCodeForSpecialInstruction(tk);
            if (ret != SemiColonNeedAdded)
            {
                return ret;
            }

            string s = tk.s;
            string op = (s == "pre++" || s == "pre--") ? s.Substring(3) : s;
            List<TToken> sub = tk.SubTokens;
            bool inBrackets = WithinExpression > 0;
            WithinExpression++;
            if (s == "")
            {
                // A list: an initial value in braces, otherwise in brackets; an empty list is
                // the argument list of a call without arguments.
                if (sub.Count > 0)
                {
                    Write(InitValueExpr ? "{" : "(");
                    for (int i = 0; i < sub.Count; i++)
                    {
                        if (i > 0)
                        {
                            Write(", ");
                        }
                        SaveSingleInstruction(sub[i]);
                    }
                    Write(InitValueExpr ? "}" : ")");
                }
            }
            else if (s == "[")
            {
                SaveCode(sub[0], 0);
                Write("[");
                SaveSingleInstruction(sub[1]);
                Write("]");
            }
            else if (s == "->")
            {
                SaveCode(sub[0], 0);
                Write("->");
                SaveCode(sub[1], 0);
            }
            else if (s == "dvmcc_CAST")
            {
                Write("dvmcc_CAST(" + sub[1].s + ", ");
                SaveSingleInstruction(sub[2]);
                Write(")");
            }
            else if (Char.IsLetter(op[0]) || op[0] == '_')
            {
                // name, member, call; the receiver "this" that the linker gives to locals is
                // not written
                if (!IsNull(sub[0]) && sub[0].s != "this")
                {
                    SaveCode(sub[0], 0);
                    Write(".");
                }
                Write(s);
                if (sub.Count > 1)
                {
                    Write("(");
                    for (int i = 1; i < sub.Count; i++)
                    {
                        if (i > 1)
                        {
                            Write(", ");
                        }
                        SaveSingleInstruction(sub[i]);
                    }
                    Write(")");
                }
            }
            else
            {
                // operators
                if (inBrackets)
                {
                    Write("(");
                }
                if (s == "?")
                {
                    SaveCode(sub[0], 0);
                    Write(" ? ");
                    SaveCode(sub[1], 0);
                    Write(" : ");
                    SaveCode(sub[2], 0);
                }
                else if (sub.Count > 1)
                {
                    SaveCode(sub[0], 0);
                    Write(" " + s + " ");
                    SaveCode(sub[1], 0);
                }
                else if (s == "++" || s == "--")
                {
                    SaveCode(sub[0], 0);
                    Write(s);
                }
                else
                {
                    Write(op);
                    SaveCode(sub[0], 0);
                }
                if (inBrackets)
                {
                    Write(")");
                }
            }
            WithinExpression--;
            return SemiColonNeedAdded;
        }

        /// <summary>
        /// A constant as C text: strings quoted with their escapes, doubles always with a point.
        /// </summary>
        static string GetConstText(object val)
        {
            if (val is string)
            {
                return "\"" + ((string)val).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";
            }
            if (val is double)
            {
                string d = ((double)val).ToString("R", CultureInfo.InvariantCulture);
                return (d.Contains(".") || d.Contains("E")) ? d : d + ".0";
            }
            return Convert.ToString(val, CultureInfo.InvariantCulture);
        }
    }
}
