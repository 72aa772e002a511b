/*
 * Turns source text into tokens using one regular expression per token kind, and keeps a scoped
 * symbol table for resolving names during compilation. TRegexTokenizer fills TokenDef in its
 * constructor and compiles the patterns in Reset. On each NextTokenL call it takes the first
 * pattern, in index order, that matches exactly at the current position, and falls back to a
 * one-character symbol. TStack keeps five separate stacks (class definitions, tokens, typedefs,
 * variable declarations and variable types) that callers push and pop as scopes open and close.
 * Its lookups walk the stacks from the top down so the innermost entry wins, and they descend into
 * nested classes, members and base classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Text.RegularExpressions;

namespace dvmcc
{
    ///@file Tokenizer.cs

    /// \brief Tregex tokenizer
    public class TRegexTokenizer : TTokenizer
	{
#region pannel : TokenDef and TRegexTokenizer() {}
        /// <summary>
        /// One pattern per token kind, indexed by the numeric TTokenType value; a null entry
        /// disables that kind. Changes take effect only after Reset recompiles the patterns.
        /// </summary>
        public string[] TokenDef = new string[20];
#pragma warning restore 1591
		/// <summary>
		/// Compiled from TokenDef by Reset and read by NextTokenL, so Reset must run before the
		/// first token is read.
		/// </summary>
		private Regex[] TokenRegex;

		/// <summary>
		/// Patterns are tried in index order and the first that matches at the position wins, not
		/// the longest. Within a pattern, alternatives put the longer forms first: 0x and 0b before
		/// plain digits, and two-character operators such as &gt;= or &amp;&amp; before the
		/// single-character class. Only \n counts as a newline and \r matches no pattern, so it
		/// falls through to the one-character symbol fallback. Doubles need digits on both sides of
		/// the point.
		/// </summary>
		public TRegexTokenizer()
		{
			//https://msdn.microsoft.com/en-us/library/azs2xcws(v=vs.110).aspx
			//Spaces
			TokenDef[(int)TTokenType.TOKEN_SPACE] =			"[ \\t]+";
			//Newlines
			TokenDef[(int)TTokenType.TOKEN_NEWLINE] =		"\\n+";
			//Comments
			TokenDef[(int)TTokenType.TOKEN_COMMENT] =		"(//[^\\n]*|/\\*(.*?)\\*/)";
			
			//Double constants
			TokenDef[(int)TTokenType.TOKEN_DOUBLE] =		"[-+]?[0-9]+\\.[0-9]+";
			
			//Integer constants
			TokenDef[(int)TTokenType.TOKEN_INTEGER] =		"(0x[0-9A-Fa-f]+|0b[01]+|[-+]?[0-9]+)";
			
			//Strings
			TokenDef[(int)TTokenType.TOKEN_STRING] =		"\"(\"\"|\\\\\"|[^\"])*\"";
			
			//Words
			TokenDef[(int)TTokenType.TOKEN_WORD] =			"[a-zA-Z_]+[a-zA-Z_0-9]*";

// Symbol that should be defined > BEGIN		
			//Symbol
			TokenDef[(int)TTokenType.TOKEN_SYMBOL] = 		"(\\+\\+|\\-\\-|>=|<=|\\+=|\\-=|\\*=|/=|%=|\\^=|!=|==|&&|\\|\\||<<|>>|[/!%&=@#<>,:;~\\-\\\\\\$\\*\\+\\?\\^\\.\\|])";
			//Chars
			TokenDef[(int)TTokenType.TOKEN_CHAR] =			"'(\\\\'|[^'])*'";
