/*
 * Parses a preprocessed token list into a declaration tree rooted at Global: variables, typedefs,
 * enums, nested classes or structs, functions with statement trees, and modbus/export
 * declarations. ParseTokens(List) sets the shared cursor tki over tks and hands off to
 * ParseClassDeclInside, which tries each declaration parser in a fixed order. Each parser either
 * consumes tokens and returns a result, or rewinds tki and returns null so the next one can try.
 * Function bodies go through ParseSingleInstruction and ParseCode, which build TOKEN_METHODCALL
 * nodes for statements and use TExprEvalDVMCC to fold constant expressions. Errors go to
 * AddParseError and parsing carries on where it can.
 */
using System;
using System.Collections.Generic;

namespace dvmcc
{
    /// <summary>
    /// All parse methods here share the inherited token list tks and cursor tki. A method that
    /// gives up without a result must put tki back to where it started, or the next parser tried by
    /// ParseClassDeclInside would begin in the middle of a declaration.
    /// </summary>
    public class TDVMCompiler : TDVMPreprocessor
    {
        /// <summary>
        /// Class definitions for the built-in types. Their name suffixes match the type names that
        /// ParseVarType produces, such as signed_short or unsigned_char. They are static, so every
        /// compiler instance shares them, and this class never assigns them.
        /// </summary>
        public static TClassDef StdClass_signed_char;
        public static TClassDef StdClass_signed_short;
        public static TClassDef StdClass_signed_long;
        public static TClassDef StdClass_unsigned_char;
        public static TClassDef StdClass_unsigned_short;
        public static TClassDef StdClass_unsigned_long;
        public static TClassDef StdClass_bit;
        public static TClassDef StdClass_object;
        public static TClassDef StdClass_Pointer;
        public static TClassDef StdClass_Array;
        public static TClassDef StdClass_float;
        public static TClassDef StdClass_String;
        public static TClassDef StdClass_fnpointer;

        /// <summary>
        /// Root of the parse result. ParseTokens sets its SourcePos and fills it through
        /// ParseClassDeclInside. Its Name is left as the constructor sets it, and
        /// modbusdecl/exportvar are accepted only while that Name is null.
        /// </summary>
        public TClassDef Global = new TClassDef();
        public TCompilerOption CompOption = new TCompilerOption();

        /// <summary>
        /// Excluded from XML serialization, unlike Global and CompOption, which are public fields
        /// and are serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<TSrcFileAlignment> SrcFileAlign = new List<TSrcFileAlignment>();

        #region Parse tokens to create the content of a class

        /// <summary>
        /// Parse Tokens to define the content of the global class
        /// </summary>
        public override void ParseTokens()
        {
            //skip namespace
            if (MatchToken(tki, "namespace"))
            {
                // Only the exact shape "namespace Name {" is unwrapped. Anything else after the
                // keyword is reported and left in place, so the keyword itself then reaches
                // ParseClassDeclInside.
                if (MatchToken(tki + 1, TTokenType.TOKEN_WORD) && MatchToken(tki + 2, "{"))
                {
                    // Removes the keyword, the name and the opening brace, so the namespace
                    // contents now start at tki.
                    tks.RemoveRange(tki, 3);

                    // Drops tokens from the end until the last one is a "}". Anything written
                    // after the namespace's closing brace is discarded along with it.
                    while (tks.Count > 1 && !MatchToken(tks.Count - 1, "}"))
                    {
                        tks.RemoveAt(tks.Count - 1);
                    }

                    // Removes the namespace's closing brace. For "namespace N { int a; }" the list
                    // ends up as "int a ;".
                    tks.RemoveAt(tks.Count - 1);
                }
                else
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Invalid namespace syntax.");
                }
            }

            // The global class takes its position from the first token left after unwrapping. An
            // empty file gets line and column 0.
            if (tks.Count > 0)
                Global.SourcePos = new TSourcePos(this.FileName, tks[0].Line, tks[0].Column);
            else
                Global.SourcePos = new TSourcePos(this.FileName, 0, 0);

            // Parses declarations until the tokens run out or a stray "}" stops the loop.
            ParseClassDeclInside(Global);
        }

        /// <summary>
        /// Parses one declaration statement that ends with ';', such as "int a, b = 2;". It returns
        /// null, with tki restored, when the tokens do not form a variable declaration. A missing
        /// ';' is reported and tokens are skipped up to the next ';'.
        /// </summary>
        List<TVarDecl> ParseVarDecl()
        {
            List<TVarDecl> r = ParseVarDecl2(false);
            if (r != null)
            {
                if (!MatchToken(tki, ";"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'");
                    // Recovers by skipping ahead to the next ';' so the next declaration can be
                    // parsed.
                    SkipToName(";");
                }
                else
                    tki++;
            }

            return r;
        }

        /// <summary>
        /// Parses a type followed by one or more declarators. With ParamDecl set it parses a
        /// parameter list, where every comma-separated entry has its own type, for example "int a,
        /// char b". It handles three shapes: ordinary declarators, a function pointer
        /// "(*name)(params)", and an empty "void" or "object" parameter list, which gives an empty
        /// list. Otherwise tki is rewound and null is returned.
        /// </summary>
        List<TVarDecl> ParseVarDecl2(bool ParamDecl)
        {
            bool varstringdecl = false;
            // Start position, restored in the final branch so that enum, function and class
            // parsers can retry the same tokens.
            int ti = tki;

            TVarType vt = ParseVarType();

            // A null type means tki was not moved, since ParseVarType rewinds on failure.
            if (vt == null) return null;

            // "String s(16)" has "(" after the name, which would otherwise look like a function.
            // This flag lets the first branch accept it as a variable.
            if (vt.TypeName == "String" && MatchToken(tki, TTokenType.TOKEN_WORD)
                && MatchToken(tki + 1, "(") && MatchToken(tki + 2, TTokenType.TOKEN_INTEGER))
                varstringdecl = true;

            // A word followed by "=", "[", ";", ",", ")" or "{" is a variable name. A word
            // followed by "(" is left for ParseFunctionDecl, unless it is the sized String form
            // above.
            if (MatchToken(tki, TTokenType.TOKEN_WORD)
                && (varstringdecl || MatchToken(tki + 1, "=") || MatchToken(tki + 1, "[")
                    || MatchToken(tki + 1, ";") || MatchToken(tki + 1, ",") || MatchToken(tki + 1, ")")
                    || MatchToken(tki + 1, "{")))
            {
                //normal declaration
                List<TVarDecl> ltk = new List<TVarDecl>();

                // One pass per declarator. After each comma the same type applies again, or a new
                // one is read in parameter mode.
                while (tki < tks.Count)
                {
                    bool bl = true;

                    // Reads the optional "*" or "&", the name, any string size, array dimensions
                    // and initializer, working on a copy of vt.
                    TVarDecl vd = ParseVarDeclFromType(vt);
                    // A "*" or "&" written before the first name was stored in vt by ParseVarType.
                    // Clearing it here makes "int *a, b" give a pointer a and a plain b.
                    vt.DeclaredAsPointer = false;
                    vt.DeclaredAsAddress = false;

                    // Checks the new name against the earlier declarators of this statement only.
                    // A duplicate is reported and left out, and parsing continues.
                    foreach (TVarDecl vdx in ltk)
                    {
                        if (vdx != null && vd != null && vdx.Name == vd.Name)
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Duplicate name \"" + vd.Name + "\"");
                            bl = false;
                        }
                    }

                    if (bl) ltk.Add(vd);

                    // Anything other than a comma ends the declarator list. The terminator (';' or
                    // ')') stays for the caller to check.
                    if (!MatchToken(tki, ","))
                        break;
                    else
                        tki++;

                    // Parameters each carry their own type, so a new type is read after every
                    // comma. A missing type ends the list after skipping to the end of the
                    // expression.
                    if (ParamDecl)
                    {
                        vt = ParseVarType();
                        if (vt == null)
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Expected type.");
                            CollectTokenToEndOfExpression();
                            break;
                        }
                    }
                }

