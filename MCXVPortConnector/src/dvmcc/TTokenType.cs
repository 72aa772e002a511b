/*
 * Defines token kinds as an enum where only the first member has an explicit value, so members
 * number in declaration order: TOKEN_EOF is 0, TOKEN_WORD is 12 and TOKEN_METHODCALL is 18.
 */
using dvmcc;

namespace dvmcc
{
    #region TToken objects
    public enum TTokenType
    {
        TOKEN_EOF = 0,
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
        TOKEN_CHAR, //this is a character. ( single quote char single quote '?' )
        /// <summary>
        /// Inserting a member above this point shifts the numeric value of every member after it.
        /// </summary>
        TOKEN_GROUP
        , TOKEN_METHODCALL
    }
    #endregion
}