// Symbol that should be defined > END
			
			//Open bracket
			TokenDef[(int)TTokenType.TOKEN_OPEN_BRACKET] = 	"[\\(\\[\\{]";
			//Close bracket
			TokenDef[(int)TTokenType.TOKEN_CLOSE_BRACKET] = 	"[\\)\\]\\}]";
		}
		#endregion

		/// <summary>
        /// Builds the regular expressions from the token definitions
        /// </summary>
        public override void Reset()
		{
			base.Reset();
			TokenRegex = new Regex[TokenDef.Length];
			
			for(int i = 0; i < TokenDef.Length; i++)
			{
				// Null or empty definitions leave their slot null.
				if ((TokenDef[i] != null) && (TokenDef[i] != ""))
				{
					
					TokenRegex[i] = new Regex(TokenDef[i], RegexOptions.CultureInvariant |
														   RegexOptions.Singleline);
				}
			}
		}

        /// <summary>
        /// Reads the next token at the current position
        /// </summary>
        /// <returns></returns>
		protected override TToken NextTokenL()
		{
			TToken tok = null;
			for(int i = 0; i < TokenDef.Length; i++)
			{
				if (TokenDef[i] != null)
				{
					// Match(Source, CurrPos) scans forward from CurrPos, so the Index check below
					// is what anchors the token to the current position; a match found further on
					// is ignored.
					Match m = TokenRegex[i].Match(Source, CurrPos);
                    // Match(input,startat)
					
					if ((m.Success) && (m.Index == CurrPos))
					{
						tok = CreateNewToken();
						tok.Line = CurrLine;
						tok.Column = CurrColumn;
						
						// The pattern's array index becomes the token kind, which is why TokenDef
						// is indexed by TTokenType.
						tok.Type = (TTokenType)i;
						tok.s = m.Value;
						break;
					}
				}
			}

			// No pattern matched here, so the single current character is emitted as a symbol and
			// tokenizing can go on.
			if (tok == null)
			{
				tok = CreateNewToken();
				tok.Line = CurrLine;
				tok.Column = CurrColumn;
				tok.Type = TTokenType.TOKEN_SYMBOL;
				tok.s = Source.Substring(CurrPos, 1);
				
			}
			return tok;
		}
	}

    /// <summary>
    /// Symbol stack used for name lookup
    /// </summary>
    public class TStack
    {
        /// <summary>
        /// Cursor used by Search and BaseSearch into the class-definition list. It persists between
        /// calls, so calling BaseSearch again resumes below the last hit.
        /// </summary>
        private int indexLocalFind = 0;
        /// <summary>
        /// Per-stack counters that follow each list's size through Add and the Pull methods. The
        /// search methods borrow the TC, TD, VD and VT counters as a loop cursor and put them back
        /// afterwards. The TT counter is instead moved by SearchNameTT and can be saved and set
        /// with GetStackTTLIndex and RestoreStackTTLIndex.
        /// </summary>
        private int SymStackTCIndex = 0;
        private int SymStackTTIndex = 0;
        private int SymStackTDIndex = 0;
        private int SymStackVDIndex = 0;
        private int SymStackVTIndex = 0;
#region var list init
        List<TClassDef> tObjClassDefItem = new List<TClassDef>() ;
        List<TToken> tObjTTokenItem = new List<TToken>() ;
        List<TTypeDefDecl> tObjTypeDefItem = new List<TTypeDefDecl>() ;
        List<TVarDecl> tObjVarDeclItem = new List<TVarDecl>() ;
        List<TVarType> tObjVarTypeItem = new List<TVarType>() ;
#endregion
        private void Add(TClassDef obj)
        {
            this.tObjClassDefItem.Add(obj);
            SymStackTCIndex++;
        }

        private void Add(TTypeDefDecl obj)
        {
            this.tObjTypeDefItem.Add(obj);
            SymStackTDIndex++;
        }

        private void Add(TVarDecl obj)
        {
            this.tObjVarDeclItem.Add(obj);
            SymStackVDIndex++;
        }

        private void Add(TVarType obj)
        {
            this.tObjVarTypeItem.Add(obj);
            SymStackVTIndex++;
        }

        private void Add(TToken obj)
        {
            this.tObjTTokenItem.Add(obj);
            SymStackTTIndex++;
        }

        /// <summary>
        /// Dispatches on the runtime type, testing TTypeDefDecl before TClassDef so that a typedef
        /// goes to the typedef stack; an object of none of these types is ignored.
        /// </summary>
        public void Add(object obj)
        {
            if (obj is TTypeDefDecl)
            {
                Add((TTypeDefDecl)obj);
                return;
            }
            if (obj is TVarDecl)
            {
                Add((TVarDecl)obj);
                return;
            }
            if (obj is TClassDef)
            {
                Add((TClassDef)obj);
                return;
            }
            if (obj is TVarType)
            {
                Add((TVarType)obj);
                return;
            }
            if (obj is TToken)
            {
                Add((TToken)obj);
                return;
            }
        }

        /// <summary>
        /// Pops the innermost class definition; on an empty stack it only writes a console message
        /// and changes nothing.
        /// </summary>
        public void Pull()
        {
            if (this.tObjClassDefItem.Count > 0)
            {
                this.tObjClassDefItem.RemoveAt(this.tObjClassDefItem.Count - 1);
                SymStackTCIndex--;
            }
            else
            {
                System.Console.WriteLine("Do not enter here - Nothin to remove - empty stack");
            }
        }

        /// <summary>
        /// Pops the stack that matches obj's type. Only the type is used, and the top entry is
        /// removed whatever it is. Tokens are not handled here; use PullTT for them.
        /// </summary>
        public void Pull(object obj)
        {
            if (obj is TTypeDefDecl)
            {
                PullTD();
                return;
            }
            if (obj is TVarDecl)
            {
                PullVD();
                return;
            }
            if (obj is TClassDef)
            {
                Pull();
                return;
            }
            if (obj is TVarType)
            {
                PullVT();
                return;
            }
        }

        private void PullVD()
        {
            if (this.tObjVarDeclItem.Count > 0)
            {
                this.tObjVarDeclItem.RemoveAt(this.tObjVarDeclItem.Count - 1);
                SymStackVDIndex--;
            }
            else
            {
                System.Console.WriteLine("Do not enter here - Nothin to remove - empty stack");
            }
        }

        /// <summary>
        /// Removes the top token and does not use the argument. It also lowers SymStackTTIndex,
        /// which SearchNameTT may already have moved.
        /// </summary>
        public void PullTT(TToken obj)
        {
            if (this.tObjTTokenItem.Count > 0)
            {
                this.tObjTTokenItem.RemoveAt(this.tObjTTokenItem.Count - 1);
                SymStackTTIndex--;
            }
            else
            {
                System.Console.WriteLine("Do not enter here - Nothin to remove - empty stack");
            }
        }

        private void PullTD()
        {
            if (this.tObjTypeDefItem.Count > 0)
            {
                this.tObjTypeDefItem.RemoveAt(this.tObjTypeDefItem.Count - 1);
                SymStackTDIndex--;
            }
            else
            {
                System.Console.WriteLine("Do not enter here - Nothin to remove - empty stack");
            }
        }

        private void PullVT()
        {
            if (this.tObjVarTypeItem.Count > 0)
            {
                this.tObjVarTypeItem.RemoveAt(this.tObjVarTypeItem.Count - 1);
                SymStackVTIndex--;
            }
            else
            {
                System.Console.WriteLine("Do not enter here - Nothin to remove - empty stack");
            }
        }

        public int GetStackLIndex()
        {
            // Reports the list's actual count rather than SymStackTCIndex.
            return (this.tObjClassDefItem.Count);
        }

        public int GetStackTTLIndex()
        {
            return (this.SymStackTTIndex);
        }

        public void RestoreStackTTLIndex(int rest)
        {
            // Sets the token cursor directly with no range check; pair it with GetStackTTLIndex to
            // rewind after SearchNameTT calls.
            SymStackTTIndex = rest;
        }

        private void PushAndClearStack(int index)
        {
            // Removes the entries above index and keeps positions 0 to index; with five entries
            // and index 1, two remain.
            for (int i = this.tObjClassDefItem.Count - 1; i > index; i--)
            {
                this.tObjClassDefItem.RemoveAt(i);
            }
        }

        private object Search(string cName)
        {
            // Starts BaseSearch at the top of the class stack.
            indexLocalFind = this.tObjClassDefItem.Count;
            return BaseSearch(cName);
        }

        private object BaseSearch(string cName)
        {
            object s = null;
            while (indexLocalFind > 0)
            {
                indexLocalFind--;
                s = SearchClassDef(tObjClassDefItem[indexLocalFind], cName);
                if (s != null)
                {
                    break;
                }
            }
            return s;
        }

        /// <summary>
        /// Depth-first lookup of a type name. Each nested class is compared and then searched
        /// recursively before the next sibling, then the class's typedefs are checked by name, then
        /// the base class chain. Returns the first match, or null.
        /// </summary>
        private TClassDef SearchClassDef(TClassDef lObj, string cName)
        {
            int i = 0;
            TClassDef sfound = null;
            //Search all childs classes
            for (i = 0; i < lObj.SubClassList.Count; i++)
            {
                if (lObj.SubClassList[i].Name == cName)
                {
                    sfound = lObj.SubClassList[i];
                    return sfound;
                }
                sfound = SearchClassDef(lObj.SubClassList[i], cName);
                if (sfound != null)
                {
                    return sfound;
                }
            }
            //Search all TypeDefs
            for (i = 0; i < lObj.TypeDefs.Count; i++)
            {
                if (lObj.TypeDefs[i].Name == cName)
                {
                    sfound = lObj.TypeDefs[i];
                    if (sfound != null)
                    {
                        return sfound;
                    }
                }
            }
            //If not found search in the base class
            if (lObj.BaseClassPtr != null)
            {
                sfound = SearchClassDef(lObj.BaseClassPtr, cName);
            }

            return sfound;
        }

        public TClassDef SearchType(string typName)
        {
            TClassDef tobjSearch = null;
            // The counter serves as the loop cursor and is restored at the end, so the search
            // leaves the stack size unchanged; scopes are scanned from the most recently pushed
            // outward.
            int SymStackTCIndex2 = SymStackTCIndex;
            //search Stack
            while (SymStackTCIndex > 0)
            {
                SymStackTCIndex--;
                //Search object for all lists
                tobjSearch = SearchClassDef(tObjClassDefItem[SymStackTCIndex], typName);
                if (tobjSearch != null)
                {
                    break;
                }
            }

            SymStackTCIndex = SymStackTCIndex2;
            return tobjSearch;
        }

        /// <summary>
        /// Resolves a name inside one class by trying, in turn, nested classes and typedefs,
        /// typedef types (by type name), method return types, classes nested inside subclasses,
        /// instance variables, and enums or enum members, then the base class. The runtime type of
        /// the result depends on which step matched, so callers must test it.
        /// </summary>
        public object SearchName(TClassDef loBj, string sName)
        {
            object tobjSearch = null;
            tobjSearch = SearchClassDef(loBj, sName);
            if (tobjSearch != null)
            {
                return tobjSearch;
            }
            tobjSearch = SearchNameDef(loBj, sName);
            if (tobjSearch != null)
            {
                return tobjSearch;
            }
            tobjSearch = SearchNameMethod(loBj, sName, 0);
            if (tobjSearch != null)
            {
                return tobjSearch;
            }
            tobjSearch = SearchClassName(loBj, sName);
            if (tobjSearch != null)
            {
                return tobjSearch; //Return -ClassName 
            }
            tobjSearch = SearchInstanceVar(loBj, sName);
            if (tobjSearch != null)
            {
                return tobjSearch;
            }
            tobjSearch = SearchEnumVar(loBj, sName);
            if (tobjSearch != null)
            {
                return tobjSearch;
            }

            //If not found search in the base class
            if (loBj.BaseClassPtr != null)
            {
                tobjSearch = SearchName(loBj.BaseClassPtr, sName);
            }
            return tobjSearch;
        }

        /// <summary>
        /// Searches every class scope innermost first, then the typedef, variable-declaration and
        /// variable-type stacks in that order, so a class member hides a stacked variable with the
        /// same name.
        /// </summary>
        public object SearchName(string sName)
        {
            object tobjSearch = null;
            int SymStackTCIndex2 = SymStackTCIndex;

            while (SymStackTCIndex > 0)
            {
                SymStackTCIndex--;
                tobjSearch = SearchName(tObjClassDefItem[SymStackTCIndex], sName);
                if (tobjSearch != null)
                {
                    break;
                }
            }
            SymStackTCIndex = SymStackTCIndex2;
            if (tobjSearch != null)
            {
                return tobjSearch;
            }

            tobjSearch = SearchOnStackTypeDef(sName);
            if (tobjSearch != null)
            {
                return tobjSearch;
            }
            tobjSearch = SearchOnStackVarDecl(sName);
            if (tobjSearch != null)
            {
                return tobjSearch;
            }
            tobjSearch = SearchOnStackVarType(sName);

            return tobjSearch;
        }

        /// <summary>
        /// Top-down walk over the stacked typedefs with the counter restored afterwards; itype 0
        /// makes matches return types rather than declarations.
        /// </summary>
        public object SearchOnStackTypeDef(string sName)
        {
            int n = 0;
            object tobjSearch = null;
            n = SymStackTDIndex;
            while (SymStackTDIndex > 0)
            {
                SymStackTDIndex--;
                tobjSearch = SearchTypeDefName(this.tObjTypeDefItem[SymStackTDIndex], sName, 0);
                if (tobjSearch != null)
                {
                    break;
                }
            }
            SymStackTDIndex = n;
            return tobjSearch;
        }

        /// <summary>
        /// Same top-down walk over the stacked variable types.
        /// </summary>
        public object SearchOnStackVarType(string sName)
        {
            int n = 0;
            object tobjSearch = null;
            n = SymStackVTIndex;
            while (SymStackVTIndex > 0)
            {
                SymStackVTIndex--;
                tobjSearch = SearchOnVarType(this.tObjVarTypeItem[SymStackVTIndex], sName);
                if (tobjSearch != null)
                {
                    break;
                }
            }
            SymStackVTIndex = n;
            return tobjSearch;
        }

        /// <summary>
        /// Top-down walk over the stacked declarations; each one matches by its own name or through
        /// the members of its type.
        /// </summary>
        public object SearchOnStackVarDecl(string sName)
        {
            int n = 0;
            object tobjSearch = null;
            n = SymStackVDIndex;
            while (SymStackVDIndex > 0)
            {
                SymStackVDIndex--;
                tobjSearch = SearchOnVarDecl(this.tObjVarDeclItem[SymStackVDIndex], sName);
                if (tobjSearch != null)
                {
                    break;
                }
            }
            SymStackVDIndex = n;
            return tobjSearch;
        }

        /// <summary>
        /// Looks only inside each direct subclass (its nested classes, typedefs and base chain),
        /// not at the subclass's own name, which SearchClassDef already covers.
        /// </summary>
        private TClassDef SearchClassName(TClassDef lObj, string cName)
        {
            int i = 0;
            TClassDef sfound = null;
            //Search all childs classes
            for (i = 0; i < lObj.SubClassList.Count; i++)
            {
                if (sfound != null) return sfound; //Return since it can be the needed child class of a siblingclass

                sfound = SearchClassDef(lObj.SubClassList[i], cName);
                if (sfound != null)
                {
                    return sfound;
                }
            }
            return sfound;
        }

        /// <summary>
        /// A matching typedef name yields the aliased class; otherwise the aliased class's instance
        /// variables and methods are searched. itype 0 returns the member's type class (the
        /// variable's type or the method's return type), any other value returns the member
        /// declaration itself, and no match returns null.
        /// </summary>
        private object SearchTypeDefName(TTypeDefDecl lObj, string cName, int itype)
        {
            int i = 0;
            TClassDef sfound = null;
            if (lObj.Name == cName)
            {
                return lObj.VarType.TypePtr;
            }
            if (lObj.VarType.TypePtr != null)
            {
                //All InstanceVars
                for (i = 0; i < lObj.VarType.TypePtr.InstanceVar.Count; i++)
                {
                    if (lObj.VarType.TypePtr.InstanceVar[i].Name == cName)
                    {
                        if (itype == 0)
                        {
                            return lObj.VarType.TypePtr.InstanceVar[i].VarType.TypePtr;
                        }
                        else
                        {
                            return lObj.VarType.TypePtr.InstanceVar[i];
                        }
                    }
                }
                //All methodes
                for (i = 0; i < lObj.VarType.TypePtr.MethodList.Count; i++)
                {
                    if (lObj.VarType.TypePtr.MethodList[i].Name == cName)
                    {
                        if (itype == 0)
                        {
                            return lObj.VarType.TypePtr.MethodList[i].ReturnType.TypePtr;
                        }
                        else
                        {
                            return lObj.VarType.TypePtr.MethodList[i];
                        }
                    }
                }
            }
            return sfound;
        }

        /// <summary>
        /// Ignores sName. It returns the token just below the cursor and moves the cursor down by
        /// one, so repeated calls walk back through the pushed tokens: with tokens [a, b, c] and
        /// cursor 3, calls return c, b, a, then null.
        /// </summary>
        public TToken SearchNameTT(string sName)
        {
            TToken sfound = null;
            if (SymStackTTIndex > 0)
            {
                SymStackTTIndex--;
                sfound = this.tObjTTokenItem[SymStackTTIndex];
            }
            return sfound;
        }

        private object SearchNameDef(TClassDef lObj, string cName)
        {
            object sfound = null;
            //Check not Empty
            if (cName == null)
                return null;
            else if (cName == "") return null;

            // Null or empty names return null before any list is read. Matches are made on the
            // typedef's type name and return its TVarType.
            sfound = SearchOnDef(lObj.TypeDefs, cName);
            if (sfound != null)
            {
                return sfound;
            }
            return sfound;
        }

        private object SearchNameMethod(TClassDef lObj, string cName, int itype)
        {
            object sfound = null;
            //Check not Empty
            if (cName == null)
                return null;
            else if (cName == "") return null;

            // itype is passed through: 0 returns the method's ReturnType, and nonzero returns the
            // TFunctionDef.
            sfound = SearchOnFunc(lObj.MethodList, cName, itype);
            if (sfound != null)
            {
                return sfound;
            }
            return sfound;
        }

        /// <summary>
        /// The first method with the name wins, so among overloads the earliest in MethodList is
        /// returned.
        /// </summary>
        private object SearchOnFunc(List<TFunctionDef> lFun, string cName, int itype)
        {
            object sfound = null;
            int n = 0;
            for (n = 0; n < lFun.Count; n++)
            {
                if (lFun[n].Name == cName)
                {
                    if (itype == 0)
                    {
                        return lFun[n].ReturnType;
                    }
                    else
                    {
                        return lFun[n];
                    }
                }
            }
            return sfound;
        }

        private object SearchInstanceVar(TClassDef lObj, string cName)
        {
            object sfound = null;
            //Check not Empty
            if (cName == null)
                return null;
            else if (cName == "") return null;

            sfound = SearchOnInstVar(lObj.InstanceVar, cName);
            if (sfound != null)
            {
                return sfound;
            }
            return sfound;
        }


        /// <summary>
        /// Returns the first TVarDecl with that name.
        /// </summary>
        private object SearchOnInstVar(List<TVarDecl> lVarDecl, string cName)
        {
            object sfound = null;
            int n = 0;
            for (n = 0; n < lVarDecl.Count; n++)
            {
                if (lVarDecl[n].Name == cName)
                {
                    return lVarDecl[n];
                }
            }
            return sfound;
        }

        /// <summary>
        /// A declaration matches by its own name; otherwise the name is looked up among the members
        /// of its declared type, so a field of a stacked variable's type is found by its bare name.
        /// </summary>
        private object SearchOnVarDecl(TVarDecl lVarDecl, String cName)
        {
            object sfound = null;
            if (lVarDecl.Name == cName)
            {
                return lVarDecl;
            }
            else
            {
                sfound = SearchOnVarType(lVarDecl.VarType, cName);
            }
            return sfound;
        }

        /// <summary>
        /// Unlike SearchOnVarDecl, a name match here returns the variable's TVarType rather than
        /// the declaration.
        /// </summary>
        private object SearchOnVar(List<TVarDecl> lVar, string cName)
        {
            object sfound = null;
            int n = 0;
            for (n = 0; n < lVar.Count; n++)
            {
                if (lVar[n].Name == cName)
                {
                    return (lVar[n].VarType);
                }
                else
                {
                    sfound = SearchOnVarType(lVar[n].VarType, cName);
                    if (sfound != null)
                    {
                        return sfound;
                    }
                }
            }
            return sfound;
        }

        /// <summary>
        /// Matches the type's own name first and returns the TVarType; otherwise, if TypePtr is
        /// set, it searches the members of that class.
        /// </summary>
        private object SearchOnVarType(TVarType lVarType, string cName)
        {
            object sfound = null;
            if (lVarType.TypeName == cName)
            {
                return lVarType;
            }
            else if (lVarType.TypePtr != null)
            {
                sfound = SearchVal(lVarType.TypePtr, cName);
            }
            return sfound;
        }

        /// <summary>
        /// Member lookup order: instance variables, methods (returned as TFunctionDef), for a
        /// typedef the name or members of its aliased type, classes nested in subclasses, and
        /// finally typedef members as declarations. Returns null when none match.
        /// </summary>
        private object SearchVal(TClassDef oobj, String cName)
        {
            object sfound = null;
            sfound = SearchInstanceVar(oobj, cName);
            if (sfound != null)
            {
                return sfound;
            }

            sfound = SearchNameMethod(oobj, cName, 1);
            if (sfound != null)
            {
                return sfound;
            }
            if (oobj is TTypeDefDecl)
            {
                sfound = SearchOnVarType(((TTypeDefDecl)oobj).VarType, cName);
                if (sfound != null)
                {
                    return sfound;
                }
            }

            sfound = SearchClassName(oobj, cName);
            if (sfound != null)
            {
                return sfound;
            }

            if (oobj is TTypeDefDecl)
            {
                sfound = SearchTypeDefName((TTypeDefDecl)oobj, cName, 1);
            }
            if (sfound != null)
            {
                return sfound;
            }

            sfound = null;
            return sfound;
        }

        /// <summary>
        /// Compares VarType.TypeName, not the typedef's own Name, and returns the TVarType.
        /// </summary>
        private object SearchOnDef(List<TTypeDefDecl> lDef, string cName)
        {
            object sfound = null;
            int n = 0;
            for (n = 0; n < lDef.Count; n++)
            {
                if (lDef[n].VarType.TypeName == cName)
                {
                    return lDef[n].VarType;
                }
            }
            return sfound;
        }

        private object SearchEnumVar(TClassDef lObj, string cName)
        {
            object sfound = null;
            //Check not Empty
            if (cName == null)
            {
                return null;
            }
            else if (cName == "")
            {
                return null;
            }

            sfound = SearchOnEnumVar(lObj.EnumVar, cName);
            if (sfound != null)
            {
                return sfound;
            }

            return sfound;
        }

        /// <summary>
        /// An enum whose name matches returns the TEnumDef; otherwise its members are checked, so a
        /// member name resolves without the enum prefix. The first enum in list order wins.
        /// </summary>
        private object SearchOnEnumVar(List<TEnumDef> lEnumVar, string cName)
        {
            object sfound = null;
            int n = 0, i = 0;
            for (n = 0; n < lEnumVar.Count; n++)
            {
                if (lEnumVar[n].Name == cName)
                {
                    return lEnumVar[n];
                }
                if (lEnumVar[n].InstanceVar.Count > 0)
                {
                    //Grobe suche in den evtl vorhanden IV's
                    for (i = 0; i < lEnumVar[n].InstanceVar.Count; i++)
                    {
                        if (lEnumVar[n].InstanceVar[i].Name == cName)
                        {
                            return lEnumVar[n].InstanceVar[i];
                        }
                    }
                }
            }
            return sfound;
        }
    }
}

#pragma warning restore 1591
