/*
 * Holds one variable name and value pair that is read from debugger output.
 */
using System.Xml.Serialization;

namespace MCXDesign
{
    public class T_OutputDebugVal
    {
        public string VariableName
        {
            get;
            set;
        }
        public string VariableValue
        {
            get;
            set;
        }

    }
}
