/*
 * Builds the project's I/O channel tables from the electric wiring view and runs the design-time
 * debugger against the generated application. SaveInputOutputConfiguration finds the MCX board and
 * an optional expansion among the view's sub-items, resets each AI, DI, AO and DO list to default
 * "not used" entries, then fills the entries of wired components, main board first and expansion
 * channels numbered after the main board's. btnDebugger_Click reads marker rows from the generated
 * C files, starts designDebugger and enables a timer whose ticks copy live values into the grid.
 * Debugger_SelectedItemChanged uses those rows to aim the debugger at the selected item, and
 * StopDebuggerProcedure undoes the start.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using MCXShape;

namespace MCXDesign
{
	public partial class frmEditor : Form
	{
		/// <summary>
		/// Rebuilds the AI, DI, AO and DO configuration lists of the shared MCXShapePrj from the
		/// wiring view, and writes MCXModel and MCXExpansion on it as well. Nothing is returned;
		/// callers see the result only through MCXShapePrj.
		/// </summary>
		void SaveInputOutputConfiguration(GraphicItem electricWireView)
		{
			int iMainChannel;
			int iExpansionChannel;
			int i;
            // These caps set how many entries each list gets, and later channel numbers index into
            // those lists. Only the DI and DO totals are clamped to their caps below; the AI and
            // AO totals are stored unclamped.
            int maxAIConsider = 32; 
            int maxDIConsider = 32; 
            int maxAOConsider = 14; 
            int maxDOConsider = 32;            

			GraphicItem pMainBoardElement = null;
			GraphicItem pExpansionElement = null;

			int iAvailableMainAINumber, iAvailableMainAONumber, iAvailableMainDINumber, iAvailableMainDONumber;
			int iAvailableExpansionAINumber = 0, iAvailableExpansionAONumber = 0, iAvailableExpansionDINumber = 0, iAvailableExpansionDONumber = 0;
			int iAvailableAINumber, iAvailableAONumber, iAvailableDINumber, iAvailableDONumber;

            // Non-production projects leave the existing I/O configuration untouched.
            if (Program.GlobalConfig.ProjectType != ProjectType.PRODUCTION)
            {
                return;
            }

			//I/O number of the main board
			int iIndex = electricWireView.SubGraphic.FindIndex(item => Utils.IsMcxBoardElement(item.ItemType));
			// FindIndex takes the first board item in the view. When there is none, the method
			// returns before any list is cleared, so the previous configuration stays in place.
			if (iIndex < 0)
            {
				MessageBox.Show("No MCX Board is present on the Electric Wiring View!", "Attention please!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
			
            pMainBoardElement = electricWireView.SubGraphic[iIndex];
			// The board's item type becomes the project model name, which feeds the I/O count
			// lookups below and the LCX06C check at the end.
			MCXShapePrj.MCXModel = pMainBoardElement.ItemType;

            // search for the presence of an expansion
			int iIndexExpansion = electricWireView.SubGraphic.FindIndex(item => Utils.IsMcxExpansionElement(item.ItemType));
			if (iIndexExpansion >= 0)
            {
				pExpansionElement = electricWireView.SubGraphic[iIndexExpansion];
				// The expansion name is its item type with "_EXC" removed, so both forms of the
				// type resolve to the same expansion name.
				MCXShapePrj.MCXExpansion = pExpansionElement.ItemType.Replace("_EXC", String.Empty);
			}
            else
            {
                // "NO" marks "no expansion"; it is tested before the expansion counts are read and
                // again in the final LCX06C check.
                MCXShapePrj.MCXExpansion = "NO";
            }

			iAvailableMainAINumber = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AI");
			iAvailableMainAONumber = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "AO");
			iAvailableMainDINumber = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DI");
			iAvailableMainDONumber = Utils.GetMcxBoardIONumber(MCXShapePrj.MCXModel, "DO");
			// Without an expansion these counts stay at their initial zero, so each total below
			// equals the main board's count.
			if (MCXShapePrj.MCXExpansion != "NO")
			{
				iAvailableExpansionAINumber = Utils.GetMcxExpansionIONumber(MCXShapePrj.MCXExpansion, "AI");
				iAvailableExpansionAONumber = Utils.GetMcxExpansionIONumber(MCXShapePrj.MCXExpansion, "AO");
				iAvailableExpansionDINumber = Utils.GetMcxExpansionIONumber(MCXShapePrj.MCXExpansion, "DI");
				iAvailableExpansionDONumber = Utils.GetMcxExpansionIONumber(MCXShapePrj.MCXExpansion, "DO");
			}

			iAvailableAINumber = iAvailableMainAINumber + iAvailableExpansionAINumber;
			iAvailableAONumber = iAvailableMainAONumber + iAvailableExpansionAONumber;
			iAvailableDINumber = iAvailableMainDINumber + iAvailableExpansionDINumber;
			// Example: 20 main DI plus 16 expansion DI gives 36, which the check below clamps to
			// 32.
			iAvailableDONumber = iAvailableMainDONumber + iAvailableExpansionDONumber;
			//Preliminary check
			if (iAvailableDINumber > maxDIConsider)
            {
				iAvailableDINumber = maxDIConsider;
            }

			if (iAvailableDONumber > maxDOConsider)
            {
				iAvailableDONumber = maxDOConsider;
            }

			//AI configuration
			MCXShapePrj.AnalogInputInstance.AvailableAnalogInputNumber = iAvailableAINumber;
			// The list is cleared and refilled on every call, so channels whose component was
			// removed from the wiring fall back to these defaults.
			MCXShapePrj.AnalogInputInstance.AIConfigList.Clear();
            for (i = 0; i < maxAIConsider; i++)
            {
                var ai = new AnalogInputConfig();
                ai.Index = i + 1;
                ai.TypeCode = "NO";
                ai.VariableName = "AI_Not_Used";
                ai.MinValue = "0";
                ai.MaxValue = "100";
                ai.DecimalNumber = 0;
                ai.RangeMinPerc = 0;
                ai.RangeMaxPerc = 0;
                ai.Filter = 1;
                ai.Overrange = false;
                MCXShapePrj.AnalogInputInstance.AIConfigList.Add(ai);
            }

			//Configuration in priority with hotspots on main board
			foreach (GraphicItem item in electricWireView.SubGraphic)
			{
				// Components are recognised by an "AI_" prefix. The length test requires something
				// after the prefix, so a type of exactly "AI_" is skipped.
				if (item.ItemType.Length > 3 && item.ItemType.Substring(0, 3) == "AI_")
				{
					iMainChannel = -1;
					if (pMainBoardElement.HotspotsInstance != null)
                    {
						// A main-board hotspot names the component wired to it in SourceComponent;
						// the match is on the component's Name, and the first matching hotspot
						// wins.
						iMainChannel = pMainBoardElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
                    }

					// Main-board wiring is checked first, so the expansion branch runs only for
					// components not wired to the main board.
					if (iMainChannel >= 0)
					{
						//The configuration defined on the pMainBoardElement has priority
						iMainChannel = Convert.ToInt16(pMainBoardElement.HotspotsInstance[iMainChannel].Name.Substring(3));
						// The channel number is the hotspot name with its first three characters
						// dropped. For example, a trailing "5" gives channel 5, which is list
						// element 4. A non-numeric remainder makes Convert.ToInt16 throw.
						MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].TypeCode = Utils.GetAnalogInputMCXTypeFromDesignType(item.ItemType);

						if (item.HotspotsInstance != null)
						{
							if (item.HotspotsInstance.Count > 0)
							{
								{
									// Each setting is looked up by hotspot name on the component
									// itself. A missing setting keeps the default from the reset
									// loop. FUNCTION takes its text from SourceComponent, while
									// the other settings read Value.
									int idx = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "FUNCTION");
									if (idx >= 0)
                                    {
										MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].VariableName = item.HotspotsInstance[idx].SourceComponent;
                                    }
								}
								{
									int idx = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "DECIMALS");
									if (idx >= 0)
                                    {
										// Convert.ToInt32 accepts a number or a numeric string in
										// Value.
										MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].DecimalNumber = Convert.ToInt32(item.HotspotsInstance[idx].Value);
                                    }
								}
								{
                                    int idx = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "MINIMUM");
									if (idx >= 0)
                                    {
										// Value is cast directly to string, so for MINIMUM and
										// MAXIMUM it must hold a string or null.
										MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].MinValue = (string)item.HotspotsInstance[idx].Value;
                                    }
								}
								{
                                    int idx = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "MAXIMUM");
									if (idx >= 0)
                                    {
										MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].MaxValue = (string)item.HotspotsInstance[idx].Value;
                                    }
								}
								{
                                    int idx = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "OVERRANGE");
									if (idx >= 0)
                                    {
										// Any nonzero OVERRANGE value turns overrange on.
										MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].Overrange = (Convert.ToInt32(item.HotspotsInstance[idx].Value) != 0);
                                    }
								}
								{
                                    int idx = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "PERCENT");
									if (idx >= 0)
									{
										// One PERCENT value is written to both RangeMinPerc and
										// RangeMaxPerc.
										MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].RangeMinPerc = Convert.ToSingle(item.HotspotsInstance[idx].Value);
										MCXShapePrj.AnalogInputInstance.AIConfigList[iMainChannel - 1].RangeMaxPerc = Convert.ToSingle(item.HotspotsInstance[idx].Value);
									}
								}
							}
						}
					}
					else if (pExpansionElement != null && pExpansionElement.HotspotsInstance != null)
					{
                        // Only expansion hotspots are searched here, again matching
                        // SourceComponent against the component's name.
                        int idx = pExpansionElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
						if (idx >= 0)
						{
                            iExpansionChannel = Convert.ToInt16(pExpansionElement.HotspotsInstance[idx].Name.Substring(3));
							// Expansion channels follow the main board's channels. For example,
							// expansion channel 2 with 8 main AI gives channel 10, which is list
							// element 9. The offset uses the main board count, not the clamped
							// total.
							iExpansionChannel = iExpansionChannel + iAvailableMainAINumber;
							//The configuration defined on the pExpansionElement has priority
							MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].TypeCode = Utils.GetAnalogInputMCXTypeFromDesignType(item.ItemType);

							if (item.HotspotsInstance != null)
							{
								if (item.HotspotsInstance.Count > 0)
								{
									{
										int idx1 = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "FUNCTION");
										if (idx1 >= 0)
                                        {
											MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].VariableName = item.HotspotsInstance[idx1].SourceComponent;
                                        }
									}
									{
										int idx1 = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "DECIMALS");
										if (idx1 >= 0)
                                        {
											MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].DecimalNumber = Convert.ToInt32(item.HotspotsInstance[idx1].Value);
                                        }
									}
									{
                                        int idx1 = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "MINIMUM");
										if (idx1 >= 0)
                                        {
											MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].MinValue = (string)item.HotspotsInstance[idx1].Value;
                                        }
									}
									{
                                        int idx1 = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "MAXIMUM");
										if (idx1 >= 0)
                                        {
											MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].MaxValue = (string)item.HotspotsInstance[idx1].Value;
                                        }
									}
									{
                                        int idx1 = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "OVERRANGE");
										if (idx1 >= 0)
                                        {
											MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].Overrange = (Convert.ToInt32(item.HotspotsInstance[idx1].Value) != 0);
                                        }
									}
									{
                                        int idx1 = item.HotspotsInstance.FindIndex(hInst => hInst.Name == "PERCENT");
										if (idx1 >= 0)
										{
											MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].RangeMinPerc = Convert.ToSingle(item.HotspotsInstance[idx1].Value);
											MCXShapePrj.AnalogInputInstance.AIConfigList[iExpansionChannel - 1].RangeMaxPerc = Convert.ToSingle(item.HotspotsInstance[idx1].Value);
										}
									}
								}
							}
						}
					}
				}
			}

			//DI configuration
			MCXShapePrj.DigitalInputInstance.AvailableDigitalInputNumber = iAvailableDINumber;
			MCXShapePrj.DigitalInputInstance.DIConfigList.Clear();
            // Every DI starts with polarity 0; the wiring loop below changes only DI_NO inputs.
            for (i = 0; i < maxDIConsider; i++)
            {
                var di = new DigitalIOConfig();
                di.Index = i + 1;
                di.Polarity = 0;
                di.VariableName = "DI_Not_Used";
                MCXShapePrj.DigitalInputInstance.DIConfigList.Add(di);
            }

			//First configured on the Main board
			foreach (GraphicItem item in electricWireView.SubGraphic)
			{
				if (item.ItemType.Length > 3 && item.ItemType.Substring(0, 3) == "DI_")
				{
					iMainChannel = -1;
					if (pMainBoardElement.HotspotsInstance != null)
                    {
						iMainChannel = pMainBoardElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
                    }

					// DI_NC sets polarity 0 and DI_NO sets 1. Any other DI_ type keeps the default
					// 0 but still receives its variable name.
					if (iMainChannel >= 0)
					{
						//The configuration defined on the pMainBoardElement has priority
						iMainChannel = Convert.ToInt16(pMainBoardElement.HotspotsInstance[iMainChannel].Name.Substring(3));
						//Polarity
						if (item.ItemType == "DI_NC")
						{
							//Normally closed
							MCXShapePrj.DigitalInputInstance.DIConfigList[iMainChannel - 1].Polarity = 0;
						}
						else if (item.ItemType == "DI_NO")
						{
							//Normally open
							MCXShapePrj.DigitalInputInstance.DIConfigList[iMainChannel - 1].Polarity = 1;                            
						}

						if (item.HotspotsInstance != null)
						{
							if (item.HotspotsInstance.Count > 0)
							{
								// Unlike the AI settings, the variable name comes from the first
								// hotspot of the component, with no search by hotspot name.
								MCXShapePrj.DigitalInputInstance.DIConfigList[iMainChannel - 1].VariableName = item.HotspotsInstance[0].SourceComponent;
							}
						}
					}
					else if (pExpansionElement != null && pExpansionElement.HotspotsInstance != null)
					{
                        int idx = pExpansionElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
						if (idx >= 0)
						{
                            iExpansionChannel = Convert.ToInt16(pExpansionElement.HotspotsInstance[idx].Name.Substring(3));
							// Same offset rule as for AI, using the main board's DI count.
							iExpansionChannel = iExpansionChannel + iAvailableMainDINumber;
							//Polarity
							if (item.ItemType == "DI_NC")
							{
								//Normally closed
								MCXShapePrj.DigitalInputInstance.DIConfigList[iExpansionChannel - 1].Polarity = 0;
							}
							else if (item.ItemType == "DI_NO")
							{
								//Normally open
								MCXShapePrj.DigitalInputInstance.DIConfigList[iExpansionChannel - 1].Polarity = 1;
							}

							if (item.HotspotsInstance != null)
							{
								if (item.HotspotsInstance.Count > 0)
								{
									MCXShapePrj.DigitalInputInstance.DIConfigList[iExpansionChannel - 1].VariableName = item.HotspotsInstance[0].SourceComponent;
								}
							}
						}
					}
				}
			}

			//AO configuration
			MCXShapePrj.AnalogOutputInstance.AvailableAnalogOutputNumber = iAvailableAONumber;
			MCXShapePrj.AnalogOutputInstance.AOConfigList.Clear();
            // The AO list has 14 entries, while the AI, DI and DO lists have 32.
            for (i = 0; i < maxAOConsider; i++)
            {
                var ao = new AnalogOutputConfig();
                ao.Index = i + 1;
                ao.TypeCode = "NO";
                ao.VariableName = "AO_Not_Used";
                MCXShapePrj.AnalogOutputInstance.AOConfigList.Add(ao);
            }

			//Configuration in priority with hotspots on main board
			foreach (GraphicItem item in electricWireView.SubGraphic)
			{
				if (item.ItemType.Length > 3 && item.ItemType.Substring(0, 3) == "AO_")
				{
					iMainChannel = -1;
					if (pMainBoardElement.HotspotsInstance != null)
                    {
						iMainChannel = pMainBoardElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
                    }

					if (iMainChannel >= 0)
					{
						//The configuration defined on the pMainBoardElement has priority
						iMainChannel = Convert.ToInt16(pMainBoardElement.HotspotsInstance[iMainChannel].Name.Substring(3));
						// The AO type code comes from the component's item type, as for AI, but AO
						// takes only the type and a variable name.
						MCXShapePrj.AnalogOutputInstance.AOConfigList[iMainChannel - 1].TypeCode = Utils.GetAnalogOutputMCXTypeFromDesignType(item.ItemType);

						if (item.HotspotsInstance != null)
						{
							if (item.HotspotsInstance.Count > 0)
							{
								MCXShapePrj.AnalogOutputInstance.AOConfigList[iMainChannel - 1].VariableName = item.HotspotsInstance[0].SourceComponent;
							}
						}
					}
					else if (pExpansionElement != null && pExpansionElement.HotspotsInstance != null)
					{
                        int idx = pExpansionElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
						if (idx >= 0)
						{
                            iExpansionChannel = Convert.ToInt16(pExpansionElement.HotspotsInstance[idx].Name.Substring(3));
							iExpansionChannel = iExpansionChannel + iAvailableMainAONumber;
							//The configuration defined on the pExpansionElement has priority
							MCXShapePrj.AnalogOutputInstance.AOConfigList[iExpansionChannel - 1].TypeCode = Utils.GetAnalogOutputMCXTypeFromDesignType(item.ItemType);

							if (item.HotspotsInstance != null)
							{
								if (item.HotspotsInstance.Count > 0)
								{
									MCXShapePrj.AnalogOutputInstance.AOConfigList[iExpansionChannel - 1].VariableName = item.HotspotsInstance[0].SourceComponent;
								}
							}
						}
					}
				}
			}
            
			//DO configuration
			MCXShapePrj.DigitalOutputInstance.AvailableDigitalOutputNumber = iAvailableDONumber;
			MCXShapePrj.DigitalOutputInstance.DOConfigList.Clear();
            for (i = 0; i < maxDOConsider; i++)
            {
                var d = new DigitalIOConfig();
                d.Index = i + 1;
                d.Polarity = 0;
                d.VariableName = "DO_Not_Used";
                MCXShapePrj.DigitalOutputInstance.DOConfigList.Add(d);
            }

			//First configured on the Main board
			foreach (GraphicItem item in electricWireView.SubGraphic)
			{
				if (item.ItemType.Length > 3 && item.ItemType.Substring(0, 3) == "DO_")
				{
					iMainChannel = -1;
					if (pMainBoardElement.HotspotsInstance != null)
                    {
						iMainChannel = pMainBoardElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
                    }

					// Digital output polarity is the reverse of the inputs: DO_NO sets 0 and DO_NC
					// sets 1. Any other DO_ type keeps the default 0.
					if (iMainChannel >= 0)
					{
						//The configuration defined on the pMainBoardElement has priority
						iMainChannel = Convert.ToInt16(pMainBoardElement.HotspotsInstance[iMainChannel].Name.Substring(3));
						//Polarity
						if (item.ItemType == "DO_NO")
						{
							//Normally open
							MCXShapePrj.DigitalOutputInstance.DOConfigList[iMainChannel - 1].Polarity = 0;
						}
						else if (item.ItemType == "DO_NC")
						{
							//Normally closed
							MCXShapePrj.DigitalOutputInstance.DOConfigList[iMainChannel - 1].Polarity = 1;
						}

						if (item.HotspotsInstance != null)
						{
							if (item.HotspotsInstance.Count > 0)
							{
								MCXShapePrj.DigitalOutputInstance.DOConfigList[iMainChannel - 1].VariableName = item.HotspotsInstance[0].SourceComponent;
							}
						}
					}
					else if (pExpansionElement != null && pExpansionElement.HotspotsInstance != null)
					{
                        int idx = pExpansionElement.HotspotsInstance.FindIndex(hInst => hInst.SourceComponent == item.Name);
						if (idx >= 0)
						{
                            iExpansionChannel = Convert.ToInt16(pExpansionElement.HotspotsInstance[idx].Name.Substring(3));
							// Same offset rule as for the inputs, using the main board's DO count.
							iExpansionChannel = iExpansionChannel + iAvailableMainDONumber;
							//Polarity
							if (item.ItemType == "DO_NO")
							{
								//Normally open
								MCXShapePrj.DigitalOutputInstance.DOConfigList[iExpansionChannel - 1].Polarity = 0;
							}
							else if (item.ItemType == "DO_NC")
							{
								//Normally closed
								MCXShapePrj.DigitalOutputInstance.DOConfigList[iExpansionChannel - 1].Polarity = 1;
							}

							if (item.HotspotsInstance != null)
							{
								if (item.HotspotsInstance.Count > 0)
								{
									MCXShapePrj.DigitalOutputInstance.DOConfigList[iExpansionChannel - 1].VariableName = item.HotspotsInstance[0].SourceComponent;
								}
							}
						}
					}
				}
			}

			// This is a warning only. The configuration built above, expansion channels included,
			// is already written to the project.
			if (MCXShapePrj.MCXModel == "LCX06C" && MCXShapePrj.MCXExpansion != "NO")
			{
				MessageBox.Show("LCX06C Board can not be connected to an Expansion!", "Attention please!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			return;
		}

		/// <summary>
		/// Saves the project as Save does, which generates its code; a derived form compiles it
		/// after this.
		/// </summary>
		public virtual void GenerateAndCompileApplication()
		{
			mnuSave_Click(this, EventArgs.Empty);
		}

		void btnGenerateAndCompile_Click(object sender, EventArgs e)
		{
			// Going through the virtual method lets a derived form's override run from this
			// button.
			GenerateAndCompileApplication();
		}

        private void btnDebugger_Click(object sender, EventArgs e)
        {
            // A project needs more than one menu entry before the debugger can start.
            if (MCXShapePrj == null || MCXShapePrj.MenuList.Count <= 1)
            {
                MessageBox.Show("No valid project!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;                              
            }

            // Grid visibility serves as the "session running" flag; StopDebuggerProcedure tests
            // the same flag, so repeated clicks do not start a second session.
            if (grdDebugger.Visible == false)
            {
                grdDebugger.RowCount = 20;
                grdDebugger.Visible = true;
                // Both row lists are loaded before the debugger opens and the timer starts,
                // because Debugger_SelectedItemChanged looks up entries in them.
                GetMainDebugRowNumbers();
                GetUIDebugRowNumbers();

                // The package path is wrapped in quotes so that a base path containing spaces
                // stays a single argument. The debugger runs with the App folder as its working
                // directory.
                var arguments = new string[] { "-load", "\"" + ViewEditor.Project.ProjectBasePath + "App/app.pk" + "\"" };
                string wd = ViewEditor.Project.ProjectBasePath + "App";

                designDebugger.OpenWithStartInfo(arguments, wd);

                // Enabling the timer both starts the value polling and lets
                // Debugger_SelectedItemChanged act, since that method checks
                // timerDebugger.Enabled.
                timerDebugger.Enabled = true;
                // Generation stays disabled while a session runs, and is re-enabled only by
                // StopDebuggerProcedure.
                btnGenerateAndCompile.Enabled = false;
                btnDebugger.Enabled = false;
                btnStopDebugger.Enabled = true;
                ViewEditor_SelectedItemChanged();
            }
        }

        private void StopDebuggerProcedure()
        {
            if (grdDebugger.Visible == true)
            {
                grdDebugger.Visible = false;
                // The same startStopDebug(true, "", "") call opens Debugger_SelectedItemChanged
                // before a new target is set; here it comes before CloseDebugger.
                designDebugger.startStopDebug(true, "", "");
                designDebugger.CloseDebugger();
                // Disabling the timer also makes Debugger_SelectedItemChanged do nothing until a
                // new session starts.
                timerDebugger.Enabled = false;
                btnGenerateAndCompile.Enabled = true;
                btnDebugger.Enabled = true;
                btnStopDebugger.Enabled = false;
            }
        }

        private void btnStopDebugger_Click(object sender, EventArgs e)
        {
            StopDebuggerProcedure();
        }

        private void GetMainDebugRowNumbers()
        {
            StreamReader streamReader = null;
            string lineText = string.Empty;
            int numRows = 0;

            // The list is cleared first, so a read error leaves only the entries found before it,
            // and the error is shown in a message box.
            mainDebugRowNumberList.Clear();

            string filePath = ViewEditor.Project.ProjectBasePath + "App/mcxblocks_app.c";

            try
            {
                streamReader = new StreamReader(filePath);
                while (streamReader.Peek() >= 0)
                {
                    lineText = streamReader.ReadLine();
                    lineText = lineText.Trim();
                    // The counter is incremented before the blank-line test, so blank lines still
                    // count and row numbers match the file's real line numbers.
                    numRows++;
                    if (lineText != string.Empty)
                    {
                        int markerPos = lineText.IndexOf("_Debugger = 0;");
                        if (markerPos >= 0)
                        {
                            T_ClassDebugRowNumber t = new T_ClassDebugRowNumber();
                            // Trimming happens before the search, so leading indentation is not
                            // part of the name.
                            t.Name = lineText.Substring(0, markerPos);
                            t.RowNumber = numRows;
                            mainDebugRowNumberList.Add(t);
                        }
                    }
                }
                streamReader.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message.ToString());
            }
        } 

        /// <summary>
        /// Same scan as GetMainDebugRowNumbers, applied to mcxblocks_UI.c and filling
        /// uiDebugRowNumberList, which the screen and UI views use.
        /// </summary>
        private void GetUIDebugRowNumbers()
        {
            StreamReader streamReader = null;
            string lineText = string.Empty;
            int numRows = 0;

            uiDebugRowNumberList.Clear();

            string filePath = ViewEditor.Project.ProjectBasePath + "App/mcxblocks_UI.c";

            try
            {
                streamReader = new StreamReader(filePath);
                while (streamReader.Peek() >= 0)
                {
                    lineText = streamReader.ReadLine();
                    lineText = lineText.Trim();
                    numRows++;
                    if (lineText != string.Empty)
                    {
                        int markerPos = lineText.IndexOf("_Debugger = 0;");
                        if (markerPos >= 0)
                        {
                            T_ClassDebugRowNumber t = new T_ClassDebugRowNumber();
                            t.Name = lineText.Substring(0, markerPos);
                            t.RowNumber = numRows;
                            uiDebugRowNumberList.Add(t);
                        }
                    }
                }
                streamReader.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message.ToString());
            }
        } 

        /// <summary>
        /// For each grid row from index 3 on, the tick searches the debugger's data entries for one
        /// whose trimmed VariableName equals the row's Tag, and writes the first match's value into
        /// column 1. Rows with no match keep their last value, and rows 0 to 2 are never written
        /// here.
        /// </summary>
        private void timerDebugger_Tick(object sender, EventArgs e)
        {
            T_OutputDebugVal d = new T_OutputDebugVal();
            if (grdDebugger.Rows.Count > 3)
            {
                for (int i = 3; i < grdDebugger.Rows.Count; i++)
                {
                    // GetDataLen is re-read for every row, so the inner loop uses the debugger's
                    // current data count.
                    for (int ii = 0; ii < designDebugger.GetDataLen(); ii++)
                    {
                        d = designDebugger.GetData(ii);
                        if (d != null && d.VariableName.Trim() == (string)grdDebugger.Rows[i].Tag)
                        {
                            grdDebugger.Rows[i].Cells[1].Value = d.VariableValue;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for the Appearance and AutoShapeImage properties and for each object type
        /// listed, and true for everything else. The property test comes first, so those two names
        /// are rejected for any type.
        /// </summary>
        private bool IsValidDebugProperty(string propName, string objType)
        {
            if (propName == "Appearance")
            {
                return false;
            }
            if (propName == "AutoShapeImage")
            {
                return false;
            }
            if (objType == "Hotspot")
            {
                return false;
            }
            if (objType == "Screen")
            {
                return false;
            }
            if (objType == "MCXParameter")
            {
                return false;
            }
            if (objType == "MCXAlarm")
            {
                return false;
            }
            if (objType == "MCXString")
            {
                return false;
            }
            if (objType == "MCXVirtualAI")
            {
                return false;
            }
            if (objType == "MCXVirtualAO")
            {
                return false;
            }
            if (objType == "MCXVirtualDI")
            {
                return false;
            }
            if (objType == "MCXVirtualDO")
            {
                return false;
            }
            if (objType == "MCXVirtualAO_APP")
            {
                return false;
            }
            if (objType == "MCXVirtualDO_APP")
            {
                return false;
            }
            if (objType == "FormTemplate")
            {
                return false;
            }
            if (objType == "SmallFormTemplate")
            {
                return false;
            }
            if (objType == "Variable")
            {
                return false;
            }
            if (objType == "VarText")
            {
                return false;
            }
            if (objType == "VarImage")
            {
                return false;
            }
            if (objType == "FormHorizLine")
            {
                return false;
            }
            if (objType == "FormVertLine")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Acts only while a session runs. It first stops the current target, then maps the shown
        /// view to an entry in the app or UI row list. TMyApp maps to MyApp; UI and screen views
        /// map to VIEW_ names in the UI file; Wire gets empty names; any other view is treated as a
        /// member of MyApp.
        /// </summary>
        private void Debugger_SelectedItemChanged()
        {
            if (timerDebugger.Enabled)
            {
                designDebugger.startStopDebug(true, "", "");
                string debugEntryName = string.Empty;
                string debugVariableName = string.Empty;
                bool isApp = true;
                int idx;
                int numRow;
                string filePath;

                if (ViewEditor.ProjectView.Name == "TMyApp")
                {
                    debugVariableName = "MyApp";
                    debugEntryName = "MyApp";
                }
                else if (ViewEditor.ProjectView.Name == "UI")
                {
                    debugVariableName = "VIEW_MainForm";
                    debugEntryName = "VIEW_MainForm";
                    isApp = false;
                }
                else if (ViewEditor.ProjectView.Name == "Wire")
                {
                    debugVariableName = "";
                    debugEntryName = "";
                }
                else if (IsScreenElement(ViewEditor.ProjectView.Name))
                {
                    debugVariableName = "VIEW_" + ViewEditor.ProjectView.Name;
                    debugEntryName = "VIEW_" + ViewEditor.ProjectView.Name;
                    isApp = false;
                }
                else
                {
                    debugVariableName = "MyApp." + ViewEditor.ProjectView.Name;
                    debugEntryName = ViewEditor.ProjectView.Name;
                }


                // If no entry matches, nothing is restarted, so the debugger stays stopped after
                // the call above.
                if (isApp)
                {
                    if (mainDebugRowNumberList.Count > 0)
                    {
                        idx = mainDebugRowNumberList.FindIndex(item => item.Name == debugEntryName);
                        if (idx >= 0)
                        {
                            numRow = mainDebugRowNumberList[idx].RowNumber;
                            // The target is the generated file path followed by ":" and the
                            // marker's line number, for example ".../App/mcxblocks_app.c:57".
                            filePath = ViewEditor.Project.ProjectBasePath + "App/mcxblocks_app.c:" + numRow.ToString();
                            // These four item types are watched under their own name alone. Other
                            // items are appended to the view's path: with view "Pump1" and
                            // selection "Speed", the variable becomes "MyApp.Pump1.Speed".
                            // Selecting the view itself leaves "MyApp.Pump1".
                            if (ViewEditor.SelectedItem.ItemType == "MCXParameter" ||
                                ViewEditor.SelectedItem.ItemType == "MCXAlarm" ||
                                ViewEditor.SelectedItem.ItemType == "MCXVirtualAI" ||
                                ViewEditor.SelectedItem.ItemType == "Hotspot")
                            {
                                debugVariableName = ViewEditor.SelectedItem.Name;
                            }
                            else if (ViewEditor.SelectedItem.Name != ViewEditor.ProjectView.Name)
                            {
                                debugVariableName = debugVariableName + "." + ViewEditor.SelectedItem.Name;
                            }
                            designDebugger.startStopDebug(false, filePath, debugVariableName);
                        }
                    }
                }
                else if (uiDebugRowNumberList.Count > 0)
                {
                    idx = uiDebugRowNumberList.FindIndex(item => item.Name == debugEntryName);
                    if (idx >= 0)
                    {
                        numRow = uiDebugRowNumberList[idx].RowNumber;
                        filePath = ViewEditor.Project.ProjectBasePath + "App/mcxblocks_UI.c:" + numRow.ToString();
                        // The same naming rule applies to the UI file. For example, screen "Setup"
                        // with selected item "Btn" gives "VIEW_Setup.Btn".
                        if (ViewEditor.SelectedItem.ItemType == "MCXParameter" ||
                            ViewEditor.SelectedItem.ItemType == "MCXAlarm" ||
                            ViewEditor.SelectedItem.ItemType == "MCXVirtualAI" ||
                            ViewEditor.SelectedItem.ItemType == "Hotspot")
                        {
                            debugVariableName = ViewEditor.SelectedItem.Name;
                        }
                        else if (ViewEditor.SelectedItem.Name != ViewEditor.ProjectView.Name)
                        {
                            debugVariableName = debugVariableName + "." + ViewEditor.SelectedItem.Name;
                        }
                        designDebugger.startStopDebug(false, filePath, debugVariableName);
                    }
                }
            }
        }

		/// <summary>
		/// Adds a virtual I/O function chosen in a dialog to one of the project's four function
		/// lists, then refreshes the project tree and saves the project. It does nothing without a
		/// valid project or when the dialog is not confirmed.
		/// </summary>
		void toolStripMenuAddResource_Click(object sender, EventArgs e)
		{
			MCXDesign.frmVirtualFunction dlg;
			DialogResult res;
			MCXShape.IOFunction data;
			int newIndex;

			if (MCXShapePrj == null || MCXShapePrj.MenuList.Count <= 1)
            {
				return;
            }

			dlg = new frmVirtualFunction();
			res = dlg.ShowDialog();
			if (res == DialogResult.OK)
			{
				data = new MCXShape.IOFunction();
				data.FunctionCode = dlg.Label;
				data.FunctionDefine = dlg.VariableName;
				data.FunctionDescription = dlg.Description;
				data.Dependence = "";
				// The new function starts with no dependence and an empty language description
				// list.
				data.LanguageDescriptionList = new List<MCXShape.LanguageDescription>();
				// IOType 0 to 3 selects AI, AO, DI or DO. Any other value adds nothing, but the
				// refresh and save below still run.
				byte t = dlg.IOType;
				if (t == 0)
				{
					//Analog input virtual resource
					newIndex = MCXShapePrj.AnalogInputInstance.AIFunctionList.Count;
					// The ID is the list count before the add, so IDs run from 0 in insertion
					// order: a list of 3 functions gives the new one ID 3.
					data.FunctionID = newIndex;
					MCXShapePrj.AnalogInputInstance.AIFunctionList.Add(data);
				}
				else if (t == 1)
				{
					//Analog output virtual resource
					newIndex = MCXShapePrj.AnalogOutputInstance.AOFunctionList.Count;
					data.FunctionID = newIndex;
					MCXShapePrj.AnalogOutputInstance.AOFunctionList.Add(data);
				}
				else if (t == 2)
				{
					//Digital input virtual resource
					newIndex = MCXShapePrj.DigitalInputInstance.DIFunctionList.Count;
					data.FunctionID = newIndex;
					MCXShapePrj.DigitalInputInstance.DIFunctionList.Add(data);
				}
				else if (t == 3)
				{
					//Digital output virtual resource
					newIndex = MCXShapePrj.DigitalOutputInstance.DOFunctionList.Count;
					data.FunctionID = newIndex;
					MCXShapePrj.DigitalOutputInstance.DOFunctionList.Add(data);
				}

				//Refresh project data in the tree at left
				this.RefreshPrjBrowserFromMCXS();

				//Save data in .mcxs file
				this.SaveMCXShapeProject(CurrentFile.FullName);
			}
		}
	}
}
