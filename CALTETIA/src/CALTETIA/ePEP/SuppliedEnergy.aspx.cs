/*
 * Edits a case's supplied energy streams (electricity, fuel, steam) in a grid, working on a
 * CaseFile that is rebuilt from session XML on every request. Each grid insert, update or delete
 * changes the case's SuppliedEnergy table and syncs its distribution data. It then writes the case
 * back as XML to both the temporary session copy and CurrentCaseXML. The change also goes to the
 * server when the application is online, the user is logged in and the case isn't read-only.
 * Callbacks from the edit form's dropdowns rebind unit lists, default factors and heating values
 * by stream type, and flag unit mismatches. Moving on commits any open edit, zeroes the
 * distribution shares of unselected energy systems and recomputes Other before saving.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using ALMELIX.Utilities.Business;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Controls;
using CALTETIA.ePEP.Data;

namespace CALTETIA.ePEP
{
	public partial class SuppliedEnergy : BasePage
	{
		/// <summary>
		/// The case being edited. It is rebuilt from TempCaseXML in every Page_Init, so changes
		/// made to it outlast a request only once ConvertToXml has been stored back in session.
		/// </summary>
		private CaseFile _currentCase;
		/// <summary>
		/// Working copy of the case XML, kept in session. When the key is missing or empty, reads
		/// fall back to CurrentCaseXML, so once the step navigator removes the key the page starts
		/// again from the saved case.
		/// </summary>
		private string TempCaseXML
		{
			get
			{
                // Convert.ToString turns a missing key (null) into an empty string, so a missing
                // value and an empty value both take the fallback.
                if (string.IsNullOrEmpty(Convert.ToString(Session["TempePEPCaseXML"])))
				{
					return CurrentCaseXML;
				}
			    return Session["TempePEPCaseXML"].ToString();
			}
			set { Session["TempePEPCaseXML"] = value; }
		}

		protected void Page_Init(object sender, EventArgs e)
		{
			// Before the case is read: without one, the page goes back to step 1.
			SessionExpiredRedirect();

			//Pass Default Paramaters For Lookups
			dsLookupPeriod.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();
			dsLookupFuel.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();
			dsLookupHHV.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();
			dsLookupTemperature.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();
			dsLookupPressure.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();
			dsLookupUnits.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();
			dsLookupCost.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();

			//Pass XML From Step 5 To New XML
			if (!IsPostBack)
			{
				// On the first request the working copy is overwritten with the saved case, which
				// drops any copy left from an earlier visit; postbacks keep the edits stored since
				// then.
				TempCaseXML = CurrentCaseXML;
			}

			//Pass Case Display information
			caseInfo.CaseStatus = ApplicationOnline && LoggedIn && !CurrentCaseReadOnly
			                      	? CaseInfoDisplay.Status.Online
			                      	: CaseInfoDisplay.Status.Offline;
			caseInfo.CaseName = CurrentCaseName;
			caseInfo.ShowOfflineTooltip = true;

			//Create new case object to test functionality
			_currentCase = new CaseFile(CurrentCaseID.Value, Username);
			// Loading and binding happen in Init, before the grid's row events, callbacks and
			// button clicks. Those all read and change _currentCase and need the grid bound to its
			// rows.
			_currentCase.LoadFromXml(TempCaseXML);
			BindGrid();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			//Bind Javascript to grid callback

			if (!IsPostBack)
			{
				// After every grid callback this client script re-reads ddlEnergyType. It shows
				// the fuel type and heating value controls only for type 6, and the steam
				// temperature and pressure controls only for type 7. The typeof check skips it
				// when the combo box isn't on the page.
				gridEnergyStream.ClientSideEvents.EndCallback =
					"function(s,e){\r\n" + 
					"                    if(typeof ddlEnergyType != 'undefined') {\r\n" + 
					"                        var tempval = ddlEnergyType.GetValue();\r\n" + 
					"                        lblFuelType.SetVisible(tempval=='6');\r\n" + 
					"                        ddlFuelType.SetVisible(tempval=='6');\r\n" + 
					"                        lblSteamTemperature.SetVisible(tempval=='7');\r\n" + 
					"                        txtSteamTemperature.SetVisible(tempval=='7');\r\n" + 
					"                        ddlTemperatureUnit.SetVisible(tempval=='7');\r\n" + 
					"                        lblHHV.SetVisible(tempval=='6');\r\n" + 
					"                        txtHHV.SetVisible(tempval=='6');\r\n" + 
					"                        ddlHHV.SetVisible(tempval=='6');\r\n" + 
					"                        lblSteamPressure.SetVisible(tempval=='7');\r\n" + 
					"                        txtSteamPressure.SetVisible(tempval=='7');\r\n" + 
					"                        ddlSteamPressure.SetVisible(tempval=='7');\r\n" + 
					"                    }\r\n" + 
					"                }";
				// Scroll-to-top is registered only on the first request, while the FancyBox script
				// below is registered on every request, postbacks included.
				ScriptManager.RegisterStartupScript(Page, typeof (string), "ScrollUp", ScriptScrollToTop(), true);
			}

			ScriptManager.RegisterStartupScript(Page, typeof (string), "FancyBox", ScriptFancyBox(), true);
		}

		/// <summary>
		/// Method for navigating without saving
		/// </summary>
		protected void stepNav_StepChanged(object sender, CommandEventArgs e)
		{
			// With the key gone, the next read of TempCaseXML falls back to CurrentCaseXML, which
			// the grid's row events keep equal to the working copy.
			Session.Remove("TempePEPCaseXML"); //Reset the temp case
		}

		#region Grid Events

		protected void gridEnergyStream_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
		{
			// Key of the row being deleted. When it can't be read as an int, no row is removed,
			// but the case is still written back and the grid's delete is still cancelled below.
			var pk = e.Keys["CaseEnergyStreamID"].GetValueOrNull<int>();
			if (pk != null)
			{
				// Select filters the in-memory SuppliedEnergy table, not the database, and only
				// the first matching row is removed.
				DataRow[] matchingRows = _currentCase.SuppliedEnergy.Select(string.Format("CaseEnergyStreamID = {0}", pk.Value));

				if (matchingRows.Count() > 0)
				{
					// Online, the stream is also deleted on the server. Offline, only the local
					// table changes, and the change reaches the session XML below.
					if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
					{
						Data.CaseInformation.DeleteCaseEnergyStream(Data.Properties.Settings.Default.ToolID,
															   CurrentCaseID.Value,
															   pk.Value);
					}
                    _currentCase.SuppliedEnergy.Rows.Remove(matchingRows[0]);
                    // Distribution data is synced for the removed stream's key only after the row
                    // is gone from SuppliedEnergy.
                    _currentCase.SyncDistributionRow(pk);
				}
			}

			// Both copies are set so the working XML and the saved case agree; the next Page_Init
			// rebuilds _currentCase from this XML.
			TempCaseXML = _currentCase.ConvertToXml();
			CurrentCaseXML = TempCaseXML;

			// Cancelling tells the grid the delete was handled here, so it does not run its own
			// delete against a data source.
			e.Cancel = true;
		}

		protected void gridEnergyStream_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
		{
			// The new row takes bound columns from the grid's NewValues. Units, fuel and heating
			// value come from the edit form's template controls, found by name.
			DataRow row = _currentCase.SuppliedEnergy.NewRow();

			var txtSteamTemperature = gridEnergyStream.FindEditFormTemplateControl("txtSteamTemperature") as ASPxTextBox;
			var txtHHV = gridEnergyStream.FindEditFormTemplateControl("txtHHV") as ASPxTextBox;
			var txtSteamPressure = gridEnergyStream.FindEditFormTemplateControl("txtSteamPressure") as ASPxTextBox;
			var ddlUsageUnit = gridEnergyStream.FindEditFormTemplateControl("ddlUsageUnit") as ASPxComboBox;
			var ddlFuelSelect = gridEnergyStream.FindEditFormTemplateControl("ddlFuelType") as ASPxComboBox;
			var ddlHHV = gridEnergyStream.FindEditFormTemplateControl("ddlHHV") as ASPxComboBox;
			var ddlCostUnit = gridEnergyStream.FindEditFormTemplateControl("ddlCostUnit") as ASPxComboBox;

			row["CaseID"] = CurrentCaseID.Value;
			row["ToolID"] = Data.Properties.Settings.Default.ToolID;
			row["EnergyStreamTypeID"] = e.NewValues["EnergyStreamTypeID"];
			row["EnergyStreamName"] = e.NewValues["EnergyStreamName"];
			row["UsePerPeriod"] = e.NewValues["UsePerPeriod"];
			row["UsePerPeriodUnitID"] = ddlUsageUnit.Value;
			row["CostPerPeriod"] = e.NewValues["CostPerPeriod"];
			row["CostPerPeriodUnitID"] = ddlCostUnit.Value;
			row["Period"] = e.NewValues["Period"];
			row["SourceEnergyFactor"] = e.NewValues["SourceEnergyFactor"];

			//If case is Online SQL will increment the Primary Key, so we will Generate a unique one if we are not Online
			if (!ApplicationOnline || !LoggedIn || CurrentCaseReadOnly)
			{
				// The locally generated key lets later updates and deletes find this row by
				// CaseEnergyStreamID while the case stays offline.
				row["CaseEnergyStreamID"] = _currentCase.GenerateStreamID();
			}
			else
			{
				row["CaseEnergyStreamID"] = DBNull.Value;
			}

			// Type 5 clears all fuel and steam columns, 6 fills the fuel columns and clears the
			// steam ones, and 7 fills steam and clears fuel. Any other type leaves those columns
			// at the new row's defaults.
			switch (Convert.ToInt32(e.NewValues["EnergyStreamTypeID"]))
			{
				case 5: //Electricity
					row["FuelType"] = DBNull.Value;
					row["HeatingValue"] = DBNull.Value;
					row["HeatingValueUnitID"] = DBNull.Value;
					row["SteamTemperature"] = DBNull.Value;
					row["SteamTemperatureUnitID"] = DBNull.Value;
					row["SteamPressure"] = DBNull.Value;
					row["SteamPressureUnitID"] = DBNull.Value;
					break;
				case 6: //Fuel
					row["FuelType"] = ddlFuelSelect.Value;
					row["HeatingValue"] = Convert.ToDouble(txtHHV.Text);
					row["HeatingValueUnitID"] = ddlHHV.Value;
					row["SteamTemperature"] = DBNull.Value;
					row["SteamTemperatureUnitID"] = DBNull.Value;
					row["SteamPressure"] = DBNull.Value;
					row["SteamPressureUnitID"] = DBNull.Value;
					break;
				case 7: //Steam
					row["FuelType"] = DBNull.Value;
					row["HeatingValue"] = DBNull.Value;
					row["HeatingValueUnitID"] = DBNull.Value;

					// When the box value doesn't give a double, the column is stored as DBNull
					// instead of a number.
					if (txtSteamTemperature.Value.GetValueOrNull<double>() != null)
					{
						row["SteamTemperature"] = Convert.ToDouble(txtSteamTemperature.Value);
					}
					else
					{
						row["SteamTemperature"] = DBNull.Value;
					}
					// Steam unit IDs come from NewValues, unlike the usage, cost and heating value
					// units, which are read from the template combo boxes.
					row["SteamTemperatureUnitID"] = e.NewValues["SteamTemperatureUnitID"];

					if (txtSteamPressure.Value.GetValueOrNull<double>() != null)
					{
						row["SteamPressure"] = Convert.ToDouble(txtSteamPressure.Text);
					}
					else
					{
						row["SteamPressure"] = DBNull.Value;
					}
					row["SteamPressureUnitID"] = e.NewValues["SteamPressureUnitID"];
					break;
			}
			_currentCase.SuppliedEnergy.Rows.Add(row);
			
            // Online, the new stream is sent to the server; offline, distribution data is synced
            // locally using the generated key. Only one of the two runs for each insert.
            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
			{
				_currentCase.InsertEnergyStreamsToServer();
			}
			else
			{
				_currentCase.SyncDistributionRow(row["CaseEnergyStreamID"].GetValueOrNull<int>());
			}

			TempCaseXML = _currentCase.ConvertToXml();
			CurrentCaseXML = TempCaseXML;

			e.Cancel = true;
			// The grid's own insert is cancelled, so CancelEdit closes the edit form once the row
			// is in the table.
			gridEnergyStream.CancelEdit();
		}

		protected void gridEnergyStream_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
		{
			// The filter text becomes "CaseEnergyStreamID = 12" for key 12, or "CaseEnergyStreamID
			// IS NULL" when no key could be read.
			var pk = e.Keys["CaseEnergyStreamID"].GetValueOrNull<int>();

			var matchingRows =
				_currentCase.SuppliedEnergy.Select(string.Format("CaseEnergyStreamID {0} {1}", pk.HasValue ? "=" : "IS",
				                                                 pk.HasValue ? pk.ToString() : "NULL"));
			if (matchingRows.Count() > 0)
			{
				// Only the first match is updated. Every column is rewritten by the same rules as
				// insert, including clearing the columns that belong to other stream types.
				var row = matchingRows[0];
				var txtSteamTemperature = gridEnergyStream.FindEditFormTemplateControl("txtSteamTemperature") as ASPxTextBox;
				var txtHHV = gridEnergyStream.FindEditFormTemplateControl("txtHHV") as ASPxTextBox;
				var txtSteamPressure = gridEnergyStream.FindEditFormTemplateControl("txtSteamPressure") as ASPxTextBox;
				var ddlUsageUnit = gridEnergyStream.FindEditFormTemplateControl("ddlUsageUnit") as ASPxComboBox;
				var ddlFuelSelect = gridEnergyStream.FindEditFormTemplateControl("ddlFuelType") as ASPxComboBox;
				var ddlHHV = gridEnergyStream.FindEditFormTemplateControl("ddlHHV") as ASPxComboBox;
				var ddlCostUnit = gridEnergyStream.FindEditFormTemplateControl("ddlCostUnit") as ASPxComboBox;

				row["CaseID"] = CurrentCaseID.Value;
				row["ToolID"] = Data.Properties.Settings.Default.ToolID;
				row["CaseEnergyStreamID"] = pk.Value;
				row["EnergyStreamTypeID"] = e.NewValues["EnergyStreamTypeID"];
				row["EnergyStreamName"] = e.NewValues["EnergyStreamName"];
				row["UsePerPeriod"] = e.NewValues["UsePerPeriod"];
				row["UsePerPeriodUnitID"] = ddlUsageUnit.Value;
				row["CostPerPeriod"] = e.NewValues["CostPerPeriod"];
				row["CostPerPeriodUnitID"] = ddlCostUnit.Value;
				row["Period"] = e.NewValues["Period"];
				row["SourceEnergyFactor"] = e.NewValues["SourceEnergyFactor"];

				switch (Convert.ToInt32(e.NewValues["EnergyStreamTypeID"]))
				{
					case 5: //Electricity
						row["FuelType"] = DBNull.Value;
						row["HeatingValue"] = DBNull.Value;
						row["HeatingValueUnitID"] = DBNull.Value;
						row["SteamTemperature"] = DBNull.Value;
						row["SteamTemperatureUnitID"] = DBNull.Value;
						row["SteamPressure"] = DBNull.Value;
						row["SteamPressureUnitID"] = DBNull.Value;
						break;
					case 6: //Fuel
						row["FuelType"] = ddlFuelSelect.Value;
						row["HeatingValue"] = Convert.ToDouble(txtHHV.Text);
						row["HeatingValueUnitID"] = ddlHHV.Value;
						row["SteamTemperature"] = DBNull.Value;
						row["SteamTemperatureUnitID"] = DBNull.Value;
						row["SteamPressure"] = DBNull.Value;
						row["SteamPressureUnitID"] = DBNull.Value;
						break;
					case 7: //Steam
						row["FuelType"] = DBNull.Value;
						row["HeatingValue"] = DBNull.Value;
						row["HeatingValueUnitID"] = DBNull.Value;

						if (txtSteamTemperature.Value.GetValueOrNull<double>() != null)
						{
							row["SteamTemperature"] = Convert.ToDouble(txtSteamTemperature.Value);
						}
						else
						{
							row["SteamTemperature"] = DBNull.Value;
						}
						row["SteamTemperatureUnitID"] = e.NewValues["SteamTemperatureUnitID"];

						if (txtSteamPressure.Value.GetValueOrNull<double>() != null)
						{
							row["SteamPressure"] = Convert.ToDouble(txtSteamPressure.Text);
						}
						else
						{
							row["SteamPressure"] = DBNull.Value;
						}
						row["SteamPressureUnitID"] = e.NewValues["SteamPressureUnitID"];
						break;
				}
                // The sync runs before the server save and the XML snapshot, so both are taken
                // after it.
                _currentCase.SyncDistributionRow(pk);
                if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                {
                    _currentCase.SaveToServer();
                }
				TempCaseXML = _currentCase.ConvertToXml();
				CurrentCaseXML = TempCaseXML;
				// The edit form is closed only when a row matched; otherwise it stays open, while
				// the update is still cancelled below.
				gridEnergyStream.CancelEdit();
			}

			e.Cancel = true;
		}

		protected void gridEnergyStream_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
		{
			var control = sender as ASPxGridView;

			// The usage unit decides whether steam needs temperature and pressure. They are
			// validated only for stream type 7 with a usage unit whose base unit isn't 76.
			var ddlStreamType = control.FindEditFormTemplateControl("ddlEnergyType") as ASPxComboBox;
			int streamTypeID = Convert.ToInt32(ddlStreamType.Value);
			var ddlUnit = control.FindEditFormTemplateControl("ddlUsageUnit") as ASPxComboBox;
			int unitID = Convert.ToInt32(ddlUnit.Value);



			// Any error already filed under the column titled with a single space is cleared
			// first, so the check below is its only source.
			e.Errors.Remove(control.Columns[" "]);

			if (streamTypeID == 7 && Calculator.GetBaseUnit(unitID) != 76)
			{
				var txtTemperature = control.FindEditFormTemplateControl("txtSteamTemperature") as ASPxTextBox;
				var txtPressure = control.FindEditFormTemplateControl("txtSteamPressure") as ASPxTextBox;
				txtTemperature.Validate();
				txtPressure.Validate();
				if (txtTemperature.IsValid == false || txtPressure.IsValid == false)
				{
					// One error covers both boxes and carries the pressure box's error text, filed
					// under the single-space column.
					e.Errors.Add(control.Columns[" "], txtPressure.ErrorText);
				}
			}
		}

		protected void gridEnergyStream_Callback(object sender, ASPxGridViewCustomCallbackEventArgs e)
		{
			// Parameters names the edit-form control that raised the callback, and each case
			// rebinds only what depends on that control.
			var ddlStreamType = gridEnergyStream.FindEditFormTemplateControl("ddlEnergyType") as ASPxComboBox;
			var ddlUnit = gridEnergyStream.FindEditFormTemplateControl("ddlUsageUnit") as ASPxComboBox;
			var txtHHV = gridEnergyStream.FindEditFormTemplateControl("txtHHV") as ASPxTextBox;
			var ddlHHV = gridEnergyStream.FindEditFormTemplateControl("ddlHHV") as ASPxComboBox;
			var lblMismatchMessage = gridEnergyStream.FindEditFormTemplateControl("lblUnitMismatch") as ASPxLabel;

			int? originalUnit = ddlHHV.Value.GetValueOrNull<int>();
			int? selectedUnit = ddlUnit.Value.GetValueOrNull<int>();
			int? streamTypeID = ddlStreamType.Value.GetValueOrNull<int>();

			// Without a selected stream type, nothing is rebound and no warning changes.
			if (streamTypeID == null)
			{
				return;
			}
			switch (e.Parameters)
			{
				// Changing the type reloads the usage unit list and resets the source energy
				// factor to that type's default. The first unit is selected when binding leaves
				// none selected.
				case "ddlEnergyType":
					BindUsageUnits(streamTypeID.Value);
					BindDefaultSourceEnergyFactor(streamTypeID.Value);
					ddlUnit.DataBind();
					if (ddlUnit.SelectedIndex < 0) ddlUnit.SelectedIndex = 0;
                    // For fuel, the heating value and its unit are rebound, which fills the fuel's
                    // defaults through txtHHV_DataBound and ddlHHV_DataBound. The label shows when
                    // the usage unit's base unit isn't 76 and differs from the heating value
                    // unit's base unit. If the usage unit's base unit is 76, the label is hidden
                    // whatever the heating value unit is. If either unit is missing, the label
                    // keeps its state.
                    if (streamTypeID == 6 && streamTypeID != null)
                    {
                        txtHHV.DataBind();
                        ddlHHV.DataBind();
                        originalUnit = ddlHHV.Value.GetValueOrNull<int>();
                        selectedUnit = ddlUnit.Value.GetValueOrNull<int>();
                        if (originalUnit != null && selectedUnit != null)
                        {
                            if (Calculator.GetBaseUnit(selectedUnit.Value) != 76 && Calculator.GetBaseUnit(originalUnit.Value) != Calculator.GetBaseUnit(selectedUnit.Value))
                            {
                                lblMismatchMessage.Visible = true;
                            }
                            else
                            {
                                lblMismatchMessage.Visible = false;
                            }
                        }
                    }
					break;
				case "ddlFuelType":
					// A new fuel brings its own default heating value and unit, so these are
					// rebound and checked before the unit list is reloaded.
					if (streamTypeID == 6 && streamTypeID != null)
					{
						txtHHV.DataBind();
						ddlHHV.DataBind();
						originalUnit = ddlHHV.Value.GetValueOrNull<int>();
						selectedUnit = ddlUnit.Value.GetValueOrNull<int>();
						if (originalUnit != null && selectedUnit != null)
						{
							if (Calculator.GetBaseUnit(selectedUnit.Value) != 76 && Calculator.GetBaseUnit(originalUnit.Value) != Calculator.GetBaseUnit(selectedUnit.Value))
							{
								lblMismatchMessage.Visible = true;
							}
							else
							{
								lblMismatchMessage.Visible = false;
							}
						}
					}
					// The unit list and factor are reloaded, then the unit read before the rebind
					// is put back, so the user's chosen unit survives.
					BindUsageUnits(streamTypeID.Value);
					BindDefaultSourceEnergyFactor(streamTypeID.Value);
					ddlUnit.DataBind();
					if (ddlUnit.SelectedIndex < 0) ddlUnit.SelectedIndex = 0;
					ddlUnit.Value = selectedUnit.Value;
					break;
				// A change of heating value unit or usage unit only re-runs the mismatch check and
				// rebinds the unit list, keeping the chosen unit. The source energy factor is not
				// reset.
				case "ddlHHV":
				case "ddlUsageUnit":
					if (streamTypeID == 6 && streamTypeID != null)
					{
						originalUnit = ddlHHV.Value.GetValueOrNull<int>();
						selectedUnit = ddlUnit.Value.GetValueOrNull<int>();
						if (originalUnit != null && selectedUnit != null)
						{
							if (Calculator.GetBaseUnit(selectedUnit.Value) != 76 && Calculator.GetBaseUnit(originalUnit.Value) != Calculator.GetBaseUnit(selectedUnit.Value))
							{
								lblMismatchMessage.Visible = true;
							}
							else
							{
								lblMismatchMessage.Visible = false;
							}
						}
					}
					BindUsageUnits(streamTypeID.Value);
					ddlUnit.DataBind();
					if (ddlUnit.SelectedIndex < 0) ddlUnit.SelectedIndex = 0;
					ddlUnit.Value = selectedUnit.Value;
					break;
			}
		}

		protected void ddlUsage_DataBound(object sender, EventArgs e)
		{
			var ddl = sender as ASPxComboBox;
			// Falls back to the first item whenever binding leaves nothing selected.
			if (ddl.SelectedIndex < 0) ddl.SelectedIndex = 0;
		}

		protected void ddlGeneric_DataBound(object sender, EventArgs e)
		{
			var ddl = sender as ASPxComboBox;
			// Same first-item fallback, used by the other lookup combo boxes.
			if (ddl.SelectedIndex < 0) ddl.SelectedIndex = 0;
		}

		protected void ddlEnergyType_DataBound(object sender, EventArgs e)
		{
			var ddl = sender as ASPxComboBox;
			if (ddl.SelectedIndex < 0) ddl.SelectedIndex = 0;
			// Points the unit data source at this type's units, so a later bind of the usage unit
			// list shows matching units.
			BindUsageUnits(Convert.ToInt32(ddl.Value));
		}

		protected void txtSourceEnergyFactor_DataBound(object sender, EventArgs e)
		{
			var txt = sender as ASPxTextBox;
            if (txt.Text == string.Empty)
            {
                // Only bind the box if there is nothing listed from the database. 
                
                var ddlStreamType = gridEnergyStream.FindEditFormTemplateControl("ddlEnergyType") as ASPxComboBox;
                // BindDefaultSourceEnergyFactor finds the factor box again by name in the edit
                // form and writes the type's default from settings.
                if (ddlStreamType.Value != null)
                    BindDefaultSourceEnergyFactor(Convert.ToInt32(ddlStreamType.Value));
            }
		}

		protected void txtHHV_DataBound(object sender, EventArgs e)
		{
			var txt = sender as ASPxTextBox;
			var ddlFuelSelect = gridEnergyStream.FindEditFormTemplateControl("ddlFuelType") as ASPxComboBox;

			// Unlike the factor box, the heating value box is overwritten with the fuel's
			// Default_Heating_Value whenever a fuel is selected. When the lookup returns no row,
			// the text is left as it was.
			if (ddlFuelSelect.Value != null)
			{
				using (
					IDataReader rd = Lookups.SingleFuel(Data.Properties.Settings.Default.ToolID,
					                                    Convert.ToInt32(ddlFuelSelect.Value)))
				{
					if (rd.Read())
					{
						txt.Text = Convert.ToString(rd["Default_Heating_Value"]);
					}
					if (!rd.IsClosed)
						rd.Close();
				}
			}
		}

		protected void ddlHHV_DataBound(object sender, EventArgs e)
		{
			var ddl = sender as ASPxComboBox;
			var ddlFuelSelect = gridEnergyStream.FindEditFormTemplateControl("ddlFuelType") as ASPxComboBox;

			if (ddlFuelSelect.Value != null)
			{
				// The fuel's default heating value unit is applied only when binding left no unit
				// selected, so a unit already chosen is kept.
				if (ddl.SelectedIndex < 0)
				{
					using (
						IDataReader rd = Lookups.SingleFuel(Data.Properties.Settings.Default.ToolID,
						                                    Convert.ToInt32(ddlFuelSelect.Value)))
					{
						if (rd.Read())
						{
							ddl.Value = rd["Heating_Value_Unit_ID"].GetValueOrNull<int>();
						}

						if (!rd.IsClosed)
							rd.Close();
					}
				}
			}
		}

		#endregion

		#region Button Events

		protected void btnPrev_Click(object sender, EventArgs e)
		{
			// Goes back to step four without writing the case. Grid edits already reached
			// CurrentCaseXML when they were made.
			stepNav.ChangeStep(StepNavigator.Step.Four);
		}

		protected void btnSaveXML_Click(object sender, EventArgs e)
		{
			// Sends the current case as XML to the browser as a file named OfflineCase.EPEP;
			// nothing goes to the server.
			Util.StreamFileToClient(_currentCase.ConvertToXml(), "OfflineCase.EPEP");
		}

		protected void btnNext_Click(object sender, EventArgs e)
		{
			// UpdateEdit commits a row still open in the edit form, through the row events above,
			// before the case is adjusted and saved.
			gridEnergyStream.UpdateEdit();
			// SetCaseInfo changes EnergyDistribution, so it must run before the XML is taken.
			SetCaseInfo();
			CurrentCaseXML = _currentCase.ConvertToXml();
			if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
			{
				_currentCase.SaveToServer();
			}

			// Navigation happens after the save, whether or not the case went to the server.
			stepNav.ChangeStep(StepNavigator.Step.Six);
		}
		
		#endregion

		#region Helper Methods

		/// <summary>
		/// Method that returns the Unit Name based on the UnitID
		/// </summary>
		protected string GetLookupName(object unitID)
		{
			//Return a UnitName from one of 2 reasons
			if (unitID != null && !Convert.IsDBNull(unitID))
			{
				// Each call opens a lookup reader for one unit. A null or DBNull ID, or an ID with
				// no row, yields an empty string.
				using (IDataReader rd = Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, Convert.ToInt32(unitID)))
				{
					if (rd.Read())
					{
						return Convert.ToString(rd["Name"]);
					}
				}
			}
			return string.Empty;
		}

		protected string GetFuelName(object fuelID)
		{
			if (fuelID != null && !Convert.IsDBNull(fuelID))
			{
				// Same pattern as GetLookupName, for fuel names.
				using (IDataReader rd = Lookups.SingleFuel(Data.Properties.Settings.Default.ToolID, Convert.ToInt32(fuelID)))
				{
					if (rd.Read())
					{
						return Convert.ToString(rd["Name"]);
					}
				}
			}
			return string.Empty;
		}

		protected string GetEnergyName(object energyStreamTypeID)
		{
			if (energyStreamTypeID != null && !Convert.IsDBNull(energyStreamTypeID))
			{
				// Only types 5, 6 and 7 have names, taken from the page's resource strings; any
				// other ID gives an empty string.
				switch (Convert.ToInt32(energyStreamTypeID))
				{
					case 5:
						return Resources.EPEP_SuppliedEnergyResource.Electricity;
					case 6:
						return Resources.EPEP_SuppliedEnergyResource.Fuel;
					case 7:
						return Resources.EPEP_SuppliedEnergyResource.Steam;
				}
			}
			return string.Empty;
		}

		private void BindUsageUnits(int StreamTypeID)
		{
			// An unknown type leaves the unit type name empty, so the unit lookup is queried with
			// an empty UnitTypeName.
			string unitType = string.Empty;
			switch (StreamTypeID)
			{
				case 5:
					unitType = "Electricity";
					break;
				case 6:
					unitType = "Fuel";
					break;
				case 7:
					unitType = "SteamUnit";
					break;
			}
			// ToolID is set again together with the unit type, because this runs from callbacks
			// and DataBound handlers as well as after Page_Init.
			dsLookupUnits.SelectParameters["ToolID"].DefaultValue = Data.Properties.Settings.Default.ToolID.ToString();
			dsLookupUnits.SelectParameters["UnitTypeName"].DefaultValue = unitType;
		}

		private void BindDefaultSourceEnergyFactor(int StreamTypeID)
		{
			// Overwrites the factor box with the type's default from settings. Types other than 5,
			// 6 and 7 leave the box unchanged.
			var txtEnergyFactor = gridEnergyStream.FindEditFormTemplateControl("txtSourceEnergyFactor") as ASPxTextBox;
			switch (StreamTypeID)
			{
				case 5:
					txtEnergyFactor.Text = Convert.ToString(Data.Properties.Settings.Default.ElectricSourceEnergyFactor);
					break;
				case 6:
					txtEnergyFactor.Text = Convert.ToString(Data.Properties.Settings.Default.FuelSourceEnergyFactor);
					break;
				case 7:
					txtEnergyFactor.Text = Convert.ToString(Data.Properties.Settings.Default.SteamSourceEnergyFactor);
					break;
			}
		}
		
        private void SetCaseInfo()
        {
            // These check boxes are created in code and not added to the page. They only record,
            // for each energy system, whether columns 2 to 12 of the first EnergySystems row equal
            // 1.
            var cbCHP = new ASPxCheckBox();
            var cbCompAir = new ASPxCheckBox();
            var cbElectro = new ASPxCheckBox();
            var cbFans = new ASPxCheckBox();
            var cbFacilities = new ASPxCheckBox();
            var cbHandling = new ASPxCheckBox();
            var cbProcessing = new ASPxCheckBox();
            var cbPCooling = new ASPxCheckBox();
            var cbPHeating = new ASPxCheckBox();
            var cbPumps = new ASPxCheckBox();
            var cbSteam = new ASPxCheckBox();

            // Equals(1) compares with a boxed Int32, so it is true only when the cell holds an int
            // of value 1; DBNull, 0 or a value of another numeric type counts as unchecked. The
            // first EnergySystems row must exist.
            if (_currentCase.EnergySystems.Rows[0][2].Equals(1))
            {
                cbCHP.Checked = true;
            }
            else
                cbCHP.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][3].Equals(1))
            {
                cbCompAir.Checked = true;
            }
            else
                cbCompAir.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][4].Equals(1))
            {
                cbElectro.Checked = true;
            }
            else
                cbElectro.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][5].Equals(1))
            {
                cbFans.Checked = true;
            }
            else
                cbFans.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][6].Equals(1))
            {
                cbFacilities.Checked = true;
            }
            else
                cbFacilities.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][7].Equals(1))
            {
                cbHandling.Checked = true;
            }
            else
                cbHandling.Checked = false;
            
            if (_currentCase.EnergySystems.Rows[0][8].Equals(1))
            {
                cbProcessing.Checked = true;
            }
            else
                cbProcessing.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][9].Equals(1))
            {
                cbPCooling.Checked = true;
            }
            else
                cbPCooling.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][10].Equals(1))
            {
                cbPHeating.Checked = true;
            }
            else
                cbPHeating.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][11].Equals(1))
            {
                cbPumps.Checked = true;
            }
            else
                cbPumps.Checked = false;

            if (_currentCase.EnergySystems.Rows[0][12].Equals(1))
            {
                cbSteam.Checked = true;
            }
            else
                cbSteam.Checked = false;

            // Each distribution row gets the shares of unselected systems set to 0, and then Other
            // is recomputed. For a total of 100 with CombinedHeatAndPower 30, Pumps 20 and every
            // other share 0, Other becomes 100 - 50 = 50.
            foreach (DataRow row in _currentCase.EnergyDistribution.Rows)
            {
                //checks if any of the boxes have been checked. If they've been unchecked this
                //will put a 0 in for every field, clearing them of previously inputed info. 
                if (cbCHP.Checked == false)
                    row["CombinedHeatAndPower"] = 0;
                if (cbCompAir.Checked == false)
                    row["CompressedAir"] = 0;
                if (cbElectro.Checked == false)
                    row["ElectrochemicalProcesses"] = 0;
                if (cbFans.Checked == false)
                    row["FansAndBlowers"] = 0;
                if (cbFacilities.Checked == false)
                    row["IndustrialFacilities"] = 0;
                if (cbHandling.Checked == false)
                    row["MaterialsHandling"] = 0;
                if (cbProcessing.Checked == false)
                    row["MaterialsProcessing"] = 0;
                if (cbPCooling.Checked == false)
                    row["ProcessCooling"] = 0;
                if (cbPHeating.Checked == false)
                    row["ProcessHeating"] = 0;
                if (cbPumps.Checked == false)
                    row["Pumps"] = 0;
                if (cbSteam.Checked == false)
                    row["SteamGeneration"] = 0;

                //adds all of the current checked boxes up and subtracts the total to
                //figure out what the "other" field should be; with a share or the total unknown, so is "other"
                row["Other"] = (object)(row["TotalAnnualQuantity"].GetValueOrNull<double>()
                                        - (row["CombinedHeatAndPower"].GetValueOrNull<double>() + 
                                           row["CompressedAir"].GetValueOrNull<double>() +
                                           row["ElectrochemicalProcesses"].GetValueOrNull<double>() +
                                           row["FansAndBlowers"].GetValueOrNull<double>() +
                                           row["IndustrialFacilities"].GetValueOrNull<double>() +
                                           row["MaterialsHandling"].GetValueOrNull<double>() +
                                           row["MaterialsProcessing"].GetValueOrNull<double>() +
                                           row["ProcessCooling"].GetValueOrNull<double>() +
                                           row["ProcessHeating"].GetValueOrNull<double>() +
                                           row["Pumps"].GetValueOrNull<double>() +
                                           row["SteamGeneration"].GetValueOrNull<double>())) ?? DBNull.Value;
            }
        }

	    private void BindGrid()
		{
			// The grid shows the case's in-memory SuppliedEnergy table directly, so row changes
			// appear when Page_Init binds it again.
			gridEnergyStream.DataSource = _currentCase.SuppliedEnergy;
			gridEnergyStream.DataBind();
		}

		#endregion
	}
}
