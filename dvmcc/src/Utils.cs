/*
 * Provides XML load and save for whole object graphs through XmlSerializer, adding the optional
 * types listed in XMLSerializationTypes, plus a helper that concatenates two arrays. Loading falls
 * back to a supplied default when the file is absent. Saving creates the target directory first.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Text;

namespace dvmcc
{	
	//----------------------------
	internal class Utils
	{
        /// <summary>
        /// Extra types passed to every serializer created here. They are needed when a field's
        /// runtime type is a subclass of its declared type, and must be set before loading or
        /// saving.
        /// </summary>
        public static Type[] XMLSerializationTypes;
        
        /// <summary>
        /// Default is both the fallback and the source of the root type, so it must be non-null
        /// whenever the file exists. Deserialization errors propagate to the caller after the
        /// reader is closed.
        /// </summary>
        public static object LoadXMLParams(string cFileName, object Default)
        {
            object Result = Default;
            if(!File.Exists(cFileName)) return Default;

            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(cFileName);

                XmlSerializer xs;
                if (XMLSerializationTypes == null)
                    xs = new XmlSerializer(Default.GetType());
                else
                    xs = new XmlSerializer(Default.GetType(), XMLSerializationTypes);
                
                Result = xs.Deserialize(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return Result;
        }
		
		/// <summary>
		/// Returns 1 on success. Failures throw rather than return 0, and the finally block only
		/// closes the writer. An existing file is overwritten.
		/// </summary>
		public static int SaveXMLParams(string cFileName, object Params)
		{
			int iResult = 0;
			XmlTextWriter tw = null;

			try
            {
                FileInfo fi = new FileInfo(cFileName);
                if (!fi.Directory.Exists) fi.Directory.Create();

                tw = new XmlTextWriter(cFileName, Encoding.UTF8);
				tw.Formatting = Formatting.Indented;
				tw.Indentation = 4;
				
				XmlSerializer xs;
                if (XMLSerializationTypes == null)
                    xs = new XmlSerializer(Params.GetType());
                else
				    xs = new XmlSerializer(Params.GetType(), XMLSerializationTypes );
				xs.Serialize(tw,Params);
				iResult = 1;
			}
			finally
			{
				if (tw != null)
					tw.Close();
			}
			
			return iResult;
		}

        /// <summary>
        /// When either array is null, the other array is returned as the same instance. The element
        /// type comes from a1, so a2's elements must be assignable to it. Example: {1,2} and {3}
        /// give {1,2,3}.
        /// </summary>
        public static Array ArrayMerge(Array a1, Array a2)
        {
            if (a2 == null) return a1;
            if (a1 == null) return a2;
            Array a;
            a = Array.CreateInstance(a1.GetType().GetElementType(), a1.Length + a2.Length);
            
            Array.Copy(a1, 0, a, 0, a1.Length);
            Array.Copy(a2, 0, a, a1.Length, a2.Length);
            
            return a;
        }
    }
}
