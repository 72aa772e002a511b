using System;
using System.Collections.Generic;

namespace dvmcc
{
    ///@file TTokenizer.cs

    /// <summary>
    /// Tokenizer base: walks Source from CurrPos, one token at a time, and keeps the line and
    /// column of the current position (both 1-based; line 0 means "no position").
    /// </summary>
    public class TTokenizer
    {
        public string Source = "";
        public int CurrPos;
        public int CurrLine;
        public int CurrColumn;

        public bool IgnoreCOMMENT;
        public bool IgnoreNEWLINE;
        public bool IgnoreSPACE;
        public bool GroupBrackets;

        public List<TParseError> ParseErrors = new List<TParseError>();

        /// <summary>
        /// Root token; its SubTokens hold the tokens read by ParseAll, without the final EOF.
        /// </summary>
        public TToken Token;

        public virtual void Reset()
        {
            CurrPos = 0;
            CurrLine = 1;
            CurrColumn = 1;
            ParseErrors.Clear();
            Token = new TToken(new List<TToken>());
        }

        protected TToken CreateNewToken()
        {
            return new TToken();
        }

        /// <summary>
        /// Reads the token at CurrPos without consuming it.
        /// </summary>
        protected virtual TToken NextTokenL()
        {
            return null;
        }

        /// <summary>
        /// Consumes the next token, skipping the kinds whose Ignore flag is set; the flags are read
        /// on every call. At the end of Source an EOF token is returned, never null.
        /// </summary>
        public virtual TToken NextToken()
        {
            while (CurrPos < Source.Length)
            {
                TToken tok = NextTokenL();

                CurrPos += tok.s.Length;
                // Comments, strings and newlines may span lines.
                for (int i = 0; i < tok.s.Length; i++)
                {
                    if (tok.s[i] == '\n')
                    {
                        CurrLine++;
                        CurrColumn = 1;
                    }
                    else CurrColumn++;
                }

                if ((tok.Type == TTokenType.TOKEN_SPACE && IgnoreSPACE) ||
                    (tok.Type == TTokenType.TOKEN_COMMENT && IgnoreCOMMENT) ||
                    (tok.Type == TTokenType.TOKEN_NEWLINE && IgnoreNEWLINE))
                    continue;

                return tok;
            }

            TToken eof = CreateNewToken();
            eof.Type = TTokenType.TOKEN_EOF;
            eof.s = "";
            eof.Line = CurrLine;
            eof.Column = CurrColumn;
            return eof;
        }

        public void ParseAll(string cSource)
        {
            Source = cSource;
            Reset();

            TToken tok = NextToken();
            while (tok.Type != TTokenType.TOKEN_EOF)
            {
                Token.SubTokens.Add(tok);
                tok = NextToken();
            }
        }

        public static string GetCloseBracket(string cOpenBracket)
        {
            if (cOpenBracket == "(") return ")";
            if (cOpenBracket == "[") return "]";
            if (cOpenBracket == "{") return "}";
            return "";
        }
    }

    /// <summary>
    /// The C tokenizer: the regex tokenizer with "##" and "->" read as one symbol and "\r" read as
    /// space, so CRLF sources and token pasting work.
    /// </summary>
    public class TCTokenizer : TRegexTokenizer
    {
        public TCTokenizer()
        {
            TokenDef[(int)TTokenType.TOKEN_SPACE] = "[ \\t\\r]+";
            TokenDef[(int)TTokenType.TOKEN_SYMBOL] = "(##|->|" + TokenDef[(int)TTokenType.TOKEN_SYMBOL].Substring(1);
        }
    }
}
