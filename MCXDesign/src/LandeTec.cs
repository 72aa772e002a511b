using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace LandeTec
{
    /// <summary>
    /// Version text of the running program, from its assembly version: "1.02.0345" with the build
    /// number, "1.02" without it, and " (yyMMdd)" of the program file's date when asked.
    /// </summary>
    public static class TProgramInfo
    {
        public static string GetProgramVersionString(bool bWithBuild, bool bWithDate)
        {
            Assembly program = Assembly.GetExecutingAssembly();
            Version ver = program.GetName().Version;
            string cVersion = ver.Major + "." + ver.Minor.ToString("00");
            if (bWithBuild)
                cVersion += "." + ver.Build.ToString("0000");
            if (bWithDate)
                cVersion += " (" + new FileInfo(program.Location).LastWriteTime.ToString("yyMMdd") + ")";
            return cVersion;
        }
    }

    public static class Utils
    {
        /// <summary>
        /// Hides the separators of a menu that would show first, last or next to another one, once
        /// the menu's items have been shown or hidden.
        /// </summary>
        public static void HideMultipleSeparators(ToolStripItemCollection items)
        {
            bool bAfterSeparator = true;
            ToolStripItem lastSeparator = null;
            foreach (ToolStripItem item in items)
            {
                if (item is ToolStripSeparator)
                {
                    item.Available = !bAfterSeparator;
                    if (item.Available)
                        lastSeparator = item;
                    bAfterSeparator = true;
                }
                else if (item.Available)
                {
                    bAfterSeparator = false;
                    lastSeparator = null;
                }
            }
            if (lastSeparator != null)
                lastSeparator.Available = false;
        }

        /// <summary>
        /// Calls each handler of a delegate with args; a handler that belongs to a window of
        /// another thread is posted to that thread, without waiting for it.
        /// </summary>
        public static void CallDelegateThreadSafeAsync(Delegate handlers, object[] args)
        {
            if (handlers == null)
                return;
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                ISynchronizeInvoke target = handler.Target as ISynchronizeInvoke;
                if (target != null && target.InvokeRequired)
                    target.BeginInvoke(handler, args);
                else
                    handler.DynamicInvoke(args);
            }
        }
    }
}
