/*
 * Edits one ExclusionPeriod in a dialog. BindData spreads the period's fields over a type combo
 * and its controls, ValidateData checks what the user chose, and UnbindData writes the controls
 * back into the same Exclusion object. The cboDoNotTrigger index is the key the three methods
 * agree on: 1 a specific day, 2 weekdays, 3 months, 4 a time range and 5 holidays, while 0 never
 * passes validation. Days, months, ordinals and times are kept as strings, and the expression
 * checkboxes switch a date or time between its editor and %DateSerial/%TimeSerial text. OK
 * validates, unbinds and closes the parent window with true, and Cancel closes it with false
 * without writing anything.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Utilities.v11;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.RepositoryUCs
{
	public partial class ExclusionDetailUC : UCBase
	{
		/// <summary>
		/// The period being edited. The caller may set it before BindData. UnbindData writes into
		/// this same instance rather than creating a new one.
		/// </summary>
		public ExclusionPeriod Exclusion { get; set; }

		public ExclusionDetailUC()
		{
			InitializeComponent();
		}

		public override void BindData()
		{
			// With no period given, a fresh one of type Secondly is made. That type reaches the
			// default branch below, so the combo starts on index 0, which ValidateData rejects
			// until the user picks a type.
			if (Exclusion == null)
			{
				Exclusion = new BelveNex.Constructs.v11.ExclusionPeriod
				{
					ScheduleType = ScheduleType.Secondly
				};

			}

			// Runs before the switch, so it first sets the country combo to index 0 and the
			// Holidays case can then replace that with the stored country.
			PopulateHolidayCountries();

			switch (Exclusion.ScheduleType)
			{
				case ScheduleType.Specific:
					// The Specific type carries two editor modes. A non-empty Day means a single
					// day (index 1). An empty Day means a time range (index 4), because UnbindData
					// saves index 4 as Specific with Day cleared.
					if (Exclusion.Day != string.Empty)
					{
						cboDoNotTrigger.SelectedIndex = 1;
						// A day that is no date is an expression: its box is ticked and it is shown.
						DateTime? ExDate = Utility.GetExclusionDay(Exclusion.Day);
						chkExcludeDayExpression.IsChecked = !ExDate.HasValue;
						if (ExDate.HasValue) dateExcludeDay.SelectedDate = ExDate;
						else txtExcludeDay.Text = Exclusion.Day;
					}
					else
					{
						//Time Range
						cboDoNotTrigger.SelectedIndex = 4;
					}
					break;

				case ScheduleType.Weekly:
					cboDoNotTrigger.SelectedIndex = 2;
					//Reset the Check boxes
					SetStateOfAllDays(false);

					//Set Check marks
					foreach (string Day in Exclusion.Weeks)
					{
						// The boxes were all cleared above, so only the names listed in Weeks stay
						// ticked. Names are compared in lower case, and anything that is not an
						// English weekday name is ignored.
						if (Day.ToLower() == "monday") chkMonday.IsChecked = true;
						else if (Day.ToLower() == "tuesday") chkTuesday.IsChecked = true;
						else if (Day.ToLower() == "wednesday") chkWednesday.IsChecked = true;
						else if (Day.ToLower() == "thursday") chkThursday.IsChecked = true;
						else if (Day.ToLower() == "friday") chkFriday.IsChecked = true;
						else if (Day.ToLower() == "saturday") chkSaturday.IsChecked = true;
						else if (Day.ToLower() == "sunday") chkSunday.IsChecked = true;
					}
					break;

				case ScheduleType.Monthly:
					cboDoNotTrigger.SelectedIndex = 3;
					// Clears every month before ticking the stored ones. The comparisons below use
					// upper case, so the lower-case names that UnbindData saves match.
					SetAllMonthStates(false);

					foreach (string Month in Exclusion.Months)
					{
						if (Month.ToUpper() == "JANUARY") chkJanuary.IsChecked = true;
						if (Month.ToUpper() == "FEBRUARY") chkFebruary.IsChecked = true;
						if (Month.ToUpper() == "MARCH") chkMarch.IsChecked = true;
						if (Month.ToUpper() == "APRIL") chkApril.IsChecked = true;
						if (Month.ToUpper() == "MAY") chkMay.IsChecked = true;
						if (Month.ToUpper() == "JUNE") chkJune.IsChecked = true;
						if (Month.ToUpper() == "JULY") chkJuly.IsChecked = true;
						if (Month.ToUpper() == "AUGUST") chkAugust.IsChecked = true;
						if (Month.ToUpper() == "SEPTEMBER") chkSeptember.IsChecked = true;
						if (Month.ToUpper() == "OCTOBER") chkOctober.IsChecked = true;
						if (Month.ToUpper() == "NOVEMBER") chkNovember.IsChecked = true;
						if (Month.ToUpper() == "DECEMBER") chkDecember.IsChecked = true;
					}

					// Fills the summary label from the boxes just ticked, for example "(Jan, Mar)"
					// or "(All months)".
					lblSelectedMonths.Text = string.Format("({0})", GetSelectedMonthsString());

					switch (Exclusion.Scalar)
					{
						case MonthlyScheduleDay.Day:
							// Frequency is either "last" in any case or a number as text. For
							// example, "15" ticks radDay and puts 15 into numDay, because
							// Convert.ToDecimal needs a numeric string here.
							if (Exclusion.Frequency.ToUpper() == "LAST")
							{
								radLastDay.IsChecked = true;
							}
							else
							{
								radDay.IsChecked = true;
								numDay.Value = Convert.ToDecimal(Exclusion.Frequency);
							}
							break;

						case MonthlyScheduleDay.WeekDay:

							if (Exclusion.Frequency.ToUpper() == "LAST")
							{
								radLastWorkDay.IsChecked = true;
							}
							else
							{
								radWorkDay.IsChecked = true;
								// Same split as the Day case, but this sets the working-day radio
								// buttons and numeric box.
								numWorkfDay.Value = Convert.ToDecimal(Exclusion.Frequency);
							}
							break;

						case MonthlyScheduleDay.Monday:
							// Each weekday scalar selects the ordinal radio button and maps to a
							// cboOrdinalDay index: Monday is 0 through Sunday 6. This is the same
							// order UnbindData reads back, so the two mappings must change
							// together.
							radOrdinal.IsChecked = true;
							SetWeeklyIntervalComboByString(Exclusion.Frequency);
							cboOrdinalDay.SelectedIndex = 0;
							break;

						case MonthlyScheduleDay.Tuesday:
							radOrdinal.IsChecked = true;
							SetWeeklyIntervalComboByString(Exclusion.Frequency);
							cboOrdinalDay.SelectedIndex = 1;
							break;

						case MonthlyScheduleDay.Wednesday:
							radOrdinal.IsChecked = true;
							SetWeeklyIntervalComboByString(Exclusion.Frequency);
							cboOrdinalDay.SelectedIndex = 2;
							break;

						case MonthlyScheduleDay.Thursday:
							radOrdinal.IsChecked = true;
							SetWeeklyIntervalComboByString(Exclusion.Frequency);
							cboOrdinalDay.SelectedIndex = 3;
							break;

						case MonthlyScheduleDay.Friday:
							radOrdinal.IsChecked = true;
							SetWeeklyIntervalComboByString(Exclusion.Frequency);
							cboOrdinalDay.SelectedIndex = 4;
							break;

						case MonthlyScheduleDay.Saturday:
							radOrdinal.IsChecked = true;
							SetWeeklyIntervalComboByString(Exclusion.Frequency);
							cboOrdinalDay.SelectedIndex = 5;
							break;

						case MonthlyScheduleDay.Sunday:
							radOrdinal.IsChecked = true;
							SetWeeklyIntervalComboByString(Exclusion.Frequency);
							cboOrdinalDay.SelectedIndex = 6;
							break;
					}

					break;

				case ScheduleType.Holidays:
					cboDoNotTrigger.SelectedIndex = 5;
					// Picks the stored country from the list filled by PopulateHolidayCountries,
					// replacing the index 0 that method set.
					cboCountry.SelectedItem = Exclusion.HolidayCountry;
					break;

				default:
					// Any other schedule type, including the default Secondly, has no editor here
					// and shows as the placeholder index 0.
					cboDoNotTrigger.SelectedIndex = 0;
					break;
			}

			// An empty StartTime means the start of the day and an empty EndTime means 23:59:59.
			// These are the same defaults that UnbindData leaves unsaved. A time that is no time is
			// an expression: its box is ticked and it is shown, and the editor keeps the default.
			TimeSpan time;
			// A stored "08:30" parses to 8 h 30 min, so the editor shows today at 08:30. Only the
			// time of day is used later.
			if (TimeSpan.TryParse(Exclusion.StartTime, out time))
			{
				timeFrom.Value = DateTime.Today + time;
			}
			else
			{
				timeFrom.Value = DateTime.Today;
				chkFromExpression.IsChecked = !string.IsNullOrEmpty(Exclusion.StartTime);
				if (chkFromExpression.IsChecked.Value) txtFromExpression.Text = Exclusion.StartTime;
			}

			if (TimeSpan.TryParse(Exclusion.EndTime, out time))
			{
				timeTo.Value = DateTime.Today + time;
			}
			else
			{
				// Also used when EndTime holds an expression, so the editor keeps the end-of-day
				// default behind the ticked box.
				timeTo.Value = DateTime.Today + new TimeSpan(23, 59, 59);
				chkToExpression.IsChecked = !string.IsNullOrEmpty(Exclusion.EndTime);
				if (chkToExpression.IsChecked.Value) txtToExpression.Text = Exclusion.EndTime;
			}
			
		
		}

		public override void UnbindData()
		{
			//Always clear out current start and end times
            Exclusion.StartTime = string.Empty;
            Exclusion.EndTime = string.Empty;
            // Day is cleared too, so a time range (index 4) is saved with an empty Day. That is
            // how BindData tells a range apart from a specific day.
            Exclusion.Day = string.Empty;

			if (pnlTimeRange.IsEnabled)
			{
				//Only set start and end times if they are different from the default
				if (timeFrom.Value.Value.TimeOfDay != new TimeSpan(0, 0, 0)
					|| timeTo.Value.Value.TimeOfDay != new TimeSpan(23, 59, 59)
					|| chkFromExpression.IsChecked.Value || chkToExpression.IsChecked.Value)
				{
					// For example, 08:00 to 17:00 differs from the default, so both times are
					// saved. A range of exactly 00:00:00 to 23:59:59 with no expression leaves
					// both empty.
					Exclusion.StartTime = GetTimeString(chkFromExpression, txtFromExpression, timeFrom.Value.Value);
					Exclusion.EndTime = GetTimeString(chkToExpression, txtToExpression, timeTo.Value.Value);
				}
			}

			// Only indexes 1 to 5 write a type. Weeks, Months, Scalar and Frequency are
			// overwritten only by their own branch, so fields of other types keep their earlier
			// values.
			switch (cboDoNotTrigger.SelectedIndex)
			{
				case 1:
					Exclusion.ScheduleType = ScheduleType.Specific;
					// A ticked "Use expression" saves the expression as typed.
					if (chkExcludeDayExpression.IsChecked.Value)
					{
						Exclusion.Day = txtExcludeDay.Text.Trim();
						break;
					}
                    // SelectedDate must hold a value here. ValidateData case 1 checks this, and
                    // btnOK_Click always validates before it unbinds.
                    DateTime dt = dateExcludeDay.SelectedDate.Value;
                    string dtString = StringManager.ConvertDateTimeToString(dt);
                    Exclusion.Day = dtString;
					break;

				case 2:
					Exclusion.ScheduleType = ScheduleType.Weekly;
					// Rebuilt from scratch in Monday-to-Sunday order with lower-case names, the
					// form BindData compares against.
					Exclusion.Weeks.Clear();

					if (chkMonday.IsChecked == true) Exclusion.Weeks.Add("monday");
					if (chkTuesday.IsChecked == true) Exclusion.Weeks.Add("tuesday");
					if (chkWednesday.IsChecked == true) Exclusion.Weeks.Add("wednesday");
					if (chkThursday.IsChecked == true) Exclusion.Weeks.Add("thursday");
					if (chkFriday.IsChecked == true) Exclusion.Weeks.Add("friday");
					if (chkSaturday.IsChecked == true) Exclusion.Weeks.Add("saturday");
					if (chkSunday.IsChecked == true) Exclusion.Weeks.Add("sunday");

					break;

				case 3:
					Exclusion.ScheduleType = ScheduleType.Monthly;

					// Rebuilt from the twelve boxes in calendar order with lower-case names.
					Exclusion.Months.Clear();

					if (chkJanuary.IsChecked.Value) Exclusion.Months.Add("january");
					if (chkFebruary.IsChecked.Value) Exclusion.Months.Add("february");
					if (chkMarch.IsChecked.Value) Exclusion.Months.Add("march");
					if (chkApril.IsChecked.Value) Exclusion.Months.Add("april");
					if (chkMay.IsChecked.Value) Exclusion.Months.Add("may");
					if (chkJune.IsChecked.Value) Exclusion.Months.Add("june");
					if (chkJuly.IsChecked.Value) Exclusion.Months.Add("july");
					if (chkAugust.IsChecked.Value) Exclusion.Months.Add("august");
					if (chkSeptember.IsChecked.Value) Exclusion.Months.Add("september");
					if (chkOctober.IsChecked.Value) Exclusion.Months.Add("october");
					if (chkNovember.IsChecked.Value) Exclusion.Months.Add("november");
					if (chkDecember.IsChecked.Value) Exclusion.Months.Add("december");

					//Set Schedule day and Frequency
					if (radDay.IsChecked == true)
					{
						// The radio buttons are tested in this order and the first ticked one
						// wins. Each break leaves the whole switch, so the ordinal branch runs
						// only when none of the four above is ticked.
						Exclusion.Scalar = MonthlyScheduleDay.Day;
						Exclusion.Frequency = numDay.Value.ToString();
						break;
					}

					if (radLastDay.IsChecked == true)
					{
						Exclusion.Scalar = MonthlyScheduleDay.Day;
						Exclusion.Frequency = "last";
						break;
					}

					if (radWorkDay.IsChecked == true)
					{
						Exclusion.Scalar = MonthlyScheduleDay.WeekDay;
						Exclusion.Frequency = numWorkfDay.Value.ToString();
						break;
					}

					if (radLastWorkDay.IsChecked == true)
					{
						Exclusion.Scalar = MonthlyScheduleDay.WeekDay;
						Exclusion.Frequency = "last";
						break;
					}

					// The ordinal combo maps to words: index 0 is "first" through 3 "fourth", and
					// 4 is "last". The day combo maps 0 to Monday through 6 to Sunday, the inverse
					// of BindData.
					if (radOrdinal.IsChecked == true)
					{
						//Set frequency
						switch (cboOrdinal.SelectedIndex)
						{
							case 0:
								Exclusion.Frequency = "first";
								break;
							case 1:
								Exclusion.Frequency = "second";
								break;
							case 2:
								Exclusion.Frequency = "third";
								break;
							case 3:
								Exclusion.Frequency = "fourth";
								break;
							case 4:
								Exclusion.Frequency = "last";
								break;
						}

						//Set Weekday
						switch (cboOrdinalDay.SelectedIndex)
						{
							case 0:
								Exclusion.Scalar = MonthlyScheduleDay.Monday;
								break;

							case 1:
								Exclusion.Scalar = MonthlyScheduleDay.Tuesday;
								break;

							case 2:
								Exclusion.Scalar = MonthlyScheduleDay.Wednesday;
								break;

							case 3:
								Exclusion.Scalar = MonthlyScheduleDay.Thursday;
								break;

							case 4:
								Exclusion.Scalar = MonthlyScheduleDay.Friday;
								break;

							case 5:
								Exclusion.Scalar = MonthlyScheduleDay.Saturday;
								break;

							case 6:
								Exclusion.Scalar = MonthlyScheduleDay.Sunday;
								break;
						}
					}

					break;

				case 4:
					// Saved as Specific with Day left empty by the clearing above. Both times are
					// written even when they equal the defaults, so the range is never read back
					// as empty.
					Exclusion.ScheduleType = ScheduleType.Specific;

					Exclusion.StartTime = GetTimeString(chkFromExpression, txtFromExpression, timeFrom.Value.Value);
					Exclusion.EndTime = GetTimeString(chkToExpression, txtToExpression, timeTo.Value.Value);
					break;

				case 5:
					Exclusion.ScheduleType = ScheduleType.Holidays;
					// Saves the shown text of the country combo. BindData later selects the item
					// equal to that text.
					Exclusion.HolidayCountry = cboCountry.Text;
					break;
			}

		}

		public override bool ValidateData()
		{
			// Each index has its own rule. The index 0 placeholder falls to default and is always
			// rejected.
			switch (cboDoNotTrigger.SelectedIndex)
			{
				case 1:
					// A ticked "Use expression" needs the expression, otherwise a date.
					if (chkExcludeDayExpression.IsChecked.Value ? txtExcludeDay.Text.Trim().Length == 0 : dateExcludeDay.SelectedDate == null)
					{
					    MessageBox.Show(
					        R.TriggersScheduleWatcherExcludeDetailValidationNoDates, R.TriggersScheduleWatcherExcludeDetailTitle,
					        MessageBoxButton.OK, MessageBoxImage.Hand);
						// Focus goes to the date picker even when the expression box is the empty
						// field.
						dateExcludeDay.Focus();
						return false;
					}
					break;

				case 2:
				    // At least one weekday must be ticked, or the weekly exclusion would cover no
				    // day.
				    if (chkMonday.IsChecked == false
				        && chkTuesday.IsChecked == false
				        && chkWednesday.IsChecked == false
				        && chkThursday.IsChecked == false
				        && chkFriday.IsChecked == false
				        && chkSaturday.IsChecked == false
				        && chkSunday.IsChecked == false)
				    {
				        MessageBox.Show(R.TriggersScheduleWatcherExcludeDetailValidationNoWeekDay, R.TriggersScheduleWatcherExcludeDetailTitle,
				            MessageBoxButton.OK, MessageBoxImage.Hand);
				        return false;
				    }
				    break;

				case 3:
                    if (!chkJanuary.IsChecked.Value && !chkFebruary.IsChecked.Value && !chkMarch.IsChecked.Value && !chkApril.IsChecked.Value 
                        && !chkMay.IsChecked.Value && !chkJune.IsChecked.Value && !chkJuly.IsChecked.Value && !chkAugust.IsChecked.Value
								&& !chkSeptember.IsChecked.Value && !chkOctober.IsChecked.Value && !chkNovember.IsChecked.Value && !chkDecember.IsChecked.Value)
					{
					    MessageBox.Show(R.TriggersScheduleWatcherExcludeDetailValidationNoMonth, R.TriggersScheduleWatcherExcludeDetailTitle,
					        MessageBoxButton.OK, MessageBoxImage.Hand);
						return false;
					}

					break;

				// A time range needs no extra check here. The From/To order check below still
				// applies to it.
				case 4:
					//this is a valid sched type
					break;

				case 5:
					if (cboCountry.SelectedIndex < 0)
					{
                        MessageBox.Show(R.TriggersScheduleWatcherExcludeDetailValidationNoCountry, R.TriggersScheduleWatcherExcludeDetailTitle,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
						cboCountry.Focus();
						return false;
					}

					break;

				default:
                    MessageBox.Show(R.TriggersScheduleWatcherExcludeDetailValidationNoDates, R.TriggersScheduleWatcherExcludeDetailTitle,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
			}

			// From must not be later than To, and equal times pass. A range that crosses midnight,
			// such as 22:00 to 02:00, is rejected. An expression is not compared.
			if (pnlTimeRange.IsEnabled && !chkFromExpression.IsChecked.Value && !chkToExpression.IsChecked.Value)
			{
				// Compares only TimeOfDay, so the date part of the editors plays no role.
				// ExpressionToTime's fixed date is harmless here.
				if (timeFrom.Value.Value.TimeOfDay > timeTo.Value.Value.TimeOfDay)
				{
                    MessageBox.Show(R.TriggersScheduleWatcherExcludeDetailValidationFromEarlier, R.TriggersScheduleWatcherExcludeDetailTitle,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
					timeFrom.Focus();
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A From or To time as it is saved: the expression when its box is ticked, otherwise the
		/// editor's time.
		/// </summary>
		private static string GetTimeString(CheckBox chkExpression, TextBox txtExpression, DateTime time)
		{
			return chkExpression.IsChecked.Value ? txtExpression.Text.Trim() : StringManager.ConvertTimeToString(time);
		}

		private void PopulateHolidayCountries()
		{
			// The country list is loaded only while the combo is empty, so repeated BindData calls
			// fetch server properties once.
			if (cboCountry.Items.Count == 0)
			{
				cboCountry.Items.Clear();
				// CurrentConstruct is cleared before the fetch, and the cast below reads whatever
				// the fetch left there.
				m_OperationManager.CurrentConstruct = null;
				m_OperationManager.FetchConstruct(ConstructType.ServerProperties, this.m_OperationManager.CurrentConstructInfo.ID);
				ServerPropertiesConstruct spc = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
				List<string> Holidaylist = Utility.GenerateHolidayCategories(spc.DefaultHolidays);

				foreach (string country in Holidaylist)
				{
					cboCountry.Items.Add(country);
				}

				cboCountry.Items.SortDescriptions.Clear();
				// An empty property name sorts the strings by their own values, so countries show
				// alphabetically whatever order the holiday list had.
				cboCountry.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("", ListSortDirection.Ascending));
			}

			if (cboCountry.Items.Count > 0)
			{
				// Selects the first country as a default on every call. BindData's Holidays case
				// then overrides it with the stored one.
				cboCountry.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Sets all twelve month boxes at once, to clear them before the stored months are applied.
		/// </summary>
		private void SetAllMonthStates(bool Enabled)
		{
			chkJanuary.IsChecked = Enabled;
			chkFebruary.IsChecked = Enabled;
			chkMarch.IsChecked = Enabled;
			chkApril.IsChecked = Enabled;
			chkMay.IsChecked = Enabled;
			chkJune.IsChecked = Enabled;
			chkJuly.IsChecked = Enabled;
			chkAugust.IsChecked = Enabled;
			chkSeptember.IsChecked = Enabled;
			chkOctober.IsChecked = Enabled;
			chkNovember.IsChecked = Enabled;
			chkDecember.IsChecked = Enabled;
		}

		/// <summary>
		/// Sets all seven weekday boxes at once, to clear them before the stored days are applied.
		/// </summary>
		private void SetStateOfAllDays(bool SelectState)
		{
			chkMonday.IsChecked = SelectState;
			chkTuesday.IsChecked = SelectState;
			chkWednesday.IsChecked = SelectState;
			chkThursday.IsChecked = SelectState;
			chkFriday.IsChecked = SelectState;
			chkSaturday.IsChecked = SelectState;
			chkSunday.IsChecked = SelectState;
		}

		private void SetWeeklyIntervalComboByString(string IntervalString)
		{
			try
			{
				// Stored frequencies may be numbers from one. For example, "2" selects index 2,
				// then steps back to index 1 ("second").
				cboOrdinal.SelectedIndex = Convert.ToInt32(IntervalString);
				cboOrdinal.SelectedIndex -= 1;
			}
			catch
			{
				// Text that is not a number lands here. It starts at "first" and then matches the
				// ordinal words in any case, so an unknown word stays on "first".
				string IntUp = IntervalString.ToUpper();
				cboOrdinal.SelectedIndex = 0;

				if (IntUp == "FIRST") cboOrdinal.SelectedIndex = 0;
				if (IntUp == "SECOND") cboOrdinal.SelectedIndex = 1;
				if (IntUp == "THIRD") cboOrdinal.SelectedIndex = 2;
				if (IntUp == "FOURTH") cboOrdinal.SelectedIndex = 3;
                if (IntUp == "LAST") cboOrdinal.SelectedIndex = 4;
			}
		}

		private string GetSelectedMonthsString()
		{
			// When all twelve are ticked, the list is replaced by a single phrase.
			if (chkJanuary.IsChecked.Value && chkFebruary.IsChecked.Value && chkMarch.IsChecked.Value && chkApril.IsChecked.Value && chkMay.IsChecked.Value && chkJune.IsChecked.Value && chkJuly.IsChecked.Value && chkAugust.IsChecked.Value && chkSeptember.IsChecked.Value && chkOctober.IsChecked.Value && chkNovember.IsChecked.Value && chkDecember.IsChecked.Value)
			{
				return "All months";
			}
			else
			{
				// A DateTimeFormatInfo made with new uses invariant names, so the label shows
				// "Jan", "Feb" and so on whatever the user's culture.
				System.Globalization.DateTimeFormatInfo MonthInfo = new System.Globalization.DateTimeFormatInfo();
				StringBuilder MonthString = new StringBuilder();

				if (chkJanuary.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[0] + ", ");
				if (chkFebruary.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[1] + ", ");
				if (chkMarch.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[2] + ", ");
				if (chkApril.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[3] + ", ");
				if (chkMay.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[4] + ", ");
				if (chkJune.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[5] + ", ");
				if (chkJuly.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[6] + ", ");
				if (chkAugust.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[7] + ", ");
				if (chkSeptember.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[8] + ", ");
				if (chkOctober.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[9] + ", ");
				if (chkNovember.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[10] + ", ");
				if (chkDecember.IsChecked.Value) MonthString.Append(MonthInfo.AbbreviatedMonthNames[11] + ", ");

				string tmpStr = MonthString.ToString();

				// Each name ends with ", ". For example, "Jan, Mar, " becomes "Jan, Mar" once the
				// last two characters are cut, and no ticked month gives "none".
				if (tmpStr == string.Empty) 
					tmpStr = "none";
				else 
					tmpStr = tmpStr.Substring(0, tmpStr.Length - 2);

				return tmpStr;
			}
		}

		private string DateToExpression(DateTime theDate)
		{
			// Writes year, month and day as plain numbers with no padding.
			return string.Format("%DateSerial({0},{1},{2})%", theDate.Year.ToString(), theDate.Month.ToString(), theDate.Day.ToString());
		}

		private string TimeToExpression(DateTime theTime)
		{
			// Writes plain numbers without padding, for example 08:05:00 becomes
			// %TimeSerial(8,5,0)%. ExpressionToTime's pattern accepts this form.
			return string.Format("%TimeSerial({0},{1},{2})%", theTime.Hour.ToString(), theTime.Minute.ToString(), theTime.Second.ToString());
		}

		private DateTime ExpressionToTime(string theExpression)
		{
			// Only this exact form is accepted: one or two digits per part and no spaces. Because
			// of that, the int.Parse calls below always get digits.
			bool bIsMatch = Regex.IsMatch(theExpression, @"^%TimeSerial\([0-9]{1,2},[0-9]{1,2},[0-9]{1,2}\)%\z");
			DateTime time;
			if (bIsMatch)
			{
				StringBuilder sb = new StringBuilder(theExpression);
				sb.Replace("%", "");
				sb.Replace("TimeSerial", "");
				sb.Replace("(", "");
				sb.Replace(")", "");
				String[] sarr = sb.ToString().Split(new char[] { ',' });
				int Hour = int.Parse(sarr[0]);
				int Minute = int.Parse(sarr[1]);
				int Second = int.Parse(sarr[2]);
				try
				{
					// Parts that are digits but out of range, such as 25 hours, make the DateTime
					// constructor throw, and the result falls back to midnight on the same fixed
					// date.
					time = new DateTime(1899, 12, 30, Hour, Minute, Second);
				}
				catch (Exception)
				{
					time = new DateTime(1899, 12, 30, 0, 0, 0);
				}
			}
			else
			{
				time = new DateTime(1899, 12, 30, 0, 0, 0);
			}

			return time;
		}

		private void btnToday_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Puts today into whichever field is active: the picker, or the day expression
				// when its box is ticked.
				if (!chkExcludeDayExpression.IsChecked.Value)
					dateExcludeDay.SelectedDate = DateTime.Now.Date;
				else
					txtExcludeDay.Text = DateToExpression(DateTime.Now.Date);
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
			}
		}

		private void btnSelect_Click(object sender, RoutedEventArgs e)
		{
			pnlSelect.Visibility = Visibility.Collapsed;
			pnlMonths.Visibility = Visibility.Visible;
		}
		
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Validation must come first, because UnbindData reads SelectedDate.Value and the time
			// editors without checking them itself.
			if (ValidateData() == false) return;
			UnbindData();
			ParentWindow.DialogResult = true;
			ParentWindow.Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Closes without UnbindData, so the Exclusion object keeps whatever BindData left in
			// it.
			ParentWindow.DialogResult = false;
			ParentWindow.Close();
		}
		
		/// <summary>
		/// Ticking with a date set turns that date into a DateSerial expression. Unticking, or
		/// ticking with no date, resets the picker to today and does not parse the typed expression
		/// back.
		/// </summary>
		private void chkExcludeDayExpression_Clicked(object sender, RoutedEventArgs e)
		{
			//Converts the date to an expression equivalent
			if (chkExcludeDayExpression.IsChecked.Value && dateExcludeDay.SelectedDate.HasValue)
			{
				txtExcludeDay.Text = DateToExpression(dateExcludeDay.SelectedDate.Value);
			}
			else
			{
				//Sets date to today's date by default
				dateExcludeDay.SelectedDate = DateTime.Now.Date;
			}

		}

		/// <summary>
		/// Ticking turns the editor's time into a TimeSerial expression. Unticking parses it back,
		/// and text that does not match gives midnight.
		/// </summary>
		private void chkFromExpression_Clicked(object sender, RoutedEventArgs e)
		{
			if (chkFromExpression.IsChecked.Value)
			{
				txtFromExpression.Text = TimeToExpression(timeFrom.Value.Value);
			}
			else
			{
                timeFrom.Value = ExpressionToTime(txtFromExpression.Text.Trim());
			}
		}

		/// <summary>
		/// Works like the From handler. A To expression that does not match becomes midnight, not
		/// the 23:59:59 default.
		/// </summary>
		private void chkToExpression_Clicked(object sender, RoutedEventArgs e)
		{
			if (chkToExpression.IsChecked.Value)
			{
				txtToExpression.Text = TimeToExpression(timeTo.Value.Value);
			}
			else
			{
                timeTo.Value = ExpressionToTime(txtToExpression.Text.Trim());
			}
		}
	}
}
