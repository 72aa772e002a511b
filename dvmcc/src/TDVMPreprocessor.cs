/*
 * Runs a C-style preprocessor over source text. The text is tokenized, then one pass over the
 * token list carries out directive lines and expands macros in place, deleting each directive line
 * together with any conditional block it skips. The virtual ParseTokens then sees the finished
 * list. The cursor pair tks/tki is shared by the helpers; ParseText and ReplacePreprocessorMacro
 * save and restore it, so an #include can run a fresh ParseText on the other file and macro bodies
 * and arguments can be expanded as separate lists. MacroList, IncludedModule and ParseErrors are
 * shared by all files of one run, so definitions made in an included file stay visible to the file
 * that included it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace dvmcc
{
    public class TDVMPreprocessor
    {
        /// <summary>
        /// Excluded from XML serialization. It is only read at #include, where it bypasses the
        /// exact-path check on IncludedModule; the file-name check in AlreadyIncluded that follows
        /// still applies.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool AnsiC = false;
        /// <summary>
        /// Searched from the last entry to the first, and only after the path as written and the
        /// including file's own directory have failed.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<String> IncludeDirectoryList = new List<string>();
        /// <summary>
        /// Collects tokenizer, directive and expression messages, each tagged with the file name
        /// current when it was raised. Warnings are kept here too, but TotalErrors does not count
        /// them.
        /// </summary>
        public List<TParseError> ParseErrors = new List<TParseError>();
        /// <summary>
        /// Entries use '/' separators and have ".lib" replaced by ".c". Each entry is added before
        /// its file is parsed, so a file that includes itself stops at the second #include.
        /// </summary>
        public List<String> IncludedModule = new List<string>();  // List of included modules (by file)
        /// <summary>
        /// GetMacro returns the first entry with a matching name, and #undef removes the last one.
        /// A redefinition is never added, so normally at most one entry exists per name.
        /// </summary>
        public List<TMacroDef> MacroList = new List<TMacroDef>();

        /// <summary>
        /// Path of the file being parsed, with '/' separators. It gives error positions and the
        /// directory for relative #include lookup, and ParseFile restores the previous value after
        /// a nested file.
        /// </summary>
        protected string FileName;

        protected List<TToken> tks;     // Token stream to be parsed (could be the origin list or one of its subtoken list)
        protected int tki;              // Token stream index

        /// <summary>
        /// Counts the conditionals still open in the current token list. ParseText resets it for
        /// each text, so every file must close its own #if blocks. SkipToEndif lowers it at the
        /// matching #endif.
        /// </summary>
        private int NestedPreprocessorIf = 0;
        private HashSet<TToken> HeldBack = new HashSet<TToken>();  // Names the recursion guard left unexpanded
        /// <summary>
        /// Recomputed on every read by scanning ParseErrors and counting entries at or above
        /// SEVERITY_ERROR.
        /// </summary>
        public int TotalErrors
        {
            get
            {
                int nErr = 0;
                foreach (TParseError err in ParseErrors)
                {
                    if (err.Severity >= TParseError.SEVERITY_ERROR)
                        nErr++;
                }
                return nErr;
            }
        }




        /// <summary>
        /// FileName is set here first because ParseFile saves the current value and restores it
        /// afterwards, so after a successful run FileName holds the given path.
        /// </summary>
        public void Compile(string cFile)
        {
            FileName = cFile;
            ParseFile(cFile);
        }

        /// <summary>
        /// Reads the whole file and hands it to ParseText. For a file that does not exist, it
        /// writes to the console and returns without adding a parse error.
        /// </summary>
        public void ParseFile(string cFile)
        {
            string cPrevFileName = FileName;
            FileName = cFile.Replace("\\", "/");

            if (!File.Exists(cFile))
            {
                Console.WriteLine("File " + cFile + " does not exist.");
                return;
            }

            string cSource = File.ReadAllText(cFile);

            ParseText(cSource);

            FileName = cPrevFileName;
        }

        /// <summary>
        /// Tokenizes the text with comments and spaces dropped. TTokenizerPreprocessor returns
        /// newline tokens only where a directive line ends, so a directive ends at a newline while
        /// ordinary code, including macro calls, may span lines. Errors from the tokenizer are
        /// copied with FileName attached.
        /// </summary>
        public void ParseText(string cSource)
        {
            TTokenizerPreprocessor tz = new TTokenizerPreprocessor();

            tz.IgnoreCOMMENT = true;
            tz.IgnoreNEWLINE = false;
            tz.IgnoreSPACE = true;
            tz.GroupBrackets = false;

            tz.ParseAll(cSource);
            for (int i = 0; i < tz.ParseErrors.Count; i++)
                ParseErrors.Add(new TParseError(FileName, tz.ParseErrors[i].Line, tz.ParseErrors[i].Column, tz.ParseErrors[i].Severity, tz.ParseErrors[i].Error));

            // An empty token list returns here, before any state is swapped. This also keeps
            // AddParseError from indexing into an empty list.
            if (tz.Token.SubTokens.Count == 0)
                return;

            // The caller's cursor and nesting count are saved, because ParseText is re-entered
            // through #include from the middle of another file's pass.
            List<TToken> PrevTokenList = tks;
            int PrevIndex = tki;
            int PrevNestedIf = NestedPreprocessorIf;

            tks = tz.Token.SubTokens;
            tki = 0;
            NestedPreprocessorIf = 0;

            // The last token is taken before the list is rewritten, so its position is available
            // for the unbalanced-#endif error after tki has run past the end.
            TToken EOF = tks[tks.Count - 1];

            while (tki < tks.Count)
            {
                // Both calls rewrite tks in place and leave tki at the first changed token when
                // they return true, so the result is examined again. tki advances only when
                // neither call consumed the current token. After the loop the list holds the fully
                // expanded source.
                if (!ParsePreprocessor() && !ParsePreprocessorMacro())
                    tki++;
            }
            if (NestedPreprocessorIf > 0)
                ParseErrors.Add(new TParseError(FileName, EOF.Line, EOF.Column, TParseError.SEVERITY_ERROR, "#endif expected"));

            // The cursor is rewound so ParseTokens starts on the first expanded token.
            tki = 0;
            ParseTokens();

            tks = PrevTokenList;
            tki = PrevIndex;
            NestedPreprocessorIf = PrevNestedIf;
        }

        /// <summary>
        /// Hook for subclasses. It is called once per ParseText, so each included file reaches it
        /// separately with its own expanded list, while the including file's list no longer
        /// contains the #include line.
        /// </summary>
        public virtual void ParseTokens()
        {
        }

        /// <summary>
        /// Returns true after changing tks, with tki on the first changed token. Returns false with
        /// tki unchanged when the token at tki is left as it is, and the caller then advances.
        /// </summary>
        public bool ParsePreprocessorMacro()
        {
            // Two adjacent string literals merge into the first token, which is requoted around
            // both contents, and the second token is removed. tki stays put, so a third literal is
            // merged on the next call.
            if (MatchToken(tki, TTokenType.TOKEN_STRING) && tki < tks.Count && MatchToken(tki + 1, TTokenType.TOKEN_STRING))
            {
                tks[tki].s = "\"" + tks[tki].GetString() + tks[tki + 1].GetString() + "\"";
                tks.RemoveAt(tki + 1);

                return true;
            }

            if (tks[tki].Type != TTokenType.TOKEN_WORD)
                return false;

            TMacroDef macro = GetMacro(tks[tki].s);
            if (macro == null)
                return false;

            // The flag is set for the whole expansion of a macro, rescan included. A macro whose
            // name appears in its own body is left as a plain word with a warning instead of
            // looping forever, and that word is not expanded on a later rescan either.
            if (HeldBack.Contains(tks[tki]))
                return false;
            if (macro.InExpansion)
            {
                AddParseError(TParseError.SEVERITY_WARNING, "Recursive macro detected (" + macro.DefineName + ")");
                HeldBack.Add(tks[tki]);
                return false;
            }

            // The name's position marks the start of the range that the expansion replaces.
            int nOrigPos = tki;
            List<TToken> ActParams = null;

            tki++;
            // Params is null only for an object-like macro. A definition such as F() has an empty
            // list and still needs the parentheses.
            if (macro.Params != null)
            {
                // Without a following '(' the name is not a call of the macro and stays as it is.
                if (!MatchToken(tki, "("))
                {
                    tki = nOrigPos;
                    return false;
                }
                tki++;

                // On a missing ')' the method returns true with tki past the arguments and nothing
                // replaced, so the name and its arguments stay in the list unexpanded.
                ActParams = CollectActualParams();
                if (!MatchToken(tki, ")"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ')'.");
                    return true;
                }
                tki++;

                // A count mismatch is only a warning. Parameters with no argument expand to
                // nothing, and extra arguments are ignored.
                if (ActParams.Count < macro.Params.Count)
                    AddParseError(TParseError.SEVERITY_WARNING, "Missing parameters");
                if (ActParams.Count > macro.Params.Count)
                    AddParseError(TParseError.SEVERITY_WARNING, "Too many parameters");

                // Arguments are expanded before substitution and before InExpansion is set, so
                // F(F(1)) expands the inner call. # and ## also see the already-expanded text.
                for (int i = 0; i < ActParams.Count; i++)
                    ReplacePreprocessorMacro(ActParams[i].SubTokens);
            }

            // From here until the rescan ends, another occurrence of this macro's name is held
            // back instead of being expanded.
            macro.InExpansion = true;

            int nSpecOps = 0;           // Stringify (#) or concatenation (##) operator: 0-none 1-stringify 2-concat
            List<TToken> ActResult = new List<TToken>();
            // Builds the replacement token by token. A parameter becomes its argument, while # and
            // ## add nothing themselves and only set nSpecOps, which is applied to the next token
            // that is added.
            for (int i = 0; i < macro.Value.Count; i++)
            {
                bool DoNotAdd = false;
                TToken t = null;
                if (macro.Params != null && macro.Value[i].Type == TTokenType.TOKEN_WORD)
                {
                    // A body word that is not a parameter name falls through and is copied as an
                    // ordinary token.
                    int nPar = macro.Params.IndexOf(macro.Value[i].s);
                    if (nPar >= 0)
                    {
                        if (nPar >= ActParams.Count)
                            DoNotAdd = true;
                        else t = ActParams[nPar];
                    }
                }

                else if (macro.Value[i].Type == TTokenType.TOKEN_SYMBOL && macro.Value[i].s == "##")
                {
                    // ## needs a word in the body on both sides; a parameter name counts as a
                    // word. Otherwise an error is raised and the rest of the body is dropped,
                    // while the part built so far is still substituted.
                    if (i < 1 || macro.Value[i - 1].Type != TTokenType.TOKEN_WORD || i + 1 >= macro.Value.Count || macro.Value[i + 1].Type != TTokenType.TOKEN_WORD)
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Expected NAME");
                        break;
                    }

                    nSpecOps = 2;
                    DoNotAdd = true;
                }
                else if (macro.Value[i].Type == TTokenType.TOKEN_SYMBOL && macro.Value[i].s == "#")
                {
                    // # must be followed by a word, normally a parameter name. Otherwise an error
                    // is raised and the body stops here, as with ##.
                    if (i + 1 < macro.Value.Count && macro.Value[i + 1].Type == TTokenType.TOKEN_WORD)
                    {
                        nSpecOps = 1;
                        DoNotAdd = true;
                    }
                    else
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Expected WORD after stringify operator #");
                        break;
                    }
                }

                if (!DoNotAdd)
                {
                    if (t == null)
                    {
                        // Body tokens are cloned so that ## appending to them does not change the
                        // stored definition. Each clone gets the position of the last consumed
                        // token, which is the name or the closing ')'.
                        t = macro.Value[i].Clone();
                        t.Line = tks[tki - 1].Line;
                        t.Column = tks[tki - 1].Column;
                    }

                    if (nSpecOps == 1)  //   STRINGIFY OPERATOR #
                    {
                        // Stringify removes the first and last characters of the token's plain
                        // text and wraps the rest in double quotes, giving a new string token.
                        TToken str = new TToken();
                        str.Type = TTokenType.TOKEN_STRING;
                        str.s = t.ToPlainText();
                        str.s = str.s.Substring(1, str.s.Length - 2);   // Remove leading and trailing " or '
                        str.s = "\"" + str.s + "\"";
                        t = str;
                        nSpecOps = 0;
                    }
                    else if (nSpecOps == 2) //  CONCAT OPERATOR ##
                    {
                        // For ## the right-hand text is a plain token's text or, for an argument,
                        // only its first token, so the rest of a multi-token right argument is
                        // dropped. For F(foo, bar) with body a ## b, "bar" is appended to the last
                        // token of the result, which becomes "foobar".
                        string sTail;

                        if (t.Type == TTokenType.TOKEN_GROUP)
                        {
                            if (t.SubTokens.Count < 1)
                                sTail = "";
                            else sTail = t.SubTokens[0].s;
                        }
                        else sTail = t.s;

                        // The result can still be empty here when the left operand was a parameter
                        // with no argument. In that case the right token is added on its own
                        // instead of being joined.
                        if (ActResult.Count < 1)
                            ActResult.Add(t);
                        else
                            ActResult[ActResult.Count - 1].s += sTail;
                        
                        // The joined token is taken off the result and set as t, so the common
                        // code below adds it back exactly once.
                        t = ActResult[ActResult.Count - 1];
                        ActResult.RemoveAt(ActResult.Count - 1);

                        nSpecOps = 0;
                    }

                    // An argument is spliced in as its separate tokens, not as one group token.
                    if (t.Type == TTokenType.TOKEN_GROUP)
                        ActResult.AddRange(t.SubTokens);
                    else
                        ActResult.Add(t);
                }
            }

            // The result is rescanned while the flag is still set, so nested macros expand and a
            // name reached again through its own expansion stays a plain word.
            ReplacePreprocessorMacro(ActResult);
            // Cleared only after the rescan, so the macro can be expanded again by later
            // occurrences in the source.
            macro.InExpansion = false;
            // The tokens from the macro name through the closing ')' are replaced by the
            // expansion. tki returns to the first inserted token so that the result is scanned
            // once more with what follows it, e.g. to join a string or take a call's arguments.
            tks.RemoveRange(nOrigPos, tki - nOrigPos);
            tks.InsertRange(nOrigPos, ActResult);

            tki = nOrigPos;

            return true;
        }

        /// <summary>
        /// Handles a directive that starts at a '#' token and returns false for anything else. On
        /// return the tokens from '#' through the line's newline are deleted, including any
        /// conditional block that was skipped, and tki points at what followed them.
        /// </summary>
        public bool ParsePreprocessor()
        {
            // True means the block after this directive must be skipped, that is, the condition
            // failed.
            bool bIf = false;

            if (!MatchToken(tki, "#"))
                return false;

            int StartPos = tki;

            // A '#' not followed by a word reaches the end-of-line check with tki still on the
            // '#'. That check reports a syntax error and drops the line.
            if (MatchToken(tki + 1, TTokenType.TOKEN_WORD))
            {
                string Key = tks[++tki].s;

                    switch (Key)
                {
                    case "define":
                        if (!MatchToken(++tki, TTokenType.TOKEN_WORD))
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Name expected.");
                            break;
                        }

                        TMacroDef m = new TMacroDef();
                        m.DefineName = tks[tki].s;
                        m.SourcePos = new TSourcePos(FileName, tks[tki].Line, tks[tki].Column);
                        // The earlier definition is looked up before the new one is built, for the
                        // redefinition check below.
                        TMacroDef def = GetMacro(m.DefineName);

                        tki++;
                        // The tokenizer keeps a space right after a #define name. So #define F(x)
                        // is function-like, while #define F (x) has a space token first and is
                        // object-like, with the body "(x)".
                        if (MatchToken(tki, "("))   // Macro with paramters
                        {
                            m.Params = new List<string>();

                            tki++;
                            // For an empty list such as F(), Params stays an empty list rather
                            // than null.
                            if (!MatchToken(tki, ")"))
                            {
                                while (tki < tks.Count)
                                {
                                    if (!MatchToken(tki, TTokenType.TOKEN_WORD))
                                    {
                                        AddParseError(TParseError.SEVERITY_ERROR, "Name expected.");
                                        break;
                                    }
                                    m.Params.Add(tks[tki].s);

                                    tki++;
                                    if (MatchToken(tki, ")"))
                                        break;
                                    if (!MatchToken(tki, ","))
                                    {
                                        AddParseError(TParseError.SEVERITY_ERROR, "Expected ','");
                                        break;
                                    }
                                    tki++;
                                }
                            }
                            // Steps over the closing ')'. After a parameter error the token that
                            // caused it is stepped over instead.
                            tki++;
                        }
                        else if (MatchToken(tki, TTokenType.TOKEN_SPACE))
                            tki++;
                        else if (!MatchToken(tki, TTokenType.TOKEN_NEWLINE))
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Syntax error.");
                            break;
                        }

                        // The body is the rest of the line and may be empty, for example #define
                        // X. It leaves tki on the newline.
                        m.Value = CollectTokenToEndOfLine();

                        // Definitions of these type names are dropped, without the redefinition
                        // check, when they come from a file whose path contains "sysdef.".
                        if ((m.DefineName == "char" || m.DefineName == "int" || m.DefineName == "short" || m.DefineName == "long") && m.SourcePos.SourceFile.Contains("sysdef."))
                            break;      // Ignore definition of data types

                        // MacroCompare returns true when the two definitions differ. An identical
                        // redefinition is only a warning, and a different one is an error. In both
                        // cases the earlier definition stays and the new one is discarded. The
                        // earlier position is reported only when it has a nonzero line.
                        if (def != null)
                        {
                            if (!MacroCompare(def, m))
                            {
                                AddParseError(TParseError.SEVERITY_WARNING, "Macro already defined.");
                                if (def.SourcePos.SourceLine != 0)
                                    ParseErrors.Add(new TParseError(def.SourcePos.SourceFile, def.SourcePos.SourceLine, def.SourcePos.SourceColumn, TParseError.SEVERITY_WARNING, "... at this position."));

                                break;
                            }
                            else
                            {
                                AddParseError(TParseError.SEVERITY_ERROR, "Macro already defined and differ.");
                                if (def.SourcePos.SourceLine != 0)
                                    ParseErrors.Add(new TParseError(def.SourcePos.SourceFile, def.SourcePos.SourceLine, def.SourcePos.SourceColumn, TParseError.SEVERITY_ERROR, "... at this position."));
                                SkipToEndOfLine();

                                break;
                            }
                        }

                        MacroList.Add(m);

                        break;

                    case "undef":
                        if (!MatchToken(++tki, TTokenType.TOKEN_WORD))
                            AddParseError(TParseError.SEVERITY_ERROR, "Name expected.");
                        else
                        {
                            // Only the latest definition with that name is removed. An unknown
                            // name is ignored without a message.
                            for (int i = MacroList.Count - 1; i >= 0; i--)
                            {
                                if (MacroList[i].DefineName == tks[tki].s)
                                {
                                    MacroList.RemoveAt(i);
                                    break;
                                }
                            }
                            tki++;
                        }

                        break;

                    case "include":
                        tki++;

                        // For <...>, the tokens up to the end of the line must end in '>'. That
                        // '>' token is rewritten as a string holding the text of the tokens
                        // between the brackets, so the string case below handles it. For example,
                        // sys / io . h > becomes "sys/io.h".
                        if (MatchToken(tki, "<"))
                        {
                            tki++;
                            List<TToken> list = CollectTokenToEndOfLine();
                            if (list.Count > 0 && list[list.Count - 1].s != ">")
                                AddParseError(TParseError.SEVERITY_ERROR, "Syntax error.");
                            else
                            {
                                tki--;
                                tks[tki].Type = TTokenType.TOKEN_STRING;
                                tks[tki].s = "";
                                for (int i = 0; i < list.Count - 1; i++)
                                    tks[tki].s += list[i].s;

                                tks[tki].s = "\"" + tks[tki].s + "\"";
                            }
                        }

                        string cFile;
                        // A word is expanded as a macro and must yield a string. The last token of
                        // the line is then rewritten as that string, so it can serve for the error
                        // message and be stepped over below.
                        if (MatchToken(tki, TTokenType.TOKEN_WORD)) // Try with macro
                        {
                            object value = EvaluatePreprocessorExpr();

                            if (value is string)
                                cFile = (string)value;
                            else
                            {
                                AddParseError(TParseError.SEVERITY_ERROR, "File name expected.");
                                break;
                            }

                            tki--;
                            tks[tki].Type = TTokenType.TOKEN_STRING;
                            tks[tki].s = "\"" + cFile + "\"";
                        }
                        else if (MatchToken(tki, TTokenType.TOKEN_STRING))
                        {
                            string sFile = tks[tki].s;
                            // The first and last characters, the quotes, are removed.
                            sFile = sFile.Substring(1, sFile.Length - 2);
                            cFile = sFile;
                        }
                        else
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "File name expected.");
                            break;
                        }

                        // ".lib" is replaced by ".c" wherever it occurs in the name. The one name
                        // checked next is stepped over without any file being read.
                        cFile = cFile.Replace(".lib", ".c");
                        if (cFile == "nvmcc_headers.h")
                        {
                            tki++;
                            break;
                        }

                        // Lookup order: the path as written, which for a relative name resolves
                        // against the process working directory, then the including file's
                        // directory, then IncludeDirectoryList.
                        if (!File.Exists(cFile))
                        {
                            int n = FileName.LastIndexOf("/");
                            if (n >= 0)
                            {
                                string Tmp = FileName.Substring(0, n + 1) + cFile;
                                if (File.Exists(Tmp))
                                    cFile = Tmp;
                            }
                        }
                        if (File.Exists(cFile) == false)
                        {
                            for (int i = IncludeDirectoryList.Count - 1; i >= 0; i--)
                            {
                                string Tmp = Path.Combine(IncludeDirectoryList[i], cFile);
                                if (File.Exists(Tmp))
                                {
                                    cFile = Tmp;
                                    break;
                                }
                            }
                        }
                        if (File.Exists(cFile) == false)
                            AddParseError(TParseError.SEVERITY_ERROR, "Include file not found (" + tks[tki].GetString() + ").");
                        else
                        {
                            string sFile = cFile.Replace(".lib", ".c");
                            sFile = sFile.Replace("\\", "/");

                            // A file is read only once. An include is skipped when any earlier
                            // include has the same last path segment, even if it comes from
                            // another directory.
                            if (AnsiC == true || IncludedModule.Contains(sFile) == false)
                            {
                                if (AlreadyIncluded(IncludedModule, sFile) == false)
                                {
                                    IncludedModule.Add(sFile);    // prevent recurevily include
                                    // The nested ParseText saves and restores tks and tki, so this
                                    // directive continues where it was. Macros defined in that
                                    // file stay in MacroList.
                                    ParseFile(cFile);
                                }
                            }
                        }
                        tki++;

                        break;

                    // Besides a name, an integer is accepted: zero skips the block and any other
                    // value keeps it. When the block is skipped, tki stays on the name and the
                    // skip loop below starts there.
                    case "ifdef":
                        tki++;
                        NestedPreprocessorIf++;
                        if (MatchToken(tki, TTokenType.TOKEN_INTEGER))
                        {
                            if (tks[tki].GetInt64() == 0)
                                bIf = true;
                            tki++;
                        }
                        else if (!MatchToken(tki, TTokenType.TOKEN_WORD))   // Name
                            AddParseError(TParseError.SEVERITY_ERROR, "Name expected.");
                        else if (GetMacro(tks[tki].s) == null)
                            bIf = true;
                        else
                            tki++;

                        break;

                    // The count is raised before the checks, so a malformed directive still
                    // expects its own #endif.
                    case "ifndef":
                        tki++;
                        NestedPreprocessorIf++;
                        if (!MatchToken(tki, TTokenType.TOKEN_WORD))
                            AddParseError(TParseError.SEVERITY_ERROR, "Name expected.");
                        else
                        {
                            if (GetMacro(tks[tki].s) != null)
                                bIf = true;
                            else
                                tki++;
                        }

                        break;

                    // A value of zero skips the block. The expression is read to the end of the
                    // line, which leaves tki on the newline.
                    case "if":
                        tki++;
                        NestedPreprocessorIf++;
                        if (TExprEval.GetInt(EvaluatePreprocessorExpr()) == 0)
                            bIf = true;
                        else
                            bIf = false;

                        break;

                    case "endif":
                        if (NestedPreprocessorIf <= 0)
                            AddParseError(TParseError.SEVERITY_ERROR, "Unexpected #endif.");
                        else NestedPreprocessorIf--;
                        tki++;

                        break;

                    // Reaching #else or #elif here means the previous branch was taken, so
                    // everything through the matching #endif is skipped. That skip also lowers the
                    // nesting count.
                    case "else":
                    case "elif":
                        if (NestedPreprocessorIf <= 0)
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "#else without #ifdef");
                            break;
                        }

                        SkipToEndif(false);

                        break;

                    case "pragma":
                        SkipToEndOfLine();
                        break;

                    case "line":
                        SkipToEndOfLine();
                        break;

                    // The message is the rest of the line, quoted or not, and may be empty.
                    case "error":
                        tki++;
                        AddParseError(TParseError.SEVERITY_ERROR, string.Join(" ", CollectTokenToEndOfLine().Select(t => t.GetString())));
                        break;

                    case "warning":
                        tki++;
                        AddParseError(TParseError.SEVERITY_WARNING, string.Join(" ", CollectTokenToEndOfLine().Select(t => t.GetString())));
                        break;

                    default:
                        AddParseError(TParseError.SEVERITY_ERROR, "Unknown directive");
                        SkipToEndOfLine();
                        break;
                }

                // Each round skips to a same-level #else, #elif or the #endif. After #elif its
                // expression decides whether skipping goes on. For #if 0 A #elif 1 B #else C
                // #endif, A is skipped, and the #elif evaluates to 1, so B is kept; C is later
                // skipped by the "else" case.
                while (tki < tks.Count && bIf)
                {
                    SkipToEndif(true);
                    if (MatchToken(tki - 1, "elif"))
                    {
                        if (TExprEval.GetInt(EvaluatePreprocessorExpr()) == 0)
                            bIf = true;
                        else
                            bIf = false;
                    }
                    else bIf = false;
                }
            }

            // A directive must end exactly at its newline. Extra tokens cause a syntax error, and
            // the rest of the line is dropped.
            if (tki < tks.Count && !MatchToken(tki, TTokenType.TOKEN_NEWLINE))
            {
                AddParseError(TParseError.SEVERITY_ERROR, "Syntax error.");
                SkipToEndOfLine();
                tki++;
            }
            else tki++;

            // The step past the newline can run one past the end when the line has no newline
            // token.
            if (tki > tks.Count)
                tki = tks.Count;
            // Deleting from '#' through the current position removes the directive and any skipped
            // block. tki goes back to StartPos, so the caller resumes on the next line.
            if (tki - StartPos > 0)
            {
                tks.RemoveRange(StartPos, tki - StartPos);
                tki = StartPos;
            }

            return true;
        }

        /// <summary>
        /// Compares only the part after the last '/'. For example, "lib/a.c" and "src/a.c" count as
        /// the same module.
        /// </summary>
        private bool AlreadyIncluded(List<string> IncludedLModule, string f)
        {
            foreach (string s in IncludedLModule)
            {
                string[] L = s.Split('/');
                string[] f2 = f.Split('/');

                if (L[L.Length - 1] == f2[f2.Length - 1])
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the rest of the line, expands macros in it and evaluates it, copying the
        /// evaluator's errors with FileName. It returns false instead of a value when the line is
        /// empty or has no newline after it. At #include, false is not a string and gives "File
        /// name expected".
        /// </summary>
        private object EvaluatePreprocessorExpr()
        {
            TToken t = new TToken(CollectTokenToEndOfLine());   // Copy (No reference)

            ReplacePreprocessorMacro(t.SubTokens);

            if (t.SubTokens.Count < 1)
            {
                AddParseError(TParseError.SEVERITY_ERROR, "Expression expected.");
                return false;
            }

            // CollectTokenToEndOfLine stops only at a newline or at the list's end. This check
            // therefore fails only when the line runs to the end of the list.
            if (!MatchToken(tki, TTokenType.TOKEN_NEWLINE))
            {
                AddParseError(TParseError.SEVERITY_ERROR, "End of line expected.");
                return false;
            }

            TExprEval p = new TExprEvalPreprocessor(this);
            object value = p.EvaluateExpr(t);
            for (int i = 0; i < p.ParseErrors.Count; i++)
                ParseErrors.Add(new TParseError(FileName, p.ParseErrors[i].Line, p.ParseErrors[i].Column, p.ParseErrors[i].Severity, p.ParseErrors[i].Error));

            return value;
        }

        /// <summary>
        /// Adds defined to the expression evaluator; ReplacePreprocessorMacro has already turned
        /// the name inside defined(NAME) into a string.
        /// </summary>
        private class TExprEvalPreprocessor : TExprEval
        {
            private TDVMPreprocessor Preprocessor;

            public TExprEvalPreprocessor(TDVMPreprocessor p)
            {
                Preprocessor = p;
            }

            public override bool EvaluateUserMeth(TToken tk, string cMeth, object[] parlst, out object ret)
            {
                ret = null;

                if (cMeth == "defined")
                {
                    ret = 0;
                    // The call gives 1 when exactly two parameters are passed, the second is a
                    // string, and a macro with that name exists. Every other case gives 0, and the
                    // call always counts as handled.
                    if (parlst.Length == 2 && parlst[1] is string)
                    {
                        TMacroDef macro = Preprocessor.GetMacro((string)parlst[1]);
                        if (macro != null) ret = 1;
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Expands macros in the given list in place, using the same cursor as the main pass, which
        /// is saved and restored around the work. Bracket groups are expanded from the inside
        /// first; the group token itself is then not expanded.
        /// </summary>
        public void ReplacePreprocessorMacro(List<TToken> TokenList)
        {
            List<TToken> PrevTokenList = tks;
            int PrevIndex = tki;

            tks = TokenList;
            tki = 0;
            while (tki < tks.Count)
            {
                if (MatchToken(tki, TTokenType.TOKEN_GROUP))
                    ReplacePreprocessorMacro(tks[tki].SubTokens);

                // Only the form defined(NAME) is protected. The name becomes a string, so it is
                // not expanded and reaches the evaluator's defined as text.
                if (MatchToken(tki, "defined") && MatchToken(tki + 1, "(") && MatchToken(tki + 2, TTokenType.TOKEN_WORD))
                {
                    tks[tki + 2].s = "\"" + tks[tki + 2].s + "\"";
                    tks[tki + 2].Type = TTokenType.TOKEN_STRING;
                }

                if (!ParsePreprocessorMacro())
                    tki++;
            }

            tks = PrevTokenList;
            tki = PrevIndex;
        }

        /// <summary>
        /// Reports at the current token, or at the last token once tki has run past the end.
        /// </summary>
        public void AddParseError(int severity, string msg)
        {
            int nToken = tki;
            if (nToken >= tks.Count)
                nToken = tks.Count - 1;

            ParseErrors.Add(new TParseError(FileName, tks[nToken].Line, tks[nToken].Column, severity, msg));
        }

        /// <summary>
        /// Used when the position comes from somewhere other than the current token, such as a
        /// stored macro definition.
        /// </summary>
        public void AddParseError(int severity, TSourcePos srcPos, string msg)
        {
            ParseErrors.Add(new TParseError(srcPos.SourceFile, srcPos.SourceLine, srcPos.SourceColumn, severity, msg));
        }

        /// <summary>
        /// Stops on the newline without consuming it, so the end-of-line check in ParsePreprocessor
        /// still sees it.
        /// </summary>
        private void SkipToEndOfLine()
        {
            while (tki < tks.Count && !MatchToken(tki, TTokenType.TOKEN_NEWLINE))
                tki++;
        }

        /// <summary>
        /// Stops on the first token that MatchToken accepts for the name, or at the end, without
        /// consuming it.
        /// </summary>
        protected void SkipToName(string cName)
        {
            while (tki < tks.Count && !MatchToken(tki, cName))
                tki++;
        }

        private void SkipToEndif(bool stopAtElse)
        {
            // nLevel counts open conditionals, starting at 1 for the one being skipped. With stopAtElse
            // set, it returns just after a same-level #else or #elif keyword, so tki-1 names which
            // one. Otherwise it runs through the matching #endif.
            int nLevel = 1;
            bool bElse = false;

            // Starting on an "else" word, as the "else" case does, makes a later same-level #else
            // or #elif an error.
            if (MatchToken(tki, "else"))
                bElse = true;

            while (nLevel > 0 && tki < tks.Count)
            {
                // Any '#' followed by a word counts here, and only the word's text decides how the
                // level changes.
                if (MatchToken(tki, "#") && MatchToken(tki + 1, TTokenType.TOKEN_WORD))
                {
                    tki++;
                    // A nested opening raises the level, so its own #else and #endif are passed
                    // over.
                    if (tks[tki].s == "ifdef" || tks[tki].s == "ifndef" || tks[tki].s == "if")
                    {
                        nLevel++;
                        tki++;
                    }
                    else if (tks[tki].s == "else" || tks[tki].s == "elif")
                    {
                        tki++;

                        if (nLevel == 1)
                        {
                            if (stopAtElse)
                                return;

                            if (bElse)
                                AddParseError(TParseError.SEVERITY_ERROR, "#else or #elif after #else");
                            else if (tks[tki - 1].s == "else")
                                bElse = true;
                        }
                    }
                    else if (tks[tki].s == "endif")
                    {
                        tki++;
                        nLevel--;
                        // Only the #endif that closes the skipped block lowers the count, matching
                        // the increment made when that block opened.
                        if (nLevel <= 0)
                            NestedPreprocessorIf--;
                    }
                }
                else tki++;
            }
        }

        /// <summary>
        /// Compares text only for symbol, word, group and bracket tokens, so a string, number or
        /// newline never matches. An index past the end gives false.
        /// </summary>
        protected bool MatchToken(int index, string val)
        {
            if (index >= tks.Count) return false;

            if (tks[index].Type == TTokenType.TOKEN_SYMBOL && tks[index].s == val) return true;
            else if (tks[index].Type == TTokenType.TOKEN_WORD && tks[index].s == val) return true;
            else if (tks[index].Type == TTokenType.TOKEN_GROUP && tks[index].s == val) return true;
            else if (tks[index].Type == TTokenType.TOKEN_OPEN_BRACKET && tks[index].s == val) return true;
            else if (tks[index].Type == TTokenType.TOKEN_CLOSE_BRACKET && tks[index].s == val) return true;
            return false;
        }

        /// <summary>
        /// An index past the end gives false.
        /// </summary>
        protected bool MatchToken(int index, TTokenType type)
        {
            if (index >= tks.Count) return false;

            if (tks[index].Type == type)
                return true;
            return false;
        }

        /// <summary>
        /// A linear search that returns the first definition with that exact name, or null.
        /// </summary>
        private TMacroDef GetMacro(string cName)
        {
            for (int i = 0; i < MacroList.Count; i++)
            {
                if (MacroList[i].DefineName == cName)
                    return MacroList[i];
            }

            return null;
        }

        /// <summary>
        /// Returns true when the definitions differ, and false when they are the same. Body tokens
        /// are compared by text only, then parameters. Two null lists count as equal, but one null
        /// list or a different count counts as different. For example, #define A 1 and #define A 2
        /// differ.
        /// </summary>
        private bool MacroCompare(TMacroDef oldDef, TMacroDef newDef)
        {
            if (oldDef.Value != null && newDef.Value != null && oldDef.Value.Count == newDef.Value.Count)
            {
                for (int i = 0; i < oldDef.Value.Count; i++)
                {
                    if (oldDef.Value[i].s != newDef.Value[i].s)
                        return true;
                }
            }
            else return true;

            if (oldDef.Params == null && newDef.Params == null)
                return false;
            if (oldDef.Params != null && newDef.Params != null && oldDef.Params.Count == newDef.Params.Count)
            {
                for (int i = 0; i < oldDef.Params.Count; i++)
                {
                    if (oldDef.Params[i].ToString() != newDef.Params[i].ToString())
                        return true;
                }
            }
            else return true;

            return false;
        }

        

        /// <summary>
        /// Returns the tokens themselves, still in tks, and leaves tki on the newline or at the end
        /// of the list.
        /// </summary>
        private List<TToken> CollectTokenToEndOfLine()
        {
            List<TToken> t = new List<TToken>();

            while (tki < tks.Count && tks[tki].Type != TTokenType.TOKEN_NEWLINE)
            {
                t.Add(tks[tki]);
                tki++;
            }

            return t;
        }

        /// <summary>
        /// Each argument is read with brackets left flat, and only a top-level comma ends it. So
        /// F(g(a,b), c) gives two arguments, g(a,b) and c. Each argument is wrapped as one token
        /// whose SubTokens hold it. An empty list such as F() still yields one empty argument.
        /// </summary>
        private List<TToken> CollectActualParams()
        {
            List<TToken> tl = new List<TToken>();
            while (tki < tks.Count)
            {
                List<TToken> t = CollectTokenToEndOfExpression(false, false, true, false);
                tl.Add(new TToken(t));

                if (!MatchToken(tki, ","))
                    break;
                tki++;
            }

            if (!MatchToken(tki, ")"))
                AddParseError(TParseError.SEVERITY_ERROR, "Expected ')'");

            return tl;
        }

        /// <summary>
        /// Groups brackets and stops at ';' or ','.
        /// </summary>
        public List<TToken> CollectTokenToEndOfExpression()
        {
            return CollectTokenToEndOfExpression(true, true, true, false);
        }

        /// <summary>
        /// Collects tokens up to, but not including, a chosen separator, a closing bracket, a
        /// newline or the end, and leaves tki on that token. With grouping, (a, b) + c becomes a
        /// "(" group holding a , b, followed by + and c. The inner separators are kept in the group
        /// and the closing bracket is not.
        /// </summary>
        public List<TToken> CollectTokenToEndOfExpression(bool GroupOnBrackets, bool StopOnSemicolon, bool StopOnComma, bool StopOnColon)
        {
            List<TToken> tl = new List<TToken>();
            while (tki < tks.Count && tks[tki].Type != TTokenType.TOKEN_CLOSE_BRACKET)
            {
                if ((StopOnComma && tks[tki].Type == TTokenType.TOKEN_SYMBOL && tks[tki].s == ",")
                        || (StopOnSemicolon && tks[tki].Type == TTokenType.TOKEN_SYMBOL && tks[tki].s == ";")
                        || (StopOnColon && tks[tki].Type == TTokenType.TOKEN_SYMBOL && tks[tki].s == ":")
                        || (tks[tki].Type == TTokenType.TOKEN_NEWLINE)
                    )
                    break;

                if (tks[tki].Type == TTokenType.TOKEN_OPEN_BRACKET)
                {
                    if (GroupOnBrackets)
                    {
                        TToken tgrp = new TToken();
                        tgrp.Type = TTokenType.TOKEN_GROUP;
                        tgrp.s = tks[tki].s;
                        tgrp.Line = tks[tki].Line;
                        tgrp.Column = tks[tki].Column;
                        tgrp.SubTokens = new List<TToken>();

                        string cOpenBracket = tks[tki].s;

                        tki++;
                        while (true)
                        {
                            tgrp.SubTokens.AddRange(CollectTokenToEndOfExpression());
                            if (tki >= tks.Count || tks[tki].Type == TTokenType.TOKEN_CLOSE_BRACKET)
                                break;
                            tgrp.SubTokens.Add(tks[tki++]);
                        }
                        // On a mismatched or missing closing bracket, the error is raised and the
                        // tokens collected before this bracket are returned, without the group.
                        if (!MatchToken(tki, TTokenType.TOKEN_CLOSE_BRACKET) || tks[tki].s != TTokenizer.GetCloseBracket(cOpenBracket))
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Expected '" + TTokenizer.GetCloseBracket(cOpenBracket) + "'");
                            return tl;
                        }

                        tl.Add(tgrp);
                    }
                    else
                    {
                        string cOpenBracket = tks[tki].s;

                        tl.Add(tks[tki++]);
                        tl.AddRange(CollectTokenToEndOfExpression(false, false, false, false));

                        // In flat mode the bracket pair and everything between them go into the
                        // result. This is why a comma inside brackets does not end a macro
                        // argument.
                        if (!MatchToken(tki, TTokenType.TOKEN_CLOSE_BRACKET) || tks[tki].s != TTokenizer.GetCloseBracket(cOpenBracket))
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Expected '" + TTokenizer.GetCloseBracket(cOpenBracket) + "'");
                            return tl;
                        }

                        tl.Add(tks[tki]);
                    }
                }
                else tl.Add(tks[tki]);

                tki++;
            }

            return tl;
        }

        /// <summary>
        /// A line state machine for the tokenizer. 1 means line start, 2 after '#', 3 after
        /// "define", 4 after the macro name, 5 elsewhere in a directive, and 0 an ordinary code
        /// line. Only a directive's newline is returned, and a space is kept only right after a
        /// #define name.
        /// </summary>
        private class TTokenizerPreprocessor : TCTokenizer
        {
            /// <summary>
            /// Starts at 1, so a directive on the very first line is recognized.
            /// </summary>
            int CompilerDirectiveStatus = 1;

            public override dvmcc.TToken NextToken()
            {
                TToken Result;
                while (true)
                {
                    // In states 0 and 1 newline tokens are dropped and the line starts over, so
                    // ordinary code reaches the parser without newlines.
                    Result = base.NextToken();
                    if (CompilerDirectiveStatus > 1 || Result.Type != TTokenType.TOKEN_NEWLINE)
                        break;
                    CompilerDirectiveStatus = 1;
                }

                // A returned newline always ends a directive, so the next line starts fresh with
                // spaces ignored.
                if (Result.Type == TTokenType.TOKEN_NEWLINE)
                {
                    CompilerDirectiveStatus = 1;
                    IgnoreSPACE = true;
                }
                else if (CompilerDirectiveStatus == 1 && Result.Type == TTokenType.TOKEN_SYMBOL && Result.s == "#")
                    CompilerDirectiveStatus = 2;
                else if (CompilerDirectiveStatus == 2 && Result.Type == TTokenType.TOKEN_WORD && Result.s == "define")
                    CompilerDirectiveStatus = 3;
                else if (CompilerDirectiveStatus == 3 && Result.Type == TTokenType.TOKEN_WORD)
                {
                    // Spaces are kept only for the next token, which tells #define F(x) apart from
                    // #define F (x).
                    CompilerDirectiveStatus = 4;
                    IgnoreSPACE = false;
                }
                else if (CompilerDirectiveStatus == 4)
                {
                    CompilerDirectiveStatus = 5;
                    IgnoreSPACE = true;
                }
                else if ((CompilerDirectiveStatus == 2) || (CompilerDirectiveStatus == 3))
                    CompilerDirectiveStatus = 5;
                else if (CompilerDirectiveStatus != 5)
                {
                    CompilerDirectiveStatus = 0;
                    IgnoreSPACE = true;
                }

                return Result;
            }
        }
    }
}
