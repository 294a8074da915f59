/*
 * Drives Form1 through reflection against the stub Outlook store in a new temporary directory for
 * each test. The constructor points the working directory, TEMP and OUTLOOK_PROFILE at that
 * directory, so Calendar.xml, the Outbox and "Sent Items" folders, the logs and outlook.ics all
 * land there. Click installs a log writer, builds a Form1, types into one of its text boxes and
 * invokes a private click handler, while ClosingForms closes the message box the handler opens.
 * Each test then checks the files that are left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Outlook;
using OutlookConverter;
using Redemption;
using Xunit;

public class Form1Tests
{
	/// <summary>
	/// Form1's handlers, fields and Main are not public, and its log field is static, so every
	/// lookup needs these flags.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own directory.
	/// </summary>
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

	public Form1Tests()
	{
		Environment.CurrentDirectory = dir;
		// TEMP points here too, so a file written under the temporary path shares the directory
		// with the rest.
		Environment.SetEnvironmentVariable("TEMP", dir);
		Environment.SetEnvironmentVariable("OUTLOOK_PROFILE", dir);
	}

	/// <summary>
	/// Runs the action while a timer closes the first open form that is not Form1 (or, with
	/// Form1 too, any form); returns the title of the form it closed.
	/// </summary>
	static string ClosingForms(bool form1Too, Action action)
	{
		// Stays null until a tick closes a form; the check below makes sure only one form is ever
		// closed.
		string closed = null;
		// This is the Windows Forms timer, whose Tick runs through the message loop, so it fires
		// while the action blocks inside a modal dialog or Application.Run.
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			// When form1Too is false, Form1 itself is skipped, so the dialog it opened is the form
			// that gets closed.
			Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => form1Too || !(f is Form1));
			if (open != null && closed == null)
			{
				closed = open.Text;
				open.Close();
			}
		};
		timer.Start();
		// If the action never runs a message loop, no tick fires and the method returns null.
		action();
		timer.Stop();
		return closed;
	}

	/// <summary>
	/// Clicks a button of a new Form1 with text typed into a box, as the window would.
	/// </summary>
	static void Click(string handler, string box, string text)
	{
		// The handler writes to the static log, so a writer has to be in place before the form is
		// built.
		typeof(Form1).GetField("log", Hidden).SetValue(null, File.CreateText("test.log"));
		using (Form1 form = new Form1())
		{
			((TextBox)typeof(Form1).GetField(box, Hidden).GetValue(form)).Text = text;
			MethodInfo click = typeof(Form1).GetMethod(handler, Hidden);
			// This passes only if the handler shows a window titled "Outlook Converter" before it
			// returns.
			Assert.Equal("Outlook Converter", ClosingForms(false, () => click.Invoke(form, new object[] { null, EventArgs.Empty })));
		}
	}

	static void WriteCalendar(string appointments)
	{
		// Matches the layout that MAPIFolder.Load deserializes, with one AppointmentItem element
		// per appointment.
		File.WriteAllText("Calendar.xml", "<Calendar><Items>" + appointments + "</Items></Calendar>");
	}

	[Fact]
	public void MainOpensTheWindowAndLogsItsRun()
	{
		// form1Too lets the timer close the main window itself, which allows Main to return.
		string title = ClosingForms(true, () => typeof(Form1).GetMethod("Main", Hidden).Invoke(null, null));

		Assert.Equal("Outlook to vCAP converter", title);
		Assert.Equal(new[] { "In Main", "Leaving Main" }, File.ReadAllLines("outlook.log"));
	}

	[Fact]
	public void SendCalendarMailsEveryAppointmentAsICalendar()
	{
		// Covers a timed appointment, an all-day appointment spanning several days, and a weekly
		// all-day appointment with an empty subject and location.
		WriteCalendar(
			"<AppointmentItem><EntryID>A1</EntryID><Subject>Review</Subject><Location>Room 4</Location>" +
			"<Body>Budget, plan\r\nNext</Body><Start>2026-12-14T14:00:00</Start><End>2026-12-14T15:30:00</End>" +
			"<Sensitivity>olNormal</Sensitivity><LastModificationTime>2026-12-01T09:15:07</LastModificationTime></AppointmentItem>" +
			"<AppointmentItem><EntryID>A2</EntryID><Subject>Holiday</Subject><Start>2026-12-24T00:00:00</Start>" +
			"<End>2026-12-27T00:00:00</End><AllDayEvent>true</AllDayEvent><Sensitivity>olPersonal</Sensitivity>" +
			"<LastModificationTime>2026-11-20T10:00:00</LastModificationTime></AppointmentItem>" +
			"<AppointmentItem><EntryID>A3</EntryID><Subject></Subject><Location></Location><Start>2026-12-15T00:00:00</Start>" +
			"<End>2026-12-16T00:00:00</End><AllDayEvent>true</AllDayEvent><Sensitivity>olConfidential</Sensitivity>" +
			"<LastModificationTime>2026-12-02T08:00:00</LastModificationTime><Recurrence><RecurrenceType>olRecursWeekly</RecurrenceType>" +
			"<NoEndDate>true</NoEndDate><DayOfWeekMask>olTuesday</DayOfWeekMask></Recurrence></AppointmentItem>");

		Click("sendButton_Click", "recipientAddress", "vcap@example.org");

		string ics = File.ReadAllText(Path.Combine(dir, "outlook.ics"));
		// In the expected output, the comma and the CRLF in the body are escaped as "\," and "\n".
		// olNormal maps to PUBLIC and olPersonal to PRIVATE. All-day events use VALUE=DATE. The
		// recurring event has no DTEND, and an empty location adds no LOCATION line.
		Assert.Equal(new[] {
			"BEGIN:VCALENDAR", "CALSCALE:GREGORIAN", "PRODID:-//Example Software//NONSGML vCAP Outlook Converter//EN", "VERSION:2.0",
			"BEGIN:VEVENT", "DTSTART;VALUE=DATE-TIME:20261214T140000", "DTEND;VALUE=DATE-TIME:20261214T153000",
			"LOCATION:Room 4", "SUMMARY:Review", "CLASS:PUBLIC", "DESCRIPTION:Budget\\, plan\\nNext",
			"LAST-MODIFIED:20261201T091507", "UID:A1", "END:VEVENT",
			"BEGIN:VEVENT", "DTSTART;VALUE=DATE:20261224", "DTEND;VALUE=DATE:20261227", "SUMMARY:Holiday", "CLASS:PRIVATE",
			"LAST-MODIFIED:20261120T100000", "UID:A2", "END:VEVENT",
			"BEGIN:VEVENT", "DTSTART;VALUE=DATE:20261215", "RRULE:FREQ=WEEKLY;INTERVAL=1;BYDAY=TU", "SUMMARY:", "CLASS:CONFIDENTIAL",
			"LAST-MODIFIED:20261202T080000", "UID:A3", "END:VEVENT",
			"END:VCALENDAR" }, ics.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

		// An empty Outbox with exactly one file in "Sent Items" shows that the mail was queued and
		// then moved by a send/receive.
		Assert.Empty(Directory.GetFiles("Outbox"));
		string mail = File.ReadAllText(Directory.GetFiles("Sent Items").Single());
		Assert.Contains("To: vcap@example.org", mail);
		Assert.Contains("Subject: Outlook calendar data for vCAP import", mail);
		// The capture can include line breaks, which Convert.FromBase64String skips, so the
		// decoded attachment must equal the .ics file byte for byte.
		string attached = Regex.Match(mail, @"filename=""?outlook\.ics""?\s+([A-Za-z0-9+/=\s]+)").Groups[1].Value;
		Assert.Equal(ics, Encoding.UTF8.GetString(Convert.FromBase64String(attached)));
	}

	[Fact]
	public void InstallPointsTheCalendarAtTheTypedAddress()
	{
		// The existing appointment must survive, because every WebView setter saves the whole
		// folder.
		WriteCalendar("<AppointmentItem><EntryID>A1</EntryID><Subject>Review</Subject></AppointmentItem>");

		Click("installButton_Click", "ipAddress", "127.0.0.5");

		XmlDocument calendar = new XmlDocument();
		calendar.Load("Calendar.xml");
		Assert.Equal("http://127.0.0.5:6100", calendar.SelectSingleNode("/Calendar/WebViewURL").InnerText);
		Assert.Equal("true", calendar.SelectSingleNode("/Calendar/WebViewOn").InnerText);
		Assert.Equal("Review", calendar.SelectSingleNode("/Calendar/Items/AppointmentItem/Subject").InnerText);
	}

	[Theory]
	[InlineData(OlRecurrenceType.olRecursDaily, false, 2, 0, 0, (OlDaysOfWeek)0, 0, "RRULE:FREQ=DAILY;UNTIL=20270131T235959;INTERVAL=2")]
	[InlineData(OlRecurrenceType.olRecursMonthly, true, 1, 15, 0, (OlDaysOfWeek)0, 0, "RRULE:FREQ=MONTHLY;INTERVAL=1;BYMONTHDAY=15")]
	[InlineData(OlRecurrenceType.olRecursMonthNth, false, 1, 0, 5, OlDaysOfWeek.olMonday | OlDaysOfWeek.olFriday, 0,
		"RRULE:FREQ=MONTHLY;UNTIL=20270131T235959;INTERVAL=1;BYDAY=-1MO,-1FR")]
	[InlineData(OlRecurrenceType.olRecursWeekly, true, 2, 0, 0, OlDaysOfWeek.olSunday | OlDaysOfWeek.olTuesday, 0,
		"RRULE:FREQ=WEEKLY;INTERVAL=2;BYDAY=TU,SU")]
	[InlineData(OlRecurrenceType.olRecursYearly, false, 1, 15, 0, (OlDaysOfWeek)0, 3,
		"RRULE:FREQ=YEARLY;UNTIL=20270131T235959;INTERVAL=1;BYMONTH=3;BYMONTHDAY=15")]
	[InlineData(OlRecurrenceType.olRecursYearNth, true, 1, 0, 2, OlDaysOfWeek.olSunday, 3, "RRULE:FREQ=YEARLY;BYMONTH=3;BYDAY=2SU")]
	public void RecurrenceRules(OlRecurrenceType type, bool noEndDate, int interval, int dayOfMonth, int instance,
		OlDaysOfWeek days, int month, string rule)
	{
		RecurrencePattern pattern = new RecurrencePattern();
		pattern.RecurrenceType = type;
		pattern.NoEndDate = noEndDate;
		// When NoEndDate is false, this end date produces UNTIL=20270131T235959.
		pattern.PatternEndDate = new DateTime(2027, 1, 31);
		pattern.Interval = interval;
		pattern.DayOfMonth = dayOfMonth;
		pattern.Instance = instance;
		pattern.DayOfWeekMask = days;
		pattern.MonthOfYear = month;
		AppointmentItem item = new AppointmentItem();
		item.Recurrence = pattern;
		SafeAppointmentItem appointment = new SafeAppointmentItem();
		appointment.Item = item;

		// RecurrenceString is a private instance method that takes the wrapped appointment.
		// Instance 5 comes out as -1, meaning last, and the YearNth case has no INTERVAL.
		using (Form1 form = new Form1())
			Assert.Equal(rule, typeof(Form1).GetMethod("RecurrenceString", Hidden).Invoke(form, new object[] { appointment }));
	}
}
