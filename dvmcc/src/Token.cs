/*
 * Defines the token record that the tokenizer produces and that later stages rewrite into groups
 * and method-call nodes, plus a parse diagnostic record. A TToken carries its kind, raw source
 * text, start position and optional child tokens. The value accessors GetInt64, GetDouble and
 * GetString decode the raw text on demand instead of storing parsed values, and give 0 or the raw
 * text when the kind does not fit. ToString gives a tagged debug form, while ToPlainText rebuilds
 * source-like text and is also what DebugStr exposes to XML serialization. TParseError formats a
 * file and line message whose prefix depends on severity.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;

#pragma warning disable 1591

namespace dvmcc
{
    ///@file Token.cs

	public class TToken
	{
		public TTokenType Type;
		/// <summary>
		/// Raw source text exactly as matched, including quotes for strings and chars and any 0x/0b
		/// prefix or sign for numbers; the Get* accessors decode it.
		/// </summary>
		public string s;
		public int Line;
		public int Column;
		/// <summary>
		/// Child tokens for TOKEN_GROUP and TOKEN_METHODCALL. For a method call, element 0 is the
		/// receiver or left operand and the rest are arguments (see ToPlainText). Null for plain
		/// tokens.
		/// </summary>
		public List<TToken> SubTokens;
		
		/// <summary>
		/// Excluded from XML serialization, and not copied by the copy constructor or by Clone.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] public object Parent;
		
		[System.Xml.Serialization.XmlIgnore] public object TypeObjPtr;
		
		/// <summary>
		/// The empty setters here and on DebugLinkedType let XmlSerializer treat these computed
		/// properties as read/write so they appear in the output; any assigned value is discarded.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute()] public string DebugStr
		{
			get { return ToPlainText(); }
			set {}
		}
		
		public string DebugLinkedType {
			get
			{
				return TDVMCompiler.GetFullPath(TypeObjPtr);
			}
			set {}
		}
		
		public TToken()
		{
		}
		
		// Special constructor that builds a group of tokens
		public TToken(List<TToken> lst)
		{
			// s is set to "(" so ToPlainText wraps the group in parentheses; only s == "[" selects
			// square brackets. The group takes its position from its first element if that is
			// non-null, and an empty or null list leaves Line and Column at 0.
			Type = TTokenType.TOKEN_GROUP;
			s = "(";
			SubTokens = lst;
			if (lst != null && lst.Count > 0)
			{
				if (lst[0] != null)
				{
					Line = lst[0].Line;
					Column = lst[0].Column;
				}
			}
		}
		
		
		public TToken(TToken tk)
		{
			Type = tk.Type;
			s = tk.s;
			Line = tk.Line;
			Column = tk.Column;
			// Shallow copy: the new token shares the same SubTokens list, and Clone replaces it
			// with a deep copy. Parent and TypeObjPtr are not copied.
			SubTokens = tk.SubTokens;
		}
		
		public virtual TToken Clone()
		{
			// Builds a plain TToken even when called on a subclass, so a subclass needs its own
			// override to keep its type; children are cloned through their own virtual Clone.
			TToken tk = new TToken(this);

			if (SubTokens != null)
			{
				tk.SubTokens = new List<TToken>();

				for (int intCounter = 0; intCounter < SubTokens.Count; intCounter++)
            	{
					tk.SubTokens.Add(SubTokens[intCounter].Clone());
            	}
						
			}
			return tk;
		}
        
		public virtual Int64 GetInt64()
		{
			// A non-integer kind or any parse failure returns 0, because the catch swallows every
			// exception. Only the lowercase prefixes are recognised: "0x1F" gives 31 and "0b101"
			// gives 5.
			if (Type == TTokenType.TOKEN_INTEGER)
			{
				try
				{
					if (s.StartsWith("0x")) return Convert.ToInt64(s.Substring(2), 16);
					if (s.StartsWith("0b")) return Convert.ToInt64(s.Substring(2), 2);
					
					// Exponent form such as "1E3" parses to 1000 through AllowExponent. A value
					// with a fractional result or outside the Int64 range fails TryParse, and the
					// Int64.Parse fallback then throws into the catch, which yields 0.
					if (s.Contains("E"))
					{
						Int64 result = 0;
						var styles = System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite |
							System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowExponent;
						System.Globalization.CultureInfo provider;
						
						if ((styles & System.Globalization.NumberStyles.AllowDecimalPoint) > 0)	provider = new System.Globalization.CultureInfo("en-US");
						else																					provider = System.Globalization.CultureInfo.InvariantCulture;

						if (Int64.TryParse(s, styles, provider, out result)) return result;

						return Int64.Parse(s);
					}
					
					return Int64.Parse(s);
				}
				catch {}
			}
			return 0;	
		}
        
		public virtual double GetDouble()
		{
			// Integer tokens are widened from GetInt64, so hex and binary literals work here too.
			// Doubles parse with the invariant culture, so "." is always the decimal point.
			if (Type == TTokenType.TOKEN_INTEGER) return GetInt64();
			if (Type == TTokenType.TOKEN_DOUBLE)
			{
				try
				{
					return double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch {}
			}
			return 0;	
		}
        
		public string GetString()
		{
			string str = s;
			
			if (IsString())
			{
				// Strips the surrounding delimiters without checking them; the first character is
				// taken as the quote character for the doubling rule below.
				if (str.Length < 2) return "";
				
				char quoteChar = str[0];
				
				str = str.Substring(1, str.Length - 2);
				// Doubled quotes collapse before backslash escapes are read: the char literal
				// 'it''s' becomes it's.
				str = str.Replace(quoteChar + "" + quoteChar, "" + quoteChar);
				
				int i = 0;
				do
				{
					i = str.IndexOf('\\', i);
					if ((i >= 0) && (i+1 < str.Length))
					{
						if ((i+3 < str.Length) && (str[i+1] == 'x'))
						{
							// \xHH needs both hex digits inside the string, so "\x41" becomes "A".
							// \n, \r and \t map to control characters, and any other backslash is
							// dropped while the next character is kept, so "\\" gives one
							// backslash.
							int c = Convert.ToInt32(str.Substring(i+2, 2), 16);
							str = str.Substring(0, i) + (char)c + str.Substring(i+4);
						}
						else if (str[i+1] == 'n') str = str.Substring(0, i) + "\n" + str.Substring(i+2);
						else if (str[i+1] == 'r') str = str.Substring(0, i) + "\r" + str.Substring(i+2);
						else if (str[i+1] == 't') str = str.Substring(0, i) + "\t" + str.Substring(i+2);
						else str = str.Substring(0, i) + str.Substring(i+1);
						
						// Steps past the character just produced so it is never read again as the
						// start of an escape: "\\n" yields a backslash followed by n, not a
						// newline.
						i++;
					}
					else
						i = -1;
				}
				while (i >= 0);
			}
			
			return str;
		}
		
		public override string ToString()
		{
			// Tagged debug form: numbers show their decoded values, and strings and chars show
			// their unescaped text.
			switch(Type)
			{
				case TTokenType.TOKEN_INTEGER:				return "I:" + GetInt64();
				case TTokenType.TOKEN_DOUBLE:				return "N:" + GetDouble();
				case TTokenType.TOKEN_STRING:				return "S:\"" + this.GetString() + "\"";
				case TTokenType.TOKEN_WORD:					return "W:" + s;
				case TTokenType.TOKEN_CHAR:					return "C:'" + this.GetString() + "'";
				case TTokenType.TOKEN_COMMENT:				return "CM";
				case TTokenType.TOKEN_NEWLINE:				return "NL";
				case TTokenType.TOKEN_SPACE:				return "SP";
				case TTokenType.TOKEN_SYMBOL:				return "Y:" + s;
				case TTokenType.TOKEN_OPEN_BRACKET:
				case TTokenType.TOKEN_CLOSE_BRACKET:		return "B:" + s;
				case TTokenType.TOKEN_GROUP:
					string str = "";
					foreach(TToken tok in SubTokens)
					{
						if (str != "") str += ", ";
						str += tok.ToString();
					}
					
					return "(" + str + ")";
				case TTokenType.TOKEN_METHODCALL:
					string str2 = "";
					for(int i = 0 ; i < SubTokens.Count; i++)
					{
						if (i > 0) str2 += ", ";
						// Method-call children may be null and print as null; a call with no
						// children prints only its name.
						if (SubTokens[i] == null) str2 += "null";
						else str2 += SubTokens[i].ToString();
					}
					if (str2 == "") return s;
					return s + "(" + str2 + ")";
				case TTokenType.TOKEN_EOF:					return "EOF";
				default: return "???";
			}
		}
        /// <summary>
        /// IsNumber
        /// </summary>
        /// <returns></returns>
		public bool IsNumber()
		{
			return (this.Type == TTokenType.TOKEN_INTEGER || this.Type == TTokenType.TOKEN_DOUBLE);
		}

        /// <summary>
        /// IsString
        /// </summary>
        /// <returns></returns>
        public bool IsString()
		{
			return (this.Type == TTokenType.TOKEN_STRING || this.Type == TTokenType.TOKEN_CHAR);
		}
		
        /// <summary>
        /// ToPlainText
        /// </summary>
        /// <returns>the token as source text</returns>
		public string ToPlainText()
		{
			// Compiled constants and variable declarations print through their ToString overrides
			// instead of the token text.
			if (this is TCompiledConstExpr) return ToString();
			
			if (this is TExprVarDecl) return "var " + ToString();
			
			switch(Type)
			{
				case TTokenType.TOKEN_SPACE:								// Spaces
				case TTokenType.TOKEN_NEWLINE:								// Newlines
				case TTokenType.TOKEN_DOUBLE:								// Double constants
				case TTokenType.TOKEN_INTEGER:								// Integer constants
				case TTokenType.TOKEN_WORD:									// Words
				case TTokenType.TOKEN_OPEN_BRACKET:						// Open bracket
				case TTokenType.TOKEN_CLOSE_BRACKET:						// Close bracket
				case TTokenType.TOKEN_SYMBOL: return s;						// Symbol
				case TTokenType.TOKEN_STRING:
				// Literals keep their raw quoted and escaped source text, unlike GetString.
				case TTokenType.TOKEN_CHAR:	return s;						// Strings , chars
																				// Comments - Remove all comments
				case TTokenType.TOKEN_COMMENT: return "";
				case TTokenType.TOKEN_GROUP:
					string str = "";
					for(int i = 0 ; i < SubTokens.Count; i++)
					{
						// Children are joined with nothing between them, so any spacing has to
						// come from SPACE or NEWLINE children.
						str += SubTokens[i].ToPlainText();
					}
					
					if (s == "[") return "[" + str + "]";
					return "(" + str + ")";
				case TTokenType.TOKEN_METHODCALL:
					string str2 = "";
					string str3 = "";
					if ((SubTokens != null) && (SubTokens.Count >= 1) && (SubTokens[0] != null))
						str2 = SubTokens[0].ToPlainText();
					////////////////////////////////////////////////////////////////////////////////////
					if (str2.Length > 0)
					{
                        // An operator name (first character not a letter) prints infix: s "+" with
                        // children [a, b] gives "(a) + (b)". A named call with [obj, x, y] gives
                        // "obj.Foo(x, y)", and with empty receiver text just "Foo(x, y)".
                        if ((s.Length > 0) && (!Char.IsLetter(s[0])))
                        {
                            str3 += "(" + str2 + ") " + s + " ";
                        }
                        else
                        {
                            str3 += str2 + "." + s;
                        }
					}
					else
					{
						str3 += s;
					}
					////////////////////////////////////////////////////////////////////////////////////
					if ((SubTokens != null) && (SubTokens.Count > 1))
					{
						str3 += "(";
						for(int i = 1 ; i < SubTokens.Count; i++)
						{
							if (i > 1) str3 += ", ";
							str3 += SubTokens[i].ToPlainText();
						}
						str3 += ")";
					}
					
					return str3;
				default: break;
			}
			return "";
		}
	}
	
	public class TParseError
	{
		public const int SEVERITY_WARNING = 1;
		public const int SEVERITY_ERROR = 2;

		public string File;
		public int Line;
		public int Column;
		public int Severity;
		public string Error;
		
		public TParseError():this("", 0, 0, 0, "") {}

		public TParseError(string file, int line, int col, int severity, string msg)
		{
			this.File = file;
			this.Line = line;
			this.Column = col;
			this.Severity = severity;
			this.Error = msg;
		}
		
		public override string ToString()
		{
			string sev;
			
			// Any severity above SEVERITY_WARNING counts as an error, and 0 (the default) prints
			// as a warning. Column is stored but not printed.
			if (Severity > SEVERITY_WARNING) sev = "error:"; else sev = "warning:";
			
			if ((File != null) && (File.Length > 0))
			{
				// Produces, for example, "file:12: error: text".
				return File + ":" + Line + ": " + sev + " " + Error;
			}
			return sev + " " + Error;
		}
	}
}
