using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MCXDesign
{
    // Placeholders of the block editor's dialogs until "6. MCXDesign: the editing jobs and their
    // dialogs": they hold the members their callers use and refuse to open.

    public class frmExecutionOrder : Form
    {
        public delegate void SelectedProjectElementEvent(string elementName);
        public event SelectedProjectElementEvent newSelectedProjectElement;
        public delegate void SaveNewOrderCommand();
        public event SaveNewOrderCommand newSaveNewOrderCommand;

        public List<GraphicItem> prjReorderedList;

        public frmExecutionOrder(List<GraphicItem> items)
        {
            throw new NotImplementedException("6. MCXDesign: the editing jobs and their dialogs");
        }

        public void SelectListViewElementCallbackFn(GraphicItem item)
        {
            throw new NotImplementedException("6. MCXDesign: the editing jobs and their dialogs");
        }
    }

    public class frmVirtualFunction : Form
    {
        public string Label;
        public string VariableName;
        public string Description;
        public byte IOType;

        public frmVirtualFunction()
        {
            throw new NotImplementedException("6. MCXDesign: the editing jobs and their dialogs");
        }

        public frmVirtualFunction(byte ioType)
        {
            throw new NotImplementedException("6. MCXDesign: the editing jobs and their dialogs");
        }

        public frmVirtualFunction(byte ioType, string label, string variableName, string description)
        {
            throw new NotImplementedException("6. MCXDesign: the editing jobs and their dialogs");
        }
    }

    public class frmSearchElement : Form
    {
        public string VariableName;
        public string LabelName;
        public byte QueryType;

        public frmSearchElement(string variableName, string labelName, byte queryType)
        {
            throw new NotImplementedException("6. MCXDesign: the editing jobs and their dialogs");
        }
    }

    public class frmHelp : Form
    {
        public static void ShowHelpPage(string cPage)
        {
            throw new NotImplementedException("6. MCXDesign: the editing jobs and their dialogs");
        }
    }
}
