/*
 * Turns the compiler's parsed program into nvmcc source text and writes it to an output file.
 * GenerateNvmcompiler drives the export: a header, an include for the sysdef library, the global
 * class through SaveSubClass, and then the user macros. SaveSubClass descends into enums, type
 * definitions, nested structs, variables and methods. Every emitter goes through Write and
 * WriteLine, which share the buffer Output, the indent level, the current SourcePos and the
 * semicolon state, so calls must run in output order. Init must run before any writing, and
 * outFile must be set, because Write flushes into it.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Linq;
namespace dvmcc
{
    partial class export_nvmcc
    {
        /// <summary>
        /// Receives the text. Write pushes the buffered Output into it at the first write of each
        /// new line, so it must be set before anything is written.
        /// </summary>
        private StreamWriter outFile;
        /// <summary>
        /// Set when flushed text ended in ';' or '{'. It is cleared by later text that ends
        /// otherwise, or once a ';' has been dropped. It lets Write drop a leading ';' even after
        /// the previous line has left Output.
        /// </summary>
        private bool needToBeRemove = false;//判断最后"}"之前，是否是";"或"}"
        /// <summary>
        /// Errors found while writing. GenerateNvmcompiler copies them into the compiler's own list
        /// once the global class has been written.
        /// </summary>
        public List<TParseError> ParseErrors = new List<TParseError>();
        public void AddParseError(int severity, String FileName, int Line, int Column, String msg)
        {
            ParseErrors.Add(new TParseError(FileName, Line, Column, severity, msg));
        }

        /// <summary>
        /// Text written since the last flush to outFile, including any line break and indentation
        /// not yet flushed. Write inspects its tail to drop a repeated ';'.
        /// </summary>
        String Output = "";
        /// <summary>
        /// Number of four-space indents put before each new non-blank line.
        /// </summary>
        int IndentLevel = 0;
        /// <summary>
        /// Count of output lines. It rises at each line flush and at each #line marker, and is
        /// stored in every source alignment record.
        /// </summary>
        int lineCount = 0;
        /// <summary>
        /// True after a line break, until the next non-blank write adds indentation and flushes.
        /// </summary>
        bool StartOfLine;
        bool AddSrcLineInfo = false;
        /// <summary>
        /// Source position of the item being written. The Save methods copy into it before writing,
        /// so #line markers and alignment records point at that item.
        /// </summary>
        TSourcePos SourcePos = new TSourcePos();
        /// <summary>
        /// Set by SaveSubClass to the unnamed class that it treats as the global scope.
        /// </summary>
        TClassDef Global;
        bool NeedFunctionAddress;
        public String GetOutput()
        {
            return Output;
        }
        /// <summary>
        /// Init adds an empty record first, so error reports can always read the last entry.
        /// </summary>
        List<TSrcFileAlignment> LocalsrcAlign = new List<TSrcFileAlignment>();//存储原始文件名、行、生成全文件中的行记录
        /// <summary>
        /// Applies only to lines written afterwards. GenerateNvmcompiler sets it after the header,
        /// so the header gets no #line markers.
        /// </summary>
        public void SetAddSrcLineInfo(bool setVal)
        {
            AddSrcLineInfo = setVal;
        }
        /// <summary>
        /// 传入代码树 转换成nvmcc代码
        /// </summary>
        /// <param name="tk"></param>
        /// <returns></returns>
        String GenerateCodeForNvmcc(TToken tk)
        {
            Init();
            SaveCode(tk, 0);//firstToken == 0 表示不是在一个表达式中，因此可以插入分号
            WriteLine("");
            // Write flushes to outFile at the first write of each line, so outFile must be set
            // here too. Output then holds only the text written after the last flush.
            return Output;
        }
        void Init()
        {
            TSrcFileAlignment nullsrcAlign = new TSrcFileAlignment();
            IndentLevel = 0;
            Output = "";
            StartOfLine = true;
            // The empty record keeps LocalsrcAlign non-empty, because error reports read its last
            // entry.
            LocalsrcAlign.Add(nullsrcAlign);
            // Number formatting on the whole thread, such as the version in the header, then
            // follows en-US rules with '.' as the decimal point. The setting stays in force after
            // the export.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
        }
        void Write(String s)
        {
            // Captured before the code below changes StartOfLine. It decides whether this call
            // flushes.
            bool WasStartOfLine = StartOfLine;
            bool HaveRemove = false;//判断Output是否有去掉“；”的操作
            TSrcFileAlignment lineAlign = new TSrcFileAlignment();
            // Empty text does nothing. Text that only becomes empty after its semicolons are
            // dropped below still goes through the line-start logic.
            if (s is null || s == "")
            {
                return;
            }
            // Leading semicolons are dropped while the last non-blank character in Output is
            // already ';'. When Output has no such ';', they are dropped while needToBeRemove is
            // set. Example: with Output holding ";\r\n", Write(";") is reduced to an empty string.
            if (s.StartsWith(";"))
            {
                while (s.StartsWith(";"))
                {
                    int n = Output.Length - 1;
                    while (n >= 0 && (Output[n] == ' ' || Output[n] == '\r' || Output[n] == '\n'))
                    {
                        n--;

                    }
                    if (n >= 0 && Output[n] == ';')
                    {
                        s = s.Substring(1);
                    }
                    else
                    {
                        // The last text is not ';' and the flushed line did not end in ';' or '{',
                        // so the semicolon is kept.
                        if (!needToBeRemove)
                        {
                            break;
                        }
                        // While the flag is set, every leading ';' of this string is dropped. The
                        // flag is cleared once afterwards.
                        HaveRemove = true;
                        s = s.Substring(1);

                    }

                }
            }
            else
            {
                // Other text resets needToBeRemove unless its last non-blank character is ';' or
                // '{'. Text that is only blanks, such as a line break, leaves the flag unchanged.
                for (int i = s.Length - 1; i >= 0; i--)
                {
                    if (s[i] != ' ' && s[i] != '\r' && s[i] != '\n')
                    {
                        if (s[i] == ';' || s[i] == '{')
                        {
                            break;
                        }
                        else
                        {
                            needToBeRemove = false;
                            break;//找不到行尾，不用去除了
                        }
                    }
                }
            }

            if (HaveRemove)
            {
                needToBeRemove = false;
            }

            // Indentation and the #line marker are only added before real content, never before the
            // bare line break of an empty line.
            if (StartOfLine && s != "\r\n")//enter新行
            {
                StartOfLine = false;
                if (AddSrcLineInfo && SourcePos.SourceLine != 0)//解释控制台命令 +-l or +-e  将源文件行号和源文件名存储在dnl中
                {
                    // The marker gets a line of its own before the content and counts as one
                    // output line. StartOfLine is already false, so the nested WriteLine neither
                    // indents nor flushes.
                    lineCount++;
                    lineAlign.AddSourcePos(SourcePos);//保存原始文件名、行到集合中
                    lineAlign.AddSourcePos(lineCount);
                    LocalsrcAlign.Add(lineAlign);
                    WriteLine("#line " + SourcePos.SourceLine + " \"" + SourcePos.SourceFile + "\"");
                    // WriteLine leaves StartOfLine true. Without this reset, the next write on
                    // this line would indent again and flush early.
                    StartOfLine = false;
                }
                for (int i = 0; i < IndentLevel; i++)
                {
                    Output += "    ";//代码缩进
                }
            }

            Output += s;

            // Only the first write of a line flushes. Output then holds the previous line's tail,
            // its line break, the indentation and s, and all of it goes to outFile. A record
            // pairing SourcePos with the line count is also stored.
            if (WasStartOfLine)
            {
                //ouput 加入文件
                lineAlign.AddSourcePos(SourcePos);
                lineAlign.AddSourcePos(lineCount);
                lineAlign.WrittenText = s;
                LocalsrcAlign.Add(lineAlign);
                lineCount++;
                outFile.Write(Output);
                // Remembers whether the flushed text ended in ';' or '{', so a later leading ';'
                // can still be dropped.
                for (int i = Output.Length - 1; i >= 0; i--)
                {
                    if (Output[i] != ' ' && Output[i] != '\r' && Output[i] != '\n')
                    {
                        if (Output[i] == ';' || Output[i] == '{')
                        {
                            needToBeRemove = true;
                            break;
                        }
                        else
                        {
                            break;//找不到行尾，不用去除了
                        }
                    }
                }

                Output = "";

            }

        }
        /// <summary>
        /// An empty s writes only the line break. A blank line written right after another passes
        /// the "\r\n" test in Write, so it gets no indentation.
        /// </summary>
        void WriteLine(String s)
        {
            if (s != "")
            {
                Write(s);
            }

            Write("\r\n");

            // Set after the break, so the next Write indents and flushes.
            StartOfLine = true;

        }
        /// <summary>
        /// Writes each user macro as a #define line, skipping macros from sysdef.c or with an empty
        /// source file. Example: name N with the single value token 10 gives "#define N 10". Name M
        /// with parameters a and b gives "#define M(a,b) " followed by each value token after a
        /// space.
        /// </summary>
        void SaveMacroList(List<TMacroDef> MacroList)
        {

            string s = "";
            foreach (TMacroDef i in MacroList)
            {
                if ((i.SourcePos.SourceFile.EndsWith("sysdef.c")) || (i.SourcePos.SourceFile == ""))
                {
                    continue;
                }
                s = "#define " + i.DefineName;
                if (i.Params != null)
                {
                    // Several parameters are joined with commas. A null or empty list writes no
                    // parentheses.
                    if (i.Params.Count > 1)
                    {
                        s += "(";
                        for (int j = 0; j < i.Params.Count; j++)
                        {
                            s += i.Params[j];
                            if (j < i.Params.Count - 1)
                            {
                                s += ",";
                            }
                        }
                        s += ") ";
                    }
                    else if (i.Params.Count == 1)
                    {
                        s += "(" + i.Params[0] + ") ";
                    }
                }
                if (i.Value != null)
                {
                    if (i.Value.Count > 1)
                    {
                        foreach (TToken p in i.Value)
                        {
                            s += " " + p.s;
                        }
                    }
                    else if (i.Value.Count == 1)
                    {
                        s += " " + i.Value[0].s;
                    }
                }
                WriteLine(s);
            }
        }
        /// <summary>
        /// Writes one class. An unnamed class is the global scope, and its contents are written
        /// without a struct wrapper. A named class becomes "struct Name : Base", with its contents
        /// indented inside braces. The caller writes the ';' after the closing brace.
        /// </summary>
        void SaveSubClass(TClassDef cd)
        {
            bool IsGlobal = cd.Name == null;//TClassDefLocal 类 的local 当做全局变量处理
            if (IsGlobal)
            {
                Global = cd;
            }
            SourcePos.copy(cd.SourcePos);
            if (!IsGlobal)
            {
                // Default classes named with the is_def_ prefix are left out entirely, braces
                // included.
                if (cd.DeclaredAsDefault && cd.Name.StartsWith("is_def_"))
                {
                    return;
                }
                Write("struct " + cd.Name);//有名字 在写开始左大括号之前 先写下继承的结构体名
                if (cd.BaseClass != null)
                {
                    Write(" : " + cd.BaseClass);//  Derived : Base
                }
                WriteLine("");
                WriteLine("{");

                IndentLevel++;
            }
            // Enums come first, each written as #define lines and followed by a blank line.
            for (int i = 0; i < cd.EnumVar.Count; i++)
            {
                SaveEnumVar(cd.EnumVar[i]);
                WriteLine("");
            }

            for (int i = 0; i < cd.TypeDefs.Count; i++)
            {
                // Lines take the class's position, or the type definition's own when the class has
                // none (SourceLine 0).
                SourcePos.copy(cd.SourcePos);
                if (SourcePos.SourceLine == 0)
                {
                    SourcePos.copy(cd.TypeDefs[i].SourcePos);
                }
                // Function pointer types become a dvmcc_fnpointer_def prototype. Every other type
                // definition becomes a #define of the name to the type name, with
                // dvmcc_declare_ptr added for pointers.
                if (cd.TypeDefs[i].VarType.TypeName == "dvmcc_fnpointer")
                {
                    Write("dvmcc_fnpointer_def " + cd.TypeDefs[i].VarType.FnDefinition.ReturnType + " " + cd.TypeDefs[i].Name + "(");
                    for (int j = 0; j < cd.TypeDefs[i].VarType.FnDefinition.Params.Count; j++)
                    {
                        if (j > 0)
                        {
                            Write(", ");
                        }
                        SaveInstanceVar(cd.TypeDefs[i].VarType.FnDefinition.Params[j], true);
                    }
                    WriteLine(");");
                }
                else
                {
                    WriteLine("#define " + cd.TypeDefs[i].Name + " " + cd.TypeDefs[i].VarType.TypeName + (cd.TypeDefs[i].VarType.DeclaredAsPointer ? " dvmcc_declare_ptr " : ""));
                }

            }
            for (int i = 0; i < cd.ModBusList.Count; i++)
            {
                SourcePos.copy(cd.ModBusList[i].SourcePos);
                // Each entry is written as its name followed by its parameters as plain text.
                WriteLine(cd.ModBusList[i].Name + cd.ModBusList[i].Params.ToPlainText() + ";");
            }
            // Only the global scope writes nested classes. The listed standard classes and classes
            // from sysdef.c are skipped, while a class with no source file is written.
            if (cd.Name == null)
            {
                for (int i = 0; i < cd.SubClassList.Count; i++)
                {
                    if ((cd.SubClassList[i] != TDVMCompiler.StdClass_signed_char) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_signed_short) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_signed_long) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_float) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_unsigned_char) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_unsigned_short) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_Pointer) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_bit) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_object) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_Array) &&
                        (cd.SubClassList[i] != TDVMCompiler.StdClass_String)
                        )
                    {

                        if ((cd.SubClassList[i].SourcePos.SourceFile == null) || (!cd.SubClassList[i].SourcePos.SourceFile.EndsWith("sysdef.c")))
                        {

                            // Classes declared inside a named class are written right after their
                            // parent's closing brace, at the same level. A named class never
                            // writes its own nested list, so this loop is the only place where
                            // classes two levels down are reached.
                            SaveSubClass(cd.SubClassList[i]);
                            WriteLine(";");
                            //保存子类中的嵌套类
                            for (int ii = 0; ii < cd.SubClassList[i].SubClassList.Count; ii++)
                            {
                                SaveSubClass(cd.SubClassList[i].SubClassList[ii]);
                                WriteLine(";");
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < cd.InstanceVar.Count; i++)
            {
                // Variables that come from sysdef.c are left out.
                if (cd.InstanceVar[i].SourcePos.SourceFile.EndsWith("sysdef.c"))
                {
                    continue;
                }

                // Inside a struct the const flag is cleared on the declaration itself, so the tree
                // stays changed after the export.
                if (!IsGlobal && cd.InstanceVar[i].VarType.DeclaredAsConst)
                {
                    cd.InstanceVar[i].VarType.DeclaredAsConst = false;
                }

                SaveInstanceVar(cd.InstanceVar[i], false);
                WriteLine(";");
            }

            // A named class outside sysdef.c that has no member named set gets one, which copies
            // the whole object with reserved_memmove. It is marked override when the class has a
            // base class and default_impl when the class is a default one.
            if (!IsGlobal && cd.FindSubItem("set") == null && cd.SourcePos.SourceFile != null && !cd.SourcePos.SourceFile.Contains("sysdef.c"))
            {
                SourcePos.copy(cd.SourcePos);
                WriteLine("");
                if (cd.DeclaredAsDefault)
                {
                    Write("default_impl ");
                }
                if (cd.BaseClass != null)
                {
                    Write("override ");
                }
                WriteLine("object set(" + cd.Name + "& obj)");
                WriteLine("{");
                IndentLevel++;
                WriteLine("reserved_memmove(Me, obj, sizeof(obj));");
                IndentLevel--;
                SourcePos.copy(cd.SourcePos);
                WriteLine("};");
                WriteLine("");
            }

            // Each method is followed by ';' and a blank line. Methods from sysdef.c are skipped.
            for (int i = 0; i < cd.MethodList.Count; i++)
            {
                if (cd.MethodList[i].SourcePos.SourceFile.EndsWith("sysdef.c"))
                {
                    continue;
                }
                SaveMethod(cd.MethodList[i]);
                WriteLine(";");
                WriteLine("");
                SourcePos.copy(cd.MethodList[i].SourcePos);
            }

            // Only the brace is written here. The ';' that closes it comes from the caller.
            if (!IsGlobal)
            {
                IndentLevel--;
                Write("}");
                SourcePos.copy(cd.SourcePos);
            }

        }
        /// <summary>
        /// Writes an enum as macros: the enum name is defined as int, and each member as its 64-bit
        /// initial value, indented one level. Example: an enum Color with Red = 0 gives "#define
        /// Color int" and then "#define Red 0".
        /// </summary>
        void SaveEnumVar(TEnumDef enumVar)
        {
            SourcePos.copy(enumVar.SourcePos);
            WriteLine("#define " + enumVar.Name + " int");
            IndentLevel++;
            for (int i = 0; i < enumVar.InstanceVar.Count; i++)
            {
                SourcePos.copy(enumVar.InstanceVar[i].SourcePos);
                WriteLine("#define " + enumVar.InstanceVar[i].Name + " " + enumVar.InstanceVar[i].InitVal.GetInt64());
            }
            IndentLevel--;
        }
        /// <summary>
        /// Method being written. Return statements read its return type, and SaveMethod clears it
        /// again at its end.
        /// </summary>
        TFunctionDef CurrMeth = null;
        /// <summary>
        /// Writes a method header with its modifiers, a '&amp;' for address or pointer return
        /// types, and its parameters, then writes the body.
        /// </summary>
        void SaveMethod(TFunctionDef md)
        {
            CurrMeth = md;
            SourcePos.copy(md.SourcePos);

            if (md.ReturnType.DeclaredAsDefault)
            {
                Write("default_impl ");
            }
            if (md.Obsolete)
            {
                Write("obsolete ");
            }
            if (md.Override)
            {
                Write("override ");
            }
            if (md.Private)
            {
                Write("private ");
            }
            if (md.Inline)
            {
                Write("inline ");
            }
            if (md.NoRetVal)
            {
                Write("noretval ");
            }
            Write(md.ReturnType.TypeName);
            if (md.ReturnType.DeclaredAsAddress || md.ReturnType.DeclaredAsPointer)
            {
                Write("&");
            }
            Write(" " + md.Name + "(");
            for (int i = 0; i < md.Params.Count; i++)
            {
                if (i > 0)
                {
                    Write(", ");
                }
                md.Params[i].VarType.DeclaredAsConst = false;//去掉const（防止存在于 init_ srcline中）
                SaveInstanceVar(md.Params[i], true);
            }
            WriteLine(")");
            // A body that is not a group, or that is an empty group, is wrapped here in braces and
            // closed with ';'. A non-empty group is handed to SaveCode without a wrapper.
            if (md.Code.Type != TTokenType.TOKEN_GROUP || md.Code.SubTokens.Count == 0)
            {
                WriteLine("{");
                IndentLevel++;
                SaveCode(md.Code, 0);
                Write(";");
                IndentLevel--;
                WriteLine("");
                Write("}");
            }
            else
            {
                SaveCode(md.Code, 0);
            }
            SourcePos.copy(md.SourcePos);
            CurrMeth = null;
        }
        /// <summary>
        /// Raises InitValueExpr only while an initializer is being written, and lowers it again
        /// afterwards.
        /// </summary>
        void SaveCodeForInitVar(TToken tk)
        {
            InitValueExpr = true;
            SaveCode(tk, 0);
            InitValueExpr = false;
        }
        /// <summary>
        /// Depth value passed around SaveCode. Statements written from inside constructs reset it
        /// to 0 and restore it afterwards.
        /// </summary>
        int WithinExpression = 0;
        bool InitValueExpr = false;
        /// <summary>
        /// True when the expression's type resolves to Pointer, either through a pointer
        /// declaration or through a type in its chain. A null token is not a pointer.
        /// </summary>
        bool isPointer(TToken tk)
        {
            if (tk is null)
            {
                return false;
            }
            return IsInheritedFromType(GetExprType(tk), "Pointer");
        }
        /// <summary>
        /// Searches the token tree for a variable whose type has a member named sVal. It returns
        /// that variable's name with a dot, plus "geti(0)." when the variable has dimensions.
        /// Results from sub tokens are concatenated, but a match on the token itself replaces them.
        /// Example: variable p of a struct with member x, with sVal x, gives "p.", or "p.geti(0)."
        /// if p is an array.
        /// </summary>
        String GetBaseData(TToken tk, String sVal)
        {
            int i = 0;
            string s = "";
            if (tk is null)
            {
                return "";
            }
            if (!(tk.SubTokens is null))
            {
                for (; i < tk.SubTokens.Count; i++)
                {
                    s += GetBaseData(tk.SubTokens[i], sVal);
                }
            }

            if (!(tk.TypeObjPtr is null) && tk.TypeObjPtr is TVarDecl)
            {
                for (int j = 0; j < ((TVarDecl)tk.TypeObjPtr).VarType.TypePtr.InstanceVar.Count; j++)
                {
                    if (((TVarDecl)tk.TypeObjPtr).VarType.TypePtr.InstanceVar[j].Name == sVal)
                    {
                        s = ((TVarDecl)tk.TypeObjPtr).Name + ".";
                        if (((TVarDecl)tk.TypeObjPtr).VarType.DimensionsSize != null)
                        {
                            s += "geti(0).";
                        }
                    }
                }
            }
            return s;

        }
        /// <summary>
        /// Counts both a missing token and a constant without a value as null.
        /// </summary>
        private bool IsNull(TToken tk)
        {
            if (tk is null)
            {
                return true;
            }
            if (tk is TCompiledConstExpr && ((TCompiledConstExpr)tk).val is null)
            {//null 标识
                return true;
            }
            return false;
        }


        /// <summary>
        /// Picks a basic type by searching the cast's text for void, then float, then
        /// backtrack_index_t. The first hit wins, so text containing both void and float gives
        /// void. Text with no hit gives unknown_type.
        /// </summary>
        TClassDef GetCastBasicType(TToken cast_expr)
        {
            TClassDef ret = new TClassDef();
            ret.Name = "unknown_type";
            //dvmcc_CAST(void, data.data().geti(i).)
            if (cast_expr.ToString().IndexOf("void") >= 0)
            {
                ret.Name = "void";
            }
            else if (cast_expr.ToString().IndexOf("float") >= 0)
            {
                ret.Name = "float";
            }
            else if (cast_expr.ToString().IndexOf("backtrack_index_t") >= 0)
            {
                ret.Name = "unsigned_char";
            }
            return ret;
        }
        /// <summary>
        /// Writes a nested statement with WithinExpression at 0, then restores the outer value.
        /// Callers compare the result with the semicolon codes below.
        /// </summary>
        int SaveSingleInstruction(TToken tk)
        {
            int wi = WithinExpression;
            int ret = 0;
            WithinExpression = 0;
            ret = SaveCode(tk, 0);
            WithinExpression = wi;
            return ret;
        }
        /// <summary>
        /// Result codes for statements. 0 means the caller must still write ';'. 1 means the
        /// construct wrote its own ending but left the line open. 2 means a ';' and a line break
        /// were already written.
        /// </summary>
        const short SemiColonNeedAdded = 0;
        const short SemiColonAlreadyPresent = 1;
        const short GenSemiColonHandled = 2;//生成可处理的“；”
        /// <summary>
        /// Writes control statements and return for a method-call token whose name is one of them.
        /// For any other token it writes nothing and returns SemiColonNeedAdded.
        /// </summary>
        short GenerateCodeForSpecialInstruction(TToken tk)//TOKEN_METHODCALL 和Special Construct
        {
            if (tk.Type != TTokenType.TOKEN_METHODCALL)
            {
                return SemiColonNeedAdded;
            }

            #region  /// Special Constructs
            if (tk.s == "if")
            {
                // An if needs a condition and a then-branch. With fewer sub tokens, the error is
                // reported against the file of the latest alignment record.
                if (tk.SubTokens.Count < 2)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, LocalsrcAlign[LocalsrcAlign.Count - 1].getsrcPos().SourceFile, tk.Line, tk.Column, "Syntax Error");
                    return SemiColonNeedAdded;
                }
                Write("if (");
                // Pointer conditions are converted with reserved_PointerToInt before they are
                // tested.
                if (isPointer(tk.SubTokens[0]))
                {
                    Write("reserved_PointerToInt(");
                    SaveCode(tk.SubTokens[0], 0);
                    Write(")");
                }
                else
                {
                    SaveCode(tk.SubTokens[0], 0);
                }
                WriteLine(")");
                WriteLine("{");
                IndentLevel++;
                // Both branches always get braces, and a branch that does not end itself gets its
                // ';'.
                if (SaveSingleInstruction(tk.SubTokens[1]) == SemiColonNeedAdded)
                {
                    WriteLine(";");
                }
                IndentLevel--;
                WriteLine("}");
                if (tk.SubTokens.Count > 2)
                {
                    if (tk.SubTokens[2].Type != TTokenType.TOKEN_GROUP || tk.SubTokens[2].SubTokens.Count != 0)
                    {//Missing else causes empty group
                        WriteLine("else");
                        WriteLine("{");
                        IndentLevel++;
                        if (SaveSingleInstruction(tk.SubTokens[2]) == SemiColonNeedAdded)
                        {
                            WriteLine(";");
                        }
                        IndentLevel--;
                        WriteLine("}");
                    }
                }
                return GenSemiColonHandled;
            }
            else if (tk.s == "while")
            {
                // A while needs exactly a condition and a body. The body is indented but gets no
                // braces.
                if (tk.SubTokens.Count != 2)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, LocalsrcAlign[LocalsrcAlign.Count - 1].getsrcPos().SourceFile, tk.Line, tk.Column, "Syntax Error");
                    return SemiColonNeedAdded;
                }
                Write("while (");
                SaveCode(tk.SubTokens[0], 0);
                WriteLine(")");
                IndentLevel++;
                // A body that still needs its ";" gets it here, which ends the loop's line.
                short ret = (short)SaveSingleInstruction(tk.SubTokens[1]);
                if (ret == SemiColonNeedAdded)
                {
                    WriteLine(";");
                    ret = GenSemiColonHandled;
                }
                IndentLevel--;
                return ret;
            }
            else if (tk.s == "do")
            {
                if (tk.SubTokens.Count != 2)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, LocalsrcAlign[LocalsrcAlign.Count - 1].getsrcPos().SourceFile, tk.Line, tk.Column, "Syntax Error");
                    return SemiColonNeedAdded;
                }
                // do/while is written as an endless loop whose body runs first and then breaks
                // when the condition is false.
                Write("while (1)  /* do/while */");
                WriteLine("  {");
                IndentLevel++;
                // The body always gets a ';' after it, whatever code it returns. The loop then
                // tests the negated condition and breaks.
                SaveSingleInstruction(tk.SubTokens[0]);
                WriteLine(";");
                Write("if (!(");
                SaveCode(tk.SubTokens[1], 0);
                WriteLine("))");
                IndentLevel++;
                WriteLine("break;");
                IndentLevel--;
                IndentLevel--;
                // Ends without a line break and falls through to return SemiColonAlreadyPresent.
                Write("}  /* end do/while */");
            }
            else if (tk.s == "for")
            {
                // A for needs four sub tokens: init, condition, step and body, in that order.
                if (tk.SubTokens.Count != 4)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, LocalsrcAlign[LocalsrcAlign.Count - 1].getsrcPos().SourceFile, tk.Line, tk.Column, "Syntax Error");
                    return SemiColonNeedAdded;
                }
                Write("for(");
                SaveSingleInstruction(tk.SubTokens[0]);
                Write("; ");
                SaveCode(tk.SubTokens[1], 0);
                // Added to the line as it is, since Write drops a ";" that follows an empty
                // condition's ";".
                Output += "; ";
                SaveSingleInstruction(tk.SubTokens[2]);
                WriteLine(")");
                IndentLevel++;
                // An empty body keeps SemiColonAlreadyPresent, since "{}" needs no ';'.
                short ret = SemiColonAlreadyPresent;
                if (tk.SubTokens[3].Type == TTokenType.TOKEN_GROUP && tk.SubTokens[3].SubTokens.Count == 0)
                {//empty loop, requires braces
                    Write("{}");
                }
                else
                {
                    ret = (short)SaveSingleInstruction(tk.SubTokens[3]);
                }
                if (ret == SemiColonNeedAdded)
                {
                    WriteLine(";");
                    ret = GenSemiColonHandled;
                }
                IndentLevel--;
                return ret;
            }
            else if (tk.s == "switch")
            {
                // A switch becomes a loop that runs once. dvmcc_swall stays 0 until a case matches
                // and then lets every later case run, which gives fall-through, and a break inside
                // a case leaves the loop. Example: with cases 1 and 2 and no break between them, x
                // = 1 runs both bodies, while x = 3 runs only the default.
                Write("while(1)  /* switch/case */  {");
                IndentLevel++;
                WriteLine("");
                WriteLine("long dvmcc_swall = 0;");
                WriteLine("long dvmcc_swexpr;");
                Write("dvmcc_swexpr = ");
                SaveCode(tk.SubTokens[0], 0);
                WriteLine(";");
                for (int i = 1; i < tk.SubTokens.Count; i++)
                {
                    if (tk.SubTokens[i].s == "case")
                    {
                        Write("if (dvmcc_swall!=0 || dvmcc_swexpr == ");
                        SaveCode(tk.SubTokens[i].SubTokens[0], 0);
                        WriteLine(")  {");
                        IndentLevel++;
                        WriteLine("dvmcc_swall = 1;");
                        for (int j = 1; j < tk.SubTokens[i].SubTokens.Count; j++)
                        {
                            SaveSingleInstruction(tk.SubTokens[i].SubTokens[j]);
                            WriteLine(";");
                        }
                        IndentLevel--;
                        WriteLine("};");
                    }
                }
                // Default statements are written after all cases, wherever the default stood. They
                // also run when a matched case falls through to the end without a break.
                for (int i = 1; i < tk.SubTokens.Count; i++)
                {
                    if (tk.SubTokens[i].s == "default")
                    {
                        WriteLine("// default");
                        for (int j = 0; j < tk.SubTokens[i].SubTokens.Count; j++)
                        {
                            SaveSingleInstruction(tk.SubTokens[i].SubTokens[j]);
                            WriteLine(";");
                        }
                    }
                }
                // Ends the single pass when no case has broken out earlier.
                WriteLine("break;");
                IndentLevel--;
                Write("}  /* end switch/case */");
            }
            else if (tk.s == "return")
            {
                if (tk.SubTokens.Count > 0)
                {
                    // For methods that return a pointer, the value is stored into RetVal with
                    // SetReference before ExitFunction. CurrMeth must already be set by SaveMethod
                    // here.
                    if (IsInheritedFromType(CurrMeth.ReturnType, "Pointer"))
                    {
                        // A constant, even one inside casts, writes only ExitFunction. A bare
                        // constant other than int 0 is reported as an error, but a constant under
                        // a cast is not checked.
                        if (GetExpressionInsideCast(tk.SubTokens[0]) is TCompiledConstExpr)
                        {
                            if (tk.SubTokens[0] is TCompiledConstExpr)
                            {    TCompiledConstExpr tmpTk = (TCompiledConstExpr)tk.SubTokens[0];
                            if (!(tmpTk.val is int && ((int)tmpTk.val) == 0))
                            {//just in case return null; made it this far.
                                AddParseError(TParseError.SEVERITY_ERROR, LocalsrcAlign[LocalsrcAlign.Count - 1].getsrcPos().SourceFile, tk.Line, tk.Column, "Invalid constant (only 0 is allowed)");
                            }
                            }
                            Write("ExitFunction;");
                        }
                        else
                        {
                            Write("SetReference(RetVal, ");
                            SaveCode(tk.SubTokens[0], 0);
                            Write(");");
                            Write("ExitFunction;");
                        }
                    }
                    else
                    {
                        Write("return ");
                        SaveCode(tk.SubTokens[0], 0);
                        WriteLine(";");
                        return GenSemiColonHandled;
                    }
                }
                else
                {
                    WriteLine("return;");
                    return GenSemiColonHandled;
                }
            }
            #endregion
            else
            {
                return SemiColonNeedAdded;
            }
            // Reached by do, switch and pointer returns, whose text ends without a line break.
            return SemiColonAlreadyPresent;//返回“；”的生成已经做了处理
        }
        /// <summary>
        /// Writes the declarations of one statement separated by "; ", leaving out those marked as
        /// type definitions. Once one declaration has been written, each later entry is preceded by
        /// "; ", even an entry that is then skipped.
        /// </summary>
        void SaveInstanceVarList(TExprVarDecl vdef, bool onFunc)
        {
            bool first = true;
            for (int i = 0; i < vdef.vars.Count; i++)
            {
                if (!first)
                {
                    Write("; ");
                }
                if (!vdef.vars[i].VarType.DeclaredAsTypeDef)
                {
                    SaveInstanceVar(vdef.vars[i], onFunc);
                    first = false;
                }
            }
        }
        /// <summary>
        /// Writes one declaration: modifiers, type, name, string size in parentheses, dimensions in
        /// brackets, then any initializer. Arrays declared as parameters (onFunc true) are marked
        /// dvmcc_declare_ptr, like pointers and addresses.
        /// </summary>
        void SaveInstanceVar(TVarDecl var, bool onFunc)
        {
            bool hasDims = var.VarType.DimensionsSize != null && var.VarType.DimensionsSize.Count > 0;
            SourcePos.copy(var.SourcePos);
            if (var.VarType.DeclaredAsDefault && var.Name.StartsWith("is_def_"))
            {
                return;
            }
            if (var.VarType.DeclaredAsNoWarning)
            {
                Write("nowarning ");
            }
            if (var.VarType.DeclaredAsPublic)
            {
                Write("public ");
            }
            if (var.VarType.DeclaredAsPrivate)
            {
                Write("private ");
            }
            if (var.VarType.DeclaredAsStatic)
            {
                Write("static ");
            }
            if (var.VarType.DeclaredAsConst)
            {
                Write("const ");
            }
            if (var.VarType.DeclaredAsPersistent)
            {
                Write("persistent ");
            }
            if (var.VarType.DeclaredAsGlobal)
            {
                Write("global ");
            }
            Write(var.VarType.TypeName);
            if (var.VarType.DeclaredAsAddress || var.VarType.DeclaredAsPointer || (hasDims && onFunc != false))
            {
                Write(" dvmcc_declare_ptr ");
            }
            Write(" " + var.Name);
            if (var.VarType.StringSize != -1)
            {
                Write("(" + var.VarType.StringSize + ")");
            }
            if (hasDims)
            {
                Write("[");
                for (int i = 0; i < var.VarType.DimensionsSize.Count; i++)
                {
                    if (i > 0)
                    {
                        Write(",");
                    }
                    // A dimension with no size leaves its slot empty. Example: no first size and a
                    // second size of 10 give "[,10]".
                    if (var.VarType.DimensionsSize[i] != null)
                    {
                        SaveCode(var.VarType.DimensionsSize[i], 0);
                    }
                }
                Write("]");
            }
            if (var.InitVal != null)
            {
                // Some initializers are split off. This applies when the initializer has sub
                // tokens and a non-empty name, and the variable is neither a string, an array nor
                // const. The declaration is closed with ';', and a separate "=" token holding the
                // variable and the initial value is written at depth 0. Example: long a = b + c
                // becomes "long a;" followed by the assignment. Any other initializer is written
                // inline after " = ".
                if (var.InitVal.SubTokens != null && var.VarType.StringSize == -1 && var.VarType.DimensionsSize == null &&
                    var.InitVal.s != null && var.InitVal.s != "" && !var.VarType.DeclaredAsConst)
                {
                    WriteLine(";");
                    TToken et = new TToken();
                    TToken ev = new TToken();
                    ev.Type = TTokenType.TOKEN_METHODCALL;
                    ev.s = var.Name;
                    ev.Line = var.InitVal.Line;
                    ev.Column = var.InitVal.Column;
                    ev.TypeObjPtr = var;
                    ev.SubTokens = new List<TToken>();
                    ev.SubTokens.Add(null);

                    et.Type = TTokenType.TOKEN_METHODCALL;
                    et.s = "=";
                    et.Line = var.InitVal.Line;
                    et.Column = var.InitVal.Column;
                    et.SubTokens = new List<TToken>();
                    et.SubTokens.Add(ev);
                    et.SubTokens.Add(var.InitVal);

                    int wt = WithinExpression;
                    WithinExpression = 0;
                    SaveCode(et, 0);
                    WithinExpression = wt;
                    return;
                }
                else
                {
                    Write(" = ");
                    SaveCodeForInitVar(var.InitVal);
                }
            }
        }


        /// <summary>
        /// Strips nested dvmcc_CAST tokens by following each one's third sub token, the cast
        /// expression. Example: a cast of a cast of x gives x. Each cast token needs at least three
        /// sub tokens.
        /// </summary>
        TToken GetExpressionInsideCast(TToken tk)
        {
            while (tk.s == "dvmcc_CAST")
            {
                tk = tk.SubTokens[2];
            }

            return tk;
        }
        /// <summary>
        /// Infers an expression's type. Constants are float when double and long otherwise.
        /// Resolved tokens take the type of the function, variable, type or type definition they
        /// point to. Operators are typed from their operands, and null means the type is unknown.
        /// </summary>
        TVarType GetExprType(TToken tk)
        {
            if (tk is TCompiledConstExpr)
            {
                if (((TCompiledConstExpr)tk).val is Double)
                {
                    return CreateStdVarType("float");
                }

                return CreateStdVarType("long");

            }
            // A token whose TypeObjPtr is of any other kind returns null, without trying the
            // operator rules.
            if (tk.TypeObjPtr != null)
            {
                if (tk.TypeObjPtr is TFunctionDef)
                {
                    return ((TFunctionDef)tk.TypeObjPtr).ReturnType;
                }
                if (tk.TypeObjPtr is TVarDecl)
                {
                    return ((TVarDecl)tk.TypeObjPtr).VarType;
                }
                if (tk.TypeObjPtr is TVarType)
                {
                    return (TVarType)tk.TypeObjPtr;
                }
                if (tk.TypeObjPtr is TTypeDefDecl)
                {
                    return ((TTypeDefDecl)tk.TypeObjPtr).VarType;
                }
            }
            else
            { //math ops


                if (tk.s == "==" || tk.s == ">" || tk.s == "<" || tk.s == ">=" || tk.s == "<=" || tk.s == "!=" || tk.s == "&&" || tk.s == "||" || tk.s == "!")
                {
                    return CreateStdVarType("bool");
                }
                if (tk.s == "sinf" || tk.s == "cosf")
                {
                    return CreateStdVarType("float");
                }
                // Indexing yields the element type: a new type with the same class and its name,
                // without dimensions or a pointer flag.
                if (tk.s == "[")
                {
                    TVarType tm = GetExprType(tk.SubTokens[0]);
                    if (tm is null || tm.TypePtr is null)
                    {
                        return null;
                    }
                    TVarType ret = new TVarType();
                    ret.TypePtr = tm.TypePtr;
                    ret.TypeName = ret.TypePtr.Name;
                    return ret;

                }
                if (tk.s == "->")
                {
                    // data.get(dvmcc_hold_index)->get(0)
                    return GetExprType(tk.SubTokens[1]);
                }
                if (tk.s == "deref")
                {
                    TVarType et = GetExprType(tk.SubTokens[0]);
                    if (et == null)
                    {
                        return null;
                    }
                    TVarType tr = new TVarType();
                    tr.DeclaredAsPointer = false;
                    tr.TypeName = et.TypeName;
                    tr.TypePtr = et.TypePtr;
                    return tr;
                }
                // Arithmetic is float when either side is float, with the left side checked first.
                // Any other mix is unknown, so integer sums give null, not long.
                if (tk.s == "+" || tk.s == "-" || tk.s == "*" || tk.s == "/")
                {
                    TVarType lt = GetExprType(tk.SubTokens[0]);
                    TVarType rt = null;
                    if (tk.SubTokens.Count > 1)
                    {
                        rt = GetExprType(tk.SubTokens[1]);
                    }
                    if (lt != null && lt.TypeName == "float")
                    {
                        return lt;
                    }
                    if (rt != null && rt.TypeName == "float")
                    {
                        return rt;
                    }
                    return null;
                }
                // A group or a parenthesised list takes the type of its last element.
                if ((tk.s == "" || tk.s == "(") && tk.SubTokens != null && (tk.SubTokens.Count > 0))
                {
                    return GetExprType(tk.SubTokens[tk.SubTokens.Count - 1]);
                }
                // A conditional takes the false branch's type when that type is float, and the
                // true branch's type otherwise.
                if (tk.s == "?" && tk.SubTokens.Count == 3)
                {
                    TVarType lt = GetExprType(tk.SubTokens[1]);
                    TVarType rt = GetExprType(tk.SubTokens[2]);
                    if (IsInheritedFromType(rt, "float"))
                    {
                        return rt;
                    }
                    return lt;
                }
            }

            return null;
        }
        /// <summary>
        /// Walks the type chain of v looking for cType. A type is named Pointer when declared as a
        /// pointer, array when it has dimensions, and by its type name otherwise, and then its
        /// class is searched. Type definitions and classes match by name and then continue into
        /// their type or base class. A function is tested through its return type. Example: a
        /// variable of class Derived with base Base matches Base through BaseClassPtr.
        /// </summary>
        bool IsInheritedFromType(object v, String cType)
        {
            String n = null;
            if (v == null)
            {
                return false;
            }
            if (v is TVarType)
            {
                TVarType vr = (TVarType)v;
                if (vr.DeclaredAsPointer)
                {
                    n = "Pointer";
                }
                else if (vr.DimensionsSize != null)
                {
                    n = "array";
                }
                else
                {
                    n = vr.TypeName;
                }
                if (n != null && n == cType)
                {
                    return true;
                }
                // A pointer tested for anything other than Pointer still continues into its target
                // class, so a pointer to float also counts as float.
                return IsInheritedFromType(vr.TypePtr, cType);
            }
            else if (v is TTypeDefDecl)
            {
                TTypeDefDecl vr = (TTypeDefDecl)v;
                if (vr.Name == cType)
                {
                    return true;
                }
                return IsInheritedFromType(vr.VarType, cType);
            }
            else if (v is TClassDef)
            {
                TClassDef vr = (TClassDef)v;
                if (vr.Name == cType)
                {
                    return true;
                }
                // Signed and unsigned integer names match only a class's own name, never a name
                // found through its base classes.
                if (cType == "signed_char" || cType == "signed_short" || cType == "signed_long" ||
                    cType == "unsigned_char" || cType == "unsigned_short" || cType == "unsigned_long")
                {
                    return false;
                }
                return IsInheritedFromType(vr.BaseClassPtr, cType);
            }
            else if (v is TFunctionDef)
            {
                TFunctionDef vr = (TFunctionDef)v;
                return IsInheritedFromType(vr.ReturnType, cType);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Builds a bare type that holds only a name and no class, so IsInheritedFromType matches
        /// it by that name alone.
        /// </summary>
        TVarType CreateStdVarType(String cTypeName)
        {
            TVarType vt = new TVarType();
            vt.TypeName = cTypeName;
            return vt;
        }

        /// <summary>
        /// Exports the whole compiled program to the file named in the options, replacing any
        /// existing file. It writes the header, the library include, the global scope and then the
        /// macros.
        /// </summary>
        public static void GenerateNvmcompiler(TDVMCompiler comp)
        {
            string filename = comp.CompOption.DorreviaOutputFile;
            export_nvmcc exportC = new export_nvmcc();
            using (var fs = new FileStream(filename, FileMode.Create))
            {
                String UtilityFileName;
                StreamWriter sw;
                using (sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    exportC.outFile = sw;
                    UtilityFileName = "";//dvmcUtility 输出的文件
                    // The exporter shares the compiler's list, so the alignment records made while
                    // writing stay with the compiler.
                    exportC.LocalsrcAlign = comp.SrcFileAlign;
                    exportC.Init();
                    exportC.WriteLine("/*");
                    // AppVer counts hundredths. 123 prints as 1.23, and 5 as .05, since the format
                    // has no leading zero digit.
                    exportC.WriteLine("* file created by dvmcc " + (((double)(Program.AppVer) / 100.0).ToString("#.00")));
                    exportC.WriteLine("*/");
                    exportC.WriteLine(" ");
                    exportC.SetAddSrcLineInfo(comp.CompOption.PrintInfoLine);
                    
                    // The first module whose name contains sysdef picks the library. A trailing .c
                    // is removed, so sysdef.c gives sysdef.lib. Without such a module, sysdef.lib
                    // is used.
                    foreach (String includedMod in comp.IncludedModule)
                    {
                        if (includedMod.Contains("sysdef"))
                        {
                            UtilityFileName = includedMod;
                            if (!UtilityFileName.EndsWith(".c"))
                            {
                                break; // Old sysdef has no .c extension
                            }
                            else
                            {
                                UtilityFileName = UtilityFileName.Substring(0, UtilityFileName.Length - 2);
                                break;
                            }
                        }
                    }
                    if (UtilityFileName != "")
                    {
                        exportC.WriteLine("#include \"" + UtilityFileName + ".lib\"");
                    }
                    else
                    {
                        exportC.WriteLine("#include \"sysdef.lib\"");
                    }
                    exportC.WriteLine(" ");
                    exportC.SaveSubClass(comp.Global);
                    
                    // Errors are copied before the macros are written, since SaveMacroList reports
                    // none.
                    foreach(TParseError pErr in exportC.ParseErrors)
                    {
                        comp.ParseErrors.Add(pErr);
                    }
                    exportC.SaveMacroList(comp.MacroList);
                    // Written straight to the stream, bypassing Write and the Output buffer.
                    exportC.outFile.WriteLine("\n");
                    exportC.outFile.Close();      
                }
            }

        }
    }
}
