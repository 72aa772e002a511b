/*
 * Looks up descriptions and user-function status for names in an MCX project, and rebuilds the
 * electric-wiring view from the I/O configuration in MCXShapePrj. GetMCXSDescr searches one of the
 * parameter, alarm, string or virtual I/O lists, chosen by the design type. ImportElectricWiring
 * makes one pass per channel kind in the order AI, AO, DI, DO; each active channel gets a
 * variable-reference item and a pin item. It then adds a board item and, optionally, an expansion
 * item, whose hotspot values name those pin items. The row counter cnt is shared by all four
 * passes, so their order fixes the vertical layout.
 */
namespace MCXDesign {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using MCXShape;

	public partial class frmEditor : Form {

		#region Private methods

		/// <summary>
		/// Propone un commento per la relativa MCXParameter, MCXAlarm, MCXString
		/// </summary>
		/// <param name="cName">MCXS definition</param>
		/// <param name="sType">Design Type</param>
		/// <returns>Descr</returns>
		private string GetMCXSDescr(MCXShapeData mcxData, string cName, string sType) {

			// Names are compared with ordinal string equality and the first matching entry wins.
			// An sType not listed here, or a name found in no list, falls through to the null at
			// the end, so callers must handle null.
			switch (sType) {
				case "MCXParameter":
				// A parameter returns its label and description joined by a dash: label L and
				// description D give "L - D". Status variables are searched only when no parameter
				// matches, and they return the description alone.
				for (int i = 0; i < mcxData.ParamList.Count; i++) {
					if (mcxData.ParamList[i].VariableName == cName) {
						return mcxData.ParamList[i].Label + " - " + mcxData.ParamList[i].Description;
					}
				}

				if (mcxData.StatusVarList.Count > 0) {
					for (int i = 0; i < mcxData.StatusVarList.Count; i++) {
						if (mcxData.StatusVarList[i].VariableName == cName) {
							return mcxData.StatusVarList[i].Description;
						}
					}
				}
				break;

				case "MCXAlarm":
				for (int i = 0; i < mcxData.AlarmList.Count; i++) {
					if (mcxData.AlarmList[i].VariableName == cName) {
						return mcxData.AlarmList[i].Label + " - " + mcxData.AlarmList[i].Description;
					}
				}
				break;

				case "MCXString":
				// App strings are matched by VariableName, but the text returned is the entry's
				// Name field. FindIndex gives -1 when nothing matches, and the j >= 0 test turns
				// that into the null fallthrough.
				int j = mcxData.GeneralStringsInstance.AppStringList.FindIndex(delegate(DescriptionStructure item) { return item.VariableName == cName; } );
				if (j >= 0) {
					return mcxData.GeneralStringsInstance.AppStringList[j].Name;
				}
				break;

				case "MCXVirtualAI":
				// The virtual I/O searches start at index 1, so the entry at index 0 is never
				// returned even when its FunctionDefine equals cName. ImportElectricWiring treats
				// index 0 the same way through its funcIndex > 0 tests.
				for (int i = 1; i < mcxData.AnalogInputInstance.AIFunctionList.Count; i++) {
					if (mcxData.AnalogInputInstance.AIFunctionList[i].FunctionDefine == cName) {
						return mcxData.AnalogInputInstance.AIFunctionList[i].FunctionDescription;
					}
				}
				break;

				case "MCXVirtualDI":
				for (int i = 1; i < mcxData.DigitalInputInstance.DIFunctionList.Count; i++) {
					if (mcxData.DigitalInputInstance.DIFunctionList[i].FunctionDefine == cName) {
						return mcxData.DigitalInputInstance.DIFunctionList[i].FunctionDescription;
					}
				}
				break;

				// The _APP variant shares the plain analog-output list, as DO and DO_APP do below.
				// ImportElectricWiring creates its output reference items with the _APP types.
				case "MCXVirtualAO":
				case "MCXVirtualAO_APP":
				for (int i = 1; i < mcxData.AnalogOutputInstance.AOFunctionList.Count; i++) {
					if (mcxData.AnalogOutputInstance.AOFunctionList[i].FunctionDefine == cName) {
						return mcxData.AnalogOutputInstance.AOFunctionList[i].FunctionDescription;
					}
				}
				break;

				case "MCXVirtualDO":
				case "MCXVirtualDO_APP":
				for (int i = 1; i < mcxData.DigitalOutputInstance.DOFunctionList.Count; i++) {
					if (mcxData.DigitalOutputInstance.DOFunctionList[i].FunctionDefine == cName) {
						return mcxData.DigitalOutputInstance.DOFunctionList[i].FunctionDescription;
					}
				}
				break;
			}

			return null;
		}


