/*
 * Keeps undo operations on a list used as a stack. AddOperation pushes an entry, GetLastUndo pops
 * the most recent one, and BeginGroup/EndGroup push marker entries that callers must pair
 * themselves. The list has no size limit.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using MCXShape;
using MCXDesign;
using MCXDesign.Properties;
using Nevron.Rendering;
using LandeTec;
using Ionic.Zip;
using System.Drawing.Printing;
using System.ComponentModel;

namespace MCXDesign
{
    public class TUndoManager
    {
        public class TUndoOperation
        {
            public string OperationName;
            public string Description;
            public object Data;
        }

        public void AddOperation(string cOperationName, string cDescr, object xData)
        {
            TUndoOperation x = new TUndoOperation();
            x.OperationName = cOperationName;
            // A null description falls back to the operation name; an empty string is kept as it
            // is.
            if (cDescr == null)
                x.Description = cOperationName;
            else
                x.Description = cDescr;
            x.Data = xData;
            UndoList.Add(x);
        }

        public void BeginGroup(string cDescr)
        {
            AddOperation("BeginGroup", cDescr, null);
        }

        public void EndGroup()
        {
            AddOperation("EndGroup", "", null);
        }

        public TUndoOperation GetLastUndo()
        {
            // Returns null on an empty list instead of throwing.
            if (UndoList.Count == 0) return null;
            TUndoOperation Last = UndoList[UndoList.Count - 1];
            UndoList.RemoveAt(UndoList.Count - 1);
            return Last;
        }

        public int GetUndoListLength()
        {
            return UndoList.Count;
        }

        public void ClearUndo()
        {
            // Replaces the list, so every group marker still on the stack is discarded as well.
            UndoList = new List<TUndoOperation>();
        }

        List<TUndoOperation> UndoList = new List<TUndoOperation>();
    }
}
