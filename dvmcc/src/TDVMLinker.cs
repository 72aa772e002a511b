/*
 * Resolves the names in a parsed class tree to their definitions by filling TypePtr, TypeObjPtr
 * and BaseClassPtr, and records undefined or redefined symbols in LinkErrors. GetClassLnk drives
 * the walk: it pushes each class, links its subclasses' bases and its typedefs, recurses into
 * subclasses, then links instance variables and methods. Around each method body the parameters
 * are pushed; ParsCode pushes each code block, ParseSubToken walks the expressions, and
 * ParseStoken performs the name lookups. Every Add on the symbol stack is matched by a Pull or
 * PullTT on the way out, and FileName is saved and restored around each class and method.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace dvmcc
{
    public class TDVMLinker
    {
        /// <summary>
        /// The scope stack every lookup goes through. Balanced pushes and pulls mean a lookup sees
        /// the enclosing classes, the current parameters and code blocks, and, during member
        /// access, the object being accessed.
        /// </summary>
        TStack SymStack = new TStack();
        /// <summary>
        /// Source file of the class or method currently being linked; most errors are reported
        /// against it.
        /// </summary>
        protected String FileName = "";
        public List<TParseError> LinkErrors = new List<TParseError>();
        public static bool NewLinker = false;

        // Makes first pass (verifying and linking symbols)
        public void LinkParse(TClassDef cGlobal)
        {
            GetClassLnk(cGlobal);
            LinkErrors.Clear();
        }

        /// <summary>
        /// Also used for parameter lists. It links each variable's type by type name and then
        /// checks names pairwise. Because every ordered pair is compared, a name declared twice
        /// gives two errors: for x, y, x the pairs (0,2) and (2,0) each add "Redefined Variable x".
        /// A type that cannot be found leaves the link unchanged and adds no error here.
        /// </summary>
        private void GetInstanceVarLnk(List<TVarDecl> InstanceVar)
        {
            int i = 0, j = 0;

            for (i = 0; i < InstanceVar.Count; i++)
            {
                CheckAndSavePointer(ref InstanceVar[i].VarType.TypePtr, SymStack.SearchType(InstanceVar[i].VarType.TypeName));
            }

            for (i = 0; i < InstanceVar.Count; i++)
            {
                for (j = 0; j < InstanceVar.Count; j++)
                {
                    if ((InstanceVar[i].Name == InstanceVar[j].Name) && (i != j))
                    {
                        LinkErrors.Add(new TParseError(FileName, 0, 0, 3, "Redefined Variable " + InstanceVar[i].Name));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the link only if it is still empty. Relinking to the same target, or to none, does
        /// nothing. A different target gives two errors and keeps the first link.
        /// </summary>
        private void CheckAndSavePointer(ref TClassDef typePtr, TClassDef cParent)
        {
            if (typePtr == null)
            {
                typePtr = cParent;
            }
            else if ((typePtr == cParent) || (cParent == null))
            { }
            else
            {
                // The first error carries "A diff B", naming both types, in the file-name
                // position.
                LinkErrors.Add(new TParseError(typePtr.Name + " diff " + cParent.Name, 0, 0, 0, "pointer already present, but is not the same"));
                LinkErrors.Add(new TParseError(FileName, 0, 0, 3, typePtr.Name + ": error on linking symbol"));
            }
        }

        /// <summary>
        /// Unlike the TClassDef overload, a null target over an existing link is not ignored: it
        /// differs from the stored object and is reported as a conflict.
        /// </summary>
        private void CheckAndSavePointer(ref Object typePtr, Object cParent)
        {
            if (typePtr == null)
            {
                typePtr = cParent;
            }
            else if (typePtr == cParent)
            { }
            else
            {
                LinkErrors.Add(new TParseError("", 0, 0, 0, "pointer already present, but is not the same"));
                LinkErrors.Add(new TParseError(FileName, 0, 0, 3, " error on linking symbol"));
            }
        }

        private void getEnumDefLnk(List<TEnumDef> enumVar)
        {
            int i = 0;

            for (i = 0; i < enumVar.Count; i++)
            {
            }
        }

        /// <summary>
        /// For each function, the parameter and return types are linked first, in the enclosing
        /// scope. The parameters are then pushed so lookups in the body can find them, the body is
        /// linked, and the parameters are pulled again.
        /// </summary>
        private void GetMethodVarLnk(List<TFunctionDef> FunctionVar)
        {
            int i = 0, j = 0;

            String OldFileName = FileName;

            for (i = 0; i < FunctionVar.Count; i++)
            {
                FileName = FunctionVar[i].SourcePos.SourceFile;
                ParsParams(FunctionVar[i].Params);
                ParsReturnType(ref FunctionVar[i].ReturnType);

                for (j = 0; j < FunctionVar[i].Params.Count; j++)
                {
                    SymStack.Add(FunctionVar[i].Params[j]);
                }

                ParsCode(ref FunctionVar[i].Code);

                for (j = 0; j < FunctionVar[i].Params.Count; j++)
                {
                    SymStack.Pull(FunctionVar[i].Params[j]);
                }
            }

            for (i = 0; i < FunctionVar.Count; i++)
            {
                for (j = 0; j < FunctionVar.Count; j++)
                {
                    //Non-definitive parameter (haven't declared a type yet) and
                    //function has a non-definitive return (haven't declared a type yet)
                    bool functionMayBeDuplicated = (FunctionVar[i].ReturnType.DeclaredAsDefault || FunctionVar[j].ReturnType.DeclaredAsDefault);

                    // A shared name is reported only when neither function's return type is
                    // DeclaredAsDefault. As with variables, each pair is reported twice, once in
                    // each order.
                    if ((FunctionVar[i].Name == FunctionVar[j].Name) &&
                        (i != j) && !functionMayBeDuplicated)
                    {
                        LinkErrors.Add(new TParseError(FileName, 0, 0, 3, "Redefined function " + FunctionVar[i].Name));
                    }
                }
            }

            FileName = OldFileName;
        }

        /// <summary>
        /// An already linked return type is left alone. An unknown type name leaves TypePtr null
        /// without an error, so callers cannot assume the link is set afterwards.
        /// </summary>
        private void ParsReturnType(ref TVarType retType)
        {
            TClassDef cPtr = null;

            if (retType.TypePtr != null)
            { //tipo ja linkado, nada a fazer
                return;
            }

            //procura simbolo no pacote...
            cPtr = SymStack.SearchType(retType.TypeName);
            if (cPtr != null)
            {
                CheckAndSavePointer(ref retType.TypePtr, cPtr);
            }
        }

        private void ParsParams(List<TVarDecl> lParams)
        {

            // An empty parameter list links nothing.
            if (lParams.Count > 0)
            {
                GetInstanceVarLnk(lParams);
            }
        }

        /// <summary>
        /// A block without subtokens is neither pushed nor walked. Otherwise the block stays on the
        /// stack while its statements are linked, so their lookups can reach declarations inside
        /// it, and PullTT removes it afterwards.
        /// </summary>
        private void ParsCode(ref TToken tCode)
        {
            int i = 0;
            bool ret = false;

            if (tCode.SubTokens == null) return;

            SymStack.Add(tCode);
            //analisa sub-arvore
            for (i = 0; i < tCode.SubTokens.Count; i++)
            {
                TToken t = tCode.SubTokens[i];

                ret = ParseSubToken(ref t);
                // A block of one call is that call itself, whose receiver slot may be empty.
                if (ret == false && t != null)
                {
                    // An unlinked statement is reported only when it has a name that MatchAllWord
                    // rejects and that does not start with "asm_". The error gives the statement's
                    // line, and linking is then tried once more.
                    if (t.s != null && !TDVMCompiler.MatchAllWord(t.s) && t.s.StartsWith("asm_") == false)
                    {
                        LinkErrors.Add(new TParseError(FileName, t.Line, 0, 3, t.s + " undefined simbol"));
                        ret = ParseSubToken(ref t);
                    }
                }
            }
            SymStack.PullTT(tCode);
        }

        /// <summary>
        /// Looks the name up in four steps and links the first hit: SearchOnStackVarDecl, then the
        /// code blocks returned by SearchNameTT, then SearchName, then SearchType. A null or empty
        /// name, or a name with no hit, returns false and leaves the token unchanged.
        /// </summary>
        private bool ParseStoken(ref TToken tToken)
        {
            Object cParent = null;

            if (tToken.s != null && tToken.s != "")
            {


                //procura variavel local para frente
                cParent = SymStack.SearchOnStackVarDecl(tToken.s);
                if (cParent != null)
                {
                    CheckAndSavePointer(ref tToken.TypeObjPtr, cParent);
                    return true;
                }
                // SearchNameTT is called repeatedly with the same name until it returns null,
                // moving through the stacked code blocks. The index saved here is put back
                // afterwards so the next lookup starts from the same place.
                int LSmem = SymStack.GetStackTTLIndex();
                TToken tTT;
                do
                {
                    tTT = SymStack.SearchNameTT(tToken.s);
                    if (tTT != null)
                    {
                        // CheckSubToken searches that block's tree for a declaration or string
                        // constant with this name. A block without one makes the loop move on to
                        // the next block.
                        cParent = CheckSubToken(tTT, tToken.s);
                        if (cParent != null)
                        {
                            //se est[a dentro da classe, eh uma variavel membro, algoritmo igual ao usado no parser 
                            if (tToken.ToString().IndexOf("this") < 0)
                            {
                                CheckAndSavePointer(ref tToken.TypeObjPtr, cParent);
                                TToken tKDot = new TToken();
                                tKDot.s = "this";
                                tKDot.Type = TTokenType.TOKEN_METHODCALL;
                                tKDot.Line = 0;
                                tKDot.Column = 0;
                                tKDot.SubTokens = new List<TToken>();

                                if (tToken.SubTokens == null)
                                {
                                    tToken.SubTokens = new List<TToken>();
                                }
                                if (tToken.SubTokens.Count < 1)
                                {
                                    tToken.SubTokens.Add(tKDot);
                                    break;
                                }
                                tToken.SubTokens[0] = tKDot;
                                break;
                            }
                            break;
                        }
                    }
                }
                while (tTT != null);
                SymStack.RestoreStackTTLIndex(LSmem);
                // For the branch above, this repeats a link already made, which
                // CheckAndSavePointer ignores because the target is the same object.
                if (cParent != null)
                {
                    CheckAndSavePointer(ref tToken.TypeObjPtr, cParent);
                    return true;
                }

                //procura variavel global
                cParent = SymStack.SearchName(tToken.s);
                if (cParent != null)
                {
                    CheckAndSavePointer(ref tToken.TypeObjPtr, cParent);
                    return true;
                }
                //procura outros simbolos como declaração de enum
                cParent = SymStack.SearchType(tToken.s);
                if (cParent != null)
                {
                    CheckAndSavePointer(ref tToken.TypeObjPtr, cParent);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches depth-first and returns the first non-null result from a subtree. Only
        /// declarations and string constants at the leaves can produce a result; a token whose own
        /// text equals the name yields null, as does a tree with no match.
        /// </summary>
        public Object CheckSubToken(TToken tToken, String sString)
        {
            int i = 0;
            Object ret = null;
            if (tToken != null && tToken.SubTokens != null)
            {
                for (i = 0; i < tToken.SubTokens.Count; i++)
                {
                    ret = CheckSubToken(tToken.SubTokens[i], sString);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
                if (tToken.s != null && tToken.s != "" && tToken.s == sString)
                {
                    ret = null;
                }

            }
            else
            {
                if (tToken == null) return null;
                if (tToken is TExprVarDecl)
                {
                    ret = ExpVarDclTT(tToken, sString);
                }
                else if (tToken is TCompiledConstExpr)
                {
                    ret = ExpCompConstTT(tToken, sString);
                }
                else if (tToken.s == sString)
                {
                    ret = null;
                }

                if (ret != null)
                {
                    return ret;
                }

                if (tToken.s != null && tToken.s != "" && tToken.s == sString)
                {
                    ret = null;
                }
            }


            return null;
        }

        /// <summary>
        /// A string constant equal to the name yields its own link. That link is null when the
        /// constant was never linked, so that case counts as not found.
        /// </summary>
        private Object ExpCompConstTT(TToken tToken, String sString)
        {
            String sName = "";
            TCompiledConstExpr ccce = (TCompiledConstExpr)tToken;

            if (ccce.val is String)
            {
                sName = (String)ccce.val;
                if (sName == sString)
                {
                    return tToken.TypeObjPtr;
                }
            }
            return null;
        }

        /// <summary>
        /// For a matching variable, prefers the declaration token's link, then the variable's type
        /// if its TypePtr is set, and otherwise the variable itself. For int a, b with no links,
        /// searching for b returns b's TVarDecl.
        /// </summary>
        private Object ExpVarDclTT(TToken tToken, String sString)
        {
            TExprVarDecl ed = (TExprVarDecl)tToken;

            if (ed.vars != null)
            {
                int i;
                for (i = 0; i < ed.vars.Count; i++)
                {
                    if (sString == ed.vars[i].Name)
                    {
                        if (ed.TypeObjPtr != null)
                            return ed.TypeObjPtr;
                        if (ed.vars[i].VarType.TypePtr != null)
                            return ed.vars[i].VarType;
                        return ed.vars[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Links a token tree bottom-up and returns true when any lookup in it succeeded. Three
        /// shapes get special handling: casts, member access with "-&gt;", and a token with exactly
        /// one subtoken, whose linked child becomes the scope for the token's own name. Leaves are
        /// linked only when they are declarations or constants.
        /// </summary>
        private bool ParseSubToken(ref TToken tToken)
        {
            int i = 0;
            bool ret = false;
            TToken tKey = null;
            Object cParent = null;

            if (tToken != null && tToken.SubTokens != null)
            {
                //expecific solution for casting
                if (tToken.s != null && tToken.s == "dvmcc_CAST")
                {
                    // A cast token must have at least two subtokens; the second holds the type and
                    // is translated before the children are walked.
                    TranslateCastToVariableDeclaration(tToken.SubTokens[1]);
                }
                if (tToken.s != null && tToken.s != "" &&
                    tToken.s == "->")
                {
                    // The left side is linked first, because its link decides where the member
                    // name on the right is looked up.
                    tKey = tToken.SubTokens[0];
                    ret |= ParseSubToken(ref tKey);
                    tToken.SubTokens[0] = tKey;

                    tKey = tToken.SubTokens[1];
                    // The left's link is pushed as an extra scope just for the member lookup. In a
                    // chain such as a->b->c, where the left is itself an arrow, the inner arrow's
                    // member link is used.
                    if (tToken.SubTokens[0] != null &&
                        ((cParent = tToken.SubTokens[0].TypeObjPtr) != null ||
                         (tToken.SubTokens[0].s != null && tToken.SubTokens[0].s == "->" &&
                          (cParent = tToken.SubTokens[0].SubTokens[1].TypeObjPtr) != null)))
                    {
                        SymStack.Add(cParent);
                        ret |= ParseStoken(ref tKey);
                        SymStack.Pull(cParent);
                    }
                    else if (tToken.s != null && tToken.s != "" && tToken.SubTokens[0] != null && (tToken.SubTokens[0].s == "GetPointer" || tToken.SubTokens[0].s == "defer"))
                    {
                        // For GetPointer or defer on the left, the link of their operand is used
                        // as the scope. If that link is null, the member stays unlinked.
                        cParent = tToken.SubTokens[0].SubTokens[0].TypeObjPtr;
                        if (cParent != null)
                        {
                            SymStack.Add(cParent);
                            ret |= ParseStoken(ref tKey);
                            SymStack.Pull(cParent);
                        }
                    }
                    else
                    {
                        ret |= ParseStoken(ref tToken);
                    }
                    tToken.SubTokens[1] = tKey;
                }
                else
                {
                    // Children are linked first so their links are available to the checks below.
                    for (i = 0; i < tToken.SubTokens.Count; i++)
                    {
                        tKey = tToken.SubTokens[i];
                        ret |= ParseSubToken(ref tKey);
                        tToken.SubTokens[i] = tKey;
                    }
                    if (tToken.SubTokens.Count == 1)
                    {

                        // With a single child, this token's name is looked up inside whatever the
                        // child is linked to: the child itself, the array operand of a "[" child,
                        // or the member of a "->" child. GetPointer and defer are not looked up
                        // themselves, and anything else falls back to a plain lookup.
                        if (tToken.SubTokens[0] != null &&
                            ((cParent = tToken.SubTokens[0].TypeObjPtr) != null ||
                             (tToken.SubTokens[0].s != null && tToken.SubTokens[0].s == "[" &&
                              (cParent = tToken.SubTokens[0].SubTokens[0].TypeObjPtr) != null) ||
                             (tToken.SubTokens[0].s != null && tToken.SubTokens[0].s == "->" &&
                              (cParent = tToken.SubTokens[0].SubTokens[1].TypeObjPtr) != null)))
                        {
                            SymStack.Add(cParent);
                            ret |= ParseStoken(ref tToken);
                            SymStack.Pull(cParent);
                        }
                        else if (tToken.s != null && tToken.s != "" &&
                            (tToken.s == "GetPointer" || tToken.s == "defer"))
                        { }
                        else
                        {
                            ret |= ParseStoken(ref tToken);
                        }
                    }
                    else if (tToken.s != null && tToken.s != "" &&
                             tToken.TypeObjPtr == null)
                    {
                        ret = ParseStoken(ref tToken);
                    }
                }
            }
            else
            {
                if (tToken == null) return false;
                // Only declarations and constants are linked at the leaves; other leaves return
                // false.
                if (tToken is TExprVarDecl)
                {
                    ret |= ExpVarDcl(ref tToken);
                }
                else if (tToken is TCompiledConstExpr)
                {
                    ret |= ExpCompConst(ref tToken);
                }
            }
            return ret;
        }

        /// <summary>
        /// A constant whose value is a string is treated as a name and linked through SearchName;
        /// other constants are left alone.
        /// </summary>
        private bool ExpCompConst(ref TToken tToken)
        {
            String sName = "";

            TCompiledConstExpr ccce = (TCompiledConstExpr)tToken;

            if (ccce.val is String)
            {
                sName = (String)ccce.val;
                Object cParent = SymStack.SearchName(sName);
                if (cParent != null)
                {
                    CheckAndSavePointer(ref tToken.TypeObjPtr, cParent);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Links each declared variable's type through SearchType. When that fails, the type name
        /// is tried with SearchName; on a hit the declaration token itself is linked and the method
        /// returns true at once, skipping the remaining variables and their initial values. Links
        /// made through SearchType still leave the result false.
        /// </summary>
        private bool ExpVarDcl(ref TToken tToken)
        {
            String sName = "";

            TExprVarDecl ed = (TExprVarDecl)tToken;
            if (ed.vars != null)
            {
                int i;
                TClassDef cParent = null;

                for (i = 0; i < ed.vars.Count; i++)
                {
                    cParent = null;

                    sName = ((TExprVarDecl)tToken).vars[i].VarType.TypeName;
                    cParent = SymStack.SearchType(sName);
                    if (cParent != null)
                    {
                        CheckAndSavePointer(ref ((TExprVarDecl)tToken).vars[i].VarType.TypePtr, cParent);
                    }
                    else
                    {
                        //procura on enum...
                        Object cPtr = null;

                        cPtr = null; //outra variave do tipo enum
                        sName = ((TExprVarDecl)tToken).vars[i].VarType.TypeName;
                        cPtr = SymStack.SearchName(sName);
                        if (cPtr != null)
                        {
                            CheckAndSavePointer(ref tToken.TypeObjPtr, cPtr);
                            return true;
                        }
                    }

                    //analisa initval
                    if (((TExprVarDecl)tToken).vars[i].InitVal != null &&
                        ((TExprVarDecl)tToken).vars[i].InitVal.SubTokens != null)
                    {
                        // Each top-level part of an initial value is linked like any other
                        // expression.
                        for (int z = 0; z < ((TExprVarDecl)tToken).vars[i].InitVal.SubTokens.Count; z++)
                        {
                            TToken tkk = ((TExprVarDecl)tToken).vars[i].InitVal.SubTokens[z];
                            ParseSubToken(ref tkk);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Order matters here. The bases of the subclasses are linked before the recursion, so each
        /// subclass already has its BaseClassPtr while its own members are linked. Subclasses are
        /// linked before this class's fields and methods, and the class stays on the stack
        /// throughout so nested lookups can reach it.
        /// </summary>
        private void GetClassLnk(TClassDef classVar)
        {
            int i = 0;
            String OldFileName = "";

            SymStack.Add(classVar);

            //muda o nome do arquivo do FontePool para fazer o parse 
            OldFileName = FileName;
            FileName = classVar.SourcePos.SourceFile;

            //resolver base class
            GetClassBaseLnk(classVar);

            //resolver typedefs
            GetTypeDefLnk(classVar);

            for (i = 0; i < classVar.SubClassList.Count; i++)
            {
                GetClassLnk(classVar.SubClassList[i]);
            }
            GetInstanceVarLnk(classVar.InstanceVar);
            GetMethodVarLnk(classVar.MethodList);

            FileName = OldFileName;

            // Pops the class pushed at entry, leaving the stack as the caller had it.
            SymStack.Pull();
        }

        /// <summary>
        /// Links each typedef's target by name; an unknown name leaves the link unset.
        /// </summary>
        private void GetTypeDefLnk(TClassDef classVar)
        {
            int i;
            for (i = 0; i < classVar.TypeDefs.Count; i++)
            {
                CheckAndSavePointer(ref classVar.TypeDefs[i].VarType.TypePtr, SymStack.SearchType(classVar.TypeDefs[i].VarType.TypeName));
            }
        }

        private void GetClassBaseLnk(TClassDef classVar)
        {
            int i;
            for (i = 0; i < classVar.SubClassList.Count; i++)
            {
                // Only direct subclasses with a non-empty base name are handled. A name SearchType
                // cannot find leaves BaseClassPtr null.
                if (classVar.SubClassList[i].BaseClass != null && classVar.SubClassList[i].BaseClass != "")
                {
                    TClassDef cBase = SymStack.SearchType(classVar.SubClassList[i].BaseClass);
                    // A base class whose chain leads back to this class is not linked, as every
                    // search through it would go round for ever.
                    for (TClassDef b = cBase; b != null; b = b.BaseClassPtr)
                        if (b == classVar.SubClassList[i]) { cBase = null; break; }
                    // With A : B and B : A listed in that order, A is linked to B first. For B the
                    // chain A, B reaches B itself, so B's base stays null.
                    CheckAndSavePointer(ref classVar.SubClassList[i].BaseClassPtr, cBase);
                }
            }
        }

        /// <summary>
        /// Translates old type cast format:
        /// dvmcc_CAST(subtokens)
        /// expression subtokens should be:
        /// ["const"] [["struct" | "enum"] "type"] ["*"]
        /// to new variable declaration format.
        /// After the call, the cast_expr token will
        /// get a TypeObjPtr pointing to the correct
        /// type.
        /// </summary>
        /// <param name="cast_expr">Represents the second subtoken of dvmcc_CAST()
        /// after index 0</param>
        private void TranslateCastToVariableDeclaration(TToken cast_expr)
        {
            // Reads the type words in a fixed order: optional const, struct and enum, then signed
            // or unsigned with an optional size word or a single type name, then an optional *.
            // Bare signed, bare unsigned and int all mean a short. If any subtoken is left over,
            // "Invalid cast expression" is added and no link is set. For const unsigned char * the
            // result is unsigned_char, marked const and pointer.
            TVarType vt = new TVarType();

            // With one subtoken or none, the type is read from the cast token's own text instead.
            if ((cast_expr.SubTokens != null) && (cast_expr.SubTokens.Count > 1))
            {
                List<TToken> subTokens = cast_expr.SubTokens;
                int tokenPosition = 0;

                if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL && subTokens[tokenPosition].s == "const")
                {
                    vt.DeclaredAsConst = true;
                    tokenPosition++;
                }
                if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL && subTokens[tokenPosition].s == "struct")
                {
                    tokenPosition++;
                }
                if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL && subTokens[tokenPosition].s == "enum")
                {
                    tokenPosition++;
                }

                if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL && subTokens[tokenPosition].s == "unsigned")
                {
                    vt.TypeName = "unsigned_short";
                    tokenPosition++;

                    if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL)
                    {
                        if (subTokens[tokenPosition].s == "short")
                            tokenPosition++;
                        else if (subTokens[tokenPosition].s == "int")
                            tokenPosition++;
                        else if (subTokens[tokenPosition].s == "char")
                        {
                            vt.TypeName = "unsigned_char";
                            tokenPosition++;
                        }
                        else if (subTokens[tokenPosition].s == "long")
                        {
                            vt.TypeName = "unsigned_long";
                            tokenPosition++;
                        }
                    }
                }
                else if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL && subTokens[tokenPosition].s == "signed")
                {
                    vt.TypeName = "signed_short";
                    tokenPosition++;

                    if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL)
                    {
                        if (subTokens[tokenPosition].s == "short")
                            tokenPosition++;
                        else if (subTokens[tokenPosition].s == "int")
                            tokenPosition++;
                        else if (subTokens[tokenPosition].s == "char")
                        {
                            vt.TypeName = "signed_char";
                            tokenPosition++;
                        }
                        else if (subTokens[tokenPosition].s == "long")
                        {
                            vt.TypeName = "signed_long";
                            tokenPosition++;
                        }
                    }
                }
                else if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_METHODCALL)
                {
                    if (subTokens[tokenPosition].s == "short")
                        vt.TypeName = "signed_short";
                    else if (subTokens[tokenPosition].s == "int")
                        vt.TypeName = "signed_short";
                    else if (subTokens[tokenPosition].s == "char")
                        vt.TypeName = "signed_char";
                    else if (subTokens[tokenPosition].s == "long")
                                vt.TypeName = "signed_long";
                    else vt.TypeName = subTokens[tokenPosition].s;
                    tokenPosition++;
                }

                // The * must be a symbol token; each word before it must be a method-call token,
                // or it is not consumed and the cast is rejected.
                if (tokenPosition < subTokens.Count && subTokens[tokenPosition].Type == TTokenType.TOKEN_SYMBOL && subTokens[tokenPosition].s == "*")
                {
                    vt.DeclaredAsPointer = true;
                    tokenPosition++;
                }

                // The attached link is a TVarType, not a class, and it is attached even when
                // ParsReturnType finds no class of that name.
                if (tokenPosition == subTokens.Count && vt.TypeName != "")
                {
                    ParsReturnType(ref vt);
                    cast_expr.TypeObjPtr = vt;
                }
                else
                {
                    LinkErrors.Add(new TParseError(FileName, cast_expr.Line, 0, 3, "Invalid cast expression"));
                }
            }
            else
            {
                // Uses the same mapping as the multi-word form: short and int give signed_short,
                // char gives signed_char, long gives signed_long, and any other text is used as
                // the type name.
                if (cast_expr.s == "short")
                    vt.TypeName = "signed_short";
                else if (cast_expr.s == "int")
                    vt.TypeName = "signed_short";
                else if (cast_expr.s == "char")
                    vt.TypeName = "signed_char";
                else if (cast_expr.s == "long")
                            vt.TypeName = "signed_long";
                else vt.TypeName = cast_expr.s;
                ParsReturnType(ref vt);
                cast_expr.TypeObjPtr = vt;
            }
        }
    }
}
