// Stand-in for the maker's libraries: FormLibrary (form placing, message box), CommonLibrary (timed lock,
// HTML text item), Chilkat's MHT conversion (done here with MimeKit) and the HTML editor control,
// which here edits the HTML as text.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MimeKit;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Library.FormLibrary
{
    public static class Common
    {
        public static void centerFormStartPosition(Form form, Form parent)
        {
            if (parent == null)
            {
                form.StartPosition = FormStartPosition.CenterScreen;
                return;
            }
            // Over the centre of the parent, but not above or left of the screen's working area.
            System.Drawing.Rectangle area = Screen.FromControl(parent).WorkingArea;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(Math.Max(area.Left, parent.Left + (parent.Width - form.Width) / 2),
                                                     Math.Max(area.Top, parent.Top + (parent.Height - form.Height) / 2));
        }
    }

    public static class PELDEBEXMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }
    }
}

namespace PELDEBEX.Library.CommonLibrary
{
    public sealed class TimedLock : IDisposable
    {
        private readonly object m_target;

        private TimedLock(object target)
        {
            m_target = target;
        }

        public static TimedLock Lock(object target)
        {
            if (!Monitor.TryEnter(target, TimeSpan.FromSeconds(10)))
                throw new TimeoutException("Timed out waiting for a lock.");
            return new TimedLock(target);
        }

        public void Dispose()
        {
            Monitor.Exit(m_target);
        }
    }

    public class HtmlTextItem
    {
        public HtmlTextItem()
        {
        }

        public HtmlTextItem(string htmlText, string baseUrl)
        {
            HtmlText = htmlText;
            BaseUrl = baseUrl;
        }

        public string HtmlText { get; set; }
        public string BaseUrl { get; set; }
    }
}

namespace PELDEBEX.Library.Chilkat
{
    public static class MhtLib
    {
        public static string ConvertMhtToHtml(string mhtFile, string tempPath)
        {
            MimeMessage message = MimeMessage.Load(mhtFile);
            string htmlFile = NewFile(tempPath, ".html");
            File.WriteAllText(htmlFile, message.HtmlBody ?? string.Empty);
            return htmlFile;
        }

        public static string ConvertHtmlBodyToMht(HtmlTextItem htmlTextItem, string tempPath)
        {
            MimeMessage message = new MimeMessage();
            // Base64 gives the HTML back byte for byte.
            message.Body = new TextPart(MimeKit.Text.TextFormat.Html) { Text = htmlTextItem.HtmlText, ContentTransferEncoding = ContentEncoding.Base64 };
            string mhtFile = NewFile(tempPath, ".mht");
            message.WriteTo(mhtFile);
            return mhtFile;
        }

        private static string NewFile(string tempPath, string extension)
        {
            Directory.CreateDirectory(tempPath);
            return Path.Combine(tempPath, Guid.NewGuid() + extension);
        }
    }
}

namespace PELDEBEX.Library.Editor
{
    public class SimpleEditor : UserControl
    {
        private readonly TextBox m_text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };

        public event Action<string> ContentChanged;

        public SimpleEditor()
        {
            Controls.Add(m_text);
            m_text.TextChanged += (sender, e) => ContentChanged?.Invoke(Html);
        }

        public string Html
        {
            get { return m_text.Text; }
            set { m_text.Text = value; }
        }

        public bool ReadOnly
        {
            get { return m_text.ReadOnly; }
            set { m_text.ReadOnly = value; }
        }

        // Adds the other editor's body to the end of this editor's body.
        public void Merge(SimpleEditor other)
        {
            string body = other.Html;
            int start = body.IndexOf("<body>", StringComparison.OrdinalIgnoreCase);
            int end = body.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            if (start > -1 && end > start)
                body = body.Substring(start + 6, end - start - 6);

            int bodyEnd = Html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            Html = bodyEnd > -1 ? Html.Insert(bodyEnd, body) : Html + body;
        }

        public void ScrollToBottom()
        {
            m_text.SelectionStart = m_text.TextLength;
            m_text.ScrollToCaret();
        }
    }
}
