/*
 * Lists the kinds of token the compiler's token tree can hold: end of input, blanks and comments,
 * user-defined kinds, literals, words, brackets and symbols, and grouped bracket contents and
 * calls.
 */
using System.Windows;

namespace dvmcc
{
    public enum TTokenType
    {
        TOKEN_EOF,
        TOKEN_SPACE,
        TOKEN_NEWLINE,
        TOKEN_COMMENT,
        TOKEN_USERDEF1,
        TOKEN_USERDEF2,
        TOKEN_USERDEF3,
        TOKEN_USERDEF4,
        TOKEN_USERDEF5,
        TOKEN_DOUBLE,
        TOKEN_INTEGER,
        TOKEN_STRING,
        TOKEN_WORD,
        TOKEN_OPEN_BRACKET,
        TOKEN_CLOSE_BRACKET,
        TOKEN_SYMBOL,
        TOKEN_CHAR,
        TOKEN_GROUP, // Open bracket contents
        TOKEN_METHODCALL, // TOKEN_WORD with open bracket contents
    };
}
