// Stand-in for Microsoft Outlook, the host program, with only what Form1 calls. Its store is the
// default profile: the folder named by OUTLOOK_PROFILE (the working directory when unset). The
// calendar folder is Calendar.xml there; mail is queued in Outbox/ and sent into "Sent Items/".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Xml.Serialization;

namespace Outlook
{
	public enum OlDefaultFolders { olFolderCalendar = 9 }

	public enum OlItemType { olMailItem = 0 }

	public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }

	public enum OlRecurrenceType
	{
		olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3,
		olRecursYearly = 5, olRecursYearNth = 6
	}

	[Flags]
	public enum OlDaysOfWeek
	{
		olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32,
		olSaturday = 64
	}

	public class ApplicationClass
	{
		public NameSpace GetNamespace(string type)
		{
			return new NameSpace();
		}

		public object CreateItem(OlItemType itemType)
		{
			return new MailItem();
		}
	}

	public class NameSpace
	{
		/// <summary>
		/// A path in the default profile's folder.
		/// </summary>
		internal static string Store(string name)
		{
			string profile = Environment.GetEnvironmentVariable("OUTLOOK_PROFILE");
			return Path.Combine(profile ?? Directory.GetCurrentDirectory(), name);
		}

		/// <summary>
		/// The default profile is the only one, so there is nothing to choose.
		/// </summary>
		public void Logon(object profile, object password, object showDialog, object newSession)
		{
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
		{
			return MAPIFolder.Load(Store("Calendar.xml"));
		}

		public SyncObjects SyncObjects
		{
			get { return new SyncObjects(); }
		}
	}

	[XmlRoot("Calendar")]
	public class MAPIFolder
	{
		static readonly XmlSerializer serializer = new XmlSerializer(typeof(MAPIFolder));

		// Null while the file is read, so that loading commits nothing.
		string file;
		string webViewURL;
		bool webViewOn;

		public Items Items = new Items();

		public string WebViewURL
		{
			get { return webViewURL; }
			set { webViewURL = value; Save(); }
		}

		public bool WebViewOn
		{
			get { return webViewOn; }
			set { webViewOn = value; Save(); }
		}

		internal static MAPIFolder Load(string file)
		{
			MAPIFolder folder = new MAPIFolder();
			if (File.Exists(file))
				using (Stream stream = File.OpenRead(file))
					folder = (MAPIFolder)serializer.Deserialize(stream);
			folder.file = file;
			return folder;
		}

		void Save()
		{
			if (file != null)
				using (Stream stream = File.Create(file))
					serializer.Serialize(stream, this);
		}
	}

	public class Items : List<AppointmentItem>
	{
		public bool IncludeRecurrences;
	}

	public class AppointmentItem
	{
		public string EntryID;
		public string Subject;
		public string Location;
		public string Body;
		public DateTime Start;
		public DateTime End;
		public bool AllDayEvent;
		public OlSensitivity Sensitivity;
		public DateTime LastModificationTime;
		// Null for a single appointment.
		public RecurrencePattern Recurrence;

		public bool IsRecurring
		{
			get { return Recurrence != null; }
		}

		public RecurrencePattern GetRecurrencePattern()
		{
			return Recurrence;
		}
	}

	public class RecurrencePattern
	{
		public OlRecurrenceType RecurrenceType;
		public bool NoEndDate;
		public DateTime PatternEndDate;
		public int Interval = 1;
		public int DayOfMonth;
		public int Instance;
		public OlDaysOfWeek DayOfWeekMask;
		public int MonthOfYear;
	}

	public class MailItem
	{
		public List<string> Recipients = new List<string>();
		public string Subject;
		public string Body;
		public Attachments Attachments = new Attachments();

		/// <summary>
		/// Queues the message in the profile's Outbox as an .eml file.
		/// </summary>
		public void Send()
		{
			MailMessage message = new MailMessage();
			message.From = new MailAddress(Environment.UserName + "@localhost");
			foreach (string recipient in Recipients)
				message.To.Add(recipient);
			message.Subject = Subject;
			message.Body = Body;
			foreach (Attachment attachment in Attachments)
				message.Attachments.Add(attachment);

			SmtpClient client = new SmtpClient();
			client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
			client.PickupDirectoryLocation = Directory.CreateDirectory(NameSpace.Store("Outbox")).FullName;
			client.Send(message);
		}
	}

	public class Attachments : List<Attachment>
	{
		/// <summary>
		/// Takes the file's content as it is now, under the file's own name.
		/// </summary>
		public void Add(string source, int type, int position, string displayName)
		{
			string name = source.Substring(source.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
			Add(new Attachment(new MemoryStream(File.ReadAllBytes(source)), name));
		}
	}

	public class SyncObjects
	{
		// There is one send/receive group, and Outlook counts from 1.
		public SyncObject this[int index]
		{
			get
			{
				if (index != 1)
					throw new IndexOutOfRangeException();
				return new SyncObject();
			}
		}
	}

	public class SyncObject
	{
		/// <summary>
		/// Sends what the Outbox holds: it moves into "Sent Items".
		/// </summary>
		public void Start()
		{
			string sent = Directory.CreateDirectory(NameSpace.Store("Sent Items")).FullName;
			foreach (string message in Directory.GetFiles(NameSpace.Store("Outbox")))
				File.Move(message, Path.Combine(sent, Path.GetFileName(message)));
		}
	}
}
