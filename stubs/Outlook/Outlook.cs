// Stand-in for Microsoft Outlook (Microsoft.Office.Interop.Outlook), which cannot be had here.
// It holds only the members the program calls. Send() does not mail anything: it appends the mail
// (To, Subject, Body) to OutlookSent.txt in the working folder, so that a run shows what would have been sent.
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public class NameSpace
    {
        public void Logon(object profile, object password, object showDialog, object newSession) { }
    }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();

        public MailItem CreateItem(OlItemType itemType) => new MailItem();
    }

    public class MailItem
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Save() { }

        public void Send() =>
            File.AppendAllText("OutlookSent.txt", $"To: {To}\r\nSubject: {Subject}\r\n\r\n{Body}\r\n\r\n");
    }
}
