using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using LandeTec;

namespace MCXDesign
{
    /// <summary>
    /// Runs the external debugger through redirected stdio, sets breakpoints and parses the values
    /// it prints into name/value pairs.
    /// </summary>
    public class TDebugDesigner
    {
        /// <summary>
        /// The output list is synchronized because it is filled from the process output thread
        /// while the UI reads it.
        /// </summary>
        ArrayList outVal = ArrayList.Synchronized(new ArrayList());
        ArrayList localoutVal = new ArrayList();

        #region Start Debug Utils
        // Define the Win32 API error codes used below.
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_ACCESS_DENIED = 5;

        private Process process;
        private Boolean processStarted = false;

        private StreamWriter writer;
        private StreamReader errorReader;

        private static StringBuilder debuggerOutput;
        #endregion
        // The watched variable and the breakpoint location
        public string WatchedVariable
        {
            get;
            set;
        }
        public string sBreakLine
        {
            get;
            set;
        }

        // Events
        public event EventHandler Exited;
        /// <summary>
        /// Returns a copy of the stored Data, which the output thread does not change
        /// </summary>
        /// <returns></returns>
        public ArrayList GetData()
        {
            if ((outVal != null) && (outVal.Count > 0))
            {
                return (ArrayList)outVal.Clone();
            }
            return null;
        }
        /// <summary>
        /// Returns the stored Data at the sorted index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public T_OutputDebugVal GetData(int index)
        {
            lock (outVal.SyncRoot)
            {
                // An index past the end, as after a refill with fewer values, gives null.
                if (index < outVal.Count)
                {
                    return (T_OutputDebugVal)outVal[index];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the stored Data length
        /// </summary>
        /// <returns></returns>
        public int GetDataLen()
        {
            if ((outVal != null) && (outVal.Count > 0))
            {
                return outVal.Count;
            }
            return 0;
        }
        // Method Fill the list with collected Data from GDB
        private void FillList(string sVal)
        {
            // Parses into the local list first, then copies it into outVal.
            localoutVal.Clear();
            manageString(sVal);

            // The refill holds the list's lock, so a reader sees the old values or the new ones.
            lock (outVal.SyncRoot)
            {
                outVal.Clear();

                foreach (T_OutputDebugVal value in localoutVal)
                {
                    outVal.Add(value);
                }
            }
        }
        /// <summary>
        /// Parses "(gdb) {a = 1, b = {...}}" into name/value pairs. The text must start with the
        /// "(gdb) " prefix. Nested braces are replaced with " --- " so their commas don't split
        /// pairs.
        /// </summary>
        public string manageString(string sVal)
        {
            int countleft = 0;
            int i = 0;
            string[] strData = new string[sVal.Length];
            char[] charSeparators = new char[] { '=', ',' };
            int leftkey = 0, rightkey = 0, keyleft = 0, keyright = 0;

            T_OutputDebugVal cVal;

            String workstring = sVal.Substring("(gdb) ".Length, sVal.Length - "(gdb) ".Length);

            if (workstring.StartsWith("{") == true)
            {
                workstring = workstring.Remove(0, 1);
                workstring = workstring.Remove(workstring.Length - 1);
            }

            while (i < workstring.Length)
            {
                if (workstring[i] == '{')
                {
                    if (leftkey == 0) keyleft = i;
                    leftkey++;
                }
                else if (workstring[i] == '}')
                {
                    rightkey++;
                    keyright = i;
                    if (rightkey == leftkey)
                    {
                        workstring = workstring.Remove(keyleft, keyright - keyleft + 1);
                        workstring = workstring.Insert(keyleft, " --- ");

                        // The scan restarts from 0 after each change because removing and
                        // inserting text shifts the indexes.
                        keyleft = 0; keyright = 0; leftkey = 0; rightkey = 0; i = 0;
                    }
                }
                i++;
            }

            strData = workstring.Split(charSeparators);

            // Output with no separators is one bare value, stored under the expression that was
            // requested.
            if (strData.Length == 1)
            {
                cVal = new T_OutputDebugVal();
                cVal.VariableName = this.WatchedVariable;
                cVal.VariableValue = strData[0];
                localoutVal.Add(cVal);
                return workstring;
            }

            while (countleft < strData.Length)
            {
                cVal = new T_OutputDebugVal();
                cVal.VariableName = strData[countleft++];
                // Names and values are taken in pairs; an odd number of parts throws
                // IndexOutOfRangeException.
                cVal.VariableValue = strData[countleft++];
                localoutVal.Add(cVal);
            }
            return workstring;
        }
        public void startStopDebug(bool stop, string sFileLine, string sStructRead)
        {
            if (stop == true)
            {
                // Deletes only the most recently numbered breakpoint, using the count of
                // breakpoints set so far.
                Send("delete breakpoints " + this.breakpoint_count.ToString());
            }
            else
            {
                this.breakpoint_count++;

                sFileLine = StripLineBreaks(sFileLine);
                Send("break " + sFileLine);
                this.sBreakLine = sFileLine;
                this.WatchedVariable = StripLineBreaks(sStructRead);
            }
        }

        // Keeps a value on a single debugger command line
        private static string StripLineBreaks(string sValue)
        {
            if (sValue == null) return null;
            return sValue.Replace("\r", " ").Replace("\n", " ");
        }

        private void DebuggerOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                // A line starting with two 0x1A characters triggers an explicit "output" of the
                // watched expression.
                string lastbreak = new string(new char[2] { Convert.ToChar(0x1a), Convert.ToChar(0x1a) });

                 // Check for pointer instead of struct for outputing the value
                if (outLine.Data.StartsWith(lastbreak))
                {
                    Send("output " + this.WatchedVariable);
                }
                
                // Check for stopping at breakpoints
                if (outLine.Data.StartsWith("(gdb)") == false)
                {
                    Send("continue");
                }
                else if (outLine.Data.StartsWith("(gdb) {"))
                {
                    FillList(outLine.Data);
                }
                // Stopped at the breakpoint .. Check for printing the file name in which the breakpoint is .. IGNORE that
                else if ((outLine.Data.StartsWith("(gdb) ") == true) && (sBreakLine != null) && (outLine.Data.Contains(sBreakLine) == false) && (outLine.Data.Contains("Breakpoint") == false) && (outLine.Data != "(gdb) "))
                {
                    FillList(outLine.Data);
                }
                debuggerOutput.AppendLine(outLine.Data);

                System.Console.WriteLine(outLine.Data);
            }
        }

        /// <summary>
        /// Returns true once the debugger has started and been told to run; a failed start is
        /// written to the console and returns false.
        /// </summary>
        public bool OpenWithStartInfo(String[] args, String workingPath)
        {
            ProcessStartInfo psi = null;

            bool retValue = false;
            WatchedVariable = "";
            try
            {

                psi = new ProcessStartInfo(Program.AppBinPath + "NVMDebugger.exe");
                psi.UseShellExecute = false;
                psi.ErrorDialog = false;
                psi.RedirectStandardInput = true;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;
                psi.WindowStyle = ProcessWindowStyle.Normal;
                psi.CreateNoWindow = true;
                psi.WorkingDirectory = workingPath;

                psi.Arguments = String.Join(" ", args);

                process = new Process();
                process.StartInfo = psi;
                processStarted = process.Start();

                // The output buffer and handler are set up after Start, before BeginOutputReadLine
                // begins delivering lines.
                debuggerOutput = new StringBuilder("");
                process.OutputDataReceived += new DataReceivedEventHandler(DebuggerOutputHandler);

                errorReader = process.StandardError;
                // Standard error is read away, so a debugger that writes much there never blocks.
                errorReader.BaseStream.CopyToAsync(Stream.Null);
                writer = process.StandardInput;

                process.BeginOutputReadLine();
                process.EnableRaisingEvents = true;
                process.Exited += new EventHandler(this.process_Exited);

                Send("run");
                retValue = true;
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                if (e.NativeErrorCode == ERROR_FILE_NOT_FOUND)
                {
                    System.Console.WriteLine(psi.Arguments);
                    System.Console.WriteLine(e.Message + ". Check the path.");
                }
                else if (e.NativeErrorCode == ERROR_ACCESS_DENIED)
                {
                    System.Console.WriteLine(e.Message + ". You do not have permission to print this file.");
                }
                else
                {
                    System.Console.WriteLine(e.Message);
                }
            }

            return retValue;
        }

        private void process_Exited(object sender, EventArgs e)
        {
            LandeTec.Utils.CallDelegateThreadSafeAsync(Exited, new object[] { sender, e });
        }

        public void CloseDebugger()
        {
            if (process != null && !process.HasExited)
            {
                Send("quit");

                // Close releases the process handle without waiting for it to exit.
                if (process != null)
                {
                    process.Close();
                    process = null;
                }
            }
            else if (process != null)
            {
                process.Close();
                process = null;
            }

            processStarted = false;
        }

        private int breakpoint_count;

        /// <summary>
        /// Writes a command to the debugger; a debugger that is not running (it did not start, or
        /// it ended) takes none.
        /// </summary>
        private void Send(string command)
        {
            try
            {
                if (writer != null && process != null && !process.HasExited)
                    writer.WriteLine(command);
            }
            catch (IOException)
            {
                // It ended while the command was written.
            }
        }

        /// <summary>What the debugger printed since it was started, a line each.</summary>
        public string GetOutput()
        {
            return debuggerOutput == null ? "" : debuggerOutput.ToString();
        }
    }
}
