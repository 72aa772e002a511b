/*
 * Fills the editor's resource tree from the loaded project data, and keeps graphic items'
 * descriptions and the project font in step with it. RefreshPrjBrowserFromMCXS clears the tree and
 * rebuilds it in this order: the settings menu with its parameters, alarms, physical and virtual
 * I/O, status variables taken from hotspots in the first view, and the string table. Each leaf
 * carries its data object in Tag. When descriptions are switched on it then calls
 * UpdateIODescription to relabel items on the drawing, and it finally loads the font files of the
 * selected language. AddLibrariesToTreeView maintains a separate Libraries branch, and OpenHelp
 * resolves a help document for a component, falling back to the application manual.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

using System.Diagnostics;

using MCXShape;
using MCXShape.Classi;


namespace MCXDesign
{
    /// <summary>Summary description for frmEditor.</summary>
    public partial class frmEditor : System.Windows.Forms.Form
    {
        /// <summary>
        /// Rebuilds the whole tree from scratch, so expansion and selection are lost; node Name
        /// values act as lookup keys ("KEY_" plus a menu ID for menu nodes, the variable name or
        /// I/O label for leaves), and Tag holds the object a leaf stands for.
        /// </summary>
        public void RefreshPrjBrowserFromMCXS()
        {
            int i, j;
            MCXShapeData mcxData = MCXShapePrj;
            List<int> ActiveParentIDList;

            string CurrentKey = string.Empty;
            TreeView tv = this.tvResourceBrowser;
            TreeNode t_alarms, t_inputOutput;
            TreeNode t_dippar, t_analin_node, t_digin_node, t_analout_node, t_digout_node;
            TreeNode[] SearchResult;
            TreeNode t_virtualIO; //Parametri virtuali
            TreeNode t_virt_analin_node, t_virt_digin_node, t_virt_analout_node, t_virt_digout_node;
            TreeNode t_status;              //Status variables
            TreeNode t_strings;             //Strings table

            // BeginUpdate suspends redrawing until the EndUpdate call further down, after every
            // section has been added.
            tv.BeginUpdate();
            tv.ShowNodeToolTips = true;
            tv.Nodes.Clear();

            // The settings root is keyed KEY_1, which makes menu ID 1 the root: menu items with ID
            // 1 are not added again below, and parameters whose ParentID is 1 attach directly to
            // this node.
            t_dippar = new TreeNode("Settings", 5, 5);
            t_dippar.Name = "KEY_" + "1";   //Chiave +root
            tv.Nodes.Add(t_dippar);

            CurrentKey = string.Empty;

            // Collects each distinct ParentID used by a parameter; the condition adds an ID only
            // when it is not yet in the list, e.g. ParentIDs 3, 3, 5 give [3, 5].
            ActiveParentIDList = new List<int>();
            ActiveParentIDList.Clear();

            //Find the useful parent ID:
            foreach (Parameter parItem in mcxData.ParamList)
                if (ActiveParentIDList.Count > 0 && ActiveParentIDList.FindIndex(match => match == parItem.ParentID) < 0 ||
                    ActiveParentIDList.Count <= 0)
                {
                    ActiveParentIDList.Add(parItem.ParentID);
                }

            List<MenuElement> ActiveMenuList = new List<MenuElement>();

            ActiveMenuList.Clear();

            //Build a key list contains the parents
            foreach (MenuElement mnItem in mcxData.MenuList)
            {
                // A menu item is kept when SearchInGenealogy returns true for any collected parent
                // ID; the loop stops at the first hit, and with no parameters at all no menu item
                // is kept.
                bool ItemIdFound = false;
                {
                    if (ActiveParentIDList.Count > 0)
                    {
                        for (i = 0; i < ActiveParentIDList.Count; i++)
                        {
                            if (SearchInGenealogy(mnItem, ActiveParentIDList[i], mcxData.MenuList))
                            {
                                ItemIdFound = true;
                                break;
                            }
                        }
                    }
                }
                if (ItemIdFound)
                {
                    ActiveMenuList.Add(mnItem);
                }
            }
            //Add active menu items to the tree...
            foreach (MenuElement mnItem in ActiveMenuList)
            {
                if (mnItem.MenuID > 1)          //Non inserisco la root per la semplicitą di accesso agli indici
                {
                    // Find searches the whole tree and the first hit is taken, so a menu's parent
                    // node must already exist: ActiveMenuList keeps MenuList order, which
                    // therefore has to list parents before children, or SearchResult is empty and
                    // indexing it throws.
                    SearchResult = tv.Nodes.Find("KEY_" + mnItem.ParentID.ToString(), true);
                    t_dippar = SearchResult[0];
                    CurrentKey = "KEY_" + mnItem.MenuID.ToString();
                    // Menu node text is "Label - Description"; its key lets child menus and
                    // parameters find it by ID later.
                    t_dippar.Nodes.Add(CurrentKey, mnItem.Label + " - " + mnItem.Description, 5, 5);        //lab
                }
            }
            //Finally, add parameters:
            foreach (Parameter parItem in mcxData.ParamList)
            {
                // Each parameter hangs under the node keyed by its ParentID; if no node has that
                // key, SearchResult is empty and indexing it throws.
                SearchResult = tv.Nodes.Find("KEY_" + parItem.ParentID.ToString(), true);
                t_dippar = SearchResult[0];
                // Key and tooltip are the variable name, and Tag holds the Parameter itself, so a
                // selected node leads straight back to the project object.
                TreeNode p_item = new TreeNode(parItem.VariableName, 6, 6);
                p_item.Name = parItem.VariableName;           //key
                p_item.ToolTipText = parItem.VariableName;    //tip

                // With descriptions on, only the visible text becomes "Label - Description"; Name
                // and tooltip stay the variable name, so lookups by key work in both modes.
                if (UseVariableDescription)
                    p_item.Text = parItem.Label + " - " + parItem.Description;

                p_item.Tag = parItem;
                // Items whose Dependence fails the check against the project's DefineList are
                // drawn italic and silver instead of regular black, but they are still added and
                // still carry their Tag.
                if (UsefulFunctions.IsValidForDependenceOLD(mcxData.DefineList, parItem.Dependence))
                {
                    p_item.NodeFont = new Font("Verdana", 8.25f, FontStyle.Regular);
                    p_item.ForeColor = Color.Black;
                }
                else
                {
                    p_item.NodeFont = new Font("Verdana", 8.25f, FontStyle.Italic);
                    p_item.ForeColor = Color.Silver;
                }
                t_dippar.Nodes.Add(p_item);
            }

            //Alarms:
            t_alarms = new TreeNode("Alarms", 8, 8);
            // Alarms form a flat list under their own root, built like parameters: key and tooltip
            // are the variable name, text switches with UseVariableDescription, and the same
            // dependence check greys items out.
            tv.Nodes.Add(t_alarms);
            for (i = 0; i < mcxData.AlarmList.Count; i++)
            {
                TreeNode t_arm = new TreeNode(mcxData.AlarmList[i].VariableName, 8, 8);
                t_arm.Name = mcxData.AlarmList[i].VariableName;           //key
                t_arm.ToolTipText = mcxData.AlarmList[i].VariableName;    //tip

                if (UseVariableDescription)
                    t_arm.Text = mcxData.AlarmList[i].Label + " - " + mcxData.AlarmList[i].Description;

                t_arm.Tag = mcxData.AlarmList[i];

                if (UsefulFunctions.IsValidForDependenceOLD(mcxData.DefineList, mcxData.AlarmList[i].Dependence))
                {
                    t_arm.NodeFont = new Font("Verdana", 8.25f, FontStyle.Regular);
                    t_arm.ForeColor = Color.Black;
                }
                else
                {
                    t_arm.NodeFont = new Font("Verdana", 8.25f, FontStyle.Italic);
                    t_arm.ForeColor = Color.Silver;
                }
                t_alarms.Nodes.Add(t_arm);
            }

            //Input/Output:
            t_inputOutput = new TreeNode("Inputs/Outputs", 10, 10);
            // The physical I/O group has four fixed children whose Names (AnalogInputs,
            // DigitalInputs, AnalogOutputs, DigitalOutputs) serve as keys.
            tv.Nodes.Add(t_inputOutput);

            //Inputs/Outputs analogici:
            t_analin_node = new TreeNode("Analog Inputs", 11, 11);
            t_analin_node.Name = "AnalogInputs";
            t_inputOutput.Nodes.Add(t_analin_node);
            //Inputs/Outputs digitali:
            t_digin_node = new TreeNode("Digital Inputs", 12, 12);
            t_digin_node.Name = "DigitalInputs";
            t_inputOutput.Nodes.Add(t_digin_node);
            t_analout_node = new TreeNode("Analog Outputs", 13, 13);
            t_analout_node.Name = "AnalogOutputs";
            t_inputOutput.Nodes.Add(t_analout_node);
            t_digout_node = new TreeNode("Digital Outputs", 14, 14);
            t_digout_node.Name = "DigitalOutputs";
            t_inputOutput.Nodes.Add(t_digout_node);

            string szDescription = string.Empty;
            // One node per available analog input, labelled from AI1 (idx 0) upward, with the
            // config entry at the same index in Tag; AIConfigList must hold at least
            // AvailableAnalogInputNumber entries or indexing throws.
            for (int idx = 0; idx < mcxData.AnalogInputInstance.AvailableAnalogInputNumber; idx++)
            {
                TreeNode t_ai = new TreeNode("AI" + (idx + 1), 15, 15);
                t_ai.Name = t_ai.Text;          //key
                t_ai.ToolTipText = t_ai.Name;   //Tooltip
                if (UseVariableDescription)
                {
                    // The suffix comes from the function whose FunctionDefine equals this input's
                    // configured VariableName; a match at index 0, like no match (-1), gives no
                    // suffix. Example: if AIConfigList[1] names the define at AIFunctionList[4],
                    // node idx 1 reads "AI2 (" plus that function's description plus ")".
                    i = mcxData.AnalogInputInstance.AIFunctionList.FindIndex(item => item.FunctionDefine == mcxData.AnalogInputInstance.AIConfigList[idx].VariableName);
                    if (i > 0)
                        szDescription = " (" + mcxData.AnalogInputInstance.AIFunctionList[i].FunctionDescription + ")";
                    else
                        szDescription = "";
                    t_ai.Text = "AI" + (idx + 1) + szDescription;		//Display text
                }
                t_ai.Tag = mcxData.AnalogInputInstance.AIConfigList[idx];		//Properties
                t_analin_node.Nodes.Add(t_ai);
            }

            // Digital inputs follow the analog-input pattern, with DI labels, DIConfigList entries
            // as Tag and DIFunctionList descriptions.
            for (int idx = 0; idx < mcxData.DigitalInputInstance.AvailableDigitalInputNumber; idx++)
            {
                TreeNode t_di = new TreeNode("DI" + (idx + 1), 16, 16);
                t_di.Name = t_di.Text;          //key
                t_di.ToolTipText = t_di.Name;   //Tooltip
                if (UseVariableDescription)
                {
                    i = mcxData.DigitalInputInstance.DIFunctionList.FindIndex(item => item.FunctionDefine == mcxData.DigitalInputInstance.DIConfigList[idx].VariableName);
                    if (i > 0)
                        szDescription = " (" + mcxData.DigitalInputInstance.DIFunctionList[i].FunctionDescription + ")";
                    else
                        szDescription = "";
                    t_di.Text = "DI" + (idx + 1) + szDescription;		    //Display text
                }
                t_di.Tag = mcxData.DigitalInputInstance.DIConfigList[idx];		//Properties
                t_digin_node.Nodes.Add(t_di);
            }

            // Analog outputs follow the same pattern with AO labels, AOConfigList and
            // AOFunctionList.
            for (int idx = 0; idx < mcxData.AnalogOutputInstance.AvailableAnalogOutputNumber; idx++)
            {
                TreeNode t_ao = new TreeNode("AO" + (idx + 1), 17, 17);
                t_ao.Name = t_ao.Text;          //key
                t_ao.ToolTipText = t_ao.Name;   //Tooltip
                if (UseVariableDescription)
                {
                    i = mcxData.AnalogOutputInstance.AOFunctionList.FindIndex(item => item.FunctionDefine == mcxData.AnalogOutputInstance.AOConfigList[idx].VariableName);
                    if (i > 0)
                        szDescription = " (" + mcxData.AnalogOutputInstance.AOFunctionList[i].FunctionDescription + ")";
                    else
                        szDescription = "";
                    t_ao.Text = "AO" + (idx + 1) + szDescription;		//Display text
                }
                t_ao.Tag = mcxData.AnalogOutputInstance.AOConfigList[idx];	//Properties
                t_analout_node.Nodes.Add(t_ao);
            }

            // Digital outputs follow the same pattern with DO labels, DOConfigList and
            // DOFunctionList.
            for (int idx = 0; idx < mcxData.DigitalOutputInstance.AvailableDigitalOutputNumber; idx++)
            {
                TreeNode t_do = new TreeNode("DO" + (idx + 1), 18, 18);
                t_do.Name = t_do.Text;          //key
                t_do.ToolTipText = t_do.Name;   //Tooltip
                if (UseVariableDescription)
                {
                    i = mcxData.DigitalOutputInstance.DOFunctionList.FindIndex(item => item.FunctionDefine == mcxData.DigitalOutputInstance.DOConfigList[idx].VariableName);
                    if (i > 0)
                        szDescription = " (" + mcxData.DigitalOutputInstance.DOFunctionList[i].FunctionDescription + ")";
                    else
                        szDescription = "";
                    t_do.Text = "DO" + (idx + 1) + szDescription;		    //Display text
                }
                t_do.Tag = mcxData.DigitalOutputInstance.DOConfigList[idx];		//Properties
                t_digout_node.Nodes.Add(t_do);
            }

            //Virtual Input/Output:
            t_virtualIO = new TreeNode("Virtual Functions", 10, 10);
            // Virtual functions get the same four group nodes; their Names repeat those under
            // Inputs/Outputs, so a recursive Find on such a name returns both groups.
            tv.Nodes.Add(t_virtualIO);

            //Inputs/Outputs analogici:
            t_virt_analin_node = new TreeNode("Analog Inputs", 11, 11);
            t_virt_analin_node.Name = "AnalogInputs";
            t_virtualIO.Nodes.Add(t_virt_analin_node);
            //Inputs/Outputs digitali:
            t_virt_digin_node = new TreeNode("Digital Inputs", 12, 12);
            t_virt_digin_node.Name = "DigitalInputs";
            t_virtualIO.Nodes.Add(t_virt_digin_node);
            t_virt_analout_node = new TreeNode("Analog Outputs", 13, 13);
            t_virt_analout_node.Name = "AnalogOutputs";
            t_virtualIO.Nodes.Add(t_virt_analout_node);
            t_virt_digout_node = new TreeNode("Digital Outputs", 14, 14);
            t_virt_digout_node.Name = "DigitalOutputs";
            t_virtualIO.Nodes.Add(t_virt_digout_node);

            // Virtual nodes list the function lists themselves, starting at index 1, so entry 0
            // never appears, matching the description lookups above that also ignore index 0. Key
            // and tooltip are the FunctionDefine, and Tag is the function entry.
            for (j = 1; j < mcxData.AnalogInputInstance.AIFunctionList.Count; j++)
            {
                TreeNode t_ai = new TreeNode(mcxData.AnalogInputInstance.AIFunctionList[j].FunctionDefine, 15, 15);
                t_ai.Name = t_ai.Text;          //key

                if (UseVariableDescription)
                    t_ai.Text = mcxData.AnalogInputInstance.AIFunctionList[j].FunctionDescription;		//Display text

                t_ai.ToolTipText = mcxData.AnalogInputInstance.AIFunctionList[j].FunctionDefine;   //Tooltip
                t_ai.Tag = mcxData.AnalogInputInstance.AIFunctionList[j];		//Properties
                t_virt_analin_node.Nodes.Add(t_ai);
            }

            // Same layout for the digital-input functions.
            for (j = 1; j < mcxData.DigitalInputInstance.DIFunctionList.Count; j++)
            {
                TreeNode t_di = new TreeNode(mcxData.DigitalInputInstance.DIFunctionList[j].FunctionDefine, 16, 16);
                t_di.Name = t_di.Text;          //key

                if (UseVariableDescription)
                    t_di.Text = mcxData.DigitalInputInstance.DIFunctionList[j].FunctionDescription;		//Display text

                t_di.ToolTipText = mcxData.DigitalInputInstance.DIFunctionList[j].FunctionDefine;   //Tooltip
                t_di.Tag = mcxData.DigitalInputInstance.DIFunctionList[j];		//Properties
                t_virt_digin_node.Nodes.Add(t_di);
            }

            // Same layout for the analog-output functions.
            for (j = 1; j < mcxData.AnalogOutputInstance.AOFunctionList.Count; j++)
            {
                TreeNode t_ao = new TreeNode(mcxData.AnalogOutputInstance.AOFunctionList[j].FunctionDefine, 17, 17);
                t_ao.Name = t_ao.Text;          //key

                if (UseVariableDescription)
                    t_ao.Text = mcxData.AnalogOutputInstance.AOFunctionList[j].FunctionDescription;		//Display text

                t_ao.ToolTipText = mcxData.AnalogOutputInstance.AOFunctionList[j].FunctionDefine;   //Tooltip
                t_ao.Tag = mcxData.AnalogOutputInstance.AOFunctionList[j];	//Properties
                t_virt_analout_node.Nodes.Add(t_ao);
            }

            // Same layout for the digital-output functions.
            for (j = 1; j < mcxData.DigitalOutputInstance.DOFunctionList.Count; j++)
            {
                TreeNode t_do = new TreeNode(mcxData.DigitalOutputInstance.DOFunctionList[j].FunctionDefine, 18, 18);
                t_do.Name = t_do.Text;          //key

                if (UseVariableDescription)
                    t_do.Text = mcxData.DigitalOutputInstance.DOFunctionList[j].FunctionDescription;		//Display text

                t_do.ToolTipText = mcxData.DigitalOutputInstance.DOFunctionList[j].FunctionDefine;  //Tooltip
                t_do.Tag = mcxData.DigitalOutputInstance.DOFunctionList[j];		//Properties
                t_virt_digout_node.Nodes.Add(t_do);
            }

            //Status variables:
            t_status = new TreeNode("Status variables", 5, 5);
            tv.Nodes.Add(t_status);

            // Status variables come from hotspots among the direct children of the project's first
            // view; Views needs at least one entry or indexing throws.
            GraphicItem grp = this.ViewEditor.Project.Project.Views[0];

            for (int gi = 0; gi < grp.SubGraphic.Count; gi++)
            {
                GraphicItem gItem = grp.SubGraphic[gi];

                if (gItem is Hotspot)
                {
                    TreeNode t_varstat = new TreeNode(gItem.Name, 6, 6);
                    t_varstat.Name = t_varstat.Text;          //key

                    if (UseVariableDescription)
                        t_varstat.Text = gItem.FriendlyDescription;		//Display text

                    t_varstat.ToolTipText = gItem.Name;   //Tooltip

                    // Each hotspot gets a Parameter created here, so this Tag is not an object
                    // from the project's parameter list; only name, description and type are
                    // filled in.
                    Parameter p = new Parameter();
                    p.VariableName = gItem.Name;
                    p.Description = gItem.FriendlyDescription;

                    // A null or empty DataType is replaced with "INT" on the hotspot itself, so
                    // refreshing the tree also changes that project item.
                    if (((Hotspot)gItem).DataType == null ||
                        ((Hotspot)gItem).DataType == "")
                        ((Hotspot)gItem).DataType = "INT";

                    p.VarType = ((Hotspot)gItem).DataType;

                    t_varstat.Tag = p;

                    t_status.Nodes.Add(t_varstat);
                }
            }

            //Strings table:
            t_strings = new TreeNode("String Table", 20, 20);
            // String nodes show the entry's Name but are keyed and tooltipped by its VariableName;
            // UseVariableDescription has no effect on this section.
            tv.Nodes.Add(t_strings);
            for (int idx = 0; idx < mcxData.GeneralStringsInstance.AppStringList.Count; idx++)
            {
                string S = mcxData.GeneralStringsInstance.AppStringList[idx].Name;

                TreeNode t_varstr = new TreeNode(S, 21, 21);
                t_varstr.Name = mcxData.GeneralStringsInstance.AppStringList[idx].VariableName;          //key
                t_varstr.ToolTipText = mcxData.GeneralStringsInstance.AppStringList[idx].VariableName;   //tip

                t_varstr.Tag = mcxData.GeneralStringsInstance.AppStringList[idx];
                t_strings.Nodes.Add(t_varstr);
            }

            // The tree is complete here; the steps that follow touch graphic items and fonts, not
            // tree nodes.
            tv.EndUpdate();

            // Only with descriptions on are the view's items relabelled and the editor redrawn.
            if (UseVariableDescription)
            {
                UpdateIODescription(mcxData, ViewEditor.ProjectView);
                this.ViewEditor.Refresh();
            }

            // Fonts load only when the project has an App folder and SelectedLanguage is
            // non-negative with a non-empty LanguageList; SelectedLanguage must also be below the
            // list's count.
            if (Directory.Exists(this.ViewEditor.Project.ProjectBasePath + "\\App") &&
                mcxData.SelectedLanguage >= 0 && mcxData.LanguageList.Count > 0)
            {
                // The default font file is font_WE.bin in App; a non-empty FontFileName of the
                // selected language replaces it.
                String FontFilePath = this.ViewEditor.Project.ProjectBasePath + "App\\font_WE.bin";
                if (mcxData.LanguageList[mcxData.SelectedLanguage].FontFileName != null &&
                    mcxData.LanguageList[mcxData.SelectedLanguage].FontFileName != string.Empty)
                {
                    FontFilePath = this.ViewEditor.Project.ProjectBasePath + "App\\" +
                    mcxData.LanguageList[mcxData.SelectedLanguage].FontFileName;
                }

                // The .def path follows the font path unless the language names its own, e.g.
                // App\font_WE.bin gives App\font_WE.def.
                String DefFilePath = Path.ChangeExtension(FontFilePath, ".def");
                if (mcxData.LanguageList[mcxData.SelectedLanguage].DefFileName != null &&
                    mcxData.LanguageList[mcxData.SelectedLanguage].DefFileName != string.Empty)
                {
                    DefFilePath = this.ViewEditor.Project.ProjectBasePath + "App\\" +
                        mcxData.LanguageList[mcxData.SelectedLanguage].DefFileName;
                }

                // A positive return means success; for 0, or any negative code other than -1, -2
                // and -3, ErrorMsg stays empty and no message is shown.
                int ok = this.ViewEditor.ProjectActiveFont.LoadFont(FontFilePath, DefFilePath);
                if (ok <= 0)
                {
                    String ErrorMsg = String.Empty;
                    switch (ok)
                    {
                        case  0:  ErrorMsg = String.Empty;
                                  break;
                        case -1:  ErrorMsg = "LoadFont: File " + DefFilePath + " not found!"; 
                                  break;
                        case -2:  ErrorMsg = "LoadFont: File " + FontFilePath + " not found!"; 
                                  break;
                        case -3:  ErrorMsg = "LoadFont: File " + FontFilePath + " is not a Font File!"; 
                                  break;
                    }
                    if (ErrorMsg != String.Empty)
                        MessageBox.Show(ErrorMsg, "Attention please!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Keeps a single top-level Libraries node: it is looked up by key among root nodes only,
        /// created with image 19 when missing, then emptied and refilled, so repeated calls replace
        /// the list instead of duplicating it.
        /// </summary>
        private void AddLibrariesToTreeView(TreeView tv)
        {
            TreeNode n;
            TreeNode[] SearchResult = tv.Nodes.Find("Libraries", false);
            if (SearchResult.Length < 1)
            {
                n = tv.Nodes.Add("Libraries", "Libraries");
                n.ImageIndex = 19;
                n.SelectedImageIndex = n.ImageIndex;
            }
            else
            {
                n = SearchResult[0];
            }

            // RefreshPrjBrowserFromMCXS clears every node, this one included, so this method has
            // to run again after a refresh for the branch to reappear.
            n.Nodes.Clear();
            for (int i = 0; i < ViewEditor.Project.LibrariesList.Count; i++ )
            {
                // Each child is keyed by library name and labelled "Name  [Ver. x]", with x
                // formatted by Utils.FormatVersionNumber; children reuse the parent's image.
                string ItemLabel = ViewEditor.Project.LibrariesList[i].Name + "  [Ver. " + Utils.FormatVersionNumber(ViewEditor.Project.LibrariesList[i].LibraryVersion) + "]";
                n.Nodes.Add(ViewEditor.Project.LibrariesList[i].Name, ItemLabel, n.ImageIndex, n.ImageIndex);
            }
        }

        /// <summary>
        /// Opens a fixed web address with the system's default handler; the empty catch discards
        /// any failure, so the click then simply does nothing.
        /// </summary>
        private void imgLogo_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.controller-vendor.example/");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks for help in the folder of the library that defines the component, in this order:
        /// Name_help.html in the help window, Name.pdf through Utils.StartDocument, then help.html
        /// with an anchor named after the component. A null component, no library, or none of these
        /// files falls through to the application's own help PDF under Program.AppBinPath.
        /// </summary>
        private void OpenHelp(GraphicItem Component)
        {
            if (Component != null)
            {
                MCXBlocksProject ComponentLibrary = this.ViewEditor.Project.GetComponentLibrary(Component);

                if (ComponentLibrary != null)
                {
                    // ResPath ends with a backslash so file names can be appended directly.
                    String ResPath = System.IO.Path.GetDirectoryName(ComponentLibrary.LoadPathName) + "\\";

                    if (System.IO.File.Exists(ResPath + Component.Name + "_help.html"))
                    {
                        frmHelp.ShowHelpPage(ResPath + Component.Name + "_help.html");
                        return;
                    }
                    else
                        if (System.IO.File.Exists(ResPath + Component.Name + ".pdf"))
                        {
                            Process pr = new Process();
                            pr.EnableRaisingEvents = false;
                            pr.StartInfo.FileName = ResPath + Component.Name + ".pdf";
                            pr.StartInfo.Arguments = "";
                            Utils.StartDocument(pr);

                            return;
                        }
                        else if (System.IO.File.Exists(ResPath + "help.html"))
                        {
                            // The anchor lets one shared page serve every component, e.g.
                            // component Pump opens help.html#Pump.
                            frmHelp.ShowHelpPage(ResPath + "help.html#" + Component.Name);
                            return;
                        }
                    
                }
            }

            {
                Process pr = new Process();
                pr.EnableRaisingEvents = false;
                pr.StartInfo.FileName = Program.AppBinPath + "Help\\MCXDesign_Help.pdf";
                pr.StartInfo.Arguments = "";
                Utils.StartDocument(pr);
            }
        }

        /// <summary>
        /// Relabels the direct children of grp, which RefreshPrjBrowserFromMCXS passes as the
        /// project view: physical I/O items get text such as "DI3 (description)", while virtual,
        /// parameter, alarm and string items take their description from GetMCXSDescr. Items of any
        /// other type keep theirs.
        /// </summary>
        private void UpdateIODescription(MCXShapeData mcxData, GraphicItem grp)
        {
            string pfix;
            int i, j, k, l;
            string szDescription;

            foreach (GraphicItem gI in grp.SubGraphic)
            {
                pfix = null;

                // Only the four physical I/O types get a prefix; for those, the number is later
                // read from the item's Name after the prefix.
                if (gI.ItemType == "MCXDigitalInput")
                    pfix = "DI";
                else
                    if (gI.ItemType == "MCXDigitalOutput")
                        pfix = "DO";
                    else
                        if (gI.ItemType == "MCXAnalogInput")
                            pfix = "AI";
                        else
                            if (gI.ItemType == "MCXAnalogOutput")
                                pfix = "AO";
                            else if (gI.ItemType == "MCXVirtualDI" || gI.ItemType == "MCXVirtualDO" ||
                                gI.ItemType == "MCXVirtualAI" || gI.ItemType == "MCXVirtualAO" ||
                                gI.ItemType == "MCXVirtualDO_APP" || gI.ItemType == "MCXVirtualAO_APP")
                            {
                                gI.Description = GetMCXSDescr(mcxData, gI.Name, gI.ItemType);
                            }
                            else if (gI.ItemType == "MCXParameter" || gI.ItemType == "MCXAlarm" || gI.ItemType == "MCXString")
                            {
                                gI.Description = GetMCXSDescr(mcxData, gI.Name, gI.ItemType);
                            }


                if (pfix != null)
                {
                    try
                    {
                        // Name must be the prefix followed by a 1-based number: "DI3" gives idx 3
                        // and reads DIConfigList[2], and "DI03" also gives 3, so it is relabelled
                        // "DI3". Parse failures and out-of-range config indexes raise exceptions
                        // that the empty catch swallows, leaving that item's description
                        // unchanged.
                        int idx = int.Parse(gI.Name.Substring(pfix.Length));

                        if (gI.ItemType == "MCXDigitalInput")
                        {
                            i = mcxData.DigitalInputInstance.DIFunctionList.FindIndex(item => item.FunctionDefine == mcxData.DigitalInputInstance.DIConfigList[idx - 1].VariableName);
                            // As in the tree, a function found at index 0 gives no suffix.
                            if (i > 0)
                                szDescription = " (" + mcxData.DigitalInputInstance.DIFunctionList[i].FunctionDescription + ")";
                            else
                                szDescription = "";
                        }
                        else
                            if (gI.ItemType == "MCXDigitalOutput")
                            {
                                j = mcxData.DigitalOutputInstance.DOFunctionList.FindIndex(item => item.FunctionDefine == mcxData.DigitalOutputInstance.DOConfigList[idx - 1].VariableName);
                                if (j > 0)
                                    szDescription = " (" + mcxData.DigitalOutputInstance.DOFunctionList[j].FunctionDescription + ")";
                                else
                                    szDescription = "";
                            }
                            else
                                if (gI.ItemType == "MCXAnalogInput")
                                {
                                    k = mcxData.AnalogInputInstance.AIFunctionList.FindIndex(item => item.FunctionDefine == mcxData.AnalogInputInstance.AIConfigList[idx - 1].VariableName);
                                    if (k > 0)
                                        szDescription = " (" + mcxData.AnalogInputInstance.AIFunctionList[k].FunctionDescription + ")";
                                    else
                                        szDescription = "";
                                }
                                else
                                    if (gI.ItemType == "MCXAnalogOutput")
                                    {
                                        l = mcxData.AnalogOutputInstance.AOFunctionList.FindIndex(item => item.FunctionDefine == mcxData.AnalogOutputInstance.AOConfigList[idx - 1].VariableName);
                                        if (l > 0)
                                            szDescription = " (" + mcxData.AnalogOutputInstance.AOFunctionList[l].FunctionDescription + ")";
                                        else
                                            szDescription = "";
                                    }
                                    else
                                        szDescription = "";

                        // Rebuilt from pfix and the parsed number, e.g. AI2 with function
                        // description Temp becomes "AI2 (Temp)", and without a matching function
                        // just "AI2".
                        gI.Description = pfix + idx + szDescription;
                    }
                    catch { }
                }
            }
        }

    }
}