		/// <summary>
		/// Verifica se il funzionale è fra quelli utente.
		/// </summary>
		/// <param name="cName">MCXS definition</param>
		/// <returns>Esito</returns>
		private bool IsUserVirtualFunction(string cName) {

			// With application override off, every name counts as user-defined, so the checks
			// below apply only while the override is on.
			if (!ViewEditor.Project.Project.EnableApplicationOverride) {
				return true;
			}

			// Le Output exceptional hanno sempre la funzione definitiva nel nome
			if (cName.StartsWith("DO_USR_") || cName.StartsWith("AO_USR_")) {
				return true;
			}

			// Le funzioni utente passate da GUIEditor
			if (ViewEditor.Project.Project.UserVirtualFunction.IndexOf(";" + cName + ";") >= 0) {
				// The list is searched for the name wrapped in semicolons, so it needs a semicolon
				// before its first entry and after its last. In ";FAN;PUMP;" both FAN and PUMP
				// match, in "FAN;PUMP" neither does, and a partial name such as FA never matches.
				return true;
			}

			return false;
		}


		#region Menu methods


		/// <summary>
		/// Opens help for the component picked in lvComponents. With exactly one selection, its Tag
		/// is read as a type-definition name and resolved through FindTypeDefByName. With no
		/// selection or several, OpenHelp gets null.
		/// </summary>
		private void toolStripMenuComponentHelp_Click(object sender, EventArgs e) {

			if (lvComponents.SelectedItems.Count == 1) {
				GraphicItem item = ViewEditor.Project.FindTypeDefByName((string)lvComponents.SelectedItems[0].Tag);
				OpenHelp(item);
			} else {
				OpenHelp(null);
			}
		}

		#endregion Menu methods

		#endregion Private methods


