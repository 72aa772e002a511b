/*
 * Menu and button handlers on the editor form that remove, edit and insert I/O function entries in
 * the project's four function lists, report where a variable or a parameter label is used across
 * the project's views, and copy a library folder next to the project file. Every handler first
 * checks that a project is loaded and that its MenuList has more than one entry. The resource
 * handlers find the entry through its FunctionDefine, in the list chosen by the selected tree node
 * or its parent, and then rebuild the resource browser and call SaveMCXShapeProject. The search
 * handlers share the stored query in p_VarToSearch, p_LabelToSearch and p_TypeToSearch, so "search
 * next" can run the last query again without its dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using MCXShape;


namespace MCXDesign
{
    public partial class frmEditor : Form
    {
        /// <summary>
        /// Removes the selected function from whichever of the four lists holds it, but only if
        /// FindResourceInProject finds no use of its name in any view; otherwise the places that
        /// use it are shown and nothing changes.
        /// </summary>
        private void toolStripMenuRemoveResource_Click(object sender, EventArgs e)
        {
            // A MenuList with one entry or none counts as no valid project here, the same test
            // that makes mnuAddLibrary_Click report "No valid project!".
            if ((MCXShapePrj == null) || (MCXShapePrj.MenuList.Count <= 1)) return;
            if (tvResourceBrowser.SelectedNode == null) return;
            string usedResList;
            DialogResult psResult;
            int foundIndex;
            TreeNode selNode = tvResourceBrowser.SelectedNode;
            // Only tree nodes tagged with an IOFunction are handled; category nodes and other
            // nodes fall through and do nothing.
            if (selNode.Tag is IOFunction)
            {
                // The node's Name is the function's define name; an empty report means it was not
                // matched in the logic, wiring or UI views.
                usedResList = FindResourceInProject(selNode.Name);
                if (usedResList == string.Empty)
                {
                    psResult = MessageBox.Show("Do you want to remove the selected Virtual Function?", "Attention Please", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (psResult == DialogResult.Yes)
                    {
                        // The lists are tried in the order analog in, analog out, digital in,
                        // digital out, and only the first list that has the name loses an entry,
                        // so a name present in two lists is removed from the earlier one only.
                        foundIndex = MCXShapePrj.AnalogInputInstance.AIFunctionList.FindIndex(delegate(IOFunction itemIO)
                        {
                            return (itemIO.FunctionDefine == selNode.Name);
                        });
                        if (foundIndex >= 0)
                        {
                            MCXShapePrj.AnalogInputInstance.AIFunctionList.RemoveAt(foundIndex);
                        }
                        else
                        {
                            foundIndex = MCXShapePrj.AnalogOutputInstance.AOFunctionList.FindIndex(delegate(IOFunction itemIO)
                            {
                                return (itemIO.FunctionDefine == selNode.Name);
                            });
                            if (foundIndex >= 0)
                            {
                                MCXShapePrj.AnalogOutputInstance.AOFunctionList.RemoveAt(foundIndex);
                            }
                            else
                            {
                                foundIndex = MCXShapePrj.DigitalInputInstance.DIFunctionList.FindIndex(delegate(IOFunction itemIO)
                                {
                                    return (itemIO.FunctionDefine == selNode.Name);
                                });
                                if (foundIndex >= 0)
                                {
                                    MCXShapePrj.DigitalInputInstance.DIFunctionList.RemoveAt(foundIndex);
                                }
                                else
                                {
                                    foundIndex = MCXShapePrj.DigitalOutputInstance.DOFunctionList.FindIndex(delegate(IOFunction itemIO)
                                    {
                                        return (itemIO.FunctionDefine == selNode.Name);
                                    });
                                    if (foundIndex >= 0)
                                    {
                                        MCXShapePrj.DigitalOutputInstance.DOFunctionList.RemoveAt(foundIndex);
                                    }
                                }
                            }
                        }
                        // foundIndex holds the result of the last list that was searched, so it is
                        // only 0 or more when some list actually had an entry removed; if no list
                        // had the name, the browser is not rebuilt and nothing is saved.
                        if (foundIndex >= 0)
                        {
                            RefreshPrjBrowserFromMCXS();
                            SaveMCXShapeProject(CurrentFile.FullName);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("You can not remove the selected function: it is in use: \r\n\r\n" + usedResList, "Attention Please", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Lets the user change the label and description of the selected function; its define name
        /// is shown but not written back, so the entry keeps the name that views refer to.
        /// </summary>
        private void toolStripEditResource_Click(object sender, EventArgs e)
        {
            if ((MCXShapePrj == null) || (MCXShapePrj.MenuList.Count <= 1)) return;
            if (tvResourceBrowser.SelectedNode == null) return;
            TreeNode selNode = tvResourceBrowser.SelectedNode;
            if (selNode.Tag is IOFunction)
            {
                IOFunction selFunction = (IOFunction)selNode.Tag;
                byte ioType = 0;
                // The parent node's name picks the list: AnalogInputs 0, AnalogOutputs 1,
                // DigitalInputs 2, DigitalOutputs 3; any other parent name leaves the default 0
                // and the analog input list is searched.
                if (selNode.Parent.Name == "AnalogInputs") ioType = 0;
                else if (selNode.Parent.Name == "AnalogOutputs") ioType = 1;
                else if (selNode.Parent.Name == "DigitalInputs") ioType = 2;
                else if (selNode.Parent.Name == "DigitalOutputs") ioType = 3;
                // The dialog is filled with the current code, define and description, so pressing
                // OK without changes writes the same values back.
                frmVirtualFunction vFun = new frmVirtualFunction(ioType, selFunction.FunctionCode, selFunction.FunctionDefine, selFunction.FunctionDescription);
                DialogResult dOk = vFun.ShowDialog();
                if (dOk == DialogResult.OK)
                {
                    int foundIndex = -1;
                    // Only the list for ioType is searched, by the selected function's define
                    // name; if it is not there, foundIndex stays -1 and no change is stored.
                    if (ioType == 0) foundIndex = MCXShapePrj.AnalogInputInstance.AIFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    else if (ioType == 1) foundIndex = MCXShapePrj.AnalogOutputInstance.AOFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    else if (ioType == 2) foundIndex = MCXShapePrj.DigitalInputInstance.DIFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    else if (ioType == 3) foundIndex = MCXShapePrj.DigitalOutputInstance.DOFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    if (foundIndex >= 0)
                    {
                        // Only FunctionCode, taken from the dialog's Label, and
                        // FunctionDescription are changed on the stored entry; FunctionID,
                        // FunctionDefine and the other fields stay as they were.
                        if (ioType == 0)
                        {
                            MCXShapePrj.AnalogInputInstance.AIFunctionList[foundIndex].FunctionCode = vFun.Label;
                            MCXShapePrj.AnalogInputInstance.AIFunctionList[foundIndex].FunctionDescription = vFun.Description;
                        }
                        else if (ioType == 1)
                        {
                            MCXShapePrj.AnalogOutputInstance.AOFunctionList[foundIndex].FunctionCode = vFun.Label;
                            MCXShapePrj.AnalogOutputInstance.AOFunctionList[foundIndex].FunctionDescription = vFun.Description;
                        }
                        else if (ioType == 2)
                        {
                            MCXShapePrj.DigitalInputInstance.DIFunctionList[foundIndex].FunctionCode = vFun.Label;
                            MCXShapePrj.DigitalInputInstance.DIFunctionList[foundIndex].FunctionDescription = vFun.Description;
                        }
                        else if (ioType == 3)
                        {
                            MCXShapePrj.DigitalOutputInstance.DOFunctionList[foundIndex].FunctionCode = vFun.Label;
                            MCXShapePrj.DigitalOutputInstance.DOFunctionList[foundIndex].FunctionDescription = vFun.Description;
                        }
                        // The browser is rebuilt from the project data so the tree shows the new
                        // label, and the project is then saved to the current file.
                        RefreshPrjBrowserFromMCXS();
                        SaveMCXShapeProject(CurrentFile.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a new function, built from an empty dialog, into the selected function's list
        /// directly before the selected function.
        /// </summary>
        private void toolStripInsertResource_Click(object sender, EventArgs e)
        {
            if ((MCXShapePrj == null) || (MCXShapePrj.MenuList.Count <= 1)) return;
            if (tvResourceBrowser.SelectedNode == null) return;
            TreeNode selNode = tvResourceBrowser.SelectedNode;
            if (selNode.Tag is IOFunction)
            {
                IOFunction selFunction = (IOFunction)selNode.Tag;
                byte ioType = 0;
                if (selNode.Parent.Name == "AnalogInputs") ioType = 0;
                else if (selNode.Parent.Name == "AnalogOutputs") ioType = 1;
                else if (selNode.Parent.Name == "DigitalInputs") ioType = 2;
                else if (selNode.Parent.Name == "DigitalOutputs") ioType = 3;
                // This constructor gets only the I/O type, so the dialog starts without any code,
                // name or description.
                frmVirtualFunction vFun = new frmVirtualFunction(ioType);
                DialogResult dOk = vFun.ShowDialog();
                if (dOk == DialogResult.OK)
                {
                    int foundIndex = -1;
                    if (ioType == 0) foundIndex = MCXShapePrj.AnalogInputInstance.AIFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    else if (ioType == 1) foundIndex = MCXShapePrj.AnalogOutputInstance.AOFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    else if (ioType == 2) foundIndex = MCXShapePrj.DigitalInputInstance.DIFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    else if (ioType == 3) foundIndex = MCXShapePrj.DigitalOutputInstance.DOFunctionList.FindIndex(delegate(IOFunction ioItem) { return (ioItem.FunctionDefine == selFunction.FunctionDefine); });
                    // The new entry takes its code, define name and description from the dialog,
                    // with an empty Dependence and an empty language description list.
                    IOFunction newResource = new IOFunction();
                    newResource.FunctionCode = vFun.Label;
                    newResource.FunctionDefine = vFun.VariableName;
                    newResource.FunctionDescription = vFun.Description;
                    newResource.Dependence = "";
                    newResource.LanguageDescriptionList = new List<LanguageDescription>();
                    // The selected function must be found in the list picked by ioType; if it is
                    // not, the new entry is dropped and nothing is saved.
                    if (foundIndex >= 0)
                    {
                        int resID = 0;
                        if (ioType == 0)
                        {
                            // The ID is the list count taken before the insert, and existing IDs
                            // are not renumbered. Example: with 5 entries and the selected one at
                            // index 2, the new entry gets ID 5 and goes to index 2, while the old
                            // entries at indexes 2 to 4 move to 3 to 5.
                            resID = MCXShapePrj.AnalogInputInstance.AIFunctionList.Count;
                            newResource.FunctionID = resID;
                            MCXShapePrj.AnalogInputInstance.AIFunctionList.Insert(foundIndex, newResource);
                        }
                        else if (ioType == 1)
                        {
                            resID = MCXShapePrj.AnalogOutputInstance.AOFunctionList.Count;
                            newResource.FunctionID = resID;
                            MCXShapePrj.AnalogOutputInstance.AOFunctionList.Insert(foundIndex, newResource);
                        }
                        else if (ioType == 2)
                        {
                            resID = MCXShapePrj.DigitalInputInstance.DIFunctionList.Count;
                            newResource.FunctionID = resID;
                            MCXShapePrj.DigitalInputInstance.DIFunctionList.Insert(foundIndex, newResource);
                        }
                        else if (ioType == 3)
                        {
                            resID = MCXShapePrj.DigitalOutputInstance.DOFunctionList.Count;
                            newResource.FunctionID = resID;
                            MCXShapePrj.DigitalOutputInstance.DOFunctionList.Insert(foundIndex, newResource);
                        }
                        RefreshPrjBrowserFromMCXS();
                        SaveMCXShapeProject(CurrentFile.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Virtual and empty here, so the remove, edit and insert handlers only write a file if a
        /// derived class overrides this method.
        /// </summary>
        public virtual void SaveMCXShapeProject(string cFileName)
        {
        }

        /// <summary>
        /// Builds a report of where an item with exactly this Name occurs, returning an empty
        /// string when it is found nowhere. Views[0] (reported as the logic sheet), the contents of
        /// its Box items, Views[2] (the wiring sheet), Views[3] (the UI sheet) and the contents of
        /// its Screen items are searched; each hit adds one line ending in CRLF.
        /// </summary>
        private string FindResourceInProject(string elementName)
        {
            string lineRet = "\r\n";
            string resString = string.Empty;
            string msgUISheet = string.Empty;
            string msgLogicAndScreens = string.Empty;
            string msgWiringSheet = string.Empty;
            string msgAll = string.Empty;
            List<GraphicItem> gSearch;
            // Name comparison is ordinal and case sensitive, so "Temp1" does not match "TEMP1".
            gSearch = ViewEditor.Project.Project.Views[0].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                return (item.Name == elementName);
            });
            if (gSearch.Count > 0)
            {
                msgLogicAndScreens += "USED IN LOGIC SHEET" + lineRet;
            }
            List<GraphicItem> gSearchBox;
            // Box items are opened only one level deep: items inside a Box that is itself nested
            // in a Box are not searched.
            gSearchBox = ViewEditor.Project.Project.Views[0].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                return (item.ItemType == "Box");
            });
            if (gSearchBox.Count > 0)
            {
                for (int i = 0; i < gSearchBox.Count; ++i)
                {
                    // Every item of type "Box" must be a GraphicItem_Component, or this cast
                    // throws InvalidCastException and the whole search fails.
                    GraphicItem_Component gItemC = (GraphicItem_Component)gSearchBox[i];
                    List<GraphicItem> gItemCListTmp = gItemC.InnerLogic.SubGraphic;
                    List<GraphicItem> gSearchBoxTmp = gItemCListTmp.FindAll(delegate(GraphicItem item)
                    {
                        return (item.Name == elementName);
                    });
                    if (gSearchBoxTmp.Count > 0)
                    {
                        // Each box containing the name adds its own line, so one name used in
                        // three boxes gives three lines.
                        msgLogicAndScreens += "USED IN LOGIC: BOX " + gSearchBox[i].Name + lineRet;
                    }
                }
            }
            List<GraphicItem> gSearchWiring;
            // The wiring sheet is searched only at its top level, with no Box or Screen opening.
            gSearchWiring = ViewEditor.Project.Project.Views[2].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                return (item.Name == elementName);
            });
            if (gSearchWiring.Count > 0)
            {
                msgWiringSheet += "USED IN WIRING SHEET" + lineRet;
            }
            List<GraphicItem> gSearchUI;
            // This only matches top-level UI items; uses inside screens are found by the Screen
            // pass below.
            gSearchUI = ViewEditor.Project.Project.Views[3].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                return (item.Name == elementName);
            });
            if (gSearchUI.Count > 0)
            {
                msgUISheet += "USED IN UI SHEET" + lineRet;
            }
            List<GraphicItem> gSearchScreen;
            // Screens are opened the same way as Boxes, one level deep, and every "Screen" item
            // must also be a GraphicItem_Component.
            gSearchScreen = ViewEditor.Project.Project.Views[3].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                return (item.ItemType == "Screen");
            });
            if (gSearchScreen.Count > 0)
            {
                for (int i = 0; i < gSearchScreen.Count; ++i)
                {
                    GraphicItem_Component gItemC = (GraphicItem_Component)gSearchScreen[i];
                    List<GraphicItem> gItemCListTmp = gItemC.InnerLogic.SubGraphic;
                    List<GraphicItem> gSearchScreenTmp = gItemCListTmp.FindAll(delegate(GraphicItem item)
                    {
                        return (item.Name == elementName);
                    });
                    if (gSearchScreenTmp.Count > 0)
                    {
                        msgLogicAndScreens += "USED IN UI: SCREEN " + gSearchScreen[i].Name + lineRet;
                    }
                }
            }
            // Screen hits were appended to msgLogicAndScreens, so they are listed with the logic
            // hits, ahead of "USED IN UI SHEET" and the wiring line.
            msgAll = msgLogicAndScreens + msgUISheet + msgWiringSheet;
            // An empty result depends on all five passes finding nothing, which is the test the
            // remove handler and the variable search use.
            resString = msgAll;
            return resString;
        }

        /// <summary>
        /// Works like FindResourceInProject, but matches an item when its Description contains the
        /// label followed by " -", compared without regard to case. Items with a null Description
        /// never match.
        /// </summary>
        private string FindVarForLabelInProject(string labelName)
        {
            string lineRet = "\r\n";
            string resString = string.Empty;
            string msgUISheet = string.Empty;
            string msgLogicAndScreens = string.Empty;
            string msgWiringSheet = string.Empty;
            string msgAll = string.Empty;
            List<GraphicItem> gSearch;
            // Example: a label of " p01 " becomes "P01 -", which matches a description "Setpoint
            // p01 - max" once that is upper-cased. It is a substring test, so "XP01 - ..." matches
            // as well, while "P01-" with no space does not.
            string lblStr = labelName.ToUpper().Trim() + " -";
            gSearch = ViewEditor.Project.Project.Views[0].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                if (item.Description != null)
                {
                    return (item.Description.ToUpper().IndexOf(lblStr) >= 0);
                }
                else
                {
                    return false;
                }
            });
            if (gSearch.Count > 0)
            {
                msgLogicAndScreens += "USED IN LOGIC SHEET" + lineRet;
            }
            List<GraphicItem> gSearchBox;
            gSearchBox = ViewEditor.Project.Project.Views[0].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                return (item.ItemType == "Box");
            });
            if (gSearchBox.Count > 0)
            {
                for (int i = 0; i < gSearchBox.Count; ++i)
                {
                    GraphicItem_Component gItemC = (GraphicItem_Component)gSearchBox[i];
                    List<GraphicItem> gItemCListTmp = gItemC.InnerLogic.SubGraphic;
                    List<GraphicItem> gSearchBoxTmp = gItemCListTmp.FindAll(delegate(GraphicItem item)
                    {
                        if (item.Description != null)
                        {
                            return (item.Description.ToUpper().IndexOf(lblStr) >= 0);
                        }
                        else
                        {
                            return false;
                        }
                    });
                    if (gSearchBoxTmp.Count > 0)
                    {
                        // The line texts differ from FindResourceInProject ("IN BOX", "IN SCREEN")
                        // but are ordered the same way: logic and screen lines first, then the UI
                        // sheet, then wiring.
                        msgLogicAndScreens += "USED IN LOGIC IN BOX " + gSearchBox[i].Name + lineRet;
                    }
                }
            }
            List<GraphicItem> gSearchWiring;
            gSearchWiring = ViewEditor.Project.Project.Views[2].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                if (item.Description != null)
                {
                    return (item.Description.ToUpper().IndexOf(lblStr) >= 0);
                }
                else
                {
                    return false;
                }
            });
            if (gSearchWiring.Count > 0)
            {
                msgWiringSheet += "USED IN WIRING SHEET" + lineRet;
            }
            List<GraphicItem> gSearchUI;
            gSearchUI = ViewEditor.Project.Project.Views[3].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                if (item.Description != null)
                {
                    return (item.Description.ToUpper().IndexOf(lblStr) >= 0);
                }
                else
                {
                    return false;
                }
            });
            if (gSearchUI.Count > 0)
            {
                msgUISheet += "USED IN UI SHEET" + lineRet;
            }
            List<GraphicItem> gSearchScreen;
            gSearchScreen = ViewEditor.Project.Project.Views[3].SubGraphic.FindAll(delegate(GraphicItem item)
            {
                return (item.ItemType == "Screen");
            });
            if (gSearchScreen.Count > 0)
            {
                for (int i = 0; i < gSearchScreen.Count; ++i)
                {
                    GraphicItem_Component gItemC = (GraphicItem_Component)gSearchScreen[i];
                    List<GraphicItem> gItemCListTmp = gItemC.InnerLogic.SubGraphic;
                    List<GraphicItem> gSearchScreenTmp = gItemCListTmp.FindAll(delegate(GraphicItem item)
                    {
                        if (item.Description != null)
                        {
                            return (item.Description.ToUpper().IndexOf(lblStr) >= 0);
                        }
                        else
                        {
                            return false;
                        }
                    });
                    if (gSearchScreenTmp.Count > 0)
                    {
                        msgLogicAndScreens += "USED IN UI IN SCREEN " + gSearchScreen[i].Name + lineRet;
                    }
                }
            }
            // An empty result means the label was found nowhere, and SearchResourceProcedure then
            // reports it as not found.
            msgAll = msgLogicAndScreens+msgUISheet+msgWiringSheet;
            resString = msgAll;
            return resString;
        }

        /// <summary>
        /// Picks a starting term for the search dialog: the selected tree node's name while the
        /// resource tree has focus, otherwise the editor's selected graphic item. The dialog is
        /// always shown, even with an empty term.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            if ((MCXShapePrj == null) || (MCXShapePrj.MenuList.Count <= 1)) return;
            string searchElement = string.Empty;
            TreeNode selTreeNode = tvResourceBrowser.SelectedNode;
            if (selTreeNode != null)
            {
                searchElement = selTreeNode.Name;
            }
            // If the tree has a selection but no focus, its name is kept unless the editor's
            // selected item has a usable name, which then replaces it.
            if ((searchElement == string.Empty) || (!(tvResourceBrowser.ContainsFocus)))
            {
                GraphicItem selGItem = ViewEditor.SelectedItem;
                if (selGItem != null)
                {
                    // Items named "TMyApp", "Wire" or "UI", and items with no name, are skipped as
                    // search terms, so the tree name (or an empty string) stays.
                    if ((selGItem.Name != null) && (selGItem.Name != string.Empty) && (selGItem.Name != "TMyApp") && (selGItem.Name != "Wire") && (selGItem.Name != "UI"))
                    {
                        searchElement = selGItem.Name;
                    }
                }
            }
            // A new search always starts as a variable search (type 0) with no label. The dialog
            // may change both; the stored search changes only on its OK.
            SearchResourceProcedure(searchElement, string.Empty, 0, false);
        }

        /// <summary>
        /// Runs the stored query again without showing the dialog, so the same usage report and
        /// selection come up again.
        /// </summary>
        private void btnSearchNext_Click(object sender, EventArgs e)
        {
            if ((MCXShapePrj == null) || (MCXShapePrj.MenuList.Count <= 1)) return;
            // A query counts as set only if the field used by its type is filled in: the variable
            // for type 0, the label for type 1; any other stored type passes this check.
            if (
                ((p_TypeToSearch == 0) && (p_VarToSearch == string.Empty)) ||
                ((p_TypeToSearch == 1) && (p_LabelToSearch == string.Empty))
                )
            {
                MessageBox.Show("No searching set!", "Attention Please!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // The stored values are passed in and, because searchNext is true, written back
            // unchanged.
            SearchResourceProcedure(p_VarToSearch, p_LabelToSearch, p_TypeToSearch, true);
        }

        /// <summary>
        /// Sets the stored query, then reports usage and selects the first matching top-level item
        /// in ViewEditor.ProjectView. When searchNext is false the query comes from the dialog,
        /// seeded with the arguments.
        /// </summary>
        private void SearchResourceProcedure(string var2search, string label2search, byte type2search, bool searchNext)
        {
            if (searchNext)
            {
                p_VarToSearch = var2search;
                p_LabelToSearch = label2search;
                p_TypeToSearch = type2search;
            }
            else
            {
                frmSearchElement frmSearch = new frmSearchElement(var2search, label2search, type2search);
                DialogResult frmResult = frmSearch.ShowDialog();
                // Only Cancel leaves the previous stored query in place; every other dialog result
                // stores the dialog's variable, label and query type.
                if (frmResult == DialogResult.Cancel)
                {
                    return;
                }
                p_VarToSearch = frmSearch.VariableName;
                p_LabelToSearch = frmSearch.LabelName;
                p_TypeToSearch = frmSearch.QueryType;
            }
            // Type 0 searches by exact item name; a QueryType other than 0 or 1 stores the query
            // but then reports and selects nothing.
            if (p_TypeToSearch == 0)
            {
                string searchElement = FindResourceInProject(p_VarToSearch);
                // When nothing is found the editor's selection is left as it was.
                if (searchElement == string.Empty)
                {
                    MessageBox.Show("Resource " + p_VarToSearch + " not found!", "Attention Please", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    MessageBox.Show("The resource " + p_VarToSearch + " is in use: \r\n\r\n" + searchElement, "Attention Please", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                GraphicItem varToSel = null;
                // Only the top level of ProjectView is searched, so a variable found only inside a
                // Box or Screen is reported but not selected.
                int foundIndex = ViewEditor.ProjectView.SubGraphic.FindIndex(delegate(GraphicItem gItem)
                {
                    return (gItem.Name == p_VarToSearch);
                });
                if (foundIndex >= 0) varToSel = ViewEditor.ProjectView.SubGraphic[foundIndex];
                if (varToSel != null)
                {
                    // The selection is replaced by this one item, and SelectedItem is set before
                    // the view is redrawn and ViewEditor_SelectedItemChanged is called, so both
                    // see the new selection.
                    ViewEditor.SelectedItems.Clear();
                    ViewEditor.SelectedItems.Add(varToSel);
                    if (ViewEditor.SelectedItems.Count == 1) ViewEditor.SelectedItem = ViewEditor.SelectedItems[0];
                    else ViewEditor.SelectedItem = null;
                    ViewEditor.RefreshActiveView();
                    ViewEditor_SelectedItemChanged();
                }
            }
            else if (p_TypeToSearch == 1)
            {
                // Type 1 reports where the label is used, through FindVarForLabelInProject, and
                // then selects the first top-level item whose description matches it.
                string searchElement = FindVarForLabelInProject(p_LabelToSearch);
                if (searchElement == string.Empty)
                {
                    MessageBox.Show("Parameter or Alarm " + p_LabelToSearch + " not found!", "Attention Please", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    MessageBox.Show("Parameter or Alarm " + p_LabelToSearch + " is in use: \r\n\r\n" + searchElement, "Attention Please", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                GraphicItem varToSel = null;
                // The label is built the same way as in FindVarForLabelInProject, upper-cased and
                // trimmed with " -" added, so the item selected matches the same rule the report
                // uses.
                string lblStr = p_LabelToSearch.ToUpper().Trim() + " -";
                int foundIndex = ViewEditor.ProjectView.SubGraphic.FindIndex(delegate(GraphicItem gItem)
                {
                    if (gItem.Description != null)
                    {
                        return (gItem.Description.ToUpper().IndexOf(lblStr) >= 0);
                    }
                    else
                    {
                        return false;
                    }
                });
                if (foundIndex >= 0) varToSel = ViewEditor.ProjectView.SubGraphic[foundIndex];
                if (varToSel != null)
                {
                    ViewEditor.SelectedItems.Clear();
                    ViewEditor.SelectedItems.Add(varToSel);
                    if (ViewEditor.SelectedItems.Count == 1) ViewEditor.SelectedItem = ViewEditor.SelectedItems[0];
                    else ViewEditor.SelectedItem = null;
                    ViewEditor.RefreshActiveView();
                    ViewEditor_SelectedItemChanged();
                }
            }
        }

        /// <summary>
        /// Copies a folder chosen by the user into a Libs subfolder beside the project file, under
        /// the folder's own name, creating that subfolder if needed.
        /// </summary>
        private void mnuAddLibrary_Click(object sender, EventArgs e)
        {
            if ((MCXShapePrj == null) || (MCXShapePrj.MenuList.Count <= 1))
            {
                MessageBox.Show("No valid project!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.ShowNewFolderButton = true;
            // The dialog opens at the last folder used for an import, which is updated as soon as
            // OK is pressed, even if the copy does not happen.
            folderDialog.SelectedPath = Program.GlobalConfig.LastImportLibPrjPath;
            DialogResult dOk = folderDialog.ShowDialog();
            if (dOk == DialogResult.OK)
            {
                string origFolderPath = folderDialog.SelectedPath;
                Program.GlobalConfig.LastImportLibPrjPath = origFolderPath;
                DirectoryInfo dirOrig = new DirectoryInfo(origFolderPath);
                FileInfo mainPrjFI = new FileInfo(Program.GlobalConfig.LastPrj);
                // The destination is built from GlobalConfig.LastPrj, not from CurrentFile.
                // Example: a project file in folder P and a chosen folder named Pumps give
                // P/Libs/Pumps.
                string destPath = mainPrjFI.DirectoryName + "/Libs/" + dirOrig.Name;
                DirectoryInfo dirDest = new DirectoryInfo(destPath);
                if (!(dirDest.Exists)) dirDest.Create();
                // DirectoryInfo keeps the Exists value it read earlier, so Refresh is needed after
                // Create for Exists to report the folder that was just made.
                dirDest.Refresh();
                if (dirDest.Exists)
                {
                    this.Cursor = Cursors.WaitCursor;
                    // The wait cursor is shown only for the copy and is reset before the success
                    // message appears.
                    CopyDirectory(origFolderPath, destPath, true);
                    this.Cursor = Cursors.Default;
                    MessageBox.Show("Library has been successfully added!", "Attention please", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Destination folder not found!", "Attention please", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Standard form disposal: the components container is disposed only on an explicit Dispose
        /// call, not from the finalizer, and the base Form is always disposed afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
