/*
 * Helpers that save any XmlSerializer-compatible object to an XML file and load it back, and that
 * read values out of the command-line array by index.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace nvmver
{
    public class Utils
    {
        public static object LoadXMLParams(string cFileName, object Default)
        {
            object Params = Default;

            // A missing file is not an error: the caller gets its default object back unchanged,
            // so a fresh TVersionInfo starts with all numbers at zero.
            if (!File.Exists(cFileName))
                return Default;

            XmlTextReader textReader = null;
            try
            {
                textReader = new XmlTextReader(cFileName);
                // DTDs are refused and no external resources are resolved while reading.
                textReader.DtdProcessing = DtdProcessing.Prohibit;
                textReader.XmlResolver = null;
                // The serializer is built for the runtime type of Default, so the result can be
                // cast back to that type; parse errors propagate after the reader is closed.
                XmlSerializer xmlSer = new XmlSerializer(Default.GetType());
                Params = xmlSer.Deserialize(textReader);
            }
            finally
            {
                if (textReader != null) textReader.Close();
            }
            return Params;
        }


        public static int SaveXMLParams(string cFileName, object Params)
        {
            int iRes = 0;
            XmlTextWriter textWriter = null;
            try
            {
                FileInfo fi = new FileInfo(cFileName);
                // Creates missing parent folders so that a -c path into a new directory can be
                // written.
                if (!fi.Directory.Exists)
                    fi.Directory.Create();

                textWriter = new XmlTextWriter(cFileName, System.Text.Encoding.UTF8);
                textWriter.Formatting = Formatting.Indented;
                textWriter.Indentation = 4;
                XmlSerializer xmlSer = new XmlSerializer(Params.GetType());
                xmlSer.Serialize(textWriter, Params);
                iRes = 1;
            }
            finally
            {
                if (textWriter != null) textWriter.Close();
            }

            return iRes;
        }


        public static string GetStringOption(string[] args, int iIndex)
        {
            if (iIndex < args.Length)
            {
                string cOption = args[iIndex];
                // Removes one pair of surrounding quotes. A lone quote character counts as both
                // ends, and Math.Max keeps the length at 0, so it yields an empty string instead
                // of throwing.
                if (cOption.StartsWith("\"") && cOption.EndsWith("\""))
                    cOption = cOption.Substring(1, Math.Max(cOption.Length - 2, 0));
                return cOption;
            }
            return "";
        }


        public static double GetNumOption(string[] args, int iIndex)
        {
            try
            {
                // Parses with the thread's current culture, which Main sets to en-US so the
                // decimal separator is a period; an out-of-range index or unparsable text returns
                // 0.
                return double.Parse(args[iIndex]);
            }
            catch
            {
                return 0;
            }
        }
    }
}
