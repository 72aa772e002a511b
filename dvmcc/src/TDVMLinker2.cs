/*
 * Resolves names and types in a parsed class tree: base classes, typedefs, return and variable
 * types, and each identifier in method code. Each one is pointed at its definition, or at a shared
 * UNRESOLVED class, with errors recorded in LinkErrors. LinkParse sets Global and loads the
 * standard classes. It then runs the recursive Link overloads over the whole tree three times,
 * with LinkPhase 1, 2 and 4, and the phase decides whether a pass rewrites '->', links
 * declarations or assigns expression types. FindSubItem does all name lookup by walking outward
 * through tokens, functions and classes. Errors tied to a method are kept in TUnresolvedLinks and
 * dropped at the end if that method has a UseCount of zero. TSrcFileAlignment holds a copied
 * source position and a destination position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dvmcc
{
    /// <summary>
    /// Holds its own copy of a source file, line and column, plus a separate destination position.
    /// </summary>
    public  class  TSrcFileAlignment 
    {
        public string WrittenText;
        private int DestinationPos;



        public void AddSourcePos(TSourcePos SrcPos)
        {
            // Copies the three fields into its own TSourcePos, so later changes to SrcPos do not
            // reach it.
            SourcePos.SourceColumn = SrcPos.SourceColumn;
            SourcePos.SourceFile = SrcPos.SourceFile;
            SourcePos.SourceLine = SrcPos.SourceLine;
        }
        /// <summary>
        /// Despite the shared name, this overload only stores the destination position.
        /// </summary>
        public void AddSourcePos(int DestPos)
        {
            DestinationPos = DestPos;

        }

        private TSourcePos SourcePos = new TSourcePos();
        public TSrcFileAlignment()
        {

        }

        public TSourcePos getsrcPos()
        {
            return SourcePos;
        }
    }

/// <summary>
/// Keeps its state in fields during one LinkParse call. CurrClass and CurrMeth track the class and
/// method being linked, and each nested Link saves and restores them.
/// </summary>
public class TDVMLinker2
{
	 private void AddError(int Severity, string cMsg, TSourcePos pos)
         {
             if (pos == null) pos = new TSourcePos("", 0, 0);

             LinkErrors.Add(new TParseError(pos.SourceFile, pos.SourceLine, pos.SourceColumn, Severity, cMsg));
         }

         /// <summary>
         /// Records the error just added together with the function it came from, so
         /// RemoveErrorOnUnused can remove it later if that function is never used. An error
         /// outside any function is kept.
         /// </summary>
         private void AddError(int Severity, string cMsg, TSourcePos pos, TFunctionDef o)
         {
             AddError(Severity, cMsg, pos);
             // The error is always the last entry of LinkErrors, since the overload above just
             // appended it.
             if (o != null)
                 Unresolved.AddUnresolved(o, LinkErrors[LinkErrors.Count - 1]);
         }


         /// <summary>
         /// Cleared by each LinkParse, and passed by ref to RemoveErrorOnUnused, which removes
         /// entries from it.
         /// </summary>
         public List<TParseError> LinkErrors = new List<TParseError>();
         private TUnresolvedLinks Unresolved = new TUnresolvedLinks();
         /// <summary>
         /// Root class of the current tree. SetStdClass looks up standard classes in it, and the
         /// synthesized geti and deref declarations use it as their parent.
         /// </summary>
         TClassDef Global;
         /// <summary>
         /// One shared placeholder for each failed type lookup. Its non-null TypePtr stops later
         /// passes from searching for and reporting the same type again.
         /// </summary>
         TClassDef UnresolvedClass;
         /// <summary>
         /// Set to 1, 2 or 4 during LinkParse, and compared against by the Link overloads.
         /// </summary>
         int LinkPhase;
         TClassDef CurrClass;
         TFunctionDef CurrMeth;
         TCount CountP = new TCount();

         /// <summary>
         /// Find the token position.
         /// </summary>
         /// <param name="tk">The token</param>
         private TSourcePos GetCurrPos(TToken tk)
         {
             // Line and column come from the token itself, and the file comes from the nearest
             // function or class above it. The walk up passes only through tokens, and any other
             // parent ends it with an empty file name.
             TSourcePos spos = new TSourcePos("", tk.Line, tk.Column);

             object o = tk.Parent;
             while (o != null)
             {
                 if (o is TToken)
                 {
                     o = ((TToken)o).Parent;
                 }
                 else if (o is TFunctionDef)
                 {
                     spos.SourceFile = ((TFunctionDef)o).SourcePos.SourceFile;
                     break;
                 }
                 else if (o is TClassDef)
                 {
                     spos.SourceFile = ((TClassDef)o).SourcePos.SourceFile;
                     break;
                 }
                 else
                 {
                     o = null;
                 }
             }

             return spos;
         }

         public static TVarType GetExprType(TToken tk)
         {
             // A variable gives its declared type and a function its return type. Anything else,
             // including null or a TClassDef, gives null.
             if (tk.TypeObjPtr is TVarType) return (TVarType)tk.TypeObjPtr;
             else if (tk.TypeObjPtr is TVarDecl) return ((TVarDecl)tk.TypeObjPtr).VarType;

            else if (tk.TypeObjPtr is TFunctionDef) return ((TFunctionDef)tk.TypeObjPtr).ReturnType;
             else return null;

         }

         /// <summary>
         /// Return true if the object in argument is inherited from the type in the argument
         /// </summary>
         public static bool IsInheritedFromType(object v, TClassDef Type)
         {
             string cTypeName = null;

             if (v == null) return false;

             // Matching is by name at each step. For a TVarType the name is 'Array' when it has
             // dimensions, otherwise 'Pointer' when it is declared as a pointer, otherwise its own
             // type name, and the check then continues through TypePtr. A 'long x[4]' type matches
             // the Array class, and a 'char*' type matches Pointer.
             if (v is TVarType)
             {
                 TVarType vt = (TVarType)v;

                 if (vt.DimensionsSize != null) cTypeName = "Array";
                 else if (vt.DeclaredAsPointer) cTypeName = "Pointer";
                 else cTypeName = vt.TypeName;

                 if (cTypeName != null)
                 {
                     if (cTypeName == Type.Name) return true;
                 }

                 return IsInheritedFromType(vt.TypePtr, Type);
             }
             else if (v is TTypeDefDecl)
             {
                 TTypeDefDecl td = (TTypeDefDecl)v;
                 if (td.Name == Type.Name) return true;
                 return IsInheritedFromType(td.VarType, Type);
             }
             else if (v is TClassDef)
             {
                 TClassDef cd = (TClassDef)v;
                 if (cd.Name == Type.Name) return true;
                 // Climbs the base class chain until a name matches or the base is null.
                 return IsInheritedFromType(cd.BaseClassPtr, Type);
             }
             else if (v is TFunctionDef)
             {
                 TFunctionDef function = (TFunctionDef)v;
                 return IsInheritedFromType(function.ReturnType, Type);
             }
             return false;
         }

         private void SetStdClass()
         {
             // Returns at once if signed_char is already set. Later LinkParse calls therefore keep
             // the standard classes found for the first tree.
             if (TDVMCompiler.StdClass_signed_char != null) return;

             // unsigned_long is the only one added to Global when it is missing. The others, when
             // missing, are new classes that are not added to Global.
             TDVMCompiler.StdClass_unsigned_long = (TClassDef)Global.FindSubItem("unsigned_long");

             if (TDVMCompiler.StdClass_unsigned_long == null)
             {
                 TDVMCompiler.StdClass_unsigned_long = GetStdType("unsigned_long");
                 Global.SubClassList.Add(TDVMCompiler.StdClass_unsigned_long);
             }

             TDVMCompiler.StdClass_signed_char = GetStdType("signed_char");
             TDVMCompiler.StdClass_signed_short = GetStdType("signed_short");
             TDVMCompiler.StdClass_signed_long = GetStdType("signed_long");
             TDVMCompiler.StdClass_unsigned_long = GetStdType("unsigned_long");
             TDVMCompiler.StdClass_unsigned_char = GetStdType("unsigned_char");
             TDVMCompiler.StdClass_unsigned_short = GetStdType("unsigned_short");
             TDVMCompiler.StdClass_object = GetStdType("object");
             TDVMCompiler.StdClass_Pointer = GetStdType("Pointer");
             TDVMCompiler.StdClass_Array = GetStdType("Array");
             TDVMCompiler.StdClass_float = GetStdType("float");
             TDVMCompiler.StdClass_bit = GetStdType("bit");
             TDVMCompiler.StdClass_String = GetStdType("String");

         }

         /// <summary>
         /// Returns the named class from Global, or a new empty class with that name and a default
         /// position when Global has none.
         /// </summary>
         private TClassDef GetStdType(string cTypeName)
         {
             TClassDef ctd = (TClassDef)Global.FindSubItem(cTypeName);

             if (ctd == null)
             {
                 ctd = new TClassDef();
                 ctd.Name = cTypeName;
                 ctd.SourcePos = new TSourcePos();
             }

             return ctd;
         }

         static public bool NewLinker = true;


        /// <summary>
        /// the parser call linker phases
        /// </summary>
        /// <param name="cd"></param>
        public void LinkParse(TClassDef cd)
        {
            // A fresh placeholder on each call, so unresolved types from an earlier tree are not
            // shared.
            UnresolvedClass = new TClassDef();
            UnresolvedClass.Name = "UNRESOLVED";
            LinkErrors.Clear();
            Unresolved.Clear();

            Global = cd;
            CurrClass = null;
            CurrMeth = null;

            SetStdClass(); // load the standard classes, as signed_char etc.

            // Phase 1 links declarations and rewrites '->' in method code. Phase 2 also links
            // array sizes and initializers of variables. Phase 4 is the first to pass the
            // 'LinkPhase < 3' test in Link(TToken), so only then are expression types assigned.
            LinkPhase = 1;
            Link(cd); // link the class cd and all sub-methods

            LinkPhase = 2;
            Link(cd); // same as before
            LinkPhase = 4;
            Link(cd); // same as before

            CountP.CountParse(cd);
                                   
            Unresolved.RemoveErrorOnUnused(ref LinkErrors); // the error on unused method is not so important.

        }
 
       /// <summary>
       /// Links one class and then, depth first, its nested classes, typedefs, enum values,
       /// instance variables and methods in that order. CurrClass is set to cd while they are
       /// linked.
       /// </summary>
       private void Link(TClassDef cd)
         {
             TClassDef oldcd = CurrClass;

             CurrClass = cd;
             object o = null;

             // Only a base name not yet resolved is looked up, so a base found in phase 1 is kept
             // in later phases. The lookup starts from the enclosing scope.
             if ((cd.BaseClassPtr == null) && (cd.BaseClass != null) && (cd.BaseClass != ""))
             {
                 o = FindSubItem(cd.Parent, cd.BaseClass, true);
                 // Walking from the found class along BaseClassPtr detects a chain that comes back
                 // to cd. If B : A is already linked when A : B is linked, the walk from B reaches
                 // A.
                 TClassDef b = o as TClassDef;
                 while ((b != null) && (b != cd)) b = b.BaseClassPtr;

                 // A class whose base class chain leads back to itself is reported and its
                 // BaseClassPtr stays null, so this check runs again on the next phase.
                 if (b == cd) 
                     AddError(TParseError.SEVERITY_ERROR, "Invalid base class: " + cd.BaseClass, cd.SourcePos);
                 else if (o is TClassDef) 
                     cd.BaseClassPtr = (TClassDef)o;
                 else
                 {
                     // The placeholder is set so the missing base is reported only once across the
                     // three passes.
                     cd.BaseClassPtr = UnresolvedClass;
                     AddError(TParseError.SEVERITY_ERROR, "Base class not found: " + cd.BaseClass, cd.SourcePos);
                 }
             }

             for (int i = 0; i < cd.SubClassList.Count; i++) Link(cd.SubClassList[i]);

             for (int i = 0; i < cd.TypeDefs.Count; i++)
             {
                 // Parent is set before linking, so the typedef's type is looked up starting from
                 // this class.
                 cd.TypeDefs[i].Parent = cd;
                 Link(cd.TypeDefs[i]);
             }

             for (int i = 0; i < cd.EnumVar.Count; i++)
             {
                 cd.EnumVar[i].Parent = cd;
             }

             for (int i = 0; i < cd.InstanceVar.Count; i++) Link(cd.InstanceVar[i]);
             for (int i = 0; i < cd.MethodList.Count; i++) Link(cd.MethodList[i]);

             CurrClass = oldcd;
         }


         private void Link(TTypeDefDecl td)
         {
             object o;

             // if the type has been already linked, does nothing
             if (td.VarType.TypePtr != null) return;

             o = FindSubItem(td.Parent, td.VarType.TypeName, true);
             if (o is TClassDef)
             {
                 TClassDef cd =  (TClassDef) o;
                 td.VarType.TypePtr = cd;
                 return;
             }
             
             td.VarType.TypePtr = UnresolvedClass;
             AddError(TParseError.SEVERITY_ERROR, "Type not found: " + td.VarType.TypeName, td.SourcePos);
             
         }

         private void Link(TFunctionDef fd)
         {
             TFunctionDef oldfd = CurrMeth;

             CurrMeth = fd;

             if (fd.ReturnType.TypePtr == null)
             {
                 object o = FindSubItem(fd.Parent, fd.ReturnType.TypeName, true);

                 if (o is TClassDef)
                 {
                     fd.ReturnType.TypePtr = (TClassDef)o;
                 }
                 else
                 {
                     fd.ReturnType.TypePtr = UnresolvedClass;
                     // Passing fd ties the error to this method, so the error is dropped if the
                     // method ends up unused.
                     AddError(TParseError.SEVERITY_ERROR, "Type not found: " + fd.ReturnType.TypeName, fd.SourcePos, fd);
                 }
             }

             for (int i = 0; i < fd.Params.Count; i++)
             {
                 fd.Params[i].Parent = fd;
                 Link(fd.Params[i]);
             }

             // Setting Parent lets lookups and GetCurrPos walk from the code up to the method and
             // its class.
             fd.Code.Parent = fd;

             // Runs only in phase 1, so each '->' is rewritten once. fd.Code is passed by ref
             // because the rewrite can replace the root token.
             if (LinkPhase == 1) PatchCode(ref fd.Code);

             Link(fd.Code);

             CurrMeth = oldfd;
         }

         private void Link(TVarDecl vd)
         {
             if (vd.VarType.TypePtr == null)
             {
                 object o = FindSubItem(vd.Parent, vd.VarType.TypeName, true);
                 if (o is TClassDef)
                 {
                     vd.VarType.TypePtr = (TClassDef) o;
                 }
                 else
                 {
                     vd.VarType.TypePtr = UnresolvedClass;
                     // Inside a method the error is tied to that method. At class level the error
                     // is always kept.
                     if (CurrMeth != null)
                         AddError(TParseError.SEVERITY_ERROR, "Type not found: " + vd.VarType.TypeName, vd.SourcePos, CurrMeth);
                     else
                         AddError(TParseError.SEVERITY_ERROR, "Type not found: " + vd.VarType.TypeName, vd.SourcePos);
                 }
             }

             // Array sizes and initial values are linked from phase 2 on, after phase 1 has linked
             // the declarations. Their parent is the declaration's parent, so names in them
             // resolve from the enclosing scope.
             if (LinkPhase >= 2)
             {
                 if (vd.VarType.DimensionsSize != null)
                 {
                     for (int i = 0; i < vd.VarType.DimensionsSize.Count; i++)
                     {
                         if (vd.VarType.DimensionsSize[i] != null)
                         {
                             vd.VarType.DimensionsSize[i].Parent = vd.Parent;
                             Link(vd.VarType.DimensionsSize[i]);
                         }
                     }
                 }

                 if (vd.InitVal != null)
                 {
                     vd.InitVal.Parent = vd.Parent;
                     Link(vd.InitVal);
                 }
             }
         }
         /// <summary>
         /// Rewrites each 'a-&gt;b' node as b whose first subtoken is a deref of a, then recurses
         /// over the result. A '-&gt;' node with subtokens [p, f] becomes f, with subtoken 0
         /// replaced by deref(p). The member token must already have at least one subtoken, since
         /// its slot 0 is overwritten.
         /// </summary>
         private void PatchCode(ref TToken tk)
         {
             if (tk == null) return;

             if (tk.SubTokens != null)
             {
                 if (tk.s == "->")
                 {
                     if (tk.SubTokens.Count == 2)
                     {
                         // a->b   =>  (derefer a).b
                         TToken ttb = tk.SubTokens[1];
                         tk.SubTokens.RemoveAt(1);
                         tk.s = "deref";
                         ttb.SubTokens[0] = tk;
                         tk = ttb;
                     }
                 }

                 // Recurses through a local copy and writes it back, because C# does not allow
                 // passing a list element by ref.
                 for (int i = 0; i < tk.SubTokens.Count; i++)
                 {
                     TToken ttb = tk.SubTokens[i];
                     PatchCode(ref ttb);
                     tk.SubTokens[i] = ttb;
                 }
             }
         }


         /// <summary>
         /// Link function/variable name with the right prototype. A statement is splitted. Reserved keyword are ignored.
         ///   if (this->b == 6)
         ///     
         ///    to
         ///    
         ///    if ((==,(,(,(,this),b),6)
         /// </summary>
         /// <param name="tk">The statement to link</param>
         private void Link(TToken tk)
         {
             if (tk == null) return;

             // Children are linked before the token itself, so in phase 4 their TypeObjPtr is
             // already set when this token's type is worked out. Setting Parent first lets
             // GetCurrPos and FindSubItem walk up from any child.
             if (tk.SubTokens != null)
             {
                 for (int i = 0; i < tk.SubTokens.Count; i++)
                 {
                     if (tk.SubTokens[i] != null)
                     {
                         tk.SubTokens[i].Parent = tk;
                     }
                     Link(tk.SubTokens[i]);
                 }
             }

             // Declarations inside code get the declaring token as parent, so lookups from their
             // types and initializers start there.
             if (tk is TExprVarDecl)
             {
                 TExprVarDecl evd = (TExprVarDecl)tk;
                 for (int i = 0; i < evd.vars.Count; i++)
                 {
                     evd.vars[i].Parent = tk;
                     Link(evd.vars[i]);
                 }
             }

             // Phases 1 and 2 stop here after setting parents and linking declarations.
             if (LinkPhase < 3) return; 

             // sizeof and ASize are typed as signed_long.
             if (tk.s == "sizeof") // variable marco: ex: sizeof(variable)
             {
                 tk.TypeObjPtr = new TVarType(TDVMCompiler.StdClass_signed_long);
             }
             else if (tk.s == "ASize") // variable marco: ex: ASize(variable)
             {
                 tk.TypeObjPtr = new TVarType(TDVMCompiler.StdClass_signed_long);
             }
             else if (tk.s == "Me")
             {
                 // Me is the current class by value and this is the same class as a pointer. super
                 // is the base class by value, and it stays untyped when there is no base.
                 if (CurrClass != null)
                 {
                     tk.TypeObjPtr = new TVarType(CurrClass);
                 }
             }
             else if (tk.s == "this")
             {
                 if (CurrClass != null)
                 {
                     TVarType vt = new TVarType(CurrClass);
                     vt.DeclaredAsPointer = true;
                     tk.TypeObjPtr = vt;
                 }
             }
             else if (tk.s == "super")
             {
                 if ((CurrClass != null) && (CurrClass.BaseClassPtr != null))
                 {
                     TVarType vt = new TVarType(CurrClass.BaseClassPtr);
                     tk.TypeObjPtr = vt;
                 }
             }
             else if (tk.s == "RetVal") 
             {
                 // RetVal takes the current method's return type.
                 if (CurrMeth != null)
                 {
                     tk.TypeObjPtr = CurrMeth.ReturnType;
                 }
             }
             else if (((tk.s == "geti") || (tk.s == "[")) && (tk.SubTokens.Count > 0) && (IsInheritedFromType(GetExprType(tk.SubTokens[0]), TDVMCompiler.StdClass_Array))) // array reference
             {
                     // Array access on a value whose type counts as Array needs an index subtoken
                     // whose type traces to signed_char by IsInheritedFromType. Otherwise an error
                     // is reported and the token stays untyped.
                     if (tk.SubTokens.Count < 2)
                     {
                         AddError(TParseError.SEVERITY_ERROR, "Array index expected", GetCurrPos(tk));
                         return;
                     }
                     else if (!IsInheritedFromType(GetExprType(tk.SubTokens[1]), TDVMCompiler.StdClass_signed_char))
                     {
                         AddError(TParseError.SEVERITY_ERROR, "Integer expression expected", GetCurrPos(tk));
                         return;
                     }
                     else
                     {
                         // The type of the retun value is the same of the variable.
                         // if the variable is list<string>, than the statement v[0] is string
                         TVarType ptd1 = GetExprType(tk.SubTokens[0]);
                         TVarType ptd  = new TVarType();
                         ptd.TypeName = ptd1.TypeName;
                         ptd.TypePtr = ptd1.TypePtr;
                         ptd.DeclaredAsPointer = ptd1.DeclaredAsPointer;
                         // The result copies the name, class and pointer flag but not the
                         // dimensions, so v[i] on a 'long v[4]' is a plain long.
                         tk.TypeObjPtr = ptd;

                         return;
                     }
             }
             else if (tk.s == "deref") // change the type of tk to the referenced element
             {
                 // Only a one-operand deref of a pointer type is accepted. The result is the
                 // pointed-to type without the pointer flag.
                 TVarType vt = null; ;

                 if (tk.SubTokens.Count == 1)
                    vt = GetExprType(tk.SubTokens[0]);

                 if ((vt != null) && (vt.DeclaredAsPointer))
                 {
                     TVarType ptd = new TVarType();
                     ptd.TypeName = vt.TypeName;
                     ptd.TypePtr = vt.TypePtr;
                     tk.TypeObjPtr = ptd;

                     return;
                 }
                 else
                 {
                     AddError(TParseError.SEVERITY_ERROR, "Pointer expected", GetCurrPos(tk));
                     return;
                 }
             }
             else if (tk is TCompiledConstExpr)
             {
                 TCompiledConstExpr cce = (TCompiledConstExpr)tk;
                
                 // An Int32 constant maps to signed_long, a double to float and a String to
                 // String. A null value stays untyped, and any other kind is an error.
                 if (cce.val is Int32)
                 {
                     tk.TypeObjPtr = new TVarType(TDVMCompiler.StdClass_signed_long);
                 }
                 else if (cce.val is double)
                 {
                     tk.TypeObjPtr = new TVarType(TDVMCompiler.StdClass_float);
                 }
                 else if (cce.val is String)
                 {
                     tk.TypeObjPtr = new TVarType(TDVMCompiler.StdClass_String);
                 }
                 else if (cce.val == null)
                 {
                 }
                 else
                 {
                     AddError(TParseError.SEVERITY_ERROR, "Unknown constant", GetCurrPos(tk));
                 }

                 return;
             }
             else if (System.Linq.Enumerable.Contains<string>(TDVMCompiler.cKeyWord, tk.s))
             {
             }
             else if ((tk.s == null) || (tk.s == ""))
             {
             }
             else if (tk.s == "(")
             {
             }
             else if (tk.s.StartsWith("asm_"))
             {
             }
             else
             {
                 // Any other name reaches this branch. Keywords, empty names, '(' and asm_ names
                 // were passed over above without a type.
                 object o = null;
                 string cName = tk.s;

                 string prefix = "";

                 cName = TDVMCompiler.GetLiteralName(cName);

                 // When the first subtoken already has a type, the name is treated as a member of
                 // that type and looked up only inside it. Pointer types search the Pointer class
                 // and array types the Array class. After PatchCode, member b with first subtoken
                 // deref(a) is looked up in a's pointed-to class.
                 if ((tk.SubTokens != null) && (tk.SubTokens.Count >= 1) && (tk.SubTokens[0] != null) && (tk.SubTokens[0].TypeObjPtr != null))
                 {
                     TVarType vt = GetExprType(tk.SubTokens[0]);
                     if (vt != null)
                     {
                         if (vt.DeclaredAsPointer)
                         {
                             vt = new TVarType(TDVMCompiler.StdClass_Pointer);
                         }
                         else if (vt.DimensionsSize != null)
                         {
                             vt = new TVarType(TDVMCompiler.StdClass_Array);
                         }
                         
                         o = FindSubItem(vt, cName, false);
                     }
                     // The prefix is used only in the error text, as in 'Pointer.len'.
                     if (vt == null) prefix = "(ERR_NO_VT).";
                     else prefix = vt.TypeName + ".";
                 }
                 else
                 {
                     // A first subtoken that has text but no type ends the check with neither a
                     // type nor an error.
                     if ((tk.SubTokens != null) && (tk.SubTokens.Count >= 1) && (tk.SubTokens[0] != null) && (tk.SubTokens[0].s != null))
                     {
                         prefix = tk.SubTokens[0].s + ".";

                         return;
                     }
                     else
                     {
                         // With no typed first operand, the name is searched outward from the
                         // parent token: enclosing blocks, then the method's parameters, then the
                         // class, its bases and the outer classes.
                         o = FindSubItem(tk.Parent, cName, true);
                     }
                 }



                 if (o != null)
                 {
                     tk.TypeObjPtr = o;
                     return;
                 }
                 if (!System.Linq.Enumerable.Contains<string>(TDVMCompiler.cKeyWord, tk.s))
                 {
                     // Tied to CurrMeth, so the error is dropped if that method turns out unused.
                     // Outside a method it is always kept.
                     AddError(TParseError.SEVERITY_ERROR, "Variable or function not found: " + prefix + tk.s, GetCurrPos(tk), CurrMeth);
                 }
             }
         }
         /// <summary>
         /// bSearchRecursively allows the search to move outward to parents. With false it stays in
         /// the given object and what it contains. Returns null when nothing matches or Where is
         /// null.
         /// </summary>
         private object FindSubItem(object Where, string cName, bool bSearchRecursively)
         {
             object o = null;

             if (Where == null) return null;

             if (Where is TTypeDefDecl)
             {
                 o = FindSubItem(((TTypeDefDecl)Where).VarType, cName, false);
             }
             else if (Where is TClassDef)
             {
                 TClassDef cd = (TClassDef)Where;

                 // Own members are checked first, then inherited ones through the base chain, then
                 // the enclosing scope if allowed.
                 o = cd.FindSubItem(cName);

                 // This search in the embedded variables in inherited class
                 if((o == null) && (cd.BaseClassPtr!=null))
                 {
                    o = FindSubItem(cd.BaseClassPtr, cName, false);
                 }

                 if (o == null)
                 {
                     if (bSearchRecursively)
                     {
                         o = FindSubItem(cd.Parent, cName, true);
                     }
                 }
             }
             else if (Where is TFunctionDef)
             {
                 TFunctionDef fd = (TFunctionDef)Where;

                 // Only parameters are matched on a function. Locals in the body are found through
                 // the code tokens.
                 for (int i = 0; i < fd.Params.Count; i++)
                 {
                     if (fd.Params[i].Name == cName)
                     {
                         o = fd.Params[i];
                         break;
                     }
                 }

                 if (o == null)
                 {
                     if (bSearchRecursively)
                     {
                         o = FindSubItem(((TFunctionDef)Where).Parent, cName, true);
                     }
                 }
             }
             else if (Where is TVarDecl)
             {
                 o = FindSubItem(((TVarDecl)Where).VarType, cName, false);
             }
             else if (Where is TVarType)
             {
                 TVarType vt = (TVarType)Where;


                 o = FindSubItem(vt.TypePtr, cName, false);

                 // patch the geti, deref pointers
                 
                 if (cName == "geti" && vt.DimensionsSize != null)
                 {
                     TVarDecl v = new TVarDecl();
                     v.VarType = new TVarType();
                     v.VarType.TypePtr = vt.TypePtr;
                     v.Name = "geti";
                     v.Parent = Global;

                     o = v;
                 }
                 else if (cName == "deref" && vt.DeclaredAsPointer)
                 {
                     TVarDecl v = new TVarDecl();
                     v.VarType = new TVarType();
                     v.VarType.TypePtr = vt.TypePtr;
                     v.Name = "deref";
                     v.Parent = Global;

                     o = v;
                 }
             }
             else if (Where is TToken)
             {
                TToken tk = (TToken)Where;

                // A declaration token matches only its own variables. Any other token searches its
                // whole subtree, since each subtoken is searched by this same method.
                if (Where is TExprVarDecl)
                {
                    TExprVarDecl Var = (TExprVarDecl)Where;

                    for (int i = 0; i < Var.vars.Count; i++)
                    {
                        if (Var.vars[i].Name == cName)
                        {
                            o = Var.vars[i];
                            break;
                        }
                    }
                }
                else if (tk.SubTokens != null)
                {
                    for (int i = 0; i < tk.SubTokens.Count; i++)
                    {
                        o = FindSubItem(tk.SubTokens[i], cName, false);
                        if (o != null) break;
                    }
                }


                if (o == null)
                {
                    if (bSearchRecursively)
                    {
                        o = FindSubItem(((TToken)Where).Parent, cName, true);
                    }
                }
            }

            return o;
        }


        /// <summary>
        /// Holds (method, error) pairs collected during linking, so that errors in unused methods
        /// can be removed.
        /// </summary>
        private class TUnresolvedLinks
         {
             public void Clear()
             {
                 UnresolvedItems = new List<object[]>();
             }

             public void AddUnresolved(object o, TParseError err)
             {
                 UnresolvedItems.Add(new object[2] { o, err });
             }

             public void RemoveErrorOnUnused(ref List<TParseError> LinkErrors)
             {
                 for (int i = 0; i < UnresolvedItems.Count; i++)
                 {
                     // The first item of each entry is cast to TFunctionDef. A method with
                     // UseCount 0 loses every error recorded against it, and other methods keep
                     // theirs.
                     TFunctionDef fd = (TFunctionDef)UnresolvedItems[i][0];
                     if (fd.UseCount == 0)
                         LinkErrors.Remove((TParseError)UnresolvedItems[i][1]);
                 }
             }

             private List<object[]> UnresolvedItems = new List<object[]>();
         }
    }
}
