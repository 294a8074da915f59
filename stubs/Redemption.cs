// Stand-in for the Redemption library: its safe item classes, created by the ProgIDs that Form1
// names, hand each member that Form1 reads or sets on to the wrapped Outlook item.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Outlook;

namespace Redemption
{
	[ProgId("vCAPol.vCAPSafeAppointmentItem")]
	public class SafeAppointmentItem
	{
		public AppointmentItem Item;

		public bool AllDayEvent { get { return Item.AllDayEvent; } }
		public DateTime Start { get { return Item.Start; } }
		public DateTime End { get { return Item.End; } }
		public bool IsRecurring { get { return Item.IsRecurring; } }
		public string Location { get { return Item.Location; } }
		public string Subject { get { return Item.Subject; } }
		public OlSensitivity Sensitivity { get { return Item.Sensitivity; } }
		public string Body { get { return Item.Body; } }
		public DateTime LastModificationTime { get { return Item.LastModificationTime; } }
		public string EntryID { get { return Item.EntryID; } }

		public RecurrencePattern GetRecurrencePattern()
		{
			return Item.GetRecurrencePattern();
		}
	}

	[ProgId("vCAPol.vCAPSafeMailItem")]
	public class SafeMailItem
	{
		public MailItem Item;

		public List<string> Recipients { get { return Item.Recipients; } }
		public string Subject { set { Item.Subject = value; } }
		public string Body { set { Item.Body = value; } }
		public Attachments Attachments { get { return Item.Attachments; } }

		public void Send()
		{
			Item.Send();
		}
	}
}
