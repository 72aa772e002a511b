/*
 * Holds the compiler's in-memory model of declarations: classes with their variables, methods,
 * nested classes, enums, typedefs and ModBus entries, plus variable and function declarations,
 * type descriptors, and two token kinds for variable-declaration lists and folded constants. Names
 * inside a class are resolved with FindSubItem, and a type descriptor links to its class through
 * TypePtr. The back-references (Parent, BaseClassPtr, TypePtr) are marked XmlIgnore, so XML
 * serialization writes the tree only downwards. The DebugStr properties expose ToString as an XML
 * attribute and have empty setters, because XmlSerializer skips properties that have no setter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace dvmcc
{
    //---------------------------
    public class TClassDef
    {
        public TSourcePos SourcePos;
        public List<TVarDecl> InstanceVar = new List<TVarDecl>();
        public List<TFunctionDef> MethodList = new List<TFunctionDef>();
        public List<TClassDef> SubClassList = new List<TClassDef>();
        public List<TEnumDef> EnumVar = new List<TEnumDef>();
        public List<TTypeDefDecl> TypeDefs = new List<TTypeDefDecl>();
        public List<TModBusDef> ModBusList = new List<TModBusDef>();

        public bool Public = false;
        public string Name;
        public List<string> SubName;
        public string BaseClass;

        public bool DeclaredAsDefault;

        [XmlIgnore]
        public TClassDef BaseClassPtr;
        
        /// <summary>
        /// Starts at -1 until a size is assigned elsewhere.
        /// </summary>
        public int ByteSize = -1;
        public int UseCount = 0;
        public int NextFreeBitAddr;

        [XmlIgnore]
        public object Parent;
        
        /// <summary>
        /// Searches only this class, not BaseClassPtr, in a fixed order: methods, instance
        /// variables, nested classes, typedefs, then enums. The first exact, case-sensitive match
        /// wins, so a method hides a variable of the same name. Returns null when nothing matches.
        /// </summary>
        public object FindSubItem(string cName)
        {
            object res = null;
            
            foreach (TFunctionDef fd in MethodList)
                if (fd.Name == cName){
                    res = fd;
                    return res;
                }
            
            foreach (TVarDecl vd in InstanceVar)
                if (vd.Name == cName){
                    res = vd;
                    return res;
                }
            
            foreach (TClassDef cd in SubClassList)
                if (cd.Name == cName){
                    res = cd;
                    return res;
                }
            
            foreach (TTypeDefDecl td in TypeDefs)
                if (td.Name == cName){
                    res = td;
                    return res;
                }
            
            // Each enum's own name is checked before its members, so members are found directly
            // through the enclosing class: for an enum Color with member Red, FindSubItem("Red")
            // returns Red's TVarDecl.
            foreach (TEnumDef ed in EnumVar) {
                if (ed.Name == cName){
                    res = ed;
                    return res;
                }

                foreach (TVarDecl vd in ed.InstanceVar)
                    if (vd.Name == cName) {
                        res = vd;
                        return res;
                    }

            }

            return null;
        }

        /// <summary>
        /// Has no XmlIgnore, so the resolved base class is written as its full path, while the
        /// object it points to is not. The empty setter keeps the property serializable.
        /// </summary>
        public string DebugLinkedType
        {
            get { return TDVMCompiler.GetFullPath(BaseClassPtr); }
            set { }
        }

        [XmlAttribute]
        public string DebugStr
        {
            get { return ToString(); }
            set { }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    //----------------------------
    public class TModBusDef
    {
        public TSourcePos SourcePos;

        public string Name;
        public TToken Params;
    }

    //----------------------------
    public class TEnumDef : TClassDef {
        /// <summary>
        /// The enum reuses TClassDef, so its members are held in InstanceVar, which FindSubItem
        /// searches. VarType holds the enum's own type.
        /// </summary>
        public TVarType VarType;
    }
    
    //-----------------------
    public class TVarDecl 
	{
        public TSourcePos SourcePos;

        public string Name;
        public TVarType VarType;
        public TToken InitVal;

        public int UseCount = 0;
        public int MemType = 0;
        
        /// <summary>
        /// If memtype==LOCAL, this stores the offset in bytes from the start of the variable definition on the heap.
        /// </summary>
        public int AddressBit = 0;
        /// <summary>
        /// Byte view of AddressBit. Reading truncates, so AddressBit 13 gives Address 1. Writing
        /// Address 2 sets AddressBit to 16, which drops any sub-byte offset.
        /// </summary>
        public int Address
        {
            get { return AddressBit / 8; }
            set { AddressBit = value * 8; }
        }

        /// <summary>
        /// The object to which this variable belongs Class or FunctionDef
        /// </summary>
        [XmlIgnore]
        public object Parent;
        
        [XmlAttribute]
        public string DebugStr
        {
            get { return ToString(); }
            set { }
        }

        public override string ToString()
        {
            // Expects VarType to be set. For Name "x", TypeName "int", no TypePtr and no InitVal,
            // this yields "var x:int".
            return "var " + Name + ":" + VarType.ToString() + ((InitVal == null)?"":"="+InitVal.ToString());    
        }
	}

    //-----------------------
    public class TTypeDefDecl : TClassDef 
	{
		public TVarType VarType;
		
		public TTypeDefDecl(){}

        /// <summary>
        /// Takes its name from the wrapped type's TypeName.
        /// </summary>
        public TTypeDefDecl(TVarType vt)
        {
            VarType = vt;
            Name = vt.TypeName;
        }

        /// <summary>
        /// Turns an already parsed variable declaration into a typedef by copying its position,
        /// name, type and owner.
        /// </summary>
        public TTypeDefDecl(TVarDecl vd)
        {
            this.SourcePos = vd.SourcePos;
            this.Name = vd.Name;
            this.VarType = vd.VarType;
            this.Parent = vd.Parent;
        }
	}
		
	//-----------------------
	public class TFunctionDef
	{
        public TSourcePos SourcePos;

        public string Name;
        public TVarType ReturnType;
        public List<TVarDecl> Params;
        public TToken Code;

        public bool Public = false;
        public bool Override = false;
        public bool Inline = false;
        public bool Private = false;
        public bool NoRetVal = false;
        public bool Obsolete = false;

        public int UseCount = 0;
        public int RomAddress = 0;
        public int RomSize = 0;
        public int E2PAddress = 0;
        public int E2PSize = 0;

        /// <summary>
        /// The object which this func belongs to - class or possibly TEnumDef
        /// </summary>
        [XmlIgnore]
        public object Parent; 
        
        [XmlAttribute]
        public string DebugStr {
            get { return ToString(); }
            set { }
        }

        public override string ToString()
        {
            return Name;
        }
	}

    //------------------------
    public class TVarType 
	{
		public string TypeName;
		
		// modifiers
		public bool DeclaredAsConst    = false;
		public bool DeclaredAsPersistent    = false;
        public bool DeclaredAsPointer  = false;
		public bool DeclaredAsAddress  = false;
        public bool DeclaredAsSigned   = false;
        public bool DeclaredAsUnsigned = false;
        public bool DeclaredAsShort    = false;
        public bool DeclaredAsLong     = false;
        public bool DeclaredAsStatic   = false;
        public bool DeclaredAsPublic   = false;
        public bool DeclaredAsPrivate  = false;
        public bool DeclaredAsGlobal   = false;

        public bool DeclaredAsDefault   = false;
        public bool DeclaredAsNoWarning = false;
		public bool DeclaredAsTypeDef = false;
        public bool DeclaredAsExtern = false;
		/// <summary>
		/// Holds one token per array dimension. ToString prints one "[]" for each entry.
		/// </summary>
		public List<TToken> DimensionsSize;
              
        public TFunctionDef FnDefinition ;

		[XmlIgnore]
		public TClassDef TypePtr;
        /// <summary>
        /// -1 means no string length. ToString appends the size only when it differs from -1.
        /// </summary>
        public int StringSize = -1;
        public int ByteSize   = -1;
        public int UseCount   = 0;

        [XmlAttribute]
        public string DebugStr
        {
            get{ return ToString();}
            set{}
        }

		public TVarType() 
		{}
		
		public TVarType(TClassDef cd) 
		{
		    if (cd == null)
    		    TypeName = "";
		    else
				TypeName = cd.Name;
				
			TypePtr = cd;
		}
		
		/// <summary>
		/// Builds the text in a fixed order: const, persistent and global prefixes, then one "[]"
		/// per dimension, then "^" for a pointer or address, then the type name, then "(size)". The
		/// full path is used when TypePtr is resolved. Other modifiers such as signed or static are
		/// not printed. Example: const, two dimensions, pointer, TypeName "byte", StringSize -1
		/// gives "const [][]^byte".
		/// </summary>
		public override string ToString()
		{
			string res = "";
			
			if(DeclaredAsConst == true) res += "const ";
			if(DeclaredAsPersistent == true) res += "persistent " ;
			if(DeclaredAsGlobal == true) res += "global " ;

            if (DimensionsSize != null)
            {
                for (int i = 0; i < DimensionsSize.Count; i++)
                    res += "[]";
            }
				
			if((DeclaredAsPointer == true) || (DeclaredAsAddress == true))
				res += "^";
		
			if(TypePtr == null)
				res += TypeName;
			else
				res += TDVMCompiler.GetFullPath(TypePtr);

            if (StringSize != -1)
                res += "(" + StringSize + ")";
			
			return res;	
		}
		
		/// <summary>
		/// Compares TypeName and every modifier flag. It ignores dimensions, StringSize, ByteSize,
		/// TypePtr and FnDefinition, so two types that differ only in array shape compare equal. A
		/// null or non-TVarType argument returns false.
		/// </summary>
		public bool CompareContents(object obj)
		{
			if (!(obj is TVarType)) return false;
			TVarType o = (TVarType) obj;
			
			// modifiers
			if(DeclaredAsPointer != o.DeclaredAsPointer ) return false;
		
			if (TypeName != o.TypeName ) return false;

			if (DeclaredAsConst != o.DeclaredAsConst ) return false;
			if (DeclaredAsPersistent != o.DeclaredAsPersistent ) return false;
			if (DeclaredAsPointer != o.DeclaredAsPointer ) return false;
			if (DeclaredAsAddress != o.DeclaredAsAddress ) return false;

			if (DeclaredAsSigned != o.DeclaredAsSigned ) return false;
			if (DeclaredAsUnsigned != o.DeclaredAsUnsigned ) return false;
			if (DeclaredAsShort != o.DeclaredAsShort ) return false;
			if (DeclaredAsLong != o.DeclaredAsLong ) return false;
			if (DeclaredAsStatic != o.DeclaredAsStatic ) return false;
			if (DeclaredAsPublic != o.DeclaredAsPublic ) return false;
			if (DeclaredAsPrivate != o.DeclaredAsPrivate ) return false;
			if (DeclaredAsGlobal != o.DeclaredAsGlobal ) return false;
			if (DeclaredAsDefault != o.DeclaredAsDefault ) return false;
			if (DeclaredAsNoWarning != o.DeclaredAsNoWarning ) return false;
			if (DeclaredAsTypeDef != o.DeclaredAsTypeDef ) return false;
            if (DeclaredAsExtern != o.DeclaredAsExtern) return false;
			
			return true;
		}
	}
		
	//--------------
	public class TExprVarDecl : TToken
	{
		public List<TVarDecl> vars;
		
		public override string ToString() 
		{
            string res = "";
            // Renders each variable as "name:type" with an optional " = init", followed by "; ".
            // For a:int and b:int=1 it yields "a:int; b:int = 1; ". The vars list must not be
            // null.
            for (int i = 0; i < vars.Count; i++)
            {
                string s = "var ";
			    s = vars[i].Name + ":";
			    s += vars[i].VarType.ToString() ;
			    if (vars[i].InitVal != null) 
			    	s += " = " + vars[i].InitVal.ToString();
			    res += s + "; ";    
            }
			return res;
		}
	}

    //------------------------
    public class TCompiledConstExpr : TToken
    {
        public object val;

        public TCompiledConstExpr() { }
        public TCompiledConstExpr(object v)
        {
            Type = TTokenType.TOKEN_METHODCALL;
            val = v;
        }

        public override TToken Clone()
        {
            // The only matching one-argument constructor takes object, so this call stores the
            // source token itself in val and sets Type. The assignment that follows replaces val
            // with the real constant.
            TCompiledConstExpr tnew = new TCompiledConstExpr(this);

            tnew.val = val;

            return tnew;
        }

        public override string ToString()
        {
            if (val == null) return "";
            // String constants are quoted, so the value ab is rendered as "ab" with surrounding
            // double quotes.
            if (val is string) return "\"" + val.ToString() + "\"";
            return val.ToString();
        }

        /// <summary>
        /// Only int or long values count. A long outside the int range keeps its low 32 bits in an
        /// unchecked context, so 4294967297 becomes 1. Any other value gives 0.
        /// </summary>
        public int GetConstInt()
        {
            if (val is int || val is long)
                return (int)GetInt64();
            return 0;
        }

        /// <summary>
        /// Non-integer values, including doubles, give 0 rather than a truncated number.
        /// </summary>
        public override long GetInt64()
        {
            if (val is int)
                return (int)val;
            if (val is long)
                return (long)val;

            return 0;
        }

        /// <summary>
        /// A float is widened to double. An integer falls back through GetInt64, so 3 becomes 3.0,
        /// and a string yields 0.0.
        /// </summary>
        public override double GetDouble()
        {
            if (val is double)
                return (double)val;
            if (val is float)
                return (float)val;

            return (double)GetInt64();
        }
    }
}
