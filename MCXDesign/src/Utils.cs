using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MCXDesign
{
    /// <summary>
    /// Describes one selectable I/O type. DesignName is unique within the built table, but MCXName
    /// is shared by several entries, for example "0-5 V" for an AI and an AO entry and "DI" for
    /// both digital inputs. Type is one of "AI", "AO", "DI" or "DO".
    /// </summary>
    public class MCXInputOutput
    {
        /// <summary>
        /// Every search in Utils compares this with exact, case-sensitive string equality.
        /// </summary>
        public string DesignName;
        public string MCXName;
        public string Type;
        /// <summary>
        /// Only IsActiveAnalogInputElement reads this, and only together with Type "AI". In the
        /// built table it is true for the six voltage and current AI entries and false for all
        /// others, AO entries included.
        /// </summary>
        public bool ActiveAI;
        public int BiosCode;
    }
    public class Utils
    {
        #region MCX Design Input Output Type List
        /// <summary>
        /// Only SetMCXInputOutputList fills this list. Until it runs, every lookup below sees an
        /// empty list and returns false, -1 or an empty string.
        /// </summary>
        public static List<MCXInputOutput> MCXInputOutputList = new List<MCXInputOutput>();

        /// <summary>
        /// Rebuilds the table in a fixed order, and the order matters because lookups take the
        /// first match. AI entries come before AO, so a search by MCXName alone for "0-10 V" would
        /// land on AI_0-10V. Likewise DI_NC precedes DI_NO under the shared MCXName "DI".
        /// </summary>
        public static void SetMCXInputOutputList()
        {
            MCXInputOutput InputOutputParams;

            // Clearing first keeps repeated calls from appending a second copy of all 24 entries.
            // Without it, lookups would still hit the first copy, but the list would keep growing.
            MCXInputOutputList.Clear();

            // AI
            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_NTC-10K";
            InputOutputParams.MCXName = "NTC-10K";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = false;
            // Several entries share a BiosCode: the four NTC types use 1, and NI1000TK5 and PT1000
            // both use 6. Each voltage range keeps the same code for AI and AO: 0-1 V is 7, 0-5 V
            // is 2 and 0-10 V is 8.
            InputOutputParams.BiosCode = 1;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_NTC-100K";
            InputOutputParams.MCXName = "NTC-100K";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 1;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_NTC-2K";
            InputOutputParams.MCXName = "NTC-2K";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 1;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_NI1000TK5";
            InputOutputParams.MCXName = "NI1000TK5";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 6;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_PT1000";
            InputOutputParams.MCXName = "PT1000";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 6;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_0-1V";
            InputOutputParams.MCXName = "0-1 V";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = true;
            InputOutputParams.BiosCode = 7;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_0-5V";
            InputOutputParams.MCXName = "0-5 V";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = true;
            InputOutputParams.BiosCode = 2;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_0-10V";
            InputOutputParams.MCXName = "0-10 V";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = true;
            InputOutputParams.BiosCode = 8;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_0-20mA";
            InputOutputParams.MCXName = "0-20 mA";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = true;
            InputOutputParams.BiosCode = 9;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_4-20mA";
            InputOutputParams.MCXName = "4-20 mA";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = true;
            InputOutputParams.BiosCode = 3;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            // Its MCXName "0-5 V NOP" differs from "0-5 V", so a reverse lookup of "0-5 V" still
            // finds AI_0-5V.
            InputOutputParams.DesignName = "AI_0-5V_NOP";
            InputOutputParams.MCXName = "0-5 V NOP";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = true;
            InputOutputParams.BiosCode = 14;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_ONOFF";
            InputOutputParams.MCXName = "ONOFF";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 10;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AI_NTC-TABLE";
            InputOutputParams.MCXName = "NTC-TABLE";
            InputOutputParams.Type = "AI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 1;
            MCXInputOutputList.Add(InputOutputParams);

            // AO
            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AO_0-1V";
            InputOutputParams.MCXName = "0-1 V";
            InputOutputParams.Type = "AO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 7;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AO_0-5V";
            InputOutputParams.MCXName = "0-5 V";
            InputOutputParams.Type = "AO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 2;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AO_0-10V";
            InputOutputParams.MCXName = "0-10 V";
            InputOutputParams.Type = "AO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 8;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AO_PWM";
            InputOutputParams.MCXName = "PWM";
            InputOutputParams.Type = "AO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 5;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AO_PPM";
            InputOutputParams.MCXName = "PPM";
            InputOutputParams.Type = "AO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 4;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AO_FREQ";
            InputOutputParams.MCXName = "FREQ";
            InputOutputParams.Type = "AO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 11;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "AO_EXV";
            InputOutputParams.MCXName = "EXV";
            InputOutputParams.Type = "AO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 64;
            MCXInputOutputList.Add(InputOutputParams);

            // DI
            InputOutputParams = new MCXInputOutput();
            // The two DI entries, like the two DO entries, differ only in DesignName. MCXName,
            // Type and BiosCode 0 are identical, so the NC/NO distinction exists only in the
            // editor-side name.
            InputOutputParams.DesignName = "DI_NC";
            InputOutputParams.MCXName = "DI";
            InputOutputParams.Type = "DI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 0;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "DI_NO";
            InputOutputParams.MCXName = "DI";
            InputOutputParams.Type = "DI";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 0;
            MCXInputOutputList.Add(InputOutputParams);

            // DO
            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "DO_NO";
            InputOutputParams.MCXName = "DO";
            InputOutputParams.Type = "DO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 0;
            MCXInputOutputList.Add(InputOutputParams);

            InputOutputParams = new MCXInputOutput();
            InputOutputParams.DesignName = "DO_NC";
            InputOutputParams.MCXName = "DO";
            InputOutputParams.Type = "DO";
            InputOutputParams.ActiveAI = false;
            InputOutputParams.BiosCode = 0;
            MCXInputOutputList.Add(InputOutputParams);
        }
        #endregion

        #region Class TWindowPosition
        /// <summary>
        /// Remembers one window's bounds per screen layout. Each DisplayPosition string has the
        /// form "WxH,state,left,top,width,height", where WxH is the summed size of all screens, so
        /// the same form keeps a separate placement for each monitor setup. For example, two
        /// 1920x1080 monitors give the key "3840x2160".
        /// </summary>
        public class TWindowPosition
        {
            public List<string> DisplayPosition = new List<string>();

            /// <summary>
            /// Builds the record string for the current layout and stores it. A minimized form is
            /// stored as Normal; otherwise the current state is kept, and the bounds are always the
            /// normal-state rectangle. RestoreWindowPosition can therefore set Bounds first and
            /// then reapply the state.
            /// </summary>
            public void SaveWindowPosition(Form frm)
            {
                Rectangle BoundRect;
                Size TotalScreensDimension;
                string WindowPositionKey;
                int WindowPositionIndex;

                TotalScreensDimension = GetTotalScreensDimension();
                WindowPositionKey = TotalScreensDimension.Width.ToString() + "x" + TotalScreensDimension.Height.ToString();
                // The lookup uses the bare layout key, because state and bounds are appended to
                // WindowPositionKey only afterwards.
                WindowPositionIndex = GetWindowPositionId(WindowPositionKey);

                FormWindowState WindowState = frm.WindowState;
                
                // Layout is suspended across the temporary switch to Normal and back, so the round
                // trip triggers no layout pass until ResumeLayout.
                frm.SuspendLayout();
                // se la finestra non è mnormal, la metto in normal per recuperare la dimensione della finestra nascosta
                if (WindowState != FormWindowState.Normal)
                {
                    frm.WindowState = FormWindowState.Normal;
                }
                // Bounds is read only after switching to Normal. For a maximized or minimized form
                // it would not give the rectangle the window returns to.
                BoundRect = frm.Bounds;

                // A minimized form is recorded as 0 (FormWindowState.Normal), so a restore never
                // reopens the window minimized. Maximized is stored as its enum value 2.
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowPositionKey += "," + 0;
                }
                else
                {
                    WindowPositionKey += "," + (int)WindowState;
                }
                WindowPositionKey += "," + BoundRect.Left.ToString() + "," + BoundRect.Top.ToString() + "," + BoundRect.Width.ToString() + "," + BoundRect.Height.ToString();

                // Puts back the state captured before the switch, so saving leaves the window as
                // it was.
                frm.WindowState = WindowState;
                frm.ResumeLayout();

                // A new layout appends a record, while a known layout overwrites its first
                // matching record in place. Records written here therefore stay one per layout
                // key.
                if (WindowPositionIndex < 0)
                {
                    DisplayPosition.Add(WindowPositionKey);
                }
                else
                {
                    DisplayPosition[WindowPositionIndex] = WindowPositionKey;
                }
            }

            /// <summary>
            /// Looks up the record for the current screen layout and applies it. Returns true
            /// whenever a record exists, even if applying it failed partway. Returns false when
            /// this layout has no record, leaving the form untouched.
            /// </summary>
            public bool RestoreWindowPosition(Form frm)
            {
                Rectangle PreviousRect;
                Size TotalScreensDimension;
                string WindowPositionKey;
                int WindowPositionIndex;

                PreviousRect = frm.Bounds;

                TotalScreensDimension = GetTotalScreensDimension();
                WindowPositionKey = TotalScreensDimension.Width.ToString() + "x" + TotalScreensDimension.Height.ToString();
                WindowPositionIndex = GetWindowPositionId(WindowPositionKey);

                if (WindowPositionIndex >= 0)
                {
                    try
                    {
                        // Field 0 is the layout key, field 1 the state and fields 2 to 5 are left,
                        // top, width and height. A record with fewer than six fields, or a
                        // non-numeric field, throws. The empty catch then leaves the form with
                        // whatever had already been applied.
                        string[] PositionItems = DisplayPosition[WindowPositionIndex].Split(new char[] { ',' });
                        frm.SuspendLayout();
                        // Bounds are set before WindowState. A maximized record thus first
                        // receives its normal rectangle and then maximizes, keeping that rectangle
                        // as the one to return to.
                        frm.Bounds = new Rectangle(int.Parse(PositionItems[2]), int.Parse(PositionItems[3]), int.Parse(PositionItems[4]), int.Parse(PositionItems[5]));
                        frm.WindowState = (FormWindowState)int.Parse(PositionItems[1]);
                        frm.ResumeLayout();
                    }
                    catch
                    {
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Returns the index of the first record that starts with the layout key plus a comma,
            /// or -1. The trailing comma stops a key from matching a longer one: "3840x1080" must
            /// not match a record for "3840x10800".
            /// </summary>
            private int GetWindowPositionId(string res)
            {
                res += ",";
                for (int i = 0; i < DisplayPosition.Count; i++)
                {
                    if (DisplayPosition[i].StartsWith(res))
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Adds up the widths and the heights of all screens separately, so the result is a
            /// layout signature rather than a desktop rectangle. Two 1920x1080 screens give
            /// 3840x2160 whether they sit side by side or stacked.
            /// </summary>
            private Size GetTotalScreensDimension()
            {
                Size size;

                size = new Size();
                foreach (Screen screen in Screen.AllScreens)
                {
                    size.Width = size.Width + screen.Bounds.Width;
                    size.Height = size.Height + screen.Bounds.Height;
                }

                return size;
            }
        }
        #endregion

        #region loadXmlParams/Save XmlParams
        /// <summary>
        /// Deserializes the file into an object of Default's runtime type and returns it for the
        /// caller to cast. A missing file, malformed XML or any other exception yields Default
        /// itself. A null Default throws inside the try and comes back as null.
        /// </summary>
        public static object LoadXMLParams(string cFileName, object Default)
        {
            XmlTextReader reader = null;
            object objResult = Default;

            if (File.Exists(cFileName))
            {
                try
                {
                    reader = new XmlTextReader(cFileName);
                    // Clearing the resolver stops the reader from fetching external DTDs or
                    // entities referenced by the file.
                    reader.XmlResolver = null;
                    XmlSerializer serializer;

                    // XMLSerializationTypes lets the serializer accept derived types not reachable
                    // from the root type's members. A serializer is built on every call, so the
                    // array must be set before calling.
                    if (XMLSerializationTypes == null)
                    {
                        serializer = new XmlSerializer(Default.GetType());
                    }
                    else
                    {
                        serializer = new XmlSerializer(Default.GetType(), XMLSerializationTypes);
                    }

                    objResult = serializer.Deserialize(reader);
                }
                catch
                {
                    objResult = Default;
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }

            return objResult;
        }

        /// <summary>
        /// Writes Params as indented UTF-8 XML, creating the target folder first. Returns 1 on
        /// success and 0 on any exception, such as an unwritable path or a type XmlSerializer
        /// rejects. The finally block closes the writer on both paths.
        /// </summary>
        public static Int32 SaveXMLParams(string cFileName, object Params)
        {
            XmlTextWriter writer = null;
            Int32 SaveResult = 0;

            try
            {
                FileInfo fileInfo = new FileInfo(cFileName);
                // FileInfo.Directory is the parent folder, and Create builds every missing level
                // of that path.
                if (!fileInfo.Directory.Exists)
                {
                    fileInfo.Directory.Create();
                }

                // XmlTextWriter creates the file or truncates an existing one, so earlier contents
                // are replaced.
                writer = new XmlTextWriter(cFileName, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;

                XmlSerializer serializer;

                if (XMLSerializationTypes == null)
                {
                    serializer = new XmlSerializer(Params.GetType());
                }
                else
                {
                    serializer = new XmlSerializer(Params.GetType(), XMLSerializationTypes);
                }

                serializer.Serialize(writer, Params);
                SaveResult = 1;
            }
            catch
            {
                return SaveResult;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }

            return SaveResult;
        }

        /// <summary>
        /// String counterpart of LoadXMLParams: it returns Default whenever the text cannot be
        /// deserialized. A null cSourceXML makes StringReader throw, and the catch absorbs that
        /// too.
        /// </summary>
        public static object LoadXMLParamsFromString(string cSourceXML, object Default)
        {
            object objResult = Default;

            try
            {
                StringReader sr = new StringReader(cSourceXML);
                XmlSerializer serializer;

                if (XMLSerializationTypes == null)
                {
                    serializer = new XmlSerializer(Default.GetType());
                }
                else
                {
                    serializer = new XmlSerializer(Default.GetType(), XMLSerializationTypes);
                }

                objResult = serializer.Deserialize(sr);
                sr.Close();
            }
            catch
            {
            }

            return objResult;
        }

        /// <summary>
        /// Serializes Params to an XML string, or returns null if serialization throws. Writing to
        /// a StringWriter makes the XML header declare utf-16, which causes no trouble when the
        /// text is parsed back from a string.
        /// </summary>
        public static string SaveXMLParamsToString(object Params)
        {
            try
            {
                StringWriter sw = new StringWriter();

                XmlSerializer serializer;

                if (XMLSerializationTypes == null)
                {
                    serializer = new XmlSerializer(Params.GetType());
                }
                else
                {
                    serializer = new XmlSerializer(Params.GetType(), XMLSerializationTypes);
                }

                serializer.Serialize(sw, Params);

                sw.Close();

                // StringWriter keeps its text after Close, so ToString still returns the full
                // output.
                return sw.ToString();
            }
            catch
            {
            }

            return null;
        }
        #endregion

        #region XMLSerializationTypes
        /// <summary>
        /// Holds the extra types handed to every XmlSerializer built above; null means only the
        /// root type's own graph is known. Because this is shared static state, setting it changes
        /// the behaviour of all four load and save helpers at once.
        /// </summary>
        public static Type[] XMLSerializationTypes = null;
        #endregion

        #region Array Tools
        /// <summary>
        /// Removes one or more items from an array.
        /// </summary>
        /// <typeparam name="T">The type of the array elements.</typeparam>
        /// <param name="sourceArray">The array.</param>
        /// <param name="RemoveStart">The 0 based index of the first item to remove.</param>
        /// <param name="RemoveCount">The number of items to remove.</param>
        /// <returns>The shrunk array.</returns>
        public static T[] ArrayRemoveRange<T>(T[] sourceArray, Int32 RemoveStart, Int32 RemoveCount)
        {
            // Requires RemoveStart >= 0 and RemoveStart + RemoveCount <= sourceArray.Length;
            // otherwise the allocation or an Array.Copy throws. For example, length 5, start 1 and
            // count 2 give a 3-element result holding the source items 0, 3 and 4.
            T[] result = new T[sourceArray.Length - RemoveCount];
            Array.Copy(sourceArray, 0, result, 0, RemoveStart);
            Array.Copy(sourceArray, RemoveStart + RemoveCount, result, RemoveStart, result.Length - RemoveStart);
            return result;
        }

        /// <summary>
        /// Concatenates a1 followed by a2 into a new array. If one argument is null, the other
        /// array itself is returned rather than a copy, and two nulls give null.
        /// </summary>
        public static T[] ArrayMerge<T>(T[] a1, T[] a2)
        {
            T[] newArray;

            if (a2 == null)
            {
                return a1;
            }
            else if (a1 == null)
            {
                return a2;
            }

            newArray = new T[a1.Length + a2.Length];

            Array.Copy(a1, 0, newArray, 0, a1.Length);
            Array.Copy(a2, 0, newArray, a1.Length, a2.Length);

            return newArray;
        }
        #endregion

        #region Resources File List Tools
        /// <summary>
        /// Returns the paths of files matching cPattern, optionally searching all subfolders. A
        /// missing folder gives an empty array instead of an exception.
        /// </summary>
        public static String[] GetFilesInDir(String cPath, String cPattern, Boolean bRecurse)
        {
            if (Directory.Exists(cPath))
            {
                if (bRecurse)
                {
                    // Search all folders and subfolders.
                    return Directory.GetFiles(cPath, cPattern, SearchOption.AllDirectories);
                }
                else
                {
                    // Search only the current folder for the search pattern.
                    return Directory.GetFiles(cPath, cPattern);
                }
            }

            return new String[0];
        }

        public static String[] GetFilesInDir(String cPath, String cPattern)
        {
            return GetFilesInDir(cPath, cPattern, false);
        }
        #endregion

        #region TCheckUpdateFile
        /// <summary>
        /// A FileSystemWatcher for a single file that latches write notifications into a flag. The
        /// owner polls that flag with HaveBeenChanged instead of handling events itself.
        /// </summary>
        public class TCheckUpdateFile : FileSystemWatcher
        {
            private Boolean FileHaveBeenChanged;

            /// <summary>
            /// Points the watcher at the file's folder, with the file name as filter and LastWrite
            /// notifications, then starts it. The flag starts true, so the first HaveBeenChanged
            /// call reports a change. Each call adds another Changed handler, but because the
            /// handler only sets the flag, extra copies change nothing.
            /// </summary>
            public void SetFileName(String cFileName)
            {
                FileInfo cFile;

                cFile = new FileInfo(cFileName);

                FileHaveBeenChanged = true;
                this.Path = cFile.DirectoryName;
                this.Filter = cFile.Name;
                this.NotifyFilter = NotifyFilters.LastWrite;
                this.Changed += new FileSystemEventHandler(OnChanged);

                this.EnableRaisingEvents = true;
            }

            /// <summary>
            /// Read-and-reset: returns true once however many writes happened since the last call,
            /// then false until the next write.
            /// </summary>
            public Boolean HaveBeenChanged()
            {
                if (FileHaveBeenChanged)
                {
                    FileHaveBeenChanged = false;
                    return true;
                }

                return false;
            }

            // Define the event handler.
            private static void OnChanged(object source, FileSystemEventArgs e)
            {
                // The watcher raises Changed on a thread-pool thread unless SynchronizingObject is
                // set. It passes itself as source, so the cast recovers the instance whose flag to
                // set.
                TCheckUpdateFile srcFile = (TCheckUpdateFile)source;
                srcFile.FileHaveBeenChanged = true;
            }
        }
        #endregion

        #region TWebVersionChecker

        /// <summary>
        /// Version of actual application and version of web checker 3.23 are coded as Major.Minor.Build or Major.MinorXX.Build
        /// Version field in web version checker represent last two number of version, e.g. Version 2.00 will mark 200, 3.23 will be 323
        /// </summary>
        public class TWebVersionChecker
        {
            /// <summary>
            /// These public fields are the XML elements that XmlSerializer fills in
            /// GetVersionFromWeb. A field missing from the downloaded file keeps its default, null
            /// or 0.
            /// </summary>
            public string ApplicationName;
            /// <summary>
            /// Holds Major*100 + Minor, the same scale GetApplicationVersion returns.
            /// </summary>
            public int Version;
            public int Build;
            public string VersionTail;
            public string VersionDate;
            public string DownloadUrl;
            public string NewVersionText;

            /// <summary>
            /// Packs a version into one int: for 3.23 build 45, (3*100 + 23) * 10000 + 45 =
            /// 3230045. Minor must stay below 100 and Build below 10000, or they spill into the
            /// next part.
            /// </summary>
            public static int GetFullVersionFromParts(int Major, int Minor, int Build)
            {
                return ((Major * 100 + Minor) * 10000) + Build;
            }

            public static int GetApplicationFullVersion()
            {
                System.Version appVersion = new System.Version(Application.ProductVersion);
                return GetFullVersionFromParts(appVersion.Major, appVersion.Minor, appVersion.Build);
            }

            public static int GetApplicationVersion()
            {
                // Drops the four build digits: 3230045 / 10000 = 323.
                return GetApplicationFullVersion() / 10000;
            }

            public string VersionStr
            {
                get
                {
                    // Version 323 splits into 3 and 23, giving "3.23". Version 200 gives "2.00"
                    // thanks to the "00" format.
                    int vMajor = Version / 100;
                    return vMajor.ToString() + "." + (Version % 100).ToString("00");
                }
            }

            public string VersionFullStr
            {
                get
                {
                    // For example, Version 323, Build 45 and VersionTail "b" produce "3.23.0045b".
                    // A null VersionTail adds nothing to the concatenation.
                    return VersionStr + "." + Build.ToString("0000") + VersionTail;
                }
            }

            /// <summary>
            /// Read Version Information from web versione file. Return null in case of any error
            /// </summary>
            /// <param name="cUrl">url del file di versione in internet</param>
            /// <returns>instace of TWebVersionChecker with version information</returns>
            public static TWebVersionChecker GetVersionFromWeb(string cUrl)
            {
                try
                {
                    // WebRequest.Create picks the handler from the URL scheme. GetResponse blocks
                    // the calling thread until the server answers or the request fails.
                    WebRequest request = WebRequest.Create(cUrl);
                    using WebResponse response = request.GetResponse();
                    using XmlTextReader reader = new XmlTextReader(response.GetResponseStream());
                    // As in LoadXMLParams, no external resources are resolved from the downloaded
                    // XML.
                    reader.XmlResolver = null;

                    XmlSerializer serializer = new XmlSerializer(typeof(TWebVersionChecker));
                    return (TWebVersionChecker)serializer.Deserialize(reader);
                }
                catch
                {
                    // Bad URLs, network failures and XML that does not fit the class all end here
                    // as null.
                    return null;
                }
            }

        }
        #endregion

        #region Tools
        /// <summary>
        /// Mono opens no document through the shell ("Access denied"): there the desktop's
        /// xdg-open opens it (or the address).
        /// </summary>
        public static void StartDocument(System.Diagnostics.Process pr)
        {
            // On Unix the original target moves into Arguments, quoted so that spaces survive,
            // with backslashes turned into the platform separator; any Arguments already set are
            // replaced. On other platforms the process starts exactly as configured.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                pr.StartInfo.Arguments = "\"" + pr.StartInfo.FileName.Replace('\\', Path.DirectorySeparatorChar) + "\"";
                pr.StartInfo.FileName = "xdg-open";
                // xdg-open is itself an executable, so it is started directly rather than through
                // the shell.
                pr.StartInfo.UseShellExecute = false;
            }
            pr.Start();
        }

        /// <summary>
        /// Swaps the file name's extension for cNewExt, which must include its own dot. For
        /// example, "C:\p\proj.mcx" with ".bak" gives "C:\p\proj.bak", and a name without an
        /// extension simply gets cNewExt appended.
        /// </summary>
        public static String ReplaceExtension(String cFileName, String cNewExt)
        {
            FileInfo fileInfo;
            String cResult;

            fileInfo = new FileInfo(cFileName);

            cResult = cFileName;

            if (fileInfo.Extension.Length > 0)
            {
                // Cuts from the original string rather than from FileInfo.FullName, so a relative
                // path stays relative.
                cResult = cResult.Substring(0, cResult.Length - fileInfo.Extension.Length);
            }
            cResult += cNewExt;

            return cResult;
        }

        /// <summary>
        /// Depth-first search in which each item is checked before its drop-down children, and the
        /// first match in that order wins. Only ToolStripMenuItem entries are descended into, names
        /// are compared case-sensitively, and null means no match.
        /// </summary>
        public static ToolStripItem GetMenuItemByName(ToolStripItemCollection mnuMenu, String cName)
        {
            foreach (ToolStripItem menuItem in mnuMenu)
            {
                if (menuItem.Name == cName)
                {
                    return menuItem;
                }

                if (menuItem is ToolStripMenuItem)
                {
                    ToolStripItem dropDownMenuItem = GetMenuItemByName(((ToolStripMenuItem)menuItem).DropDownItems, cName);
                    if (dropDownMenuItem != null)
                    {
                        return dropDownMenuItem;
                    }
                }
            }

            return null;
        }

        public static Boolean CheckIfProjectIsLibrary(String cFileName)
        {
            Boolean result = false;
            FileInfo fileInfo;

            fileInfo = new FileInfo(cFileName);

            // The comparison is case-insensitive, so "Proj.mcxlib" counts as a library, while any
            // other extension, or none, does not.
            if ((fileInfo.Extension.Length > 0) && (fileInfo.Extension.ToUpper() == ".MCXLIB"))
            {
                result = true;
            }

            return result;
        }

        public static String GetProjectDirectoryFromProjectFullPath(String cFileName)
        {
            FileInfo fileInfo;

            fileInfo = new FileInfo(cFileName);

            // Returns the folder part of the path; FileInfo resolves a relative name against the
            // current directory first.
            return fileInfo.DirectoryName;
        }
        #endregion

        #region ListViewGroupManagement
        /// <summary>
        /// Wraps the Win32 list-view call that sets a group's state flags.
        /// </summary>
        private class ListViewGroupManagement
        {
            /// <summary>
            /// These are flag values: Collapsible | Collapsed (9) makes a collapsed group that can
            /// be expanded. Normal (0) clears both bits, because SetGroupState always names both in
            /// stateMask.
            /// </summary>
            public enum GroupState
            {
                Collapsible = 0x00000008,
                Collapsed = 0x00000001,
                Normal = 0x00000000,
            }

            /// <summary>
            /// Uses sequential layout with Unicode strings so the marshalled struct matches what
            /// SendMessage hands to the control. Only the size, mask, id and state fields are
            /// filled in.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct LVGROUP
            {
                public int cbSize;
                public int mask;
                [MarshalAs(UnmanagedType.LPTStr)]
                public string pszHeader;
                public int cchHeader;
                [MarshalAs(UnmanagedType.LPTStr)]
                public string pszFooter;
                public int cchFooter;
                public int iGroupId;
                public int stateMask;
                public int state;
                public int uAlign;
            }

            [DllImport("user32.dll")]
            private static extern int SendMessage(IntPtr window,
                int message, int wParam, ref LVGROUP lParam);

            public static void SetGroupState(
                ListViewGroup grp, GroupState state)
            {
                LVGROUP group = new LVGROUP();
                // cbSize must hold the marshalled size, which the control reads to know which
                // struct layout it received.
                group.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(group);
                group.state = (int)state;
                // Naming both bits in stateMask makes the call set each bit to its value in state,
                // so passing Normal clears an earlier collapse.
                group.stateMask = (int)(GroupState.Collapsible | GroupState.Collapsed);
                group.mask = 4; // LVGF_STATE
                // The group's position in ListView.Groups is sent as its id. IndexOf gives -1 for
                // a group not found in that collection.
                group.iGroupId = grp.ListView.Groups.IndexOf(grp);
                SendMessage(grp.ListView.Handle,
                    0x1000 + 147, group.iGroupId, ref group);
                // Repaints the list so the new group state shows at once.
                grp.ListView.Refresh();
            }
        }
        #endregion

        #region Version number
        /// <summary>
        /// Formats the packed number from GetFullVersionFromParts: 3230045 gives vMajor 3, vMinor
        /// 23 and vRev 45, shown as "3.23.0045". Zero or negative input goes straight to the zero
        /// string.
        /// </summary>
        public static string FormatVersionNumber(int vNumber)
        {
            int vMajor;
            int vMinor;
            int vRev;
            if (vNumber <= 0)
            {
                return "0.00.0000";
            }

            vMajor = vNumber / 1000000;
            vMinor = (vNumber % 1000000) / 10000;
            vRev = vNumber % 10000;

            return vMajor.ToString() + "." + vMinor.ToString("00") + "." + vRev.ToString("0000");
        }
        #endregion

        public static Boolean IsProjectResource(String sType)
        {
            // Exact, case-sensitive match against 13 project resource type names. Anything else,
            // including null, returns false.
            if ((sType == "MCXParameter") ||
                (sType == "MCXAlarm") ||
                (sType == "MCXString") ||
                (sType == "MCXAnalogInput") ||
                (sType == "MCXDigitalInput") ||
                (sType == "MCXAnalogOutput") ||
                (sType == "MCXDigitalOutput") ||
                (sType == "MCXVirtualAI") ||
                (sType == "MCXVirtualDI") ||
                (sType == "MCXVirtualAO") ||
                (sType == "MCXVirtualDO") ||
                (sType == "MCXVirtualAO_APP") ||
                (sType == "MCXVirtualDO_APP"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Formatta in base alle decine i valori di tipo Real memorizzati nell'editor richieste. Nella formattazione è
        /// presa in considerazione quando l'utente inserisce ad esempio 1,5 anziché 1.5
        /// </summary>
        /// <param name="sInput">Stringa db formattare</param>
        /// <param name="decimals">Numero di decimali</param>
        /// <returns>Stringa formattata</returns>
        public static String FormatRealValue(String sInput, Byte decimals)
        {
            String sResult = String.Empty;
            String sFormat = String.Empty;

            // Blank or whitespace-only input yields "0" without decimal places, so with decimals 2
            // it gives "0" here but "0.00" for unparsable text. A null sInput throws on Trim.
            if (sInput.Trim() == String.Empty)
            {
                return "0";
            }

            // Crea la stringa che serve per la formattazione, esempio "0.0000" per 4 decimali
            // oppure "0" per 0 decimali (la libreria del .NET effettua un troncamento dei decimali)
            sFormat = "0";
            // For decimals 3 the loop builds "0.000".
            if (decimals > 0)
            {
                sFormat += ".";
                for (Int32 i = 0; i < decimals; i++)
                {
                    sFormat += "0";
                }
            }

            System.Globalization.NumberStyles nStyles;
            nStyles = System.Globalization.NumberStyles.AllowLeadingWhite;
            nStyles |= System.Globalization.NumberStyles.AllowTrailingWhite;
            nStyles |= System.Globalization.NumberStyles.AllowLeadingSign;
            nStyles |= System.Globalization.NumberStyles.AllowTrailingSign;
            nStyles |= System.Globalization.NumberStyles.AllowDecimalPoint;
            nStyles |= System.Globalization.NumberStyles.AllowThousands;
            nStyles |= System.Globalization.NumberStyles.AllowCurrencySymbol;

            // Usa la cultura en-GB per forzare il . come separatore di decimali
            System.Globalization.CultureInfo cultureNumber = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
            // Every comma becomes a dot before parsing, so "1,5" parses as 1.5. Text with a
            // thousands comma such as "1,234.5" becomes "1.234.5", fails to parse and falls to the
            // zero branch.
            sInput = sInput.Replace(",", ".");

            Double d;
            // Parsing uses en-GB, but ToString(sFormat) has no provider, so the output's decimal
            // separator follows the current culture. For example, "1,5" with 2 decimals gives
            // "1.50" under en-GB and "1,50" under it-IT.
            if (Double.TryParse(sInput, nStyles, cultureNumber, out d))
            {
                sResult = d.ToString(sFormat);
            }
            else
            {
                d = 0;
                sResult = d.ToString(sFormat);
            }

            return sResult;
        }

        public static bool IsInputOutputElement(string elementType)
        {
            // True for any DesignName in the table whatever its Type, so DI_NC and AO_PWM both
            // pass.
            if (MCXInputOutputList.FindIndex(item => item.DesignName == elementType) >= 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsAnalogInputElement(string elementType)
        {
            if (MCXInputOutputList.FindIndex(item => item.DesignName == elementType && item.Type == "AI") >= 0)
            {
                return true;
            }

            return false;
        }

        public static bool IsActiveAnalogInputElement(string elementType)
        {
            // For example, "AI_4-20mA" is true and "AI_PT1000" is false. "AO_0-10V" is also false,
            // because its Type is AO even though its range matches an active AI entry.
            if (MCXInputOutputList.FindIndex(item => item.DesignName == elementType && item.Type == "AI" && item.ActiveAI == true) >= 0)
            {
                return true;
            }

            return false;
        }

        public static int GetBiosCodeFromAnalogIOType(string elementType)
        {
            int result = -1;
            int index;

            // The lookup has no Type filter: "DI_NO" returns 0, "AO_EXV" returns 64, and a name
            // missing from the table returns -1, which stays distinct from the real code 0.
            index = MCXInputOutputList.FindIndex(item => item.DesignName == elementType);

            if (index >= 0)
            {
                result = MCXInputOutputList[index].BiosCode;
            }

            return result;
        }

        public static bool IsMcxDisplayElement(string elementType)
        {
            // && binds tighter than ||, so the length test guards only the "CustomUI" prefix
            // check. Any name starting with those eight characters counts, "CustomUI" itself
            // included. A null elementType throws on Length.
            if ((elementType.Length >= 8) && (elementType.Substring(0, 8) == "CustomUI")  ||
                (elementType == "FormTemplate") ||
                (elementType == "SmallFormTemplate") ||
                (elementType == "DisplayLCX06C") || (elementType == "DisplayLCX06C_V2") ||
                (elementType == "DisplayMCX06C") || (elementType == "DisplayMCX06C_V2"))
            {
                return true;
            }
            return false;
        }

        public static bool IsMcxBoardElement(string elementType)
        {
            // These are the same nine names that GetMcxBoardIONumber knows, so a board passing
            // here gets non-zero counts there.
            if ((elementType == "MCX08M") ||
                (elementType == "MCX08M2") ||
                (elementType == "MCX15B") ||
                (elementType == "MCX20B") ||
                (elementType == "MCX06C") ||
                (elementType == "MCX06D") ||
                (elementType == "LCX06C") ||
                (elementType == "MCX061V") ||
                (elementType == "MCX152V"))
            {
                return true;
            }
            return false;
        }

        public static int GetMcxBoardIONumber(string elementType, string IOType)
        {
            int result = 0;
            int maxAI = 0;
            int maxAO = 0;
            int maxDI = 0;
            int maxDO = 0;

            // Returns the channel count of IOType ("AI", "AO", "DI" or "DO") for the board; for
            // example, ("MCX15B", "DI") gives 18. An unknown board or IO type leaves the result at
            // 0.
            switch (elementType)
            {
                case "MCX08M":
                    maxAI = 8;
                    maxAO = 4;
                    maxDI = 8;
                    maxDO = 8;
                    break;

                case "MCX08M2":
                    maxAI = 8;
                    maxAO = 4;
                    maxDI = 8;
                    maxDO = 8;
                    break;

                case "MCX15B":
                    maxAI = 10;
                    maxAO = 6;
                    maxDI = 18;
                    maxDO = 15;
                    break;

                case "MCX20B":
                    maxAI = 16;
                    maxAO = 6;
                    maxDI = 22;
                    maxDO = 20;
                    break;

                case "LCX06C":
                    maxAI = 4;
                    maxAO = 2;
                    maxDI = 6;
                    maxDO = 6;
                    break;

                case "MCX06C":
                    maxAI = 4;
                    maxAO = 2;
                    maxDI = 6;
                    maxDO = 6;
                    break;

                case "MCX06D":
                    maxAI = 4;
                    maxAO = 3;
                    maxDI = 8;
                    maxDO = 6;
                    break;

                case "MCX061V":
                    maxAI = 7;
                    maxAO = 4;
                    maxDI = 8;
                    maxDO = 6;
                    break;

                case "MCX152V":
                    maxAI = 14;
                    maxAO = 8;
                    maxDI = 18;
                    maxDO = 15;
                    break;

            }
            switch (IOType)
            {
                case "AI":
                    result = maxAI;
                    break;
                case "AO":
                    result = maxAO;
                    break;
                case "DI":
                    result = maxDI;
                    break;
                case "DO":
                    result = maxDO;
                    break;
            }

            return result;
        }

        public static bool IsMcxExpansionElement(string elementType)
        {
            // Expansion names end in _EXC, except EXC06D. GetMcxExpansionIONumber maps each one to
            // the counts of its base board.
            if ((elementType == "MCX08M_EXC") ||
                (elementType == "MCX08M2_EXC") ||
                (elementType == "MCX15B_EXC") ||
                (elementType == "MCX20B_EXC") ||
                (elementType == "EXC06D"))
            {
                return true;
            }
            return false;
        }

        public static int GetMcxExpansionIONumber(string elementType, string IOType)
        {
            int result = 0;
            int maxAI = 0;
            int maxAO = 0;
            int maxDI = 0;
            int maxDO = 0;

            // Removing "_EXC" turns "MCX20B_EXC" into "MCX20B" (16 AI, 6 AO, 22 DI, 20 DO), while
            // "EXC06D" has no "_EXC" and matches its own case. A bare name such as "MCX15B"
            // matches as well, but names known only to GetMcxBoardIONumber, such as MCX06C, give
            // 0.
            switch (elementType.Replace("_EXC", string.Empty))
            {
                case "MCX08M":
                    maxAI = 8;
                    maxAO = 4;
                    maxDI = 8;
                    maxDO = 8;
                    break;

                case "MCX08M2":
                    maxAI = 8;
                    maxAO = 4;
                    maxDI = 8;
                    maxDO = 8;
                    break;

                case "MCX15B":
                    maxAI = 10;
                    maxAO = 6;
                    maxDI = 18;
                    maxDO = 15;
                    break;

                case "MCX20B":
                    maxAI = 16;
                    maxAO = 6;
                    maxDI = 22;
                    maxDO = 20;
                    break;

                case "EXC06D":
                    maxAI = 4;
                    maxAO = 3;
                    maxDI = 8;
                    maxDO = 6;
                    break;
            }

            switch (IOType)
            {
                case "AI":
                    result = maxAI;
                    break;
                case "AO":
                    result = maxAO;
                    break;
                case "DI":
                    result = maxDI;
                    break;
                case "DO":
                    result = maxDO;
                    break;
            }

            return result;
        }

        public static string GetAnalogInputMCXTypeFromDesignType(string sType)
        {
            string sResult = string.Empty;
            int index;

            // Takes the first AI entry with this DesignName: "AI_0-5V" gives "0-5 V". An AO
            // DesignName gives an empty string because of the Type filter.
            index = MCXInputOutputList.FindIndex(item => item.DesignName == sType && item.Type == "AI");

            if (index >= 0)
            {
                sResult = MCXInputOutputList[index].MCXName;
            }

            return sResult;
        }

        public static string GetAnalogOutputMCXTypeFromDesignType(string sType)
        {
            string sResult = string.Empty;
            int index;

            index = MCXInputOutputList.FindIndex(item => item.DesignName == sType && item.Type == "AO");

            if (index >= 0)
            {
                sResult = MCXInputOutputList[index].MCXName;
            }

            return sResult;
        }

        public static string GetAIDesignTypeFromMCXType(string sType)
        {
            string sResult = string.Empty;
            int index;

            // This lookup and GetAODesignTypeFromMCXType search by MCXName, which is not unique.
            // With the AI filter, "0-5 V" gives "AI_0-5V" and never "AO_0-5V".
            index = MCXInputOutputList.FindIndex(item => item.MCXName == sType && item.Type == "AI");

            if (index >= 0)
            {
                sResult = MCXInputOutputList[index].DesignName;
            }

            return sResult;
        }

        /// <summary>
        /// The AO filter is what separates it from the AI entries with the same MCXName.
        /// </summary>
        public static string GetAODesignTypeFromMCXType(string sType)
        {
            string sResult = string.Empty;
            int index;

            index = MCXInputOutputList.FindIndex(item => item.MCXName == sType && item.Type == "AO");

            if (index >= 0)
            {
                sResult = MCXInputOutputList[index].DesignName;
            }

            return sResult;
        }

        public static bool IsDigitalInputOutputElement(string elementType)
        {
            // The names are hard-coded rather than read from the table. They equal the DesignNames
            // of the DI and DO entries SetMCXInputOutputList builds, so this check also works
            // before the table exists.
            if (elementType == "DI_NC" || elementType == "DI_NO" || elementType == "DO_NC" || elementType == "DO_NO")
            {
                return true;
            }
            return false;
        }

        public static bool IsHotspotInputOutputType(string itemDataType)
        {
            // Matches the four "_TYPE" item data types by exact string. Unlike the element checks
            // above, it takes type tokens such as "AI_TYPE", not DesignNames such as "AI_0-10V".
            switch (itemDataType)
            {
                case "AI_TYPE":
                case "DI_TYPE":
                case "AO_TYPE":
                case "DO_TYPE":
                    return true;
            }
            return false;
        }
    }
}