                return ltk;
            }
            else if (MatchToken(tki, "(") && MatchToken(tki + 1, "*")
                     && MatchToken(tki + 2, TTokenType.TOKEN_WORD)
                     && MatchToken(tki + 3, ")") && MatchToken(tki + 4, "("))
            {
                //function pointer
                TVarDecl vd = new TVarDecl();

                // For "int (*fp)(char c);" the tokens from tki are "(", "*", "fp", ")", "(". The
                // name is the word at tki+2.
                vd.Name = tks[tki + 2].s;

                vd.VarType = new TVarType();
                vd.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);
                //for dvm7k different then TC
                vd.VarType.TypeName = "dvmcc_fnpointer";
                vd.VarType.DeclaredAsPointer = false;

                vd.VarType.FnDefinition = new TFunctionDef();
                // The typedef flag moves from the return type to the pointer declaration, so
                // "typedef int (*F)(int);" defines F as an alias and the return type itself is not
                // marked as a typedef.
                vd.VarType.DeclaredAsTypeDef = vt.DeclaredAsTypeDef;
                vt.DeclaredAsTypeDef = false;
                // Skips "(", "*", the name, ")" and "(", leaving tki on the first parameter.
                tki += 5;

                // Parameters are parsed recursively in parameter mode. "(void)" reaches the
                // empty-list branch, because the token after "void" is ")".
                List<TVarDecl> lgen = ParseVarDecl2(true);
                // The parameter list must be followed by ")" and then ";". A function-pointer
                // declaration cannot take an initializer or further declarators.
                if (lgen == null || !MatchToken(tki, ")") || !MatchToken(tki + 1, ";"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Invalid parameter declaration");
                }

                //skip the ';'. the declaration ending ';' will be skipped too later
                tki++;

                // The return type object is the one ParseVarType built. Its typedef flag was
                // cleared above.
                vd.VarType.FnDefinition.ReturnType = vt;
                vd.VarType.FnDefinition.Params = lgen;

                //add
                List<TVarDecl> vdl = new List<TVarDecl>();
                vdl.Add(vd);

                return vdl;
            }
            else if (ParamDecl && (vt.TypeName == "object" || vt.TypeName == "void") && MatchToken(tki, ")"))
            {
                //function pointer (empty parameters)
                return new List<TVarDecl>();
            }
            else
            {
                // Not a declaration: the type tokens are given back.
                tki = ti;

                //void
                return null;
            }
        }

        /// <summary>
        /// Reads declaration modifiers, then a type name, and normalizes C integer names. Modifiers
        /// are accepted only in this order: typedef, default_impl, nowarning, one of
        /// public/private/static, one of const/persistent, global, then struct/class/enum or
        /// signed/unsigned with short/long. It returns null with tki restored when no type word is
        /// found.
        /// </summary>
        TVarType ParseVarType()
        {
            TVarType vt = new TVarType();

            // Saved start, restored whenever no type is found so callers can retry from the same
            // token.
            int i = tki;

            if (!MatchToken(tki, TTokenType.TOKEN_WORD))
            {
                return null;
            }

            // "typedef" counts only when a word follows it. The word check keeps a lone "typedef"
            // from being consumed.
            if (MatchToken(tki, "typedef") && MatchToken(tki + 1, TTokenType.TOKEN_WORD))
            {
                vt.DeclaredAsTypeDef = true;
                tki++;
            }

            if (MatchToken(tki, "default_impl"))
            {
                vt.DeclaredAsDefault = true;
                tki++;
            }

            if (MatchToken(tki, "nowarning"))
            {
                vt.DeclaredAsNoWarning = true;
                tki++;
            }

            if (MatchToken(tki, "public"))
            {
                vt.DeclaredAsPublic = true;
                tki++;
            }
            else if (MatchToken(tki, "private"))
            {
                vt.DeclaredAsPrivate = true;
                tki++;
            }
            else if (MatchToken(tki, "static"))
            {
                vt.DeclaredAsStatic = true;
                tki++;
            }

            if (MatchToken(tki, "const"))
            {
                vt.DeclaredAsConst = true;
                tki++;
            }
            else if (MatchToken(tki, "persistent"))
            {
                vt.DeclaredAsPersistent = true;
                tki++;
            }

            if (MatchToken(tki, "global"))
            {
                vt.DeclaredAsGlobal = true;
                tki++;
            }

            // "struct X :" and "struct X {" are definitions, and ParseClassDecl or ParseEnumDecl
            // handles them, so this returns null. In "struct X y", the keyword is dropped and X
            // becomes the type name.
            if (MatchToken(tki, "struct") || MatchToken(tki, "class") || MatchToken(tki, "enum"))
            {
                if (MatchToken(tki + 2, ":") || MatchToken(tki + 2, "{"))
                {
                    tki = i;
                    return null;
                }
                else
                    tki++;
            }
            else
            {
                if (MatchToken(tki, "signed"))
                {
                    vt.DeclaredAsSigned = true;
                    tki++;
                }
                else if (MatchToken(tki, "unsigned"))
                {
                    vt.DeclaredAsUnsigned = true;
                    tki++;
                }

                // For "short int" and "long int", the first word is consumed and the following
                // "int" becomes the type name, which the mapping below then resolves using the
                // flags. "long long" works the same way, leaving "long" with DeclaredAsLong set.
                if (MatchToken(tki, "short") && MatchToken(tki + 1, "int"))
                {
                    vt.DeclaredAsShort = true;
                    tki++;
                }
                else if (MatchToken(tki, "long") && MatchToken(tki + 1, "int"))
                {
                    vt.DeclaredAsLong = true;
                    tki++;
                }
                else if (MatchToken(tki, "long") && MatchToken(tki + 1, "long"))
                {
                    vt.DeclaredAsLong = true;
                    tki++;
                }
            }

            // Modifiers not followed by a type word fail the whole type, and all consumed tokens
            // are given back.
            if (!MatchToken(tki, TTokenType.TOKEN_WORD))
            {
                tki = i;
                return null;
            }

            //DVMCC_FIX: to allow main(..) instead of int main(...)
            if (tks[tki].s == "main" && tks[tki + 1].s == "(")
            {
                // A bare "main(" is given type int without consuming "main", so tki still points
                // at the name that ParseFunctionDecl expects.
                vt.TypeName = "int";
                return vt;
            }

            vt.TypeName = tks[tki].s;
            tki++;

            // A "*" or "&" directly after the type is stored in the type. ParseVarDecl2 clears it
            // after the first declarator.
            if (MatchToken(tki, "*"))
            {
                vt.DeclaredAsPointer = true;
                tki++;
            }
            else if (MatchToken(tki, "&"))
            {
                vt.DeclaredAsAddress = true;
                tki++;
            }

            //c# real type names
            if (vt.TypeName == "char")
            {
                // char maps to signed_char unless unsigned was written. A "signed" prefix changes
                // nothing here.
                if (vt.DeclaredAsUnsigned)
                    vt.TypeName = "unsigned_char";
                else
                    vt.TypeName = "signed_char";
            }
            else if (vt.TypeName == "short")
            {
                if (vt.DeclaredAsUnsigned)
                    vt.TypeName = "unsigned_short";
                else
                    vt.TypeName = "signed_short";
            }
            else if (vt.TypeName == "int")
            {
                // Plain int maps to a short type and "long int" to a long type. Examples: "int"
                // gives signed_short, "unsigned int" gives unsigned_short, and "long int" gives
                // signed_long.
                if (vt.DeclaredAsUnsigned)
                    vt.TypeName = "unsigned_";
                else
                    vt.TypeName = "signed_";

                if (vt.DeclaredAsLong)
                    vt.TypeName += "long";
                else
                    vt.TypeName += "short";
            }
            else if (vt.TypeName == "long")
            {
                // Plain "long" gives signed_long. "long long", which reaches here with
                // DeclaredAsLong set, gives signed_long_long, or unsigned_long_long after
                // unsigned.
                if (vt.DeclaredAsUnsigned)
                    vt.TypeName = "unsigned_";
                else
                    vt.TypeName = "signed_";

                if (vt.DeclaredAsLong)
                    vt.TypeName += "long_long";
                else
                    vt.TypeName += "long";
            }

            return vt;
        }

        /// <summary>
        /// Parses "[typedef] enum [Name] { A, B = 5, C } [declarators];". Members without an
        /// initializer continue counting from the previous value, so this example gives A=0, B=5
        /// and C=6. Declarators after the closing brace are added to cParentClass directly. The
        /// enum itself is returned for the caller to store. On a syntax error the partly filled
        /// enum is still returned, after the error is recorded.
        /// </summary>
        TEnumDef ParseEnumDecl(TClassDef cParentClass)
        {
            bool isTypeDef = false;
            int i = tki;

            // A leading typedef is consumed before the enum keyword is confirmed. It is undone
            // below if no enum follows.
            if (MatchToken(tki, "typedef"))
            {
                tki++;
                isTypeDef = true;
            }

            if (!MatchToken(tki, "enum"))
            {
                tki = i;
                return null;
            }

            TEnumDef cEnumDef;
            // The next implicit member value. It starts at 0 and is reset to one past each
            // explicit value.
            int CurValue = 0;

            tki++;

            cEnumDef = new TEnumDef();
            // The position comes from the token after "enum", which is the name, or "{" for an
            // anonymous enum.
            cEnumDef.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);
            cEnumDef.VarType = new TVarType();
            // All members share this one int type object.
            cEnumDef.VarType.TypeName = "int";

            if (MatchToken(tki, TTokenType.TOKEN_WORD))
            {
                cEnumDef.Name = tks[tki].s;
                tki++;
            }
            else
                cEnumDef.Name = "enum_" + GetDefaultName(tks[tki]);

            if (MatchToken(tki, "{"))
            {
                tki++;

                while (tki < tks.Count)
                {
                    if (MatchToken(tki, "}"))
                    {
                        tki++;
                        break;
                    }

                    if (!MatchToken(tki, TTokenType.TOKEN_WORD))
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Expected name");
                        return cEnumDef;
                    }

                    // Members cannot use a reserved word from cKeyWord. The enum built so far is
                    // returned without its remaining members.
                    if (MatchKeyWord(tki))
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Invalid name. Used keyword " + this.tks[tki].s);
                        return cEnumDef;
                    }

                    TVarDecl cInstVar = new TVarDecl();
                    cInstVar.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);
                    cInstVar.Name = tks[tki].s;
                    cInstVar.VarType = cEnumDef.VarType;

                    tki++;
                    if (MatchToken(tki, "="))
                    {
                        tki++;

                        {
                            // An explicit value must fold to a compiled constant holding an int.
                            // Expressions that remain symbolic are rejected.
                            cInstVar.InitVal = ParseExpression();
                            if (!(cInstVar.InitVal is TCompiledConstExpr))
                            {
                                AddParseError(TParseError.SEVERITY_ERROR, "Simple expression expected");
                                return cEnumDef;
                            }

                            if (!(((TCompiledConstExpr)(cInstVar.InitVal)).val is int))
                            {
                                AddParseError(TParseError.SEVERITY_ERROR, "Integer expression expected");
                                return cEnumDef;
                            }
                            // The value after an explicit one is that value plus one, so "B = 5,
                            // C" gives C the value 6.
                            CurValue = (int)cInstVar.InitVal.GetInt64() + 1;
                        }
                    }
                    else
                    {
                        // A compiled constant created here carries no line. The member's source
                        // line is copied in so later messages can point to it.
                        cInstVar.InitVal = new TCompiledConstExpr(CurValue);
                        if (((TCompiledConstExpr)(cInstVar.InitVal)).Line == 0)
                            cInstVar.InitVal.Line = cInstVar.SourcePos.SourceLine;
                        CurValue++;
                    }

                    cInstVar.Parent = cEnumDef;
                    cEnumDef.InstanceVar.Add(cInstVar);

                    // A comma may also come before the closing brace, as in "{ A, B, }". The next
                    // pass then sees "}" and ends the list.
                    if (MatchToken(tki, ","))
                        tki++;
                    else
                    {
                        if (MatchToken(tki, "}"))
                        {
                            tki++;
                            break;
                        }
                        AddParseError(TParseError.SEVERITY_ERROR, "Expected '}'");
                        return cEnumDef;
                    }
                }

                // Declarators after "}" run up to ';'. Without typedef, each one is a variable of
                // the enum type. With typedef, only the first becomes an alias and the loop stops.
                while (tki < tks.Count && !MatchToken(tki, ";"))
                {
                    TVarType vt = new TVarType();
                    vt.TypeName = cEnumDef.Name;
                    vt.DeclaredAsTypeDef = isTypeDef;
                    TVarDecl vd = ParseVarDeclFromType(vt);
                    if (vd != null)
                    {
                        vd.Parent = cParentClass;

                        if (isTypeDef)
                        {
                            // The typedef is added to the parent class directly.
                            // ParseClassDeclInside adds only the enum itself. An alias that
                            // repeats the enum's own name is the enum, so it is not added.
                            TTypeDefDecl td = new TTypeDefDecl(vd);
                            // A pointer alias is always kept, even if its name matches the enum,
                            // because it denotes a different type.
                            if (vd.Name != cEnumDef.Name || vd.VarType.DeclaredAsPointer)
                                cParentClass.TypeDefs.Add(td);
                            vd.VarType.DeclaredAsTypeDef = true;
                            break;
                        }

                        cParentClass.InstanceVar.Add(vd);

                        if (MatchToken(tki, ","))
                            tki++;
                        else
                            break;
                    }
                    else
                        break;
                }

                // A typedef must be closed by ';'. A missing one returns the enum without
                // consuming anything further.
                if (isTypeDef && !MatchToken(tki, ";"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'.");
                    return cEnumDef;
                }

                if (MatchToken(tki, ";")) tki++;

                return cEnumDef;
            }

            AddParseError(TParseError.SEVERITY_ERROR, "Expected '{'");
            return null;
        }

        string GetDefaultName(TToken tk)
        {
            return this.FileName.Replace(".", "_").Replace("/", "_").Replace("\\", "_") + "_" + tks[tki].Line;
        }

        /// <summary>
        /// Parses "[default_impl] [typedef] [const] class|struct [Name] [: [public] Base] { members
        /// } [declarators];". It returns the new class for the caller to add. Aliases and variables
        /// declared after the closing brace go to cParentClass directly. It returns null for a
        /// forward declaration, after an error, or, with tki restored, when no class or struct
        /// keyword is present.
        /// </summary>
        TClassDef ParseClassDecl(TClassDef cParentClass)
        {
            int i = tki;
            bool isTypeDef = false;
            bool isConstVar = false;
            bool isDefault = false;

            if (MatchToken(tki, "default_impl"))
            {
                tki++;
                isDefault = true;
            }

            if (MatchToken(tki, "typedef"))
            {
                tki++;
                isTypeDef = true;
            }

            if (MatchToken(tki, "const"))
            {
                tki++;
                isConstVar = true;
            }

            if (MatchToken(tki, "class") || MatchToken(tki, "struct"))
            {
                // The struct/class distinction is read here but not stored. Both build the same
                // TClassDef.
                bool IsStruct = tks[tki].s == "struct" ? true : false;
                tki++;

                TClassDef cclass = new TClassDef();
                cclass.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);
                // Every parsed class is public, whether written as class or struct.
                cclass.Public = true;
                cclass.DeclaredAsDefault = isDefault;

                if (MatchToken(tki, TTokenType.TOKEN_WORD))
                {
                    cclass.Name = tks[tki].s;
                    tki++;
                }
                else
                    cclass.Name = "struct_" + GetDefaultName(tks[tki]);

                //forward definition
                if (MatchToken(tki, ";"))
                    return null;

                //base class
                if (MatchToken(tki, ":"))
                {
                    tki++;
                    // An optional "public" before the base name is accepted and ignored.
                    if (MatchToken(tki, "public"))
                    {
                        tki++;
                    }

                    if (!MatchToken(tki, TTokenType.TOKEN_WORD))
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Name expected.");
                        return null;
                    }
                    cclass.BaseClass = tks[tki].s;
                    tki++;

                    // "long" as a base is renamed to signed_long, the name ParseVarType gives
                    // plain long. Other built-in base names are kept as written.
                    if (cclass.BaseClass == "long")
                        cclass.BaseClass = "signed_long";
                }

                if (!MatchToken(tki, "{"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '{'.");
                    return null;
                }

                tki++;
                // Members are parsed recursively into the new class. The recursion returns on the
                // matching "}", which is checked just below.
                ParseClassDeclInside(cclass);
                if (!MatchToken(tki, "}"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '}'.");
                    // A missing "}" still returns the class, so members parsed so far are kept.
                    return cclass;
                }
                tki++;

                // Declarators after the closing brace of a struct are handled the same way as for
                // enums. With typedef, only the first name becomes an alias, unless it repeats
                // the struct's own name.
                while (tki < tks.Count && !MatchToken(tki, ";"))
                {
                    TVarType vt = new TVarType();
                    vt.TypeName = cclass.Name;
                    vt.DeclaredAsTypeDef = isTypeDef;
                    // A const prefix before struct applies to every variable declared after the
                    // brace.
                    vt.DeclaredAsConst = isConstVar;
                    TVarDecl vd = ParseVarDeclFromType(vt);
                    if (vd != null)
                    {
                        vd.Parent = cParentClass;
                        if (isTypeDef)
                        {
                            TTypeDefDecl td = new TTypeDefDecl(vd);
                            if (vd.Name != cclass.Name || vd.VarType.DeclaredAsPointer)
                                cParentClass.TypeDefs.Add(td);
                            vd.VarType.DeclaredAsTypeDef = true;
                            break;
                        }

                        cParentClass.InstanceVar.Add(vd);

                        if (MatchToken(tki, ","))
                            tki++;
                        else
                            break;
                    }
                    else
                        break;
                }

                // A typedef'd struct must end with ';'. Otherwise the class is dropped and null is
                // returned.
                if (isTypeDef && !MatchToken(tki, ";"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'.");
                    return null;
                }

                if (MatchToken(tki, ";")) tki++;

                return cclass;
            }
            else
            {
                tki = i;
                return null;
            }
        }

        /// <summary>
        /// Main declaration loop for a class body or the global scope. At each position it tries,
        /// in order: skipping an extern declaration, a variable or typedef declaration, an enum, a
        /// function, a nested class, and, at global level only, a modbusdecl/exportvar. Stray ';'
        /// tokens are skipped. A '}' ends the loop without being consumed. Anything else is
        /// reported, tokens are skipped to the next '}', and the loop ends. Results are checked for
        /// name clashes with FindSubItem before they are stored.
        /// </summary>
        void ParseClassDeclInside(TClassDef classDecl)
        {
            // Modbus and export declarations are accepted only in a class with a null Name.
            // ParseClassDecl always sets a Name, so nested classes never qualify.
            bool IsModBusDeclStillPossible = (classDecl.Name == null);
            while (tki < tks.Count)
            {
                if (MatchToken(tki, "extern"))
                {
                    tki++;
                    // An extern declaration is consumed and not recorded.
                    CollectTokenToEndOfExpression(true, true, false, false);
                    continue;
                }

                // Variable declarations are tried first. ParseVarDecl rewinds when the tokens are
                // an enum, function or class, so the later parsers see an unchanged position.
                List<TVarDecl> cvardecl = ParseVarDecl();
                if (cvardecl != null)
                {
                    foreach (TVarDecl cvd in cvardecl)
                    {
                        if (cvd != null)
                        {
                            bool isnewok = true;
                            cvd.Parent = classDecl;

                            // A typedef that repeats its type's own name, as in "typedef struct
                            // Pt Pt;", is that type and is not stored.
                            if (cvd.VarType.DeclaredAsTypeDef && cvd.Name == cvd.VarType.TypeName && !cvd.VarType.DeclaredAsPointer)
                                continue;

                            // A clash with a default_impl declaration renames the old entry to
                            // "is_def_" plus its name, so the new one can take its place. Any
                            // other clash reports "Duplicate" and drops the new declaration.
                            object cvditem = classDecl.FindSubItem(cvd.Name);
                            if (cvditem != null)
                            {
                                if (cvd.VarType.DeclaredAsTypeDef)
                                {
                                    if (cvditem is TTypeDefDecl && ((TTypeDefDecl)cvditem).DeclaredAsDefault)
                                    {
                                        //change default name
                                        ((TTypeDefDecl)cvditem).Name = "is_def_" + ((TTypeDefDecl)cvditem).Name;
                                    }
                                    else
                                        isnewok = false;
                                }
                                else if (cvditem is TVarDecl && ((TVarDecl)cvditem).VarType.DeclaredAsDefault)
                                {
                                    //change default name
                                    ((TVarDecl)cvditem).Name = "is_def_" + ((TVarDecl)cvditem).Name;
                                }
                                else
                                    isnewok = false;
                            }

                            if (isnewok)
                            {
                                if (cvd.VarType.DeclaredAsTypeDef)
                                {
                                    TTypeDefDecl cTypedef = new TTypeDefDecl(cvd);
                                    classDecl.TypeDefs.Add(cTypedef);
                                }
                                else
                                    classDecl.InstanceVar.Add(cvd);

                            }
                            else
                                AddParseError(TParseError.SEVERITY_ERROR, cvd.SourcePos, "Duplicate \"" + cvd.Name + "\"");
                        }
                    }
                    // A declaration statement is done, so parsing moves to the next one without
                    // trying the other parsers.
                    continue;
                }

                TEnumDef cEnumDef = ParseEnumDecl(classDecl);
                if (cEnumDef != null)
                {
                    bool isnewok = true;
                    cEnumDef.Parent = classDecl;

                    string errn = "Duplicate enum \"" + cEnumDef.Name + "\"";
                    //check global
                    object cvditem = classDecl.FindSubItem(cEnumDef.Name);
                    if (cvditem != null)
                        isnewok = false;
                    else
                        foreach (TVarDecl v in cEnumDef.InstanceVar)
                        {
                            if ((cvditem = classDecl.FindSubItem(v.Name)) != null)
                            {
                                AddParseError(TParseError.SEVERITY_ERROR, v.SourcePos, "Duplicate name \"" + v.Name + "\"");
                                errn = "Error on enum \"" + cEnumDef.Name + "\"";
                                isnewok = false;
                            }
                        }

                    if (isnewok)
                        classDecl.EnumVar.Add(cEnumDef);
                    else
                        AddParseError(TParseError.SEVERITY_ERROR, cEnumDef.SourcePos, errn);
                    continue;
                }

                // Functions come after variables and enums, because ParseVarDecl turns down a word
                // followed by "(" and leaves it for this parser.
                TFunctionDef cFuncDef = ParseFunctionDecl();
                if (cFuncDef != null)
                {
                    cFuncDef.Parent = classDecl;

                    // Only functions with a body are stored. A prototype ending in ';' has Code
                    // null and is dropped without error.
                    if (cFuncDef.Code != null)
                    {
                        bool isDuplicate = false;
                        object cvditem = classDecl.FindSubItem(cFuncDef.Name);

                        // A clash with a default_impl function renames the old one, and the new
                        // one is then added.
                        if (cvditem != null)
                        {
                            isDuplicate = true;
                            // The default_impl check reads the old function's ReturnType, where
                            // ParseVarType recorded the modifier.
                            if (cvditem is TFunctionDef && ((TFunctionDef)cvditem).ReturnType.DeclaredAsDefault)
                            {
                                //change default name
                                ((TFunctionDef)cvditem).Name = "is_def_" + ((TFunctionDef)cvditem).Name;
                                isDuplicate = false;
                            }
                        }

                        if (isDuplicate)
                            AddParseError(TParseError.SEVERITY_ERROR, cFuncDef.SourcePos, "Duplicate Function \"" + cFuncDef.Name + "\"");
                        else
                            classDecl.MethodList.Add(cFuncDef);
                    }
                    continue;
                }

                // Classes come last. Forward declarations return null here and fall through to the
                // ';' check below.
                TClassDef cSubClassDecl = ParseClassDecl(classDecl);
                if (cSubClassDecl != null)
                {
                    cSubClassDecl.Parent = classDecl;

                    if (classDecl.FindSubItem(cSubClassDecl.Name) == null)
                        classDecl.SubClassList.Add(cSubClassDecl);
                    else
                        AddParseError(TParseError.SEVERITY_ERROR, cSubClassDecl.SourcePos, "Duplicate class \"" + cSubClassDecl.Name + "\"");
                    continue;
                }

                if (IsModBusDeclStillPossible &&
                    (MatchToken(tki, "modbusdecl") || MatchToken(tki, "exportvar")))
                {
                    //MODBUS DECL
                    List<TToken> Params = new List<TToken>();
                    // On failure, ParseModBusDecl has already recorded an error, and the code
                    // below reports a further generic error.
                    TModBusDef cModBusDef = ParseModBusDecl();
                    if (cModBusDef != null)
                    {
                        classDecl.ModBusList.Add(cModBusDef);
                        continue;
                    }
                    //else: generic error
                }


                if (MatchToken(tki, ";"))
                {
                    tki++;
                    continue;
                }

                // Leaves the "}" unconsumed for ParseClassDecl to check. At global scope,
                // everything after a stray "}" is not parsed.
                if (MatchToken(tki, "}"))
                {
                    //exit and parse next
                    break;
                }

                AddParseError(TParseError.SEVERITY_ERROR, "Expected '}'.");
                // Recovery: skips to the next "}" and stops parsing this class.
                SkipToName("}");
                break;

            }
        }

        /// <summary>
        /// Parses "modbusdecl(...)" or "exportvar(...)" into a TModBusDef named after the keyword
        /// itself. The parenthesized tokens must collect into exactly one sub-token, which becomes
        /// Params. A missing "(" or any other shape returns null after an error.
        /// </summary>
        TModBusDef ParseModBusDecl()
        {
            int i = tki;
            TModBusDef cmodbusdef = new TModBusDef();

            if (MatchToken(tki, "modbusdecl"))
            {
                // The keyword itself is stored as the name, so the two kinds can be told apart
                // later.
                cmodbusdef.Name = tks[tki].s;
                tki++;
            }

            if (MatchToken(tki, "exportvar"))
            {
                cmodbusdef.Name = tks[tki].s;
                tki++;
            }

            if (!MatchToken(tki, "("))
            {
                AddParseError(TParseError.SEVERITY_ERROR, "Expected '('");
                return null;
            }

            cmodbusdef.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);

            //subtokens
            if (MatchToken(tki, "("))
            {
                // Collection starts at "(" and runs to the end of the expression. A result with
                // more or fewer than one sub-token is reported as a missing ';'.
                TToken tc = new TToken(CollectTokenToEndOfExpression());
                if (tc.SubTokens.Count != 1)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'");
                    return null;
                }
                else
                    cmodbusdef.Params = tc.SubTokens[0];
            }

            return cmodbusdef;
        }


        //return: type name OR int value
        TVarDecl GetSingleVar()
        {
            // Joins the text of consecutive tokens into one TypeName string until a "," or a ")"
            // followed by ";". For example, the tokens "10" ")" ";" give TypeName "10", and
            // "unsigned" "char" "," gives "unsignedchar". It returns null unless the first token
            // is a word or an integer.
            TVarDecl cvd = new TVarDecl();

            if (MatchToken(tki, TTokenType.TOKEN_WORD) || MatchToken(tki, TTokenType.TOKEN_INTEGER))
            {
                cvd.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);

                TVarType vt = new TVarType();
                vt.TypeName = "";

                while (tki < tks.Count && !MatchToken(tki, ",") && !(MatchToken(tki, ")") && MatchToken(tki + 1, ";")))
                {
                    vt.TypeName += tks[tki].s;
                    tki++;
                }
                cvd.VarType = vt;
            }
            else
                return null;

            return cvd;
        }

        /// <summary>
        /// Parses one declarator: an optional "*" or "&amp;", the name, an optional "(size)" for
        /// String, array dimensions and an "=" initializer. It works on a fresh TVarType that
        /// copies the name and all DeclaredAs flags from vt. Each declarator therefore owns its
        /// type object, and sizes set here do not leak into the next declarator. It returns null
        /// after reporting a missing name, a keyword used as a name, a bad string size or a bad
        /// bracket.
        /// </summary>
        TVarDecl ParseVarDeclFromType(TVarType vt)
        {
            bool varstringdecl = false;
            TVarDecl v = new TVarDecl();
            TVarType vtx = new TVarType();
            vtx.TypeName = vt.TypeName;
            vtx.DeclaredAsLong = vt.DeclaredAsLong;
            vtx.DeclaredAsConst = vt.DeclaredAsConst;
            vtx.DeclaredAsPersistent = vt.DeclaredAsPersistent;
            vtx.DeclaredAsShort = vt.DeclaredAsShort;
            vtx.DeclaredAsSigned = vt.DeclaredAsSigned;
            vtx.DeclaredAsStatic = vt.DeclaredAsStatic;
            vtx.DeclaredAsUnsigned = vt.DeclaredAsUnsigned;
            vtx.DeclaredAsAddress = vt.DeclaredAsAddress;
            vtx.DeclaredAsDefault = vt.DeclaredAsDefault;
            vtx.DeclaredAsExtern = vt.DeclaredAsExtern;
            vtx.DeclaredAsGlobal = vt.DeclaredAsGlobal;
            vtx.DeclaredAsNoWarning = vt.DeclaredAsNoWarning;
            vtx.DeclaredAsPointer = vt.DeclaredAsPointer;
            vtx.DeclaredAsPrivate = vt.DeclaredAsPrivate;
            vtx.DeclaredAsPublic = vt.DeclaredAsPublic;
            vtx.DeclaredAsTypeDef = vt.DeclaredAsTypeDef;
            // From here on vt refers to the copy, so the caller's type object stays untouched.
            vt = vtx;

            //var string declaration: String s(16) = "";
            if (vt.TypeName == "String" && MatchToken(tki, TTokenType.TOKEN_WORD)
                && MatchToken(tki + 1, "(") && MatchToken(tki + 2, TTokenType.TOKEN_INTEGER))
                varstringdecl = true;

            // A "*" or "&" written before this particular name, as in "int a, *b", applies to this
            // declarator only.
            if (MatchToken(tki, "*"))
            {
                vt.DeclaredAsPointer = true;
                tki++;
            }
            else if (MatchToken(tki, "&"))
            {
                vt.DeclaredAsAddress = true;
                tki++;
            }

            if (!MatchToken(tki, TTokenType.TOKEN_WORD))
            {
                AddParseError(TParseError.SEVERITY_ERROR, "Name expected.");
                return null;
            }
            else if (MatchKeyWord(tki))
            {
                AddParseError(TParseError.SEVERITY_ERROR, "Invalid name. Used keyword " + this.tks[tki].s);
                return null;
            }

            v.Name = tks[tki].s;
            v.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);
            v.VarType = vt;
            tki++;

            if (varstringdecl)
            {
                // Skips the "(" after the name. The size expression is then evaluated and must
                // give an int, so "String s(16)" sets StringSize to 16.
                tki++;

                //Collect Expression
                TToken tc = ParseExpression();

                if (tc != null)
                {
                    //evaluate (compile) expression
                    object o = Evaluate(tc);
                    //consider as char array
                    if (o is int)
                        vt.StringSize = (int)o;
                    else
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Expected constant integer expression");
                        return null;
                    }
                }

                if (!MatchToken(tki, ")"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ')'");
                    return null;
                }
                tki++;
                varstringdecl = false;
            }

            // Both "a[2][3]" and "a[2,3]" give two DimensionsSize entries. Each dimension is
            // stored as a parsed expression and is not evaluated here.
            if (MatchToken(tki, "["))
            {
                List<int> v_size = new List<int>();
                tki++;
                vt.DimensionsSize = new List<TToken>();

                while (tki < tks.Count)
                {
                    //Collect Expression
                    TToken tc = ParseExpression();
                    vt.DimensionsSize.Add(tc);


                    if (MatchToken(tki, ","))
                    {
                        tki++;
                    }
                    else if (MatchToken(tki, "]") && MatchToken(tki + 1, "["))
                    {
                        tki = tki + 2;
                    }
                    else if (MatchToken(tki, "]"))
                    {
                        tki++;
                        break;
                    }
                    else
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Expected ']'");
                        return null;
                    }
                }
            }

            if (MatchToken(tki, "="))
            {
                tki++;
                // GroupSingleExpr is false so that a list of constants keeps all its elements.
                // With grouping on, TExprEvalDVMCC would drop every constant but the last, turning
                // "{1,2,3}" into 3.
                v.InitVal = ParseExpression(false);
            }

            return v;
        }

        /// <summary>
        /// Parses "[obsolete] [override] [private] [inline] [noretval] type name(params) { body }"
        /// or a prototype ending in ';'. The prefixes are accepted only in that order. The body is
        /// parsed by ParseSingleInstruction. A prototype gets Code null, and the caller discards
        /// it. It returns null with tki restored when there is no "type name(" shape, except after
        /// override or inline, where an error is reported instead.
        /// </summary>
        TFunctionDef ParseFunctionDecl()
        {
            bool isOverride = false;
            bool isInline = false;
            bool isPrivate = false;
            bool noretval = false;
            bool isObsolete = false;

            int i = tki;

            if (MatchToken(tki, "obsolete"))
            {
                isObsolete = true;
                tki++;
            }

            if (MatchToken(tki, "override"))
            {
                isOverride = true;
                tki++;
            }

            if (MatchToken(tki, "private"))
            {
                isPrivate = true;
                tki++;
            }

            if (MatchToken(tki, "inline"))
            {
                isInline = true;
                tki++;
            }

            if (MatchToken(tki, "noretval"))
            {
                noretval = true;
                tki++;
            }

            TVarType vt = ParseVarType();
            if (vt != null && MatchToken(tki, TTokenType.TOKEN_WORD) && MatchToken(tki + 1, "("))
            {
                // A reserved name is reported but the function is still built, so parsing can
                // continue through its body.
                if (MatchKeyWord(tki))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Invalid name. Used keyword '" + this.tks[tki].s + "'");
                }

                TFunctionDef cFuncDef = new TFunctionDef();
                cFuncDef.Name = tks[tki].s;
                cFuncDef.ReturnType = vt;

                cFuncDef.SourcePos = new TSourcePos(this.FileName, tks[tki].Line, tks[tki].Column);
                cFuncDef.Public = true;
                cFuncDef.Override = isOverride;
                cFuncDef.Inline = isInline;
                cFuncDef.Private = isPrivate;
                cFuncDef.NoRetVal = noretval;
                cFuncDef.Obsolete = isObsolete;
                // Steps over the name and the "(".
                tki++;
                tki++;

                // An explicit "(void)" or "(object)" is stepped over to its ")". ParseVarDecl2
                // then finds no type and returns null, which becomes an empty list below.
                if (MatchToken(tki, "void") && MatchToken(tki + 1, ")"))
                {
                    tki++;
                }
                else if (MatchToken(tki, "object") && MatchToken(tki + 1, ")"))
                {
                    tki++;
                }

                cFuncDef.Params = ParseVarDecl2(true);

                if (!MatchToken(tki, ")"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Invalid parameter declaration");
                }

                // Consumes the ")" even when it was missing, so a bad parameter list may shift the
                // position by one token.
                tki++;

                if (cFuncDef.Params == null) cFuncDef.Params = new List<TVarDecl>();

                if (MatchToken(tki, "{"))
                {
                    //parse a new subblock
                    cFuncDef.Code = ParseSingleInstruction();
                }
                else if (!MatchToken(tki, ";"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'");
                }
                else
                    cFuncDef.Code = null;


                // A ';' after either form is consumed, so "void f() { } ;" is accepted.
                if (MatchToken(tki, ";"))
                {
                    tki++;
                }

                return cFuncDef;
            }
            else
            {
                // After override or inline, only a function may follow. The prefix tokens stay
                // consumed, and the caller then reports the next token.
                if (isOverride || isInline)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected function declaration.");
                    return null;
                }
                tki = i;
                return null;
            }
        }

        /// <summary>
        /// search for expression ending with ';'
        /// </summary>
        /// <returns></returns>
        TToken ParseExpression(bool GroupSingleExpr)
        {
            // Collects tokens up to the end of the current expression into one group token. An
            // empty group means there was no expression, as in "return;", and gives null.
            TToken tkx = new TToken(CollectTokenToEndOfExpression());
            if (tkx.SubTokens.Count == 0)
                return null;
            tkx = SimplifyExpr(tkx, GroupSingleExpr);
            return tkx;
        }

        TToken ParseExpression()
        {
            return ParseExpression(true);
        }

        /// <summary>
        /// Runs TExprEvalDVMCC over the token tree, so constant sub-expressions become
        /// TCompiledConstExpr nodes. The evaluator's errors are copied into this parser's list,
        /// tagged with the current FileName. A single-element unnamed group at the top is
        /// unwrapped, so "(x)" comes back as x.
        /// </summary>
        public TToken SimplifyExpr(TToken tk, bool GroupSingleExpr)
        {
            TExprEvalDVMCC e = new TExprEvalDVMCC();
            e.GroupSingleExpr = GroupSingleExpr;
            //evaluate (compile) expression
            e.EvaluateExpr(tk);
            for (int i = 0; i < e.ParseErrors.Count; i++)
                ParseErrors.Add(new TParseError(FileName, e.ParseErrors[i].Line, e.ParseErrors[i].Column, e.ParseErrors[i].Severity, e.ParseErrors[i].Error));
            tk = e.CompiledExpr;

            //de-nest
            if (tk.Type == TTokenType.TOKEN_METHODCALL && tk.s == "" && tk.SubTokens.Count == 1)
                tk = tk.SubTokens[0];

            return tk;
        }

        /// <summary>
        /// Evaluates a token tree and returns its value. ParseVarDeclFromType uses it for String
        /// sizes and accepts only an int result.
        /// </summary>
        public virtual object Evaluate(TToken tk)
        {
            TExprEval e = new TExprEvalDVMCC();
            return e.EvaluateExpr(tk);
        }
        #endregion

        #region Parse Code
        #region static arrays
        //must match first method tranlation table
        public static string[] cKeyWord = new string[] {"auto"
,"break"
,"case"
,"char"
,"class"
,"const"
,"continue"
,"default"
,"do"
,"else"
,"enum"
,"extern"
,"for"
,"goto"
,"if"
,"register"
,"return"
,"sizeof"
,"static"
,"struct"
,"switch"
,"typedef"
,"union"
,"volatile"
,"while",};

        //special keyword
        public static string[] cSpecialKeyWord = new string[] { "double", "float", "int", "long", "short", "signed", "unsigned", "char", "void" };
        //DVMCC Keyword must match DVMClasses.dll
        public static string[] cDvmccSpecialWord = new string[] { "RetVal","Def","Me","SysCall","GetByteRef","GetPointer",
                                                    "SetSuspend","Sleep","nvmcc_CompileDate","SetSuspend","SetSuspend","SetWatchdog",
                                                    "GetSysParam","shl","LBit","RBit", "dvmcc_CAST"
                                                      ,"ModbusTable","ExportTable"};

        /// <summary>
        /// Operator spellings. MatchAllWord uses them so that symbols count as reserved words.
        /// </summary>
        public static string[] Operator = new string[] {"+"
        ,"++"
        ,"+="
        ,"-="
        ,"-"
        ,"--"
        ,"=="
        ,"="
        ,"<<"
        ,"<"
        ,">"
        ,">>"
        ,"<="
        ,">="
        ,"%"
        ,"*"
        ,"/"
        ,"("
        ,")"
        ,"["
        ,"]"
        ,"{"
        ,"}"
        ,"!="
        ,"&"
        ,"&&"
        ,"|"
        ,"||"
        ,"!"};
        #endregion
        #region Parse code
        /// <summary>
        /// Parses a "{ ... }" block, or a single statement when no "{" comes first. Statements in a
        /// block are parsed by ParseCode until "}" or ")". A block with exactly one statement
        /// returns that statement unwrapped, and any other count returns a group token. More than
        /// 1000 statements is treated as a runaway parse.
        /// </summary>
        TToken ParseSingleInstruction()
        {
            if (MatchToken(tki, "{"))
            {
                tki++;
                TToken tk;
                List<TToken> stok = new List<TToken>();

                while (tki < tks.Count)
                {
                    tk = ParseCode();
                    if (tk != null)
                        stok.Add(tk);

                    // Guards against a loop that makes no progress: it reports an error and forces
                    // the cursor forward.
                    if (stok.Count > 1000)
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Syntax error (too many instructions?)");
                        CollectTokenToEndOfExpression();
                        tki++;
                    }

                    // Statements like if, while or a nested block consume no trailing ';', so a
                    // following ';' is optional and is stepped over here.
                    if (MatchToken(tki, ";"))
                        tki++;
                    else if (MatchToken(tki, "}") || MatchToken(tki, ")"))
                        break;
                    else
                    {
                        // When ParseCode produced nothing and the next token is not a terminator,
                        // the tokens up to the end of the expression are skipped so the loop moves
                        // on.
                        if (tk == null)
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Syntax error");
                            CollectTokenToEndOfExpression();
                            tki++;
                        }
                    }
                }

                // Running out of tokens without "}" is not reported here.
                if (tki < tks.Count && !MatchToken(tki, "}"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '}'");
                }
                else
                    tki++;

                TToken rtk;

                if (stok.Count == 1)
                    rtk = stok[0];
                else
                    rtk = new TToken(stok);

                return rtk;
            }

            return ParseCode();
        }

        /// <summary>
        /// search for expression ending with ';'
        /// </summary>
        TToken ParseCode()
        {
            // Parses one statement into a token tree. Control statements become TOKEN_METHODCALL
            // nodes named after their keyword, with children in a fixed order. Declarations become
            // TExprVarDecl. Anything else is parsed as expressions separated by commas and ended
            // by ';'. A ")" ends the expression list without being consumed, which lets the third
            // clause of a for loop stop at its closing parenthesis.
            TToken cExpr;

            if (MatchToken(tki, "{"))
            {
                cExpr = ParseSingleInstruction();
                return cExpr;
            }

            if (MatchToken(tki, "return"))
            {
                tki++;
                cExpr = ParseExpression();
                if (!MatchToken(tki, ";"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'");
                }
                // Consumes the ';' even when it was missing. The node's position is then taken
                // from the token just consumed.
                tki++;

                TToken cExprRet = new TToken();
                cExprRet.s = "return";
                cExprRet.Type = TTokenType.TOKEN_METHODCALL;
                cExprRet.Line = this.tks[tki - 1].Line;
                cExprRet.Column = this.tks[tki - 1].Column;
                cExprRet.SubTokens = new List<TToken>();
                // "return;" gives a node without children. Otherwise the single child is the
                // returned expression.
                if (cExpr != null)
                {
                    cExprRet.SubTokens.Add(cExpr);
                }
                return cExprRet;
            }

            if (MatchToken(tki, "else"))
            {
                AddParseError(TParseError.SEVERITY_ERROR, "else without if");
                tki++;
                return null;
            }

            if (MatchToken(tki, "if"))
            {

                tki++;
                if (!MatchToken(tki, "("))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '('");
                    return null;
                }
                tki++;

                TToken cExprIf = new TToken();
                cExprIf.Type = TTokenType.TOKEN_METHODCALL;
                cExprIf.s = "if";
                // The position is taken from the "if" keyword, two tokens back. The children are
                // the condition, the then-branch and an optional else-branch, in that order.
                cExprIf.Line = this.tks[tki - 2].Line;
                cExprIf.Column = this.tks[tki - 2].Column;
                cExprIf.SubTokens = new List<TToken>();

                cExpr = ParseExpression();
                if (cExpr == null)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected expression");
                    return null;
                }

                if (!MatchToken(tki, ")"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ')'");
                    return null;
                }
                tki++;

                cExprIf.SubTokens.Add(cExpr);
                cExprIf.SubTokens.Add(ParseSingleInstruction());
                // An empty then-branch, such as "if (x) ;", is reported, but the node is still
                // returned.
                if (cExprIf.SubTokens[1] == null)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Empty instruction not allowed here, use {}");
                }

                // An else binds to the nearest if, because the then-branch has already been parsed
                // when it is checked.
                if (MatchToken(tki, "else"))
                {
                    tki++;
                    cExprIf.SubTokens.Add(ParseSingleInstruction());
                }

                return cExprIf;
            }

            if (MatchToken(tki, "while"))
            {
                tki++;
                if (!MatchToken(tki, "("))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '('");
                    return null;
                }
                tki++;

                TToken cExprWhile = new TToken();
                cExprWhile.Type = TTokenType.TOKEN_METHODCALL;
                cExprWhile.s = "while";
                cExprWhile.Line = this.tks[tki - 2].Line;
                cExprWhile.Column = this.tks[tki - 2].Column;
                cExprWhile.SubTokens = new List<TToken>();

                cExpr = ParseExpression();
                if (cExpr == null)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected expression");
                    return null;
                }

                if (!MatchToken(tki, ")"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ')'");
                    return null;
                }
                tki++;

                cExprWhile.SubTokens.Add(cExpr);
                // The children are the condition and the body. An empty body is not rejected here,
                // unlike in if.
                cExprWhile.SubTokens.Add(ParseSingleInstruction());

                return cExprWhile;
            }

            if (MatchToken(tki, "do"))
            {
                //do expression while(..expression..)
                tki++;

                // The body of a do loop must be a braced block.
                if (!MatchToken(tki, "{"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '{'");
                    return null;
                }

                TToken cExprDo = new TToken();
                cExprDo.Type = TTokenType.TOKEN_METHODCALL;
                cExprDo.s = "do";
                cExprDo.Line = this.tks[tki - 1].Line;
                cExprDo.Column = this.tks[tki - 1].Column;
                cExprDo.SubTokens = new List<TToken>();

                cExprDo.SubTokens.Add(ParseSingleInstruction());

                if (!MatchToken(tki, "while"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected 'while'");
                    return null;
                }
                tki++;

                // The condition after "while" is collected including its parentheses. The children
                // are the body, then the condition.
                cExpr = ParseExpression();
                if (cExpr == null)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected expression");
                    return null;
                }

                if (!MatchToken(tki, ";"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'");
                    return null;
                }
                tki++;

                cExprDo.SubTokens.Add(cExpr);

                return cExprDo;
            }

            if (MatchToken(tki, "for"))
            {
                tki++;
                if (!MatchToken(tki, "("))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '('");
                    return null;
                }
                tki++;

                TToken cExprFor = new TToken();
                cExprFor.Type = TTokenType.TOKEN_METHODCALL;
                cExprFor.Line = this.tks[tki - 2].Line;
                cExprFor.Column = this.tks[tki - 2].Column;
                cExprFor.s = "for";
                cExprFor.SubTokens = new List<TToken>();

                // Three ParseCode calls give the init, condition and increment. For "for (i = 0; i
                // < n; i++)", the first two consume their ';', and the third stops at ")" without
                // consuming it. A declaration such as "int i = 0;" is also accepted as the init.
                // The children are init, condition, increment and body.
                cExpr = ParseCode();
                cExprFor.SubTokens.Add(cExpr);
                cExpr = ParseCode();
                cExprFor.SubTokens.Add(cExpr);
                cExpr = ParseCode();
                cExprFor.SubTokens.Add(cExpr);

                if (!MatchToken(tki, ")"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ')'");
                    return null;
                }
                tki++;

                cExprFor.SubTokens.Add(ParseSingleInstruction());

                return cExprFor;
            }

            if (MatchToken(tki, "switch"))
            {
                tki++;
                if (!MatchToken(tki, "("))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '('");
                    return null;
                }
                tki++;

                TToken cExprSwitch = new TToken();
                cExprSwitch.Type = TTokenType.TOKEN_METHODCALL;
                cExprSwitch.Line = this.tks[tki - 2].Line;
                cExprSwitch.Column = this.tks[tki - 2].Column;
                cExprSwitch.s = "switch";
                cExprSwitch.SubTokens = new List<TToken>();

                // Child 0 of the switch is the switched expression. Each case or default label is
                // added after it as its own node.
                cExpr = ParseExpression();
                if (cExpr == null)
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected expression");
                    return null;
                }

                if (!MatchToken(tki, ")"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected ')'");
                    return null;
                }
                tki++;

                cExprSwitch.SubTokens.Add(cExpr);

                if (!MatchToken(tki, "{"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected '{'");
                    return null;
                }
                tki++;

                //test for "case:" internal parsing
                bool hasDef = false;

                while (tki < tks.Count && !MatchToken(tki, "}"))
                {
                    //collect a "case" statement
                    TToken cExprCase = new TToken();

                    if (MatchToken(tki, "case"))
                    {
                        cExprCase.Type = TTokenType.TOKEN_METHODCALL;
                        cExprCase.s = "case";
                        cExprCase.SubTokens = new List<TToken>();
                        tki++;

                        // The case value is collected up to the ':', then simplified with grouping
                        // on. The case node's children are the value followed by the statements up
                        // to the next label or "}".
                        cExpr = new TToken(CollectTokenToEndOfExpression(true, true, true, true));
                        if (cExpr.SubTokens.Count > 0)
                        {
                            cExpr = SimplifyExpr(cExpr, true);
                        }
                        else
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Expected expression");
                            return null;
                        }

                        cExprCase.SubTokens.Add(cExpr);

                        if (!MatchToken(tki, ":"))
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Expected ':'");
                            return null;
                        }
                        tki++;

                        while (tki < tks.Count && !MatchToken(tki, "case") && !MatchToken(tki, "default") && !MatchToken(tki, "}"))
                        {
                            cExpr = ParseCode();
                            // A statement that yields null ends the label's statement list early.
                            if (cExpr == null) break;
                            cExprCase.SubTokens.Add(cExpr);
                        }
                    }
                    else if (MatchToken(tki, "default"))
                    {
                        // A second default is reported but still added.
                        if (hasDef)
                            AddParseError(TParseError.SEVERITY_ERROR, "Duplicated default label in switch/case.");

                        hasDef = true;

                        // A default node holds only statements. It has no value child.
                        cExprCase.Type = TTokenType.TOKEN_METHODCALL;
                        cExprCase.s = "default";
                        cExprCase.SubTokens = new List<TToken>();
                        tki++;

                        if (!MatchToken(tki, ":"))
                        {
                            AddParseError(TParseError.SEVERITY_ERROR, "Expected ':'");
                            return null;
                        }
                        tki++;

                        while (tki < tks.Count && !MatchToken(tki, "case") && !MatchToken(tki, "default") && !MatchToken(tki, "}"))
                        {
                            cExpr = ParseCode();
                            if (cExpr == null) break;
                            cExprCase.SubTokens.Add(cExpr);
                        }
                    }
                    else
                    {
                        AddParseError(TParseError.SEVERITY_ERROR, "Expected keyword case or default");
                        return null;
                    }

                    cExprSwitch.SubTokens.Add(cExprCase);
                }

                // The loop also ends when the tokens run out. In that case the closing brace is
                // missing and the switch is dropped.
                if (!MatchToken(tki, "}"))
                {
                    AddParseError(TParseError.SEVERITY_ERROR, "Expected costant");
                    return null;
                }
                tki++;

                //check missing break
                for (int i = 1; i < cExprSwitch.SubTokens.Count - 1; i++)
                {
                    if (cExprSwitch.SubTokens[i].s == "default"
                        && cExprSwitch.SubTokens[i].SubTokens.Count > 0
                        && cExprSwitch.SubTokens[i].
                            SubTokens[cExprSwitch.SubTokens[i].SubTokens.Count - 1].s != "break")
                        AddParseError(TParseError.SEVERITY_ERROR, "Missing break at end of default");
                }

                return cExprSwitch;
            }

            // Not a control statement, so a local declaration is tried next. ParseVarDecl rewinds
            // when the tokens are not one.
            List<TVarDecl> vdll = ParseVarDecl();
            if (vdll != null)
            {
                cExpr = new TExprVarDecl();
                ((TExprVarDecl)(cExpr)).vars = vdll;
                return cExpr;
            }


            List<TToken> lcode = new List<TToken>();
            while (tki < tks.Count)
            {
                //try to get a simple expression
                cExpr = ParseExpression();

                // Collects comma-separated expressions. For "a = 1, b = 2;" two expressions are
                // gathered and returned as one group.
                if (cExpr != null)
                    lcode.Add(cExpr);

                if (MatchToken(tki, ";"))
                {
                    tki++;
                    break;
                }

                if (MatchToken(tki, ","))
                {
                    tki++;
                    continue;
                }

                if (MatchToken(tki, ")"))
                {
                    //breaking signal:break processing
                    break;
                }

                // No expression and no separator means nothing could be parsed here. The caller
                // decides how to recover.
                if (cExpr == null)
                {
                    break;
                }

                // An expression followed by an unexpected token: the token is skipped and the
                // statement ends.
                AddParseError(TParseError.SEVERITY_ERROR, "Expected ';'");
                tki++;
                break;
            }

            // No expressions gives an empty group token rather than null, so a lone ";" still
            // counts as a statement.
            if (lcode.Count == 0)
                return new TToken(lcode);

            if (lcode.Count == 1)
                return lcode[0];

            return new TToken(lcode);
        }
        #endregion
        #endregion

        #region TTokenParser overrides
        /// <summary>
        /// Entry point: it installs the token list and resets the cursor before parsing. Both must
        /// be set before ParseTokens(), because every parse method reads them.
        /// </summary>
        public void ParseTokens(List<TToken> TokenList)
        {
            this.tks = TokenList;
            this.tki = 0;

            ParseTokens();
        }
        #endregion

        /// <summary>
        /// Reports whether the token at index is a word listed in cKeyWord. Indexes past the end
        /// give false, so it can be called safely on lookahead positions. It does not check
        /// cSpecialKeyWord, so names such as "int" or "float" pass here.
        /// </summary>
        public bool MatchKeyWord(int index)
        {
            //some keywords cannot be used on as fn names/variables e.g. "new"
            //Match standard keyword
            int j = 0;
            if (index >= tks.Count)
                return false;

            if (tks[index].Type == TTokenType.TOKEN_WORD)
            {
                for (j = 0; j < cKeyWord.Length; j++)
                {
                    if (tks[index].s == cKeyWord[j])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks a string against cKeyWord first and then cSpecialKeyWord. Unlike the index form,
        /// it also rejects type words such as "int" and "void".
        /// </summary>
        public static bool MatchKeyWord(string sString)
        {
            //some keywords cannot be used on as fn names/variables e.g. "new"
            //Match standard keyword
            int j = 0;
            for (j = 0; j < cKeyWord.Length; j++)
            {
                if (sString == cKeyWord[j])
                {
                    return true;
                }
            }

            return MatchSpecialKeyWord(sString);
        }

        protected static bool MatchSpecialKeyWord(string sString)
        {
            //some keywords cannot be used on as fn names/variables e.g. "new"
            //Match standard keyword
            int j = 0;
            for (j = 0; j < cSpecialKeyWord.Length; j++)
            {
                if (sString == cSpecialKeyWord[j])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The widest check: it matches a DVMCC special word, an operator spelling, or any word
        /// matched by MatchKeyWord(string).
        /// </summary>
        public static bool MatchAllWord(string sString)
        {
            //some keywords cannot be used on as fn names/variables e.g. "new"
            //Match DVMCC keyword
            int j = 0;
            for (j = 0; j < cDvmccSpecialWord.Length; j++)
            {
                if (sString == cDvmccSpecialWord[j])
                {
                    return true;
                }
            }

            //check operators
            for (j = 0; j < Operator.Length; j++)
            {
                if (sString == Operator[j])
                {
                    return true;
                }
            }

            return MatchKeyWord(sString);
        }

        /// <summary>
        /// Builds a dotted path by recursing through Parent links. Each level adds "." plus its
        /// name. A null item, or a type not listed here, adds "". A TVarType ends the recursion
        /// with its own ToString text.
        /// </summary>
        public static string GetFullPath(object MyItem)
        {
            if (MyItem == null) return "";
            if (MyItem is TClassDef)
                return GetFullPath(((TClassDef)MyItem).Parent) + "." + ((TClassDef)MyItem).Name;
            if (MyItem is TFunctionDef)
                return GetFullPath(((TFunctionDef)MyItem).Parent) + "." + ((TFunctionDef)MyItem).Name;
            if (MyItem is TVarDecl)
                return GetFullPath(((TVarDecl)MyItem).Parent) + "." + ((TVarDecl)MyItem).Name;
            if (MyItem is TVarType)
                return ((TVarType)MyItem).ToString();

            return "";
        }


        /// <summary>
        /// Expression evaluator used by SimplifyExpr and Evaluate. It turns constant sub-trees into
        /// TCompiledConstExpr nodes and simplifies OR with constant operands and unnamed groups.
        /// </summary>
        public class TExprEvalDVMCC : TExprEval
        {
            /// <summary>
            /// When true, an unnamed group keeps only its non-constant entries plus its last entry,
            /// and a single remaining entry replaces the group. Initializers turn this off to keep
            /// constant lists intact.
            /// </summary>
            public bool GroupSingleExpr = true;
            protected override object EvaluateAll(ref TToken tk, out bool ConstantExpr)
            {
                ConstantExpr = true;

                //don't evaluate it
                if (tk is TCompiledConstExpr)
                {
                    // An already compiled constant is returned as is and not evaluated again.
                    return ((TCompiledConstExpr)tk).val;
                }

                object ret = base.EvaluateAll(ref tk, out ConstantExpr);

                //compress?
                if (ConstantExpr && (tk == null || tk.s != ""))
                {
                    int line = 0;
                    if (tk != null) line = tk.Line;
                    tk = new TCompiledConstExpr(ret);
                    tk.Line = line;
                }
                else
                {
                    #region re-arrange couple of constants with OR statement
                    if (tk != null)
                    {
                        while (tk.Type == TTokenType.TOKEN_METHODCALL)
                        {
                            // OR with a constant operand: "0 || x" becomes x, "nonzero || x"
                            // becomes the constant 1, and "x || 0" becomes x. The loop then looks
                            // again at whatever the token has become.
                            if (tk.s == "||" && tk.SubTokens.Count == 2)
                            {
                                if (tk.SubTokens[0] is TCompiledConstExpr &&
                                    (tk.SubTokens[0] as TCompiledConstExpr).GetConstInt() == 0)
                                    tk = tk.SubTokens[1];
                                else if (tk.SubTokens[0] is TCompiledConstExpr &&
                                        (tk.SubTokens[0] as TCompiledConstExpr).GetConstInt() != 0)
                                    tk = new TCompiledConstExpr(1);
                                else if (tk.SubTokens[1] is TCompiledConstExpr &&
                                        (tk.SubTokens[1] as TCompiledConstExpr).GetConstInt() == 0)
                                    tk = tk.SubTokens[0];
                                else
                                    break;
                            }
                            else if (tk.s == "")
                            {
                                //remove sub tokens with constants and empty entry
                                if (GroupSingleExpr && tk.SubTokens.Count > 1)
                                {
                                    int i = 0;
                                    // Stops before the last entry, so a group always keeps its
                                    // final element. [3, f(), 5] becomes [f(), 5], and [3, 5]
                                    // becomes [5]. Empty unnamed groups in front are removed the
                                    // same way.
                                    while (i < tk.SubTokens.Count - 1)
                                    {
                                        if (tk.SubTokens[i] is TCompiledConstExpr)
                                        {
                                            //remove const altogether 
                                            tk.SubTokens.RemoveAt(i);
                                        }
                                        else if (tk.SubTokens[i].Type == TTokenType.TOKEN_METHODCALL
                                                && tk.SubTokens[i].s == "" && tk.SubTokens[i].SubTokens.Count == 0)
                                        {
                                            //remove empty entry
                                            tk.SubTokens.RemoveAt(i);
                                            //no iteration
                                        }
                                        else
                                            i++;
                                    }
                                }

                                // A group is unwrapped only when grouping is on and exactly one
                                // entry is left. The loop then simplifies that entry.
                                if (!GroupSingleExpr || tk.SubTokens.Count != 1)
                                    break;

                                tk = tk.SubTokens[0];
                            }
                            else
                                break;
                        }

                        // A simplification that ended in a constant marks the whole expression as
                        // constant for the caller.
                        if (tk is TCompiledConstExpr)
                            ConstantExpr = true;
                    }
                    #endregion
                }

                return ret;
            }

        }


        /// <summary>
        /// Adds a macro to MacroList whose value is a single method-call token with text cValue, no
        /// sub-tokens and no source position. The text is stored as one token and is not split or
        /// checked.
        /// </summary>
        public void AddMacroDef(string cName, string cValue)
        {
            TMacroDef Macro = new TMacroDef();
            Macro.DefineName = cName;
            Macro.SourcePos = new TSourcePos("", 0, 0);

            TToken tk = new TToken();
            tk.Type = TTokenType.TOKEN_METHODCALL;
            tk.s = cValue;
            tk.Line = 0;
            tk.Column = 0;
            tk.SubTokens = new List<TToken>();

            Macro.Value = new List<TToken>();
            Macro.Value.Add(tk); MacroList.Add(Macro);
        }

        #region match literal symbols
        //from the .h's
        private static List<string> MethodTranslate = new List<string> {"=","set"
        ,"!","not"
        ,"~","bnot"
        ,"&","band"
        ,"|","bor"
        ,"^","bxor"
        ,"&&","and"
        ,"||","or"
        ,"<<","shl"
        ,">>","shr"
        ,"+","sum"
        ,"*","mul"
        ,"-","sub"
        ,"/","div"
        ,"%","mod"
        ,"<","LessThan"
        ,"<=","LessOrEqual"
        ,"!=","NotEqual"
        ,"==","Equal"
        ,">=","GreaterOrEqual"
        ,">","GreaterThan"
        ,"+=","sum_set"
        ,"-=","sub_set"
        ,"++","PostIncr"
        ,"pre++","PreIncr"
        ,"--","PostDecr"
        ,"pre--","PreDecr"
        ,"[","geti"
        };
        #endregion
        /// <summary>
        /// MethodTranslate holds symbol/name pairs, with the symbol at an even index and its name
        /// right after. For "+", at index 20, the result is "sum". A name such as "sum" sits at an
        /// odd index, and any unknown string is returned unchanged.
        /// </summary>
        public static string GetLiteralName(string s)
        {
            //backdoor symbols names
            int index = MethodTranslate.IndexOf(s);
            if (index >= 0 && (index & 1) == 0)
                return MethodTranslate[index + 1];
            else
                return (s);
        }

    }
}
