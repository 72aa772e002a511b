using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MCXDesign
{
    /// <summary>
    /// Shows an HTML help page, "file" or "file#anchor", scrolled to the anchor. Mono's web
    /// browser control has no engine, so the page is shown as its text: the tags are dropped,
    /// block tags break the line.
    /// </summary>
    public class frmHelp : Form
    {
        private RichTextBox txtPage;

        public frmHelp()
        {
            txtPage = new RichTextBox();
            txtPage.Name = "txtPage";
            txtPage.ReadOnly = true;
            txtPage.BackColor = Color.White;
            txtPage.Dock = DockStyle.Fill;
            this.Controls.Add(txtPage);
            this.ClientSize = new Size(640, 480);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "frmHelp";
            this.Text = "Help";
        }

        public static void ShowHelpPage(string cPage)
        {
            string anchor = null;
            int hash = cPage.LastIndexOf('#');
            if (hash > Math.Max(cPage.LastIndexOf('/'), cPage.LastIndexOf('\\')))
            {
                anchor = cPage.Substring(hash + 1);
                cPage = cPage.Substring(0, hash);
            }

            frmHelp helpForm = new frmHelp();
            int anchorAt;
            helpForm.txtPage.Text = PageText(File.ReadAllText(cPage), anchor, out anchorAt);
            helpForm.Text = "Help - " + Path.GetFileName(cPage.Replace('\\', '/'));
            helpForm.Show();
            helpForm.txtPage.Select(Math.Max(anchorAt, 0), 0);
            helpForm.txtPage.ScrollToCaret();
        }

        /// <summary>
        /// The text of an HTML page; anchorAt is where the element with that id or name starts,
        /// -1 when there is none.
        /// </summary>
        private static string PageText(string html, string anchor, out int anchorAt)
        {
            StringBuilder text = new StringBuilder();
            anchorAt = -1;
            html = Regex.Replace(html, @"<(head|script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            int pos = 0;
            foreach (Match tag in Regex.Matches(html, "<[^>]*>"))
            {
                AppendText(text, html.Substring(pos, tag.Index - pos));
                pos = tag.Index + tag.Length;
                if (text.Length > 0 && text[text.Length - 1] != '\n' && Regex.IsMatch(tag.Value, @"^</?(p|div|br|h\d|li|tr|pre|table|ul|ol)\b", RegexOptions.IgnoreCase))
                    text.Append('\n');
                if (anchor != null && anchorAt < 0 && Regex.IsMatch(tag.Value, @"\b(id|name)\s*=\s*[""']?" + Regex.Escape(anchor) + @"[""'\s/>]"))
                    anchorAt = text.Length;
            }
            AppendText(text, html.Substring(pos));
            return text.ToString().TrimEnd();
        }

        private static void AppendText(StringBuilder text, string html)
        {
            string chunk = WebUtility.HtmlDecode(Regex.Replace(html, @"\s+", " "));
            text.Append(text.Length == 0 || text[text.Length - 1] == '\n' ? chunk.TrimStart() : chunk);
        }
    }
}
