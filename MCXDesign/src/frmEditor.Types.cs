/*
 * Declares two nested plain-field classes for the editor form: one groups a graphic view, a
 * component, an undo manager and x/y coordinates, and another pairs a name with a row number.
 */
using System;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using MCXShape;


namespace MCXDesign
{
    public partial class frmEditor : Form
    {
        private class TEditGroupHistoryInfo
        {
            public GraphicItem OuterView; 
            public GraphicItem_Component EditorComponent;
            public TUndoManager UndoManager;
            public int x, y;
        }

        
        public class T_ClassDebugRowNumber        //記錄對話後的行號，以供偵錯視窗使用
        {
            public string Name;          //對話名稱
            public Int32 RowNumber;      //對話編號
        }



    }


    
}
