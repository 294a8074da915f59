/*
 * Exports the default Outlook calendar to an iCalendar file and mails it to an address typed into
 * the form, or points the calendar folder's web view at a server address. Main opens a shared log
 * file in the working directory, runs the form and closes the log once the form exits, so both
 * click handlers rely on that static writer being open. The send handler reads each appointment's
 * properties by reflection through wrapper objects created by COM name. It converts those
 * properties into VEVENT blocks with the small format helpers, then attaches the file to a new
 * mail, sends it and starts a sync.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.IO;
using System.Reflection;

using Outlook;
using Redemption;

namespace OutlookConverter
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Shared by Main and the click handlers, and null until Main creates it; each write is
        /// followed by Flush so the log stays readable even if a later step throws.
        /// </summary>
        static StreamWriter log;

		private System.Windows.Forms.Button sendButton;
		private System.Windows.Forms.TextBox recipientAddress;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button installButton;
		private System.Windows.Forms.TextBox ipAddress;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		///  Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.sendButton = new System.Windows.Forms.Button();
            this.recipientAddress = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.installButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.ipAddress = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // sendButton
            // 
            this.sendButton.Location = new System.Drawing.Point(160, 88);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(88, 24);
            this.sendButton.TabIndex = 0;
            this.sendButton.Text = "Send Calendar";
            this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
            // 
            // recipientAddress
            // 
            this.recipientAddress.Location = new System.Drawing.Point(8, 48);
            this.recipientAddress.Name = "recipientAddress";
            this.recipientAddress.Size = new System.Drawing.Size(240, 20);
            this.recipientAddress.TabIndex = 1;
            this.recipientAddress.Text = "";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 23);
            this.label1.TabIndex = 2;
            this.label1.Text = "Send data to this e-mail address:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.recipientAddress);
            this.groupBox1.Controls.Add(this.sendButton);
            this.groupBox1.Location = new System.Drawing.Point(16, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 128);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Export calendar data";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ipAddress);
            this.groupBox2.Controls.Add(this.installButton);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(16, 160);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(264, 112);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Outlook setup";
            // 
            // installButton
            // 
            this.installButton.Location = new System.Drawing.Point(160, 72);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(88, 23);
            this.installButton.TabIndex = 1;
            this.installButton.Text = "Install";
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(216, 40);
            this.label2.TabIndex = 0;
            this.label2.Text = "To replace the old Outlook calendar with a link to vCAP enter the IP address of" +
                " the vCAP server and then click this button:";
            // 
            // ipAddress
            // 
            this.ipAddress.Location = new System.Drawing.Point(16, 72);
            this.ipAddress.Name = "ipAddress";
            this.ipAddress.Size = new System.Drawing.Size(120, 20);
            this.ipAddress.TabIndex = 2;
            this.ipAddress.Text = "127.0.0.1";
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(296, 286);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "Form1";
            this.Text = "Outlook to vCAP converter";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		[STAThread]
		static void Main() 
		{
            // CreateText overwrites any earlier outlook.log in the current working directory.
            log = File.CreateText("outlook.log");
            log.WriteLine("In Main");
            log.Flush();

            // Only exceptions that propagate out of Application.Run reach this handler; either way
            // the log is then closed.
            try
            {
                System.Windows.Forms.Application.Run(new Form1());
            }
            catch (System.Exception e)
            {
                log.WriteLine(e);
            }
            
            log.WriteLine("Leaving Main");
            log.Flush();
            log.Close();
		}

		private void sendButton_Click(object sender, System.EventArgs e)
		{
            log.WriteLine("Button clicked");
            log.Flush();

			Outlook.ApplicationClass app = new Outlook.ApplicationClass();

            log.WriteLine("Got application");
            log.Flush();

            Outlook.NameSpace ns = app.GetNamespace("MAPI");
            
            log.WriteLine("Got namespace");
            log.Flush();

            // Empty profile and password, with no dialog and no new session, so Outlook uses its
            // current session.
            ns.Logon("", "", false, false);
            
            log.WriteLine("Logged on");
            log.Flush();

            Outlook.MAPIFolder folder = ns.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

            log.WriteLine("Got calendar folder");
            log.Flush();

			folder.Items.IncludeRecurrences = true;

			// The same path is attached to the mail later, and each send overwrites the previous
			// export.
			string path = Environment.GetEnvironmentVariable("TEMP") + "\\outlook.ics";
			StreamWriter file = File.CreateText(path);
			file.WriteLine("BEGIN:VCALENDAR");
			file.WriteLine("CALSCALE:GREGORIAN");
			file.WriteLine("PRODID:-//Example Software//NONSGML vCAP Outlook Converter//EN");
			file.WriteLine("VERSION:2.0");

            log.WriteLine("About to iterate appointments");
            log.Flush();

			foreach (Outlook.AppointmentItem item in folder.Items)
			{
				// A new wrapper is created by COM name for every appointment and given the Outlook
				// item; all later property reads go through this wrapper.
				Redemption.SafeAppointmentItem appointment = (Redemption.SafeAppointmentItem)Microsoft.VisualBasic.Interaction.CreateObject("vCAPol.vCAPSafeAppointmentItem", "");
				appointment.Item = item;

                log.WriteLine("Got safe appointment through redemption");
                log.Flush();

				file.WriteLine("BEGIN:VEVENT");

				// All-day events use date-only values, eight digits in year, month, day order. A
				// recurring all-day event gets no DTEND, only DTSTART plus the RRULE written
				// below. GetPropValue returns null on failure, and unboxing null throws, so these
				// properties must be readable.
				if ((bool)GetPropValue(appointment, "AllDayEvent"))
                {
                    log.WriteLine("Detected all day event");
                    log.Flush();

					file.WriteLine("DTSTART;VALUE=DATE:" + FormatICalDate((DateTime)GetPropValue(appointment, "Start")));
					if (!(bool)GetPropValue(appointment, "IsRecurring"))
                    {
                        log.WriteLine("Detected non-recurring event");
                        log.Flush();

						file.WriteLine("DTEND;VALUE=DATE:" + FormatICalDate((DateTime)GetPropValue(appointment, "End")));
                    }
				}
				else
                {
                    log.WriteLine("Detected non 'all day' event");
                    log.Flush();

					// Timed events get both ends as local date-times with no zone suffix.
					file.WriteLine("DTSTART;VALUE=DATE-TIME:" + FormatICalDateTime((DateTime)GetPropValue(appointment, "Start")));
					file.WriteLine("DTEND;VALUE=DATE-TIME:" + FormatICalDateTime((DateTime)GetPropValue(appointment, "End")));
				}

				// The RRULE line follows DTSTART/DTEND inside the same VEVENT.
				if ((bool)GetPropValue(appointment, "IsRecurring"))
                {
                    log.WriteLine("Detected recurring event");
                    log.Flush();

					file.WriteLine(RecurrenceString(appointment));
                }

                log.WriteLine("Written start and end times");
                log.Flush();

                // The null test also covers a failed reflection read, since GetPropValue returns
                // null in that case.
                if ((string)GetPropValue(appointment, "Location") != null && ((string)GetPropValue(appointment, "Location")).Length > 0)
                {
                    log.WriteLine("Detected location");
                    log.Flush();
					file.WriteLine(WrapText(EscapeCharsFor2445("LOCATION:" + (string)GetPropValue(appointment, "Location"))));
                }

                log.WriteLine("Written location");
                log.Flush();

				// SUMMARY is written even when the subject is null, which gives just "SUMMARY:".
				file.WriteLine(WrapText(EscapeCharsFor2445("SUMMARY:" + (string)GetPropValue(appointment, "Subject"))));

                log.WriteLine("Written summary");
                log.Flush();

                // olNormal maps to PUBLIC and olConfidential to CONFIDENTIAL; every other
                // sensitivity value falls through to PRIVATE.
                if ((OlSensitivity)GetPropValue(appointment, "Sensitivity") == OlSensitivity.olNormal)
                {
                    log.WriteLine("Detected public class");
                    log.Flush();
					file.WriteLine("CLASS:PUBLIC");
                }
				else if ((OlSensitivity)GetPropValue(appointment, "Sensitivity") == OlSensitivity.olConfidential)
                {
                    log.WriteLine("Detected confidential class");
                    log.Flush();
					file.WriteLine("CLASS:CONFIDENTIAL");
                }
				else
                {
                    log.WriteLine("Detected private class");
                    log.Flush();
					file.WriteLine("CLASS:PRIVATE");
                }

                log.WriteLine("Written class");
                log.Flush();

                string description = (string)GetPropValue(appointment, "Body");

				if (description != null && description.Length > 0)
                {
                    log.WriteLine("Detected non-empty description");
                    log.Flush();
					// The emptiness test uses the reflected Body, but the written text comes from
					// the wrapper's Body member directly.
					file.WriteLine(WrapText(EscapeCharsFor2445("DESCRIPTION:" + appointment.Body)));
                }

                log.WriteLine("Written description");
                log.Flush();

				file.WriteLine("LAST-MODIFIED:" + FormatICalDateTime((DateTime)GetPropValue(appointment, "LastModificationTime")));

                log.WriteLine("Written last modified");
                log.Flush();

				// The item's EntryID serves as the event UID.
				file.WriteLine("UID:" + (string)GetPropValue(appointment, "EntryID"));

                log.WriteLine("Written uid");
                log.Flush();

				file.WriteLine("END:VEVENT");

                log.WriteLine("Completed event writing");
                log.Flush();

			}
            
            log.WriteLine("Completed appointment iteration");
            log.Flush();

			file.WriteLine("END:VCALENDAR");
			// The file must be closed, which also flushes it, before it is attached below.
			file.Close();
			
            log.WriteLine("Completed writing data");
            log.Flush();

			string recipient = this.recipientAddress.Text;

			// The mail is created by Outlook and then wrapped the same way as the appointments.
			// Subject is set through SetPropValue, which swallows failures, so a failed set sends
			// the mail without that subject.
			Outlook.MailItem mailItem = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
			Redemption.SafeMailItem safeMailItem = (Redemption.SafeMailItem)Microsoft.VisualBasic.Interaction.CreateObject("vCAPol.vCAPSafeMailItem", "");
			safeMailItem.Item = mailItem;
			safeMailItem.Recipients.Add(recipient);
			SetPropValue(safeMailItem, "Subject", "Outlook calendar data for vCAP import");
			safeMailItem.Body = "Please import this calendar into vCAP for me.";
			// The first 1 is the attachment type, which Outlook's enumeration names olByValue, so
			// the file's contents are copied into the mail.
			safeMailItem.Attachments.Add(path, 1, 1, "Exported Outlook Calendar");
			safeMailItem.Send();

			// SyncObjects is a one-based COM collection; starting its first entry runs a
			// send/receive so the queued mail goes out.
			Outlook.SyncObjects syncObjects = ns.SyncObjects;
			Outlook.SyncObject syncObject = syncObjects[1];
			syncObject.Start();

			MessageBox.Show("Calendar sent.", "Outlook Converter", MessageBoxButtons.OK);
		}

		/// <summary>
		/// Late-bound property or field read through InvokeMember. Errors derived from
		/// SystemException are written to the console rather than the log, and the method then
		/// returns null, so callers must treat null as "unreadable".
		/// </summary>
		private static object GetPropValue(object item, string propertyName)
		{
			object[] args = new object[0];
			try
			{
				Type itemType = item.GetType();
				return itemType.InvokeMember(propertyName, BindingFlags.GetProperty | BindingFlags.GetField | BindingFlags.Public | BindingFlags.Instance, null, item, args);
			}
			catch (System.SystemException Ex)
			{
				System.Console.WriteLine(string.Format("GetPropValue for {0} Exception: {1} ", propertyName, Ex.Message));
			}
			return null;
		}

		/// <summary>
		/// Late-bound write, the counterpart of GetPropValue. Failures are reported only on the
		/// console and the method returns normally.
		/// </summary>
		private static void SetPropValue(object item, string propertyName, object propertyValue)
		{
			try
			{
				object[] parameter = new object[1];
				parameter[0] = propertyValue;
				Type itemType = item.GetType();
				itemType.InvokeMember(propertyName, BindingFlags.SetProperty | BindingFlags.SetField | BindingFlags.Public | BindingFlags.Instance, null, item, parameter);
			}
			catch (System.SystemException Ex)
			{
				System.Console.WriteLine(string.Format("SetPropValue for {0} Exception: {1} ", propertyName, Ex.Message));
			}
		}

		/// <summary>
		/// Backslashes are doubled, line feeds become a literal \n and carriage returns are dropped,
		/// so "a,b\r\nc" becomes "a\,b\nc". Commas and semicolons are escaped, and the property
		/// prefixes such as "DESCRIPTION:" have none of these characters.
		/// </summary>
		private string EscapeCharsFor2445(string text)
		{
			// Backslashes are doubled first so the backslashes added by the later replacements are
			// not doubled again.
			text = text.Replace("\\", "\\\\");
			text = text.Replace("\n", "\\n");
			text = text.Replace("\r", "");
			text = text.Replace(",", "\\,");
			text = text.Replace(";", "\\;");
			return text;
		}

		/// <summary>
		/// Finds GetRecurrencePattern on the wrapper's runtime type and invokes it with no
		/// arguments, then builds one RRULE line from the pattern. For example, a pattern every 2
		/// weeks on Monday and Wednesday with no end gives
		/// "RRULE:FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,WE". A recurrence type matched by none of the
		/// branches returns just "RRULE:".
		/// </summary>
		private string RecurrenceString(Redemption.SafeAppointmentItem appointment)
		{
			Type appointmentItemType = appointment.GetType();
			MethodInfo getRecurrencePatternMethodInfo = appointmentItemType.GetMethod("GetRecurrencePattern");
			Outlook.RecurrencePattern pattern = (Outlook.RecurrencePattern)getRecurrencePatternMethodInfo.Invoke(appointment, null);
			string ret = "RRULE:";

			if (pattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursDaily)
			{
				ret += "FREQ=DAILY";
				if (!pattern.NoEndDate)
				{
					// UNTIL is added only when the pattern has an end date, and goes through
					// FormatICalUntil so the last day is included.
					ret += ";UNTIL=" + FormatICalUntil(pattern.PatternEndDate);
				}

				ret += ";INTERVAL=" + pattern.Interval;
			}
			else if (pattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursMonthly)
			{
				ret += "FREQ=MONTHLY";
				if (!pattern.NoEndDate)
					ret += ";UNTIL=" + FormatICalUntil(pattern.PatternEndDate);
				ret += ";INTERVAL=" + pattern.Interval;
				ret += ";BYMONTHDAY=" + pattern.DayOfMonth;
			}
			else if (pattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursMonthNth)
			{
				ret += "FREQ=MONTHLY";
				if (!pattern.NoEndDate)
					ret += ";UNTIL=" + FormatICalUntil(pattern.PatternEndDate);
				ret += ";INTERVAL=" + pattern.Interval;
				// Instance picks the week within the month: Instance 2 with Tuesday set gives
				// "BYDAY=2TU", and Instance 5 gives "-1TU".
				ret += ";BYDAY=" + DaysOfWeek(WeekNum(pattern.Instance), pattern);
			}
			else if (pattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursWeekly)
			{
				ret += "FREQ=WEEKLY";
				if (!pattern.NoEndDate)
					ret += ";UNTIL=" + FormatICalUntil(pattern.PatternEndDate);
				ret += ";INTERVAL=" + pattern.Interval;
				ret += ";BYDAY=" + DaysOfWeek("", pattern);
			}
			else if (pattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursYearly)
			{
				ret += "FREQ=YEARLY";
				if (!pattern.NoEndDate)
					ret += ";UNTIL=" + FormatICalUntil(pattern.PatternEndDate);
				// Yearly patterns always write INTERVAL=1 here, and the month/day branch below it
				// writes no INTERVAL at all.
				ret += ";INTERVAL=1";
				// MonthOfYear is turned to text and parsed back by MonthNum.
				ret += ";BYMONTH=" + MonthNum((pattern.MonthOfYear).ToString());
				ret += ";BYMONTHDAY=" + pattern.DayOfMonth;
			}
			else if (pattern.RecurrenceType == Outlook.OlRecurrenceType.olRecursYearNth)
			{
				ret += "FREQ=YEARLY";
				if (!pattern.NoEndDate)
					ret += ";UNTIL=" + FormatICalUntil(pattern.PatternEndDate);
				ret += ";BYMONTH=" + MonthNum((pattern.MonthOfYear).ToString());
				ret += ";BYDAY=" + DaysOfWeek(WeekNum(pattern.Instance), pattern);
			}

			return ret;
		}

		/// <summary>
		/// A week value of 5 becomes -1, the iCalendar form for "last" in the month; all other
		/// values are written unchanged.
		/// </summary>
		private string WeekNum(int week)
		{
			if (week == 5)
				return "-1";
			else
				return week.ToString();
		}

		/// <summary>
		/// Builds a comma-separated BYDAY list, placing the week prefix before every day code. An
		/// empty mask gives an empty string.
		/// </summary>
		private string DaysOfWeek(string week, Outlook.RecurrencePattern pattern)
		{
			string ret = "";

			// Bits are tested in a fixed Monday-to-Sunday order, so a mask of 34 (olMonday 2 plus
			// olFriday 32) gives "MO,FR".
			int mask = (int)pattern.DayOfWeekMask;

			if ((mask & (int)Outlook.OlDaysOfWeek.olMonday) == (int)Outlook.OlDaysOfWeek.olMonday)
				ret = week + "MO";
			if ((mask & (int)Outlook.OlDaysOfWeek.olTuesday) == (int)Outlook.OlDaysOfWeek.olTuesday)
			{
                if (ret != "")
                    ret += ',';
				ret += week + "TU";
			}
			if ((mask & (int)Outlook.OlDaysOfWeek.olWednesday) == (int)Outlook.OlDaysOfWeek.olWednesday)
			{
                if (ret != "")
                    ret += ',';
				ret += week + "WE";
			}
			if ((mask & (int)Outlook.OlDaysOfWeek.olThursday) == (int)Outlook.OlDaysOfWeek.olThursday)
			{
                if (ret != "")
                    ret += ',';
				ret += week + "TH";
			}
			if ((mask & (int)Outlook.OlDaysOfWeek.olFriday) == (int)Outlook.OlDaysOfWeek.olFriday)
			{
                if (ret != "")
                    ret += ',';
				ret += week + "FR";
			}
			if ((mask & (int)Outlook.OlDaysOfWeek.olSaturday) == (int)Outlook.OlDaysOfWeek.olSaturday)
			{
                if (ret != "")
                    ret += ',';
				ret += week + "SA";
			}
			if ((mask & (int)Outlook.OlDaysOfWeek.olSunday) == (int)Outlook.OlDaysOfWeek.olSunday)
			{
                if (ret != "")
                    ret += ',';
				ret += week + "SU";
			}

			return ret;
		}

		/// <summary>
		/// Numeric text from 1 to 12 is returned as is. Otherwise full English month names and
		/// three-letter abbreviations are matched case-insensitively, and anything else yields 0.
		/// </summary>
		private int MonthNum(string month)
		{
			int monthNumber;
			if (int.TryParse(month, out monthNumber) && monthNumber >= 1 && monthNumber <= 12)
				return monthNumber;

			// ToLower uses the current culture.
			string lowerCaseMonth = month.ToLower();
			if ((lowerCaseMonth == "january") || (lowerCaseMonth == "jan"))
				return 1;
			else if ((lowerCaseMonth == "february") || (lowerCaseMonth == "feb"))
				return 2;
			else if ((lowerCaseMonth == "march") || (lowerCaseMonth == "mar"))
				return 3;
			else if ((lowerCaseMonth == "april") || (lowerCaseMonth == "apr"))
				return 4;
			else if (lowerCaseMonth == "may")
				return 5;
			else if ((lowerCaseMonth == "june") || (lowerCaseMonth == "jun"))
				return 6;
			else if ((lowerCaseMonth == "july") || (lowerCaseMonth == "jul"))
				return 7;
			else if ((lowerCaseMonth == "august") || (lowerCaseMonth == "aug"))
				return 8;
			else if ((lowerCaseMonth == "september") || (lowerCaseMonth == "sep"))
				return 9;
			else if ((lowerCaseMonth == "october") || (lowerCaseMonth == "oct"))
				return 10;
			else if ((lowerCaseMonth == "november") || (lowerCaseMonth == "nov"))
				return 11;
			else if ((lowerCaseMonth == "december") || (lowerCaseMonth == "dec"))
				return 12;
			else
				return 0;
		}

		/// <summary>
		/// Returns its input unchanged, so each property is written on a single line whatever its
		/// length.
		/// </summary>
		private string WrapText(string text)
		{
			return text;
		}

		private string FormatICalDate(DateTime date)
		{
			// Date-only form, eight digits with no separators.
			return date.ToString("yyyyMMdd");
		}

		private string FormatICalDateTime(DateTime dateTime)
		{
			// HH is the 24-hour clock and 'T' is a quoted literal. No zone designator is added, so
			// the value is local time as Outlook reports it.
			return dateTime.ToString("yyyyMMdd'T'HHmmss");
		}

		/// <summary>
		/// Raises a midnight end date to the last second of that day, so "...T000000" becomes
		/// "...T235959" and an occurrence later on that day is kept.
		/// </summary>
		private string FormatICalUntil(DateTime endDate)
		{
			// A value with any nonzero time of day passes through unchanged.
			return FormatICalDateTime(endDate).Replace("T000000", "T235959");
		}

		/// <summary>
		/// Uses the same MAPI logon sequence as the send handler but writes nothing to the log.
		/// </summary>
		private void installButton_Click(object sender, System.EventArgs e)
		{
            Outlook.ApplicationClass app = new Outlook.ApplicationClass();
            Outlook.NameSpace ns = app.GetNamespace("MAPI");
            ns.Logon("", "", false, false);

			Outlook.MAPIFolder folder = ns.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
			folder.WebViewURL = "http://" + this.ipAddress.Text + ":6100";
			folder.WebViewOn = true;

			MessageBox.Show("Outlook calendar now points to vCAP.", "Outlook Converter", MessageBoxButtons.OK);
		}
	}
}