		/// <summary>
		/// Rebuilds the electric-wiring view only for ApplicationManager projects, and only while
		/// IsPresentMcxBoardOnElectricWiring returns false, so a view that already holds a board is
		/// left alone. Each config list must hold at least as many entries as its
		/// Available...Number, because both the channel passes and the board passes index up to
		/// that count.
		/// </summary>
		private void ImportElectricWiring() {
			if (Program.GlobalConfig.ProjectType == ProjectType.ApplicationManager && !IsPresentMcxBoardOnElectricWiring()) {

				// Clearing first means the view afterwards holds only the items added below.
				ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].SubGraphic.Clear();

				GraphicItem item = null;
				GraphicItem_VarRef itemVarRef = null;
				HotspotInstance hotspot = null;
				// cnt is the layout row shared by all four channel passes. Each active channel
				// takes the next row at y = 16 + 40*(cnt-1), and the extra cnt++ between passes
				// leaves one empty row between groups.
				int cnt = 0;
				int pinNumber = 0;
				int funcIndex;

				// An analog input is active when its TypeCode is anything but NO, in any letter
				// case. An active channel named AI_Not_Used still gets a pin item, but no
				// reference item and no FUNCTION hotspot.
				for (int i = 0; i < MCXShapePrj.AnalogInputInstance.AvailableAnalogInputNumber; i++) {
					if (MCXShapePrj.AnalogInputInstance.AIConfigList[i].TypeCode.ToUpper() != "NO") {
						// pinNumber is the 1-based channel index, not a count of active channels,
						// so unused channels leave gaps in the item names: if only indices 0 and 2
						// are active, the items are AI_1 and AI_3.
						pinNumber = i + 1;
						cnt++;

						// VarRef
						if (MCXShapePrj.AnalogInputInstance.AIConfigList[i].VariableName != "AI_Not_Used") {
							itemVarRef = new GraphicItem_VarRef();
							itemVarRef.Name = MCXShapePrj.AnalogInputInstance.AIConfigList[i].VariableName;
							// The anonymous delegate reads i, which is sound because FindIndex
							// runs it in full before the loop advances.
							funcIndex = MCXShapePrj.AnalogInputInstance.AIFunctionList.FindIndex(delegate(IOFunction function) { return function.FunctionDefine == MCXShapePrj.AnalogInputInstance.AIConfigList[i].VariableName; } );
							// FindIndex gives -1 when no function matches, and index 0 is treated
							// as no match as well, so both cases get the NoName description.
							if (funcIndex > 0) {
								itemVarRef.Description = MCXShapePrj.AnalogInputInstance.AIFunctionList[funcIndex].FunctionDescription;
							} else {
								itemVarRef.Description = "NoName";
							}
							itemVarRef.ItemType = "MCXVirtualAI";
							itemVarRef.x = 16;
							// The reference item sits at x 16 and its pin item at x 272 on the
							// same row. For example, the third active input (cnt 3) puts both at y
							// 96.
							itemVarRef.y = 16 + (40 * (cnt - 1));
							ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(itemVarRef);
						}

						// Analog Input
						item = new GraphicItem();
						item.ItemType = Utils.GetAIDesignTypeFromMCXType(MCXShapePrj.AnalogInputInstance.AIConfigList[i].TypeCode);
						item.Name = "AI_" + pinNumber.ToString();
						// Pins beyond the board's own count are numbered relative to the expansion
						// and marked EXC. With 6 board inputs, pin 8 is described as "AI 2 EXC".
						if (pinNumber > Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AI")) {
							item.Description = "AI " + (pinNumber - Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AI")).ToString();
							item.Description += " EXC";
						} else {
							item.Description = "AI " + pinNumber.ToString();
						}
						item.x = 272;
						item.y = 16 + (40 * (cnt - 1));
						item.width = 221;
						item.height = 36;

						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						// Function
						if (MCXShapePrj.AnalogInputInstance.AIConfigList[i].VariableName != "AI_Not_Used") {
							hotspot = new HotspotInstance();
							hotspot.Name = "FUNCTION";
							hotspot.SourceComponent = MCXShapePrj.AnalogInputInstance.AIConfigList[i].VariableName;
							hotspot.SourceHotspot = "AI_Value";
							// The FUNCTION hotspot links the pin to the reference item added
							// above. SourceComponent is that item's Name, and Value joins it with
							// AI_Value, so variable X gives X.AI_Value.
							hotspot.Value = MCXShapePrj.AnalogInputInstance.AIConfigList[i].VariableName + ".AI_Value";
							item.HotspotsInstance.Add(hotspot);
						}

						// Decimal numbers
						hotspot = new HotspotInstance();
						hotspot.Name = "DECIMALS";
						hotspot.SourceComponent = "";
						hotspot.SourceHotspot = "";
						hotspot.Value = MCXShapePrj.AnalogInputInstance.AIConfigList[i].DecimalNumber.ToString();
						item.HotspotsInstance.Add(hotspot);

						// Input range Min
						hotspot = new HotspotInstance();
						hotspot.Name = "MINIMUM";
						hotspot.SourceComponent = "";
						hotspot.SourceHotspot = "";
						// Minimum and maximum are formatted with the same decimal count that the
						// DECIMALS hotspot stores.
						hotspot.Value = Utils.FormatRealValue(MCXShapePrj.AnalogInputInstance.AIConfigList[i].MinValue, (byte)MCXShapePrj.AnalogInputInstance.AIConfigList[i].DecimalNumber);
						item.HotspotsInstance.Add(hotspot);

						// Input range Max
						hotspot = new HotspotInstance();
						hotspot.Name = "MAXIMUM";
						hotspot.SourceComponent = "";
						hotspot.SourceHotspot = "";
						hotspot.Value = Utils.FormatRealValue(MCXShapePrj.AnalogInputInstance.AIConfigList[i].MaxValue, (byte)MCXShapePrj.AnalogInputInstance.AIConfigList[i].DecimalNumber);
						item.HotspotsInstance.Add(hotspot);

						// Overrange
						hotspot = new HotspotInstance();
						hotspot.Name = "OVERRANGE";
						hotspot.SourceComponent = "";
						hotspot.SourceHotspot = "";
						// The overrange flag is stored as the text 1 or 0.
						if (MCXShapePrj.AnalogInputInstance.AIConfigList[i].Overrange) {
							hotspot.Value = "1";
						} else {
							hotspot.Value = "0";
						}
						item.HotspotsInstance.Add(hotspot);

						// Percentage of range noise
						if (Utils.IsActiveAnalogInputElement(item.ItemType)) {
							hotspot = new HotspotInstance();
							hotspot.Name = "PERCENT";
							hotspot.SourceComponent = "";
							hotspot.SourceHotspot = "";
							hotspot.Value = MCXShapePrj.AnalogInputInstance.AIConfigList[i].RangeMinPerc.ToString();
							item.HotspotsInstance.Add(hotspot);
						}

						// Ok
						ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(item);
					}
				}


				// Skipping one row here separates the inputs from the outputs. After three active
				// inputs cnt is 4, so the first active output lands on row 5 at y 176.
				cnt++;
				pinNumber = 0;

				for (int i = 0; i < MCXShapePrj.AnalogOutputInstance.AvailableAnalogOutputNumber; i++) {
					// Analog outputs follow the input pattern, but their pin items carry only the
					// FUNCTION hotspot, with no decimal, range or overrange settings.
					if (MCXShapePrj.AnalogOutputInstance.AOConfigList[i].TypeCode.ToUpper() != "NO") {
						pinNumber = i + 1;
						cnt++;
						// VarRef
						if (MCXShapePrj.AnalogOutputInstance.AOConfigList[i].VariableName != "AO_Not_Used") {
							itemVarRef = new GraphicItem_VarRef();
							itemVarRef.Name = MCXShapePrj.AnalogOutputInstance.AOConfigList[i].VariableName;
							funcIndex = MCXShapePrj.AnalogOutputInstance.AOFunctionList.FindIndex(delegate(IOFunction function) { return function.FunctionDefine == MCXShapePrj.AnalogOutputInstance.AOConfigList[i].VariableName; } );
							if (funcIndex > 0) {
								itemVarRef.Description = MCXShapePrj.AnalogOutputInstance.AOFunctionList[funcIndex].FunctionDescription;
							} else {
								itemVarRef.Description = "NoName";
							}
							// Output references use the _APP type, which GetMCXSDescr maps to the
							// same analog-output function list as MCXVirtualAO.
							itemVarRef.ItemType = "MCXVirtualAO_APP";
							itemVarRef.x = 16;
							itemVarRef.y = 16 + (40 * (cnt - 1));
							ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(itemVarRef);
						}

						// Analog Output
						item = new GraphicItem();
						item.ItemType = Utils.GetAODesignTypeFromMCXType(MCXShapePrj.AnalogOutputInstance.AOConfigList[i].TypeCode);
						item.Name = "AO_" + pinNumber.ToString();
						if (pinNumber > Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AO")) {
							item.Description = "AO " + (pinNumber - Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AO")).ToString();
							item.Description += " EXC";
						} else {
							item.Description = "AO " + pinNumber.ToString();
						}
						item.x = 272;
						item.y = 16 + (40 * (cnt - 1));
						item.width = 221;
						item.height = 36;

						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						// Function
						if (MCXShapePrj.AnalogOutputInstance.AOConfigList[i].VariableName != "AO_Not_Used") {
							hotspot = new HotspotInstance();
							hotspot.Name = "FUNCTION";
							hotspot.SourceComponent = MCXShapePrj.AnalogOutputInstance.AOConfigList[i].VariableName;
							hotspot.SourceHotspot = "AO_Value";
							hotspot.Value = MCXShapePrj.AnalogOutputInstance.AOConfigList[i].VariableName + ".AO_Value";
							item.HotspotsInstance.Add(hotspot);
						}
	
						// Ok
						ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(item);
					}
				}


				cnt++;
				pinNumber = 0;

				// Digital channels are filtered by VariableName rather than TypeCode. Every
				// channel kept here therefore always gets both a reference item and a FUNCTION
				// hotspot.
				for (int i = 0; i < MCXShapePrj.DigitalInputInstance.AvailableDigitalInputNumber; i++) {
					if (MCXShapePrj.DigitalInputInstance.DIConfigList[i].VariableName != "DI_Not_Used") {
						pinNumber = i + 1;
						cnt++;
						// VarRef
						itemVarRef = new GraphicItem_VarRef();
						itemVarRef.Name = MCXShapePrj.DigitalInputInstance.DIConfigList[i].VariableName;
						funcIndex = MCXShapePrj.DigitalInputInstance.DIFunctionList.FindIndex(delegate(IOFunction function) { return function.FunctionDefine == MCXShapePrj.DigitalInputInstance.DIConfigList[i].VariableName; } );
						if (funcIndex > 0) {
							itemVarRef.Description = MCXShapePrj.DigitalInputInstance.DIFunctionList[funcIndex].FunctionDescription;
						} else {
							itemVarRef.Description = "NoName";
						}
						itemVarRef.ItemType = "MCXVirtualDI";
						itemVarRef.x = 16;
						itemVarRef.y = 16 + (40 * (cnt - 1));
						ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(itemVarRef);

						// Digital Input
						item = new GraphicItem();
						// The item type follows the channel polarity: NormallyClosed gives DI_NC,
						// and any other value gives DI_NO.
						if (MCXShapePrj.DigitalInputInstance.DIConfigList[i].Polarity == (int)DigitalPolarity.NormallyClosed) {
							item.ItemType = "DI_NC";
						} else {
							item.ItemType = "DI_NO";
						}
						item.Name = "DI_" + pinNumber.ToString();
						if (pinNumber > Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DI")) {
							item.Description = "DI " + (pinNumber - Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DI")).ToString();
							item.Description += " EXC";
						} else {
							item.Description = "DI " + pinNumber.ToString();
						}
						item.x = 272;
						item.y = 16 + (40 * (cnt - 1));
						item.width = 221;
						item.height = 36;

						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						// Function
						hotspot = new HotspotInstance();
						hotspot.Name = "FUNCTION";
						hotspot.SourceComponent = MCXShapePrj.DigitalInputInstance.DIConfigList[i].VariableName;
						hotspot.SourceHotspot = "DI_Value";
						hotspot.Value = MCXShapePrj.DigitalInputInstance.DIConfigList[i].VariableName + ".DI_Value";
						item.HotspotsInstance.Add(hotspot);
	
						// Ok
						ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(item);
					}
				}


				cnt++;
				pinNumber = 0;

				for (int i = 0; i < MCXShapePrj.DigitalOutputInstance.AvailableDigitalOutputNumber; i++) {
					if (MCXShapePrj.DigitalOutputInstance.DOConfigList[i].VariableName != "DO_Not_Used") {
						pinNumber = i + 1;
						cnt++;
						// VarRef
						itemVarRef = new GraphicItem_VarRef();
						itemVarRef.Name = MCXShapePrj.DigitalOutputInstance.DOConfigList[i].VariableName;
						funcIndex = MCXShapePrj.DigitalOutputInstance.DOFunctionList.FindIndex(delegate(IOFunction function) { return function.FunctionDefine == MCXShapePrj.DigitalOutputInstance.DOConfigList[i].VariableName; } );
						if (funcIndex > 0) {
							itemVarRef.Description = MCXShapePrj.DigitalOutputInstance.DOFunctionList[funcIndex].FunctionDescription;
						} else {
							itemVarRef.Description = "NoName";
						}
						itemVarRef.ItemType = "MCXVirtualDO_APP";
						itemVarRef.x = 16;
						itemVarRef.y = 16 + (40 * (cnt - 1));
						ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(itemVarRef);

						// Digital Output
						item = new GraphicItem();
						if (MCXShapePrj.DigitalOutputInstance.DOConfigList[i].Polarity == (int)DigitalPolarity.NormallyClosed) {
							item.ItemType = "DO_NO";
						} else {
							item.ItemType = "DO_NC";
						}
						item.Name = "DO_" + pinNumber.ToString();
						if (pinNumber > Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DO")) {
							item.Description = "DO " + (pinNumber - Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DO")).ToString();
							item.Description += " EXC";
						} else {
							item.Description = "DO " + pinNumber.ToString();
						}
						item.x = 272;
						item.y = 16 + (40 * (cnt - 1));
						item.width = 221;
						item.height = 36;

						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						// Function
						hotspot = new HotspotInstance();
						hotspot.Name = "FUNCTION";
						hotspot.SourceComponent = MCXShapePrj.DigitalOutputInstance.DOConfigList[i].VariableName;
						hotspot.SourceHotspot = "DO_Value";
						hotspot.Value = MCXShapePrj.DigitalOutputInstance.DOConfigList[i].VariableName + ".DO_Value";
						item.HotspotsInstance.Add(hotspot);

						// Ok
						ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(item);
					}
				}


				// MCX Board
				item = new GraphicItem();
				// The board's item type and name both come from the model in upper case with
				// surrounding spaces removed: model " ab1" gives type AB1 and name AB1_BOARD.
				item.Name = MCXShapePrj.MCXModel.ToUpper().Trim() + "_BOARD";
				item.Description = "Main Board";
				item.ItemType = MCXShapePrj.MCXModel.ToUpper().Trim();
				item.x = 688;
				item.y = 240;
				item.width = 517;
				item.height = 594;
				item.Rotation = 0;
				item.ResizeMode = (int)eResizeMode.Original;
				item.LineThickness = 1;
				item.fill_color = -1;
				item.border_color = -1;
				item.FontSize = 0f;
				item.FontBold = false;
				item.TextAlignment = 0;

				pinNumber = 0;

				// Board hotspots repeat the channel filters of the passes above but stop below the
				// board's own I/O count. Each Value, such as AI_3.BOARD, names a pin item already
				// added, and channels past that count go to the expansion instead.
				for (int i = 0; i < MCXShapePrj.AnalogInputInstance.AvailableAnalogInputNumber; i++) {
					if (
						i < Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AI") &&
						MCXShapePrj.AnalogInputInstance.AIConfigList[i].TypeCode.ToUpper() != "NO"
					) {
						pinNumber = i + 1;
						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						hotspot = new HotspotInstance();
						hotspot.Name = "AI_" + pinNumber.ToString();
						hotspot.SourceComponent = "AI_" + pinNumber.ToString();
						hotspot.SourceHotspot = "BOARD";
						hotspot.Value = "AI_" + pinNumber.ToString() + ".BOARD";
						item.HotspotsInstance.Add(hotspot);
					}
				}

				pinNumber = 0;

				for (int i = 0; i < MCXShapePrj.AnalogOutputInstance.AvailableAnalogOutputNumber; i++) {
					if (
						i < Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AO") &&
						MCXShapePrj.AnalogOutputInstance.AOConfigList[i].TypeCode.ToUpper() != "NO"
					) {
						pinNumber = i + 1;
						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						hotspot = new HotspotInstance();
						hotspot.Name = "AO_" + pinNumber.ToString();
						hotspot.SourceComponent = "AO_" + pinNumber.ToString();
						hotspot.SourceHotspot = "BOARD";
						hotspot.Value = "AO_" + pinNumber.ToString() + ".BOARD";
						item.HotspotsInstance.Add(hotspot);
					}
				}

				pinNumber = 0;

				for (int i = 0; i < MCXShapePrj.DigitalInputInstance.AvailableDigitalInputNumber; i++) {
					if (
						i < Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DI") &&
						MCXShapePrj.DigitalInputInstance.DIConfigList[i].VariableName != "DI_Not_Used"
					) {
						pinNumber = i + 1;
						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						hotspot = new HotspotInstance();
						hotspot.Name = "DI_" + pinNumber.ToString();
						hotspot.SourceComponent = "DI_" + pinNumber.ToString();
						hotspot.SourceHotspot = "BOARD";
						hotspot.Value = "DI_" + pinNumber.ToString() + ".BOARD";
						item.HotspotsInstance.Add(hotspot);
					}
				}

				pinNumber = 0;

				for (int i = 0; i < MCXShapePrj.DigitalOutputInstance.AvailableDigitalOutputNumber; i++) {
					if (
						i < Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DO") &&
						MCXShapePrj.DigitalOutputInstance.DOConfigList[i].VariableName != "DO_Not_Used"
					) {
						pinNumber = i + 1;
						// Instances
						if (item.HotspotsInstance == null) {
							item.HotspotsInstance = new List<HotspotInstance>();
						}

						hotspot = new HotspotInstance();
						hotspot.Name = "DO_" + pinNumber.ToString();
						hotspot.SourceComponent = "DO_" + pinNumber.ToString();
						hotspot.SourceHotspot = "BOARD";
						hotspot.Value = "DO_" + pinNumber.ToString() + ".BOARD";
						item.HotspotsInstance.Add(hotspot);
					}
				}

				ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(item);


				// MCX Expansion
				if (MCXShapePrj.MCXExpansion != "NO") {
					string md = MCXShapePrj.MCXExpansion;
					// Every expansion model except EXC06D gets an _EXC suffix before the lookup,
					// so X becomes X_EXC. If Utils.IsMcxExpansionElement rejects the result, no
					// expansion item is added.
					if (md != "EXC06D") {
						md += "_EXC";
					}

					if (Utils.IsMcxExpansionElement(md)) {
						item = new GraphicItem();
						item.Name = MCXShapePrj.MCXExpansion.ToUpper().Trim() + "_EXPANSION";
						item.Description = "Expansion";
						item.ItemType = md;
						item.x = 688;
						// The expansion uses the board's x and size and sits below it: the board
						// spans y 240 to 834, and the expansion starts at 1040.
						item.y = 1040;
						item.width = 517;
						item.height = 594;
						item.Rotation = 0;
						item.ResizeMode = (int)eResizeMode.Original;
						item.LineThickness = 1;
						item.fill_color = -1;
						item.border_color = -1;
						item.FontSize = 0f;
						item.FontBold = false;
						item.TextAlignment = 0;

						// baseIO is the board's own channel count for the current kind. Only
						// channels at or beyond it are attached here, which is exactly the set the
						// board passes skipped.
						int baseIO = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AI");
						pinNumber = 0;
						for (int i = 0; i < MCXShapePrj.AnalogInputInstance.AvailableAnalogInputNumber; i++) {
							if (
								i >= baseIO &&
								MCXShapePrj.AnalogInputInstance.AIConfigList[i].TypeCode.ToUpper() != "NO"
							) {
								pinNumber = i + 1;
								// Instances
								if (item.HotspotsInstance == null) {
									item.HotspotsInstance = new List<HotspotInstance>();
								}

								hotspot = new HotspotInstance();
								// Name and SourceComponent use the expansion-local number, while
								// Value keeps the absolute pin. With baseIO 6, index 7 gives pin
								// 8, Name and SourceComponent AI_2, and Value AI_8.BOARD.
								hotspot.Name = "AI_" + (pinNumber - baseIO).ToString();
								hotspot.SourceComponent = "AI_" + (pinNumber - baseIO).ToString();
								hotspot.SourceHotspot = "BOARD";
								hotspot.Value = "AI_" + pinNumber.ToString() + ".BOARD";
								item.HotspotsInstance.Add(hotspot);
							}
						}

						// baseIO is looked up again for each channel kind, since the board count
						// is read per kind.
						baseIO = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AO");
						pinNumber = 0;
						for (int i = 0; i < MCXShapePrj.AnalogOutputInstance.AvailableAnalogOutputNumber; i++) {
							if (
								i >= baseIO &&
								MCXShapePrj.AnalogOutputInstance.AOConfigList[i].TypeCode.ToUpper() != "NO"
							) {
								pinNumber = i + 1;
								// Instances
								if (item.HotspotsInstance == null) {
									item.HotspotsInstance = new List<HotspotInstance>();
								}

								hotspot = new HotspotInstance();
								hotspot.Name = "AO_" + (pinNumber - baseIO).ToString();
								hotspot.SourceComponent = "AO_" + (pinNumber - baseIO).ToString();
								hotspot.SourceHotspot = "BOARD";
								hotspot.Value = "AO_" + pinNumber.ToString() + ".BOARD";
								item.HotspotsInstance.Add(hotspot);
							}
						}

						baseIO = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DI");
						pinNumber = 0;
						for (int i = 0; i < MCXShapePrj.DigitalInputInstance.AvailableDigitalInputNumber; i++) {
							if (
								i >= baseIO &&
								MCXShapePrj.DigitalInputInstance.DIConfigList[i].VariableName != "DI_Not_Used"
							) {
								pinNumber = i + 1;
								// Instances
								if (item.HotspotsInstance == null) {
									item.HotspotsInstance = new List<HotspotInstance>();
								}

								hotspot = new HotspotInstance();
								hotspot.Name = "DI_" + (pinNumber - baseIO).ToString();
								hotspot.SourceComponent = "DI_" + (pinNumber - baseIO).ToString();
								hotspot.SourceHotspot = "BOARD";
								hotspot.Value = "DI_" + pinNumber.ToString() + ".BOARD";
								item.HotspotsInstance.Add(hotspot);
							}
						}

						baseIO = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DO");
						pinNumber = 0;
						for (int i = 0; i < MCXShapePrj.DigitalOutputInstance.AvailableDigitalOutputNumber; i++) {
							if (
								i >= baseIO &&
								MCXShapePrj.DigitalOutputInstance.DOConfigList[i].VariableName != "DO_Not_Used"
							) {
								pinNumber = i + 1;
								// Instances
								if (item.HotspotsInstance == null) {
									item.HotspotsInstance = new List<HotspotInstance>();
								}

								hotspot = new HotspotInstance();
								hotspot.Name = "DO_" + (pinNumber - baseIO).ToString();
								hotspot.SourceComponent = "DO_" + (pinNumber - baseIO).ToString();
								hotspot.SourceHotspot = "BOARD";
								hotspot.Value = "DO_" + pinNumber.ToString() + ".BOARD";
								item.HotspotsInstance.Add(hotspot);
							}
						}

						// The expansion item is added whenever its type is recognized, even if
						// none of its channels is active.
						ViewEditor.Project.Project.Views[(int)ViewType.ElectricWiring].AddItem(item);
					}
				}
			}
		}
	}
}
