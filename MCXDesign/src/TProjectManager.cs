/*
 * Holds the open project, its merged component libraries and the device I/O limits, and applies
 * editor changes to the working view. Loading or clearing a project sets the base path, runs the
 * data through TUpdateProject, rebuilds the library views from .mcxlib files in the application
 * and project folders, and then links each project view against the library view with the same
 * index. Items are created from library type definitions. A connection is stored as a
 * "component.hotspot" reference in a property of the receiving item. Grouping, removal and z-order
 * act on Project.Views[0]. Analog connections are checked against the per-board lists read from
 * Devices.ini.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using MCXShape;

namespace MCXDesign
{
	public class TProjectManager
	{
		/// <summary>
		/// Extensions used when scanning folders for libraries and when naming the default library
		/// file.
		/// </summary>
		public static string LibraryFileExt=".mcxlib";
		public static string ProjectFileExt=".mcxb";
		
		/// <summary>
		/// Type definitions for the current view; FindTypeDefByName searches only this.
		/// RelinkLibraries points it at one entry of Libraries.Views, and Link swaps it for each
		/// view and then restores it.
		/// </summary>
		public GraphicItem Library=new GraphicItem();	// designer
		public MCXBlocksProject Project=new MCXBlocksProject();							// project
		/// <summary>
		/// Merged library content, one GraphicItem per view index; index i collects the items of
		/// view i from each loaded library file.
		/// </summary>
		public MCXBlocksProject Libraries=new MCXBlocksProject();						// libs in project
		/// <summary>
		/// One entry per distinct library file name, with its relative path, build version and
		/// whether it has UI items.
		/// </summary>
		public List<GraphicItem_Library> LibrariesList=new List<GraphicItem_Library>();	// libs in project
		/// <summary>
		/// Filled by ReadDevicesIniSettings and searched by upper-case device code in the analog
		/// compatibility checks.
		/// </summary>
		public List<MCXShape.DeviceSettings> DevicesIniSettingList=new List<MCXShape.DeviceSettings>();
		private string ProjectPath="";
		/// <summary>
		/// Set to Project.Views[0] by LoadProject. Adding, removing, grouping and reordering items
		/// all act on this view.
		/// </summary>
		public GraphicItem ProjectView;
		

		// FUNCTIONS /////////////////////////
		
		public string ProjectBasePath {
			// Always ends with a backslash. An empty path gives ".\\", and "a\\b" becomes
			// "a\\b\\".
			get {
				if (ProjectPath.Length==0)
					return ".\\";
				if (ProjectPath.EndsWith("\\")==false)
					return ProjectPath+"\\";
				return ProjectPath;
			}
			set {
				ProjectPath=value;
			}
		}
		
		/// <summary>
		/// The path is reset first, so the library rescan inside LoadProject uses ".\\" as the
		/// project folder.
		/// </summary>
		public void ClearProject()
		{
			// clear current path
			ProjectPath="";
			// create a new project
			LoadProject(new MCXBlocksProject());
		}
		
		/// <summary>
		/// Bounding box of the items: left and top are the smallest x and y, right and bottom the
		/// largest x+width and y+height. E.g. items (10,5,20x10) and (40,0,5x30) give x=10, y=0,
		/// w=35, h=30. An empty list yields all zeros.
		/// </summary>
		public void GetItemsArea(List<GraphicItem> Items, out int x,out int y,out int w,out int h) {
			x=0; y=0; w=0; h=0;
			if (Items.Count<1) return;
			x=Items[0].x;
			y=Items[0].y;
			int MaxX=x;
			int MaxY=y;
			foreach(GraphicItem grp in Items) {
				if (grp.x<x) x=grp.x;
				if (grp.y<y) y=grp.y;
				int mx=grp.x+grp.width;
				int my=grp.y+grp.height;
				MaxX=Math.Max(MaxX,mx);
				MaxY=Math.Max(MaxY,my);
			}
			w=MaxX-x;
			h=MaxY-y;
		}
		
		// BEGIN LOAD INI DEVICES SETTING
		public void ReadDevicesIniSettings() {
			string GrpName=string.Empty, Var=string.Empty, cValue=string.Empty;
			MCXShape.DeviceSettings dsItem;
			
			// Device codes passed to Read as the fallback for the Devices key in the MCXSHAPE
			// section.
			string DeviceInternal="mcx20b;mcx15b;mcx08m;mcx08m2;mcx06d;mcx06c;lcx06c;lcx06d;mcx061v;mcx152v;cstfr1;cstpmc;cstpcc";
			
			this.DevicesIniSettingList.Clear();
			INIFile ItemFile = new INIFile(Program.AppBinPath+"\\Devices.ini");
			
			GrpName="MCXSHAPE";
			Var="Devices";
			cValue=ItemFile.Read(GrpName, Var, DeviceInternal);
			
			string[] DeviceCodes = cValue.Split(';');
			
			int x=0;
			int i;
			for (x=0; x<DeviceCodes.Length; x++) {
				dsItem=new MCXShape.DeviceSettings();
				// Codes are upper-cased and used as INI section names, so later lookups must use
				// the upper-case board name. Convert.ToInt32 throws on a non-numeric value, which
				// ends the read with the list only partly filled.
				dsItem.Code=DeviceCodes[x].ToUpper();
				
				GrpName=dsItem.Code;

				Var="numai";
				cValue=ItemFile.Read(GrpName, Var, "0");
				dsItem.AINumber=Convert.ToInt32(cValue);
				Var="numao";
				cValue=ItemFile.Read(GrpName, Var, "0");
				dsItem.AONumber=Convert.ToInt32(cValue);
				Var="numdi";
				cValue=ItemFile.Read(GrpName, Var, "0");
				dsItem.DINumber=Convert.ToInt32(cValue);
				Var="numdo";
				cValue=ItemFile.Read(GrpName, Var, "0");
				dsItem.DONumber=Convert.ToInt32(cValue);
				
				Var="descr";
				cValue=ItemFile.Read(GrpName, Var, "");
				dsItem.Description=cValue.ToUpper();

				Var="upload";
				cValue=ItemFile.Read(GrpName, Var, "0");
				// PkFileMaxLength takes the upload key and falls back to rom only when upload is
				// missing or zero.
				dsItem.PkFileMaxLength=Convert.ToInt32(cValue);

				if (dsItem.PkFileMaxLength==0) {
					Var="rom";
					cValue=ItemFile.Read(GrpName, Var, "0");
					dsItem.PkFileMaxLength=Convert.ToInt32(cValue);
				}

				Var="e2p";
				cValue=ItemFile.Read(GrpName, Var, "0");
				dsItem.E2Prom=Convert.ToInt32(cValue);

				Var="ram";
				cValue=ItemFile.Read(GrpName, Var, "0");
				dsItem.AvailableRAM=Convert.ToInt32(cValue);
				
				// One entry per analog input, in the order AI1, AI2 and so on. Each entry is a
				// ';'-separated list of allowed type codes, parsed later by
				// IsBoardAnalogInputCompatible.
				dsItem.AIAvailableTypeList.Clear();
				for (i=0; i<dsItem.AINumber; i++) {
					Var="AI"+(i+1).ToString()+"Type";
					cValue=ItemFile.Read(GrpName, Var, "1;2;3;6;7;8;9;10");
					
					dsItem.AIAvailableTypeList.Add(cValue);
				}
				
				dsItem.AOAvailableTypeList.Clear();
				for (i=0; i<dsItem.AONumber; i++) {
					Var="AO"+(i+1).ToString()+"Type";
					cValue=ItemFile.Read(GrpName, Var, "2;4;5;7;8;20");
					
					dsItem.AOAvailableTypeList.Add(cValue);
				}
				
				DevicesIniSettingList.Add(dsItem);
			}
			
			// mcx06d exp
			dsItem=new MCXShape.DeviceSettings();
			// The expansion board is read with the same keys as the loop and is appended after the
			// listed devices, whatever the Devices key contains.
			dsItem.Code="EXC06D";
			
			GrpName=dsItem.Code;

			Var="numai";
			cValue=ItemFile.Read(GrpName, Var, "0");
			dsItem.AINumber=Convert.ToInt32(cValue);
			Var="numao";
			cValue=ItemFile.Read(GrpName, Var, "0");
			dsItem.AONumber=Convert.ToInt32(cValue);
			Var="numdi";
			cValue=ItemFile.Read(GrpName, Var, "0");
			dsItem.DINumber=Convert.ToInt32(cValue);
			Var="numdo";
			cValue=ItemFile.Read(GrpName, Var, "0");
			dsItem.DONumber=Convert.ToInt32(cValue);
			
			Var="descr";
			cValue=ItemFile.Read(GrpName, Var, "");
			dsItem.Description=cValue.ToUpper();

			Var="upload";
			cValue=ItemFile.Read(GrpName, Var, "0");
			dsItem.PkFileMaxLength=Convert.ToInt32(cValue);

			if (dsItem.PkFileMaxLength==0) {
				Var="rom";
				cValue=ItemFile.Read(GrpName, Var, "0");
				dsItem.PkFileMaxLength=Convert.ToInt32(cValue);
			}

			Var="e2p";
			cValue=ItemFile.Read(GrpName, Var, "0");
			dsItem.E2Prom=Convert.ToInt32(cValue);

			Var="ram";
			cValue=ItemFile.Read(GrpName, Var, "0");
			dsItem.AvailableRAM=Convert.ToInt32(cValue);
			
			dsItem.AIAvailableTypeList.Clear();
			for (i=0; i<dsItem.AINumber; i++) {
				Var="AI"+(i+1).ToString()+"Type";
				cValue=ItemFile.Read(GrpName, Var, "1;2;3;6;7;8;9;10");
				
				dsItem.AIAvailableTypeList.Add(cValue);
			}
			
			dsItem.AOAvailableTypeList.Clear();
			for (i=0; i<dsItem.AONumber; i++) {
				Var="AO"+(i+1).ToString()+"Type";
				cValue=ItemFile.Read(GrpName, Var, "2;4;5;7;8;20");
				
				dsItem.AOAvailableTypeList.Add(cValue);
			}
			
			DevicesIniSettingList.Add(dsItem);
		}
		// END LOAD INI DEVICES SETTING
		
		private bool IsBoardAnalogInputCompatible(string sBoard, int idxAI, string sCode) {
			int iCode=Utils.GetBiosCodeFromAnalogIOType(sCode);
			
			int z=DevicesIniSettingList.FindIndex(item=>item.Code==sBoard);
			if (z>=0) {
				string aiAvailableType=DevicesIniSettingList[z].AIAvailableTypeList[idxAI-1];
				foreach(string aiAvType in aiAvailableType.Split(';'))
					if (Convert.ToInt32(aiAvType)==iCode)
						return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Same check as the analog input version, using the allowed list of output idxAO.
		/// </summary>
		private bool IsBoardAnalogOutputCompatible(string sBoard, int idxAO, string sCode) {
			int iCode=Utils.GetBiosCodeFromAnalogIOType(sCode);
			
			int z=DevicesIniSettingList.FindIndex(item=>item.Code==sBoard);
			if (z>=0) {
				string aoAvailableType=DevicesIniSettingList[z].AOAvailableTypeList[idxAO-1];
				foreach(string aoAvType in aoAvailableType.Split(';'))
					if (Convert.ToInt32(aoAvType)==iCode)
						return true;
			}
			
			return false;
		}

		/// <summary>
		/// Clears the project, then sets ProjectPath before deserializing, so that the library
		/// rescan inside LoadProject(MCXBlocksProject) looks in the folder of the project file.
		/// Device settings are read after loading, then all views are linked once more.
		/// </summary>
		public void LoadProject(string cProjectFile) {
			ClearProject();
			FileInfo fi=new FileInfo(cProjectFile);				// set path
			this.ProjectPath=fi.DirectoryName;

			LoadProject((MCXBlocksProject)Utils.LoadXMLParams(cProjectFile, this.Project));

			TUpdateProject.UpdateProject(Project);
			
			ReadDevicesIniSettings();
			Link();
		}
		
		/// <summary>
		/// Guarantees at least one view and makes the first one the working view. ProjectView must
		/// be set before RelinkLibraries, because that method picks the library view from
		/// ProjectView's name. Every view is linked at the end.
		/// </summary>
		public void LoadProject(MCXBlocksProject Prj) {
			this.Project=Prj;
			if (Project.Views.Count<1)
				Project.Views.Add(new GraphicItem());
			ProjectView=Project.Views[0];
			Prj.LinkParent();
			RelinkLibraries();
			Link();
		}

		/// <summary>
		/// The path is updated before writing, so the rescan after saving finds libraries next to
		/// the new file. The editor version and user name are stamped into the saved data.
		/// </summary>
		public void SaveProject(string cFileName) {
			FileInfo fi=new FileInfo(cFileName);
			this.ProjectPath=fi.DirectoryName;
			
			Project.EditorVer=Program.EditorVer;
			Project.UserName=Program.CurrentUserName;
			
			Utils.SaveXMLParams(cFileName, this.Project);
			
			RelinkLibraries();
			Link();
		}

		/// <summary>
		/// Walks up the Parent links until a project wrapper node is found and returns its project.
		/// Returns null if the chain ends without one.
		/// </summary>
		public MCXBlocksProject GetComponentLibrary(GraphicItem grp) {
			if (grp==null)
				return null;

			if (grp is MCXBlocksProject.GraphicItem_Prj) {
				MCXBlocksProject.GraphicItem_Prj pj;
				pj=(MCXBlocksProject.GraphicItem_Prj)grp;
				return pj.Prj;
			} else
				return GetComponentLibrary(grp.Parent);
		}

		// return the part of the filename that is after ProjectBasePath
		public string Path2ProjectPath(string cFileName) {
			// Separators are converted so the prefix test matches on the running platform. E.g.
			// base "p\\" with file "p\\lib.x" returns "lib.x". A file outside the base is returned
			// unchanged.
			string basePath=ProjectBasePath.Replace('\\', Path.DirectorySeparatorChar);
			if (basePath.Length>0 && cFileName.StartsWith(basePath))
				return cFileName.Substring(basePath.Length);
			return cFileName;
		}

		/// <summary>
		/// Template used by CreateItem when no "Library" type definition exists. The fill is ARGB
		/// (255,128,255,128).
		/// </summary>
		public GraphicItem_Library CreateDefaultLibrary() {
			GraphicItem_Library g;
			g=new GraphicItem_Library();
			g.Name="Library";
			g.ItemType="Library";
			g.x=0;
			g.y=0;
			g.width=128;
			g.height=20;
			g.ResizeMode=(int)eResizeMode.Original;
			g.LineThickness=1;
			g.fill_color=Color.FromArgb(255,255-127,255,255-127).ToArgb();
			g.border_color=Color.Black.ToArgb();
			g.LibraryFile="Library"+LibraryFileExt;
			return g;
		}

		/// <summary>
		/// Exact, case-sensitive name match against the current view's library only; the first
		/// match wins.
		/// </summary>
		public GraphicItem FindTypeDefByName(string cName) {
			if (cName==null || cName=="")							// check
				return null;
			
			for (int i=0; i<Library.SubGraphic.Count; i++)			// list all components
				if (Library.SubGraphic[i].Name==cName) 				// component exists?
					return Library.SubGraphic[i];
			return null;
		}

		private GraphicItem FindItemByName(string cName) {
			return FindItemByName(cName, ProjectView.SubGraphic);
		}
		
		private GraphicItem FindItemByName(string cName, List<GraphicItem> items) {
			foreach(GraphicItem item in items)
				if (item.Name==cName)
					return item;
			return null;
		}

		/// <summary>
		/// Returns the named child only if it is a Hotspot; a child of another type with that name
		/// gives null.
		/// </summary>
		private Hotspot FindHotspotByName(GraphicItem comp, string cName) {
			if (comp==null)
				return null;
			GraphicItem grp=FindItemByName(cName, comp.SubGraphic);
			if (grp is Hotspot)
				return (Hotspot)grp;
			return null;
		}

		/// <summary>
		/// Resolves both hotspots and orients the pair so that data flows from an output into an
		/// input. Invalid pairs are rejected silently with no change. For board I/O the element's
		/// description is updated. Finally "SourceName.HotspotName" is stored in the input item's
		/// property named after the input hotspot.
		/// </summary>
		public void AddConnection(
			GraphicItem InputItem, string cInputHotspot,
			GraphicItem SourceItem, string cSourceHotspot) {


			// Hotspots are looked up on the linked type definition first. If the definition has
			// none by that name, the item's own sub-items are searched.
			Hotspot InputHotspot=FindHotspotByName(InputItem.LinkedComponent, cInputHotspot);
			Hotspot SourceHotspot=FindHotspotByName(SourceItem.LinkedComponent, cSourceHotspot);
			
			if (InputHotspot==null)
				InputHotspot=FindHotspotByName(InputItem, cInputHotspot);
			if (SourceHotspot==null)
				SourceHotspot=FindHotspotByName(SourceItem, cSourceHotspot);
			
			if (InputHotspot==null || SourceHotspot==null)
				return;

			// A hotspot connected to itself is ignored.
			if (InputItem==SourceItem && InputHotspot==SourceHotspot)
				return;

			// If the drag went from an output-only hotspot to an input, every pair of values is
			// swapped, so InputItem and InputHotspot always name the receiving side.
			if (InputHotspot.Input==false && InputHotspot.Output==true && SourceHotspot.Input==true) {
				GraphicItem i=InputItem;
				InputItem=SourceItem;
				cInputHotspot=SourceHotspot.Name;
				SourceItem=i;
				cSourceHotspot=InputHotspot.Name;
				Hotspot h=SourceHotspot;
				SourceHotspot=InputHotspot;
				InputHotspot=h;
			}

			// input must be a input, source must be a output
			if (InputHotspot.Input==false || SourceHotspot.Output==false)
				return;
			
			// source and destination cannot be type instance
			if (InputHotspot.Instance==true && SourceHotspot.Instance==true)
				return;
				
			// When either side has an I/O data type, both sides must have exactly the same type;
			// other data types connect without this check.
			if (Utils.IsHotspotInputOutputType(SourceHotspot.DataType) || Utils.IsHotspotInputOutputType(InputHotspot.DataType))
				if (SourceHotspot.DataType!=InputHotspot.DataType)
					return;
			
			// Analog Input Check
			if (SourceHotspot.DataType=="AI_TYPE") {
				string hspName=string.Empty;
				string aiType=string.Empty;
				string aiBoard=string.Empty;
				GraphicItem aiItem=new GraphicItem();
				// The hotspot named BOARD marks the element side, and the other hotspot is the
				// board pin, whose name holds the channel number. In both branches the type comes
				// from the element hotspot's parent name and the board from the pin's parent name.
				// The item on the element side receives the description.
				if (SourceHotspot.Name=="BOARD") {
					hspName=InputHotspot.Name.Trim();
					aiType=SourceHotspot.Parent.Name;
					aiBoard=InputHotspot.Parent.Name;
					aiItem=SourceItem;
				} else {
					hspName=SourceHotspot.Name.Trim();
					aiType=InputHotspot.Parent.Name;
					aiBoard=SourceHotspot.Parent.Name;
					aiItem=InputItem;
				}
				
				// The channel number is the text after the first three characters, e.g. "AI_12"
				// gives 12. A shorter name or a non-numeric tail throws.
				int aiNumber=Convert.ToInt32(hspName.Substring(3));
				
				// Check Compatible Hotspot
				if (!IsBoardAnalogInputCompatible(aiBoard.Replace("_EXC",string.Empty), aiNumber, aiType))
					return;
				
				// SET EXC DESCRIPTION
				aiItem.Description="AI "+ aiNumber.ToString();
				if (Utils.IsMcxExpansionElement(aiBoard))
					aiItem.Description+=" EXC";
			}
			
			// Analog Output Check
			if (SourceHotspot.DataType=="AO_TYPE") {
				string hspName=string.Empty;
				string aoType=string.Empty;
				string aoBoard=string.Empty;
				GraphicItem aoItem=new GraphicItem();
				if (SourceHotspot.Name=="BOARD") {
					hspName=InputHotspot.Name.Trim();
					aoType=SourceHotspot.Parent.Name;
					aoBoard=InputHotspot.Parent.Name;
					aoItem=SourceItem;
				} else {
					hspName=SourceHotspot.Name.Trim();
					aoType=InputHotspot.Parent.Name;
					aoBoard=SourceHotspot.Parent.Name;
					aoItem=InputItem;
				}
				
				int aoNumber=Convert.ToInt32(hspName.Substring(3));
				
				// Check Compatible Hotspot
				if (!IsBoardAnalogOutputCompatible(aoBoard.Replace("_EXC",string.Empty), aoNumber, aoType))
					return;
				
				// SET EXC DESCRIPTION
				aoItem.Description="AO "+ aoNumber.ToString();
				if (Utils.IsMcxExpansionElement(aoBoard))
					aoItem.Description+=" EXC";
			}
			
			// Digital Input
			if (SourceHotspot.DataType=="DI_TYPE") {
				string hspName=string.Empty;
				string diBoard=string.Empty;
				GraphicItem diItem=new GraphicItem();
				if (SourceHotspot.Name=="BOARD") {
					hspName=InputHotspot.Name.Trim();
					diBoard=InputHotspot.Parent.Name;
					diItem=SourceItem;
				} else {
					hspName=SourceHotspot.Name.Trim();
					diBoard=SourceHotspot.Parent.Name;
					diItem=InputItem;
				}
				
				int diNumber=Convert.ToInt32(hspName.Substring(3));
				
				// SET EXC DESCRIPTION
				diItem.Description="DI "+ diNumber.ToString();
				if (Utils.IsMcxExpansionElement(diBoard))
					diItem.Description+=" EXC";
			}
			
			// Digital Output
			if (SourceHotspot.DataType=="DO_TYPE") {
				string hspName=string.Empty;
				string doBoard=string.Empty;
				GraphicItem doItem=new GraphicItem();
				if (SourceHotspot.Name=="BOARD") {
					hspName=InputHotspot.Name.Trim();
					doBoard=InputHotspot.Parent.Name;
					doItem=SourceItem;
				} else {
					hspName=SourceHotspot.Name.Trim();
					doBoard=SourceHotspot.Parent.Name;
					doItem=InputItem;
				}
				
				int doNumber=Convert.ToInt32(hspName.Substring(3));
				
				// SET EXC DESCRIPTION
				doItem.Description="DO "+ doNumber.ToString();
				if (Utils.IsMcxExpansionElement(doBoard))
					doItem.Description+=" EXC";
			}
						
			// The link exists only as this property value on the input item; RemoveConnection
			// clears it by setting null.
			InputItem.SetPropertyValue(InputHotspot.Name, SourceItem.Name+"."+SourceHotspot.Name);
		}
		
		public void RemoveConnection(GraphicItem Item, string cHotspotName) {
			Item.SetPropertyValue(cHotspotName, null);
		}

		/// <summary>
		/// Linear search that returns null when the item has no instance list or no match.
		/// </summary>
		public HotspotInstance FindHotspotInstanceByName(GraphicItem item, string cName) {
			if (item.HotspotsInstance==null)
				return null;
			foreach(HotspotInstance h in item.HotspotsInstance)
				if (h.Name==cName)
					return h;
			return null;
		}
		
		/// <summary>
		/// Link runs once after all the removals rather than once per item.
		/// </summary>
		public void RemoveItems(List<GraphicItem> lst) {
			foreach(GraphicItem grp in lst) {
				RemoveItem(grp);
			}
			Link();
		}

		public void RemoveItem(GraphicItem grp) {
			if (grp==null)
				return;
			// Drops each hotspot instance in the view whose SourceComponent equals the removed
			// item's name, so no remaining input points at it. The i-- makes up for the shift
			// caused by RemoveAt. Matching is by name, so the links of other items with the same
			// name are dropped too.
			foreach(GraphicItem Item in this.ProjectView.SubGraphic) {
				if (Item.HotspotsInstance!=null) {
					for (int i=0; i<Item.HotspotsInstance.Count; i++) {
						if (Item.HotspotsInstance[i].SourceComponent==grp.Name) {
							Item.HotspotsInstance.RemoveAt(i); i--;
						}
					}
				}
			}
			
			this.ProjectView.RemoveItem(grp);

			// Removing a library node triggers a rebuild of the library views.
			if (grp is GraphicItem_Library) {
				RelinkLibraries();
			}
		}

		/// <summary>
		/// Looks up the type definition by name and builds a new item from it that keeps
		/// LinkedComponent pointing at the definition. A type that is not found returns null,
		/// except "Library", which falls back to the default library template.
		/// </summary>
		public GraphicItem CreateItem(string cType) {
			GraphicItem g;
			string cValue=string.Empty;
			
			g=FindTypeDefByName(cType);
			if (g==null) {				// not found?
				if (cType=="Library")	// if library, create new one
					g=CreateDefaultLibrary();
			}
			if (g!=null) {
				GraphicItem item;
				// Component definitions become component instances only for the type names
				// Component, Brick, Box and Screen. Any other type name gets a plain GraphicItem,
				// and any other definition gets an instance of its own runtime type.
				if (g is GraphicItem_Component == true && cType!="Component" && cType!="Brick" && cType!="Box" && cType!="Screen")
					item=new GraphicItem();
				else
					item=(GraphicItem)(System.Activator.CreateInstance(g.GetType()));
				// CopyProperties also sets Name, ItemType and LinkedComponent, which are
				// overwritten just below.
				CopyProperties(item, g);
				if (item is GraphicItem_Component) {
					GraphicItem_Component item_cmp=(GraphicItem_Component)item;
					GraphicItem_Component g_Cmp=(GraphicItem_Component)g;
					// CopyProperties does not touch InnerLogic, so its size is copied here.
					item_cmp.InnerLogic.width=g_Cmp.InnerLogic.width;	// fix width of the Logic
					item_cmp.InnerLogic.height=g_Cmp.InnerLogic.height;
				}
				item.Name="";							// component name
				item.ItemType=cType;					// component reference
				item.LinkedComponent=g;					// component reference
				
				// Analog input elements get default instance values: DECIMALS is 1, MINIMUM and
				// MAXIMUM depend on the input type, OVERRANGE is 0, and active inputs also get
				// PERCENT.
				if (Utils.IsAnalogInputElement(cType)) {
					HotspotInstance hsp=null;

					if (item.HotspotsInstance==null)
						item.HotspotsInstance=new List<HotspotInstance>();
					// Decimal Instance
					hsp=new HotspotInstance();
					hsp.Name="DECIMALS";
					hsp.SourceComponent="";
					hsp.SourceHotspot="";
					hsp.Value="1";
					item.HotspotsInstance.Add(hsp);
					// MIn Instance
					hsp=new HotspotInstance();
					hsp.Name="MINIMUM";
					hsp.SourceComponent="";
					hsp.SourceHotspot="";
					// Minimum and maximum pairs are 0/30 for active inputs, 0/1 for AI_ONOFF,
					// -30/170 for AI_PT1000 and AI_NI1000TK5, and -50/110 for any other analog
					// type. Each value passes through FormatRealValue with the argument 1.
					if (Utils.IsActiveAnalogInputElement(cType)) {
						cValue="0";
					} else if (cType=="AI_ONOFF") {
						cValue="0";
					} else if (cType=="AI_PT1000" || cType=="AI_NI1000TK5") {
						cValue="-30";
					} else {
						cValue="-50";
					}
					cValue=Utils.FormatRealValue(cValue, 1);
					hsp.Value=cValue;
					item.HotspotsInstance.Add(hsp);
					// Max Instance
					hsp=new HotspotInstance();
					hsp.Name="MAXIMUM";
					hsp.SourceComponent="";
					hsp.SourceHotspot="";
					if (Utils.IsActiveAnalogInputElement(cType)) {
						cValue="30";
					} else if (cType=="AI_ONOFF") {
						cValue="1";
					} else if (cType=="AI_PT1000" || cType=="AI_NI1000TK5") {
						cValue="170";
					} else {
						cValue="110";
					}
					cValue=Utils.FormatRealValue(cValue, 1);
					hsp.Value=cValue;
					item.HotspotsInstance.Add(hsp);
					// OverRange Instance
					hsp=new HotspotInstance();
					hsp.Name="OVERRANGE";
					hsp.SourceComponent="";
					hsp.SourceHotspot="";
					hsp.Value="0";
					item.HotspotsInstance.Add(hsp);
					// Active %
					if (Utils.IsActiveAnalogInputElement(cType)) {
						hsp=new HotspotInstance();
						hsp.Name="PERCENT";
						hsp.SourceComponent="";
						hsp.SourceHotspot="";
						// PERCENT defaults to 10 only for AI_0-5V and to 0 for other active
						// inputs.
						if (cType=="AI_0-5V") {
							hsp.Value="10";
						} else {
							hsp.Value="0";
						}
						item.HotspotsInstance.Add(hsp);
					}
				}
				
				item.Link(this);
				return item;
			}
			return null;
		}

		/// <summary>
		/// Shallow copy of identity and appearance. Position, sub-items and hotspot instances are
		/// not copied, and object references such as LinkedComponent are shared, not cloned.
		/// </summary>
		public static void CopyProperties(GraphicItem dst, GraphicItem src)
		{
			dst.Name=src.Name;
			dst.ItemType=src.ItemType;
			dst.LinkedComponent=src.LinkedComponent;

			dst.width=src.width;
			dst.height=src.height;
			dst.ResizeMode=src.ResizeMode;
			dst.LineThickness=src.LineThickness;
			dst.fill_color=src.fill_color;
			dst.border_color=src.border_color;
			dst.Description=src.Description;

			dst.TextAlignment=src.TextAlignment;
			dst.Text=src.Text;

			dst.BackgroundImage=src.BackgroundImage;
			dst.FontName=src.FontName;
			dst.FontSize=src.FontSize;
			dst.FontBold=src.FontBold;
		}

		public void AddItem(GraphicItem grp) {
			ProjectView.AddItem(grp);

			// A library node that has a file triggers a full library rescan before the item is
			// linked.
			if (grp is GraphicItem_Library && ((GraphicItem_Library)grp).LibraryFile !=null) {
				RelinkLibraries();		// update libs count only when a new library is added
			}
			grp.Link(this);
		}

		/// <summary>
		/// The group box is the members' bounding box grown by 1 on each side. E.g. members
		/// spanning (10,0)-(45,30) give a group at (9,-1) sized 37x32. Member coordinates become
		/// relative to the group. The members leave the view, and RemoveItems drops links from
		/// items still in the view that name a member as source, before the group is added.
		/// </summary>
		public GraphicItem GroupItems(List<GraphicItem> lst) {	// you must send only the elements of the project, no sub-elements, no subgroup
			GraphicItem grp=new GraphicItem();
			grp.SubGraphic=lst;
			grp.LinkedComponent=grp;
			
			GetItemsArea(grp.SubGraphic, out grp.x, out grp.y, out grp.width, out grp.height);
			int Extend=1;
			grp.x-=Extend;
			grp.y-=Extend;
			grp.width+=Extend*2;
			grp.height+=Extend*2;
			
			foreach(GraphicItem itGrp in grp.SubGraphic) {
				itGrp.x-=grp.x;
				itGrp.y-=grp.y;

				ProjectView.SubGraphic.Remove(itGrp);
			}
			
			RemoveItems(grp.SubGraphic);
			
			AddItem(grp);
			return grp;
		}

		/// <summary>
		/// Moves the members back to absolute coordinates and adds them to the view; for a
		/// component, its inner logic items are released instead of SubGraphic. The group is
		/// removed afterwards, so links that name the group as their source are deleted from the
		/// re-added members as well.
		/// </summary>
		public List<GraphicItem> UngroupItems(GraphicItem grp) {
			List<GraphicItem> lst = grp.SubGraphic;
			
			if (grp is GraphicItem_Component)
				lst=((GraphicItem_Component)grp).InnerLogic.SubGraphic;
				
			foreach(GraphicItem itGrp in lst) {
				itGrp.x+=grp.x;
				itGrp.y+=grp.y;
				AddItem(itGrp);
			}
			
			RemoveItem(grp);
			ProjectView.RemoveItem(grp);
			
			return lst;
		}

		public void SetZOrder(GraphicItem item, int iPos) {
			// A negative position, or one at or past the count, moves the item to the last index.
			// Because the item is removed before it is inserted, iPos indexes the list without the
			// item: with 5 items, a request for 9 becomes 4, the end.
			if (iPos<0 || iPos>=ProjectView.SubGraphic.Count) {
				iPos=ProjectView.SubGraphic.Count-1;
			}

			ProjectView.SubGraphic.Remove(item);
			ProjectView.SubGraphic.Insert(iPos, item);
		}


		// set links of components/text/canvas (groups) to project/library
		public void Link() {
			// Each view i is linked while Library is set to Libraries.Views[i], so it resolves
			// types from the matching library view. The previous Library is restored afterwards.
			// Libraries needs at least as many views as the project, or the indexing fails.
			GraphicItem genlink=this.Library;
			for (int i=0; i<this.Project.Views.Count; i++) {
				this.Library=Libraries.Views[i];
				Project.Views[i].Link(this);
			}
			this.Library=genlink;
		}

		/// <summary>
		/// Rebuilds all library state from disk. Files come from the application Libs folder, the
		/// project folder and a Libs folder found from the project path. They are sorted by full
		/// path, so the load order, and so which of two same-named items is kept, stays stable.
		/// </summary>
		public void RelinkLibraries() {
			this.Libraries.Views.Clear();							// libraries
			this.LibrariesList.Clear();
			this.Library=new GraphicItem();	// general library
			
			string[] Files=new string[0];
			Files=Utils.ArrayMerge<string>(Files, Utils.GetFilesInDir(Program.AppBinPath+"Libs\\", "*"+LibraryFileExt, true));	// system path
			Files=Utils.ArrayMerge<string>(Files, Utils.GetFilesInDir(ProjectBasePath, "*"+LibraryFileExt));						// current path
			// For a first view named TMyApp, the Libs folder under the project is scanned. For
			// other names, the path is cut at the first "Libs", so "a\\Libs\\x\\" scans
			// "a\\Libs\\"; with no "Libs" in the path, the project's own Libs folder is scanned. A
			// null name adds nothing.
			switch (Project.Views[0].Name) {
				case null:
					break;
				case "TMyApp":
					Files=Utils.ArrayMerge<string>(Files, Utils.GetFilesInDir(ProjectBasePath+"Libs\\", "*"+LibraryFileExt, true));	// current path
					break;
				default:
					string pName=ProjectBasePath;
					int x=pName.IndexOf("Libs");
					if (x>=0)
						pName=pName.Substring(0, x);
					Files=Utils.ArrayMerge<string>(Files, Utils.GetFilesInDir(pName+"Libs\\", "*"+LibraryFileExt, true));	// another path
					break;
			}
			Array.Sort(Files);
			
			for (int i=0; i<Files.Length; i++)						// open all the file
				AddLibrary(Files[i]);
				
			// Ensures index 0 exists for the default case below.
			if (Libraries.Views.Count<1)							// if no library, a general one is created
				Libraries.Views.Add(new GraphicItem());
				
			// The comparison ignores case. UI uses library view 3 and WIRE uses view 2, which only
			// works if the loaded libraries supplied that many views. Every other view name uses
			// view 0.
			switch ((ProjectView.Name ?? "").ToUpper()) {			// select library placement for current view
				case "UI":
					this.Library=this.Libraries.Views[3];			// ui view
					break;
					
				case "WIRE":
					this.Library=this.Libraries.Views[2];			// wiring view
					break;
					
				default:
					this.Library=this.Libraries.Views[0];			// logic view
					break;
					
			}
		}
		
		public void AddLibrary(string cLibraryFile) {
			bool OnlyComponents=true;
			MCXBlocksProject LibraryProject;
			LibraryProject=MCXBlocksProject.CreateFromFile(cLibraryFile);

			// Files that fail to load or have no views are skipped.
			if (LibraryProject==null || LibraryProject.Views.Count<1) {
				return;
			}

			TUpdateProject.UpdateProject(LibraryProject);
			// A library inside the application folder contributes all of its items; any other
			// library contributes only components.
			if ((Path.GetDirectoryName(cLibraryFile)+"\\").StartsWith(Program.AppBinPath)) {
				OnlyComponents=false;	// if path of project is in the exe path, it is a default, I must take all the stuffs
			}
			AddLibrary(cLibraryFile, LibraryProject, OnlyComponents);
		}

		/// <summary>
		/// Registers the file once, by name, in LibrariesList. Then each view of the library is
		/// merged into the same index of Libraries, which grows as needed. An item whose name is
		/// already present in that view is skipped, so earlier files win.
		/// </summary>
		public void AddLibrary(string cLibraryFile, MCXBlocksProject prj, bool OnlyComponents) {
			string LibName;
			LibName=Path.GetFileNameWithoutExtension(cLibraryFile);
			
			// The application folder is removed from the path, the project folder is replaced by
			// "../", and separators become '/'. E.g. with AppBinPath "app\\", the file
			// "app\\Libs\\Std.mcxlib" gives "Libs/Std".
			string RelLibPath=Path.GetDirectoryName(cLibraryFile)+Path.DirectorySeparatorChar+Path.GetFileNameWithoutExtension(cLibraryFile);
			RelLibPath=RelLibPath.Replace(Program.AppBinPath,string.Empty);
			RelLibPath=RelLibPath.Replace(ProjectBasePath.Replace('\\', Path.DirectorySeparatorChar), "../");
			RelLibPath=RelLibPath.Replace("\\", "/");
			
			if (LibrariesList.FindIndex(item=>item.Name==LibName)<0) {
				GraphicItem_Library libs=new GraphicItem_Library();
				libs.Name=LibName;
				libs.LibraryFile=RelLibPath;
				libs.LibraryVersion=prj.BuildVer;
				libs.UsedByUI=false;
				// UsedByUI is set when the library's view at index 3, which RelinkLibraries uses
				// for the UI, has items.
				if (prj.Views.Count>3 && prj.Views[3].SubGraphic!=null && prj.Views[3].SubGraphic.Count>0)
					libs.UsedByUI=true;
				LibrariesList.Add(libs);
			}
			
			for (int ix=0; ix<prj.Views.Count; ix++) {
				while (this.Libraries.Views.Count<=ix)
					this.Libraries.Views.Add(new GraphicItem());
				foreach (GraphicItem grp in prj.Views[ix].SubGraphic) {
					// With OnlyComponents set, non-component items are skipped; library nodes are
					// never merged.
					if (grp is GraphicItem_Component || !OnlyComponents) {	// if is a library name: ignore
						if (!(grp is GraphicItem_Library) && Libraries.Views[ix].FindItemByName(grp.Name)==null) {	// do not insert duplicated values
							LoadImages(grp, System.IO.Path.GetDirectoryName(cLibraryFile)+"\\");
							
							// search and load component image
							string ImgPath=System.IO.Path.GetDirectoryName(cLibraryFile)+"\\"+grp.Name+".png";
							if (!File.Exists(ImgPath))
								ImgPath=System.IO.Path.GetDirectoryName(cLibraryFile)+"\\Images\\"+grp.Name+".png";
							if (!File.Exists(ImgPath))
								ImgPath=Program.AppBinPath+"Images\\DefaultComponent.png";
							if (File.Exists(ImgPath))
								grp.ComponentImage=Image.FromFile(ImgPath.Replace('\\', Path.DirectorySeparatorChar));
							
							// Items with no group are grouped under the library file name.
							if (grp.Group==null)
								grp.Group=LibName;
							Libraries.Views[ix].SubGraphic.Add(grp);
						}
					}
				}
			}
		}
		
		#region LibraryIcon Functions
		/// <summary>
		/// Loads BackgroundImage for the item and then for all its sub-items, recursively.
		/// "$(SysPath)" is expanded to the application folder; if that path does not exist, the raw
		/// value is tried relative to cImagePath. A found image also resizes the item to the
		/// image's size. A missing image gets a 64x64 light-gray placeholder that shows the file
		/// name.
		/// </summary>
		private void LoadImages(GraphicItem g, string cImagePath) {
			if (g.BackgroundImage!=null && g.BackgroundImage!="") {
				string ImgPath=g.BackgroundImage;
				if (g.BackgroundImage.StartsWith("$(SysPath)")) {
					ImgPath=g.BackgroundImage.Replace("$(SysPath)", Program.AppBinPath);
				}
				if (!File.Exists(ImgPath))
					ImgPath=cImagePath+g.BackgroundImage;

				if (File.Exists(ImgPath)) {
					Image img=Image.FromFile(ImgPath.Replace('\\', Path.DirectorySeparatorChar));
					g.width=img.Width;
					g.height=img.Height;
					g.CurrentImage=img;
				} else {
					g.CurrentImage=new Bitmap(64, 64);
					Graphics p=Graphics.FromImage(g.CurrentImage);
					p.Clear(Color.LightGray);
					p.DrawString(g.BackgroundImage, SystemFonts.DefaultFont, new System.Drawing.SolidBrush(System.Drawing.Color.Black), new System.Drawing.Rectangle(0, 0, g.width, g.height));
					p.Dispose();
				}
			}
			for (int i=0; i<g.SubGraphic.Count; i++)
				LoadImages(g.SubGraphic[i], cImagePath);
		}
		#endregion
	}
	
}
