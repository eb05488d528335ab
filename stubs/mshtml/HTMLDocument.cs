// Stand-in for MSHTML, Microsoft's HTML editing engine, which is a Windows renderer reached
// through COM and is missing here. Only the members that the program calls, with MSHTML's names.
// The document is kept as formatted characters and shown in a plain TextBox, whose typing and
// selection are the document's; HtmlAgilityPack reads the HTML that is set. Two members are not
// MSHTML's: Show(window) stands for its in-place activation, and onchange for its change sink.
namespace mshtml
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Reflection;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using HtmlAgilityPack;

	public interface IHTMLElement { string innerHTML { get; set; } IHTMLStyle style { get; } }
	public interface IHTMLStyle { string cssText { get; set; } }
	public interface IHTMLBodyElement { object leftMargin { get; set; } object topMargin { get; set; } object rightMargin { get; set; } object bottomMargin { get; set; } }
	public interface IHTMLSelectionObject { object createRange(); }
	public interface IHTMLTxtRange { string htmlText { get; } }
	public interface IHTMLEventObj { string type { get; } int x { get; } int y { get; } }
	public delegate void HTMLDocumentEventHandler(IHTMLEventObj pEvtObj);

	/// <summary>
	/// One character and its format. A paragraph ends in '\n', whose List is "UL", "OL" or null;
	/// the last '\n' ends the document and is not shown. Field names are the command names.
	/// </summary>
	class Ch
	{
		public char C;
		public bool Bold, Italic, Underline;
		public string FontName, FontSize, Src, List;
		public Ch Copy() { return (Ch)this.MemberwiseClone(); }
	}

	class TxtRange : IHTMLTxtRange
	{
		public string html;
		public string htmlText { get { return this.html; } }
	}

	class EventObj : IHTMLEventObj
	{
		public string name;
		public System.Drawing.Point at;
		public string type { get { return this.name; } }
		public int x { get { return this.at.X; } }
		public int y { get { return this.at.Y; } }
	}

	class Body : IHTMLElement, IHTMLStyle, IHTMLBodyElement
	{
		public HTMLDocument doc;
		public int[] margin = new int[4];
		private string css = "";
		public string innerHTML { get { return this.doc.Html(0, this.doc.d.Count); } set { this.doc.Save(); this.doc.Load(value); } }
		public IHTMLStyle style { get { return this; } }
		/// <summary>
		/// Only stores the text and returns it as given; MSHTML applies it to how the body is
		/// drawn, and nothing here changes the TextBox's look.
		/// </summary>
		public string cssText { get { return this.css; } set { this.css = value; } }
		public object leftMargin { get { return this.margin[0]; } set { this.Margin(0, value); } }
		public object topMargin { get { return this.margin[1]; } set { this.Margin(1, value); } }
		public object rightMargin { get { return this.margin[2]; } set { this.Margin(2, value); } }
		public object bottomMargin { get { return this.margin[3]; } set { this.Margin(3, value); } }

		/// <summary>
		/// Margins become Padding of the window around the view, not space inside the document as
		/// MSHTML gives, and they take effect only once Show has given the view a parent.
		/// </summary>
		public void Margin(int side, object value)
		{
			this.margin[side] = Convert.ToInt32(value);
			if (this.doc.view.Parent != null)
				this.doc.view.Parent.Padding = new Padding(this.margin[0], this.margin[1], this.margin[2], this.margin[3]);
		}
	}

	public class HTMLDocument : IHTMLSelectionObject
	{
		public event HTMLDocumentEventHandler onmouseover, onmouseout, onmousemove, onmousedown, onmouseup, onclick, ondblclick, onmousewheel,
			onkeydown, onkeypress, onkeyup, onfocusin, onfocusout, onactivate, ondeactivate, ondragstart, onchange;
		internal List<Ch> d = new List<Ch>();
		internal TextBox view = new TextBox();
		private Body b = new Body();
		private Stack<List<Ch>> undo = new Stack<List<Ch>>(), redo = new Stack<List<Ch>>();
		private Ch pending;
		private int pendingAt, selStart, selLength;
		private bool drag;

		public HTMLDocument()
		{
			this.d.Add(new Ch());
			this.d[0].C = '\n';
			this.b.doc = this;
			this.view.Multiline = true;
			this.view.BorderStyle = BorderStyle.None;
			this.view.Dock = DockStyle.Fill;
			this.view.TextChanged += new EventHandler(this.Typed);
			foreach (string pair in ("mouseover:MouseEnter mouseout:MouseLeave mousemove:MouseMove mousedown:MouseDown mouseup:MouseUp click:Click " +
				"dblclick:DoubleClick mousewheel:MouseWheel keydown:KeyDown keypress:KeyPress keyup:KeyUp focusin:GotFocus focusout:LostFocus " +
				"activate:Enter deactivate:Leave").Split(' '))
			{
				string[] name = pair.Split(':');
				EventHandler h = delegate(object sender, EventArgs e) { this.Fire(name[0], e as MouseEventArgs); };
				EventInfo ev = typeof(Control).GetEvent(name[1]);
				ev.AddEventHandler(this.view, Delegate.CreateDelegate(ev.EventHandlerType, h.Target, h.Method));
			}
		}

		public IHTMLElement body { get { return this.b; } }
		public IHTMLSelectionObject selection { get { return this; } }

		object IHTMLSelectionObject.createRange()
		{
			TxtRange r = new TxtRange();
			r.html = this.Html(this.view.SelectionStart, this.view.SelectionStart + this.view.SelectedText.Length);
			return r;
		}

		/// <summary>Puts the view into the window, in the window's font and colours.</summary>
		public void Show(Control window)
		{
			EventHandler look = delegate
			{
				this.view.Font = window.Font;
				this.view.ForeColor = window.ForeColor;
				this.view.BackColor = window.BackColor;
			};
			window.FontChanged += look;
			window.ForeColorChanged += look;
			window.BackColorChanged += look;
			this.view.Disposed += delegate
			{
				window.FontChanged -= look;
				window.ForeColorChanged -= look;
				window.BackColorChanged -= look;
			};
			look(null, null);
			window.Controls.Add(this.view);
			this.b.Margin(0, this.b.margin[0]);
		}

		/// <summary>Fills a new document with the HTML, as its first content.</summary>
		public void write(params object[] psarray)
		{
			this.Load(string.Concat(psarray));
		}

		public bool execCommand(string cmdID, bool showUI, object value)
		{
			int s = this.view.SelectionStart, n = this.view.SelectedText.Length;
			FieldInfo f = typeof(Ch).GetField(cmdID);
			if (f != null)
			{
				if (f.FieldType == typeof(bool))
					value = !this.queryCommandState(cmdID);
				else if (value != null && (value.ToString() == "" || value.ToString() == "0"))
					value = null;
				else if (value != null)
					value = value.ToString();
				if (n == 0)
				{
					this.pending = this.Format(s).Copy();
					this.pendingAt = s;
					f.SetValue(this.pending, value);
					return true;
				}
				this.Save();
				for (int i = s; i < s + n; i++)
					f.SetValue(this.d[i], value);
			}
			else if (cmdID == "InsertUnorderedList" || cmdID == "InsertOrderedList")
			{
				string kind = cmdID == "InsertOrderedList" ? "OL" : "UL";
				List<Ch> ends = new List<Ch>();
				for (int i = s; ; i++)
				{
					if (this.d[i].C != '\n')
						continue;
					ends.Add(this.d[i]);
					if (i >= s + n)
						break;
				}
				bool all = ends.TrueForAll(delegate(Ch c) { return c.List == kind; });
				this.Save();
				foreach (Ch c in ends)
					c.List = all ? null : kind;
			}
			else if (cmdID == "InsertImage")
			{
				if (showUI)
					value = Prompt();
				if (value == null)
					return false;
				// The picture is kept as one placeholder square that the plain TextBox shows,
				// where MSHTML would draw the image.
				this.Put(s, n, "\u25A1", value.ToString());
				return true;
			}
			else if (cmdID == "Cut" && n > 0)
			{
				// Only plain text goes to the clipboard, and Paste below inserts only text, in the
				// caret's format; MSHTML also copies and pastes the selection's HTML.
				Clipboard.SetText(this.view.SelectedText);
				this.Put(s, n, "", null);
				return true;
			}
			else if (cmdID == "Paste" && Clipboard.ContainsText())
			{
				this.Put(s, n, Clipboard.GetText(), null);
				return true;
			}
			else if (cmdID == "Undo" || cmdID == "Redo")
			{
				Stack<List<Ch>> from = cmdID == "Undo" ? this.undo : this.redo;
				if (from.Count == 0)
					return false;
				(cmdID == "Undo" ? this.redo : this.undo).Push(this.d);
				this.d = from.Pop();
				this.Changed(s);
				return true;
			}
			else
				return false;
			this.Changed(s);
			return true;
		}

		public bool queryCommandState(string cmdID)
		{
			return true.Equals(this.queryCommandValue(cmdID));
		}

		/// <summary>The format that all the selected text shares, or null; with nothing selected, the typing format.</summary>
		public object queryCommandValue(string cmdID)
		{
			FieldInfo f = typeof(Ch).GetField(cmdID);
			int s = this.view.SelectionStart;
			object v = f.GetValue(this.Format(s));
			for (int i = s, found = 0; i < s + this.view.SelectedText.Length; i++)
			{
				if (this.d[i].C == '\n')
					continue;
				if (found++ > 0 && !object.Equals(v, f.GetValue(this.d[i])))
					return null;
				v = f.GetValue(this.d[i]);
			}
			return v;
		}

		public bool queryCommandEnabled(string cmdID)
		{
			return cmdID == "Undo" ? this.undo.Count > 0 : cmdID == "Redo" ? this.redo.Count > 0 : true;
		}

		internal void Save()
		{
			this.undo.Push(this.d.ConvertAll<Ch>(delegate(Ch c) { return c.Copy(); }));
			this.redo.Clear();
		}

		internal void Load(string html)
		{
			HtmlAgilityPack.HtmlDocument h = new HtmlAgilityPack.HtmlDocument();
			h.LoadHtml(html);
			this.d = new List<Ch>();
			this.Read(h.DocumentNode, new Ch(), null);
			if (this.d.Count == 0 || this.d[this.d.Count - 1].C != '\n')
				this.Add(new Ch(), '\n', null);
			this.Changed(0);
		}

		private Ch Add(Ch format, char c, string src)
		{
			Ch x = format.Copy();
			x.C = c;
			x.Src = src;
			x.List = null;
			this.d.Add(x);
			return x;
		}

		private void Read(HtmlNode node, Ch format, string list)
		{
			foreach (HtmlNode n in node.ChildNodes)
			{
				string tag = n.Name.ToUpper();
				bool open = this.d.Count > 0 && this.d[this.d.Count - 1].C != '\n';
				bool block = tag == "P" || tag == "DIV" || tag == "LI";
				Ch g = format.Copy();
				g.Bold |= tag == "STRONG" || tag == "B";
				g.Italic |= tag == "EM" || tag == "I";
				g.Underline |= tag == "U";
				if (tag == "FONT")
				{
					g.FontName = n.GetAttributeValue("face", g.FontName);
					g.FontSize = n.GetAttributeValue("size", g.FontSize);
				}
				if (n is HtmlTextNode)
				{
					string text = Regex.Replace(((HtmlTextNode)n).Text, @"\s+", " ");
					foreach (char c in WebUtility.HtmlDecode(open ? text : text.TrimStart()))
						this.Add(g, c, null);
				}
				else if (tag == "IMG")
					this.Add(g, '\u25A1', WebUtility.HtmlDecode(n.GetAttributeValue("src", "")));
				else if (tag == "BR")
					this.Add(g, '\n', null);
				else
				{
					if (block && open)
						this.Add(g, '\n', null);
					this.Read(n, g, tag == "UL" || tag == "OL" ? tag : list);
					if (block)
						this.Add(g, '\n', null).List = tag == "LI" ? list : null;
				}
			}
		}

		/// <summary>The HTML of the characters from s to e, as MSHTML writes it.</summary>
		internal string Html(int s, int e)
		{
			if (this.d.Count == 1)
				return "";
			StringBuilder h = new StringBuilder();
			bool paragraphs = this.d.GetRange(s, e - s).Exists(delegate(Ch c) { return c.C == '\n'; });
			string list = null;
			for (int i = s; i < e; )
			{
				int j = i, end;
				while (j < e && this.d[j].C != '\n')
					j++;
				for (end = j; this.d[end].C != '\n'; end++)
					;
				string kind = this.d[end].List, tag = kind != null ? "LI" : paragraphs ? "P" : null, run = "";
				if (kind != list)
				{
					h.Append(list != null ? "</" + list + ">" : "").Append(kind != null ? "<" + kind + ">" : "");
					list = kind;
				}
				h.Append(tag != null ? "<" + tag + ">" : "");
				for (; i < j; i++)
				{
					Ch c = this.d[i];
					string tags = (c.FontName != null || c.FontSize != null ? "<FONT" + (c.FontName != null ? " face=\"" + c.FontName + "\"" : "") +
						(c.FontSize != null ? " size=\"" + c.FontSize + "\"" : "") + ">" : "") +
						(c.Bold ? "<STRONG>" : "") + (c.Italic ? "<EM>" : "") + (c.Underline ? "<U>" : "");
					if (tags != run)
						h.Append(Close(run)).Append(run = tags);
					h.Append(c.Src != null ? "<IMG src=\"" + WebUtility.HtmlEncode(c.Src) + "\">" : WebUtility.HtmlEncode(c.C.ToString()));
				}
				h.Append(Close(run)).Append(tag != null ? "</" + tag + ">" : "");
				i = j + 1;
			}
			return h.Append(list != null ? "</" + list + ">" : "").ToString();
		}

		private static string Close(string tags)
		{
			string close = "";
			foreach (Match m in Regex.Matches(tags, @"<(\w+)"))
				close = "</" + m.Groups[1].Value + ">" + close;
			return close;
		}

		private Ch Format(int at)
		{
			if (this.pending != null && this.pendingAt == at)
				return this.pending;
			return at > 0 && this.d[at - 1].C != '\n' ? this.d[at - 1] : this.d[at];
		}

		/// <summary>Replaces n characters at a with the text, in the format at a, as one change.</summary>
		private void Put(int a, int n, string text, string src)
		{
			this.Save();
			Ch format = this.Format(a);
			this.pending = null;
			this.d.RemoveRange(a, n);
			int end = a;
			while (this.d[end].C != '\n')
				end++;
			string list = this.d[end].List;
			text = text.Replace("\r", "");
			for (int i = 0; i < text.Length; i++)
			{
				Ch x = format.Copy();
				x.C = text[i];
				x.Src = src;
				x.List = text[i] == '\n' ? list : null;
				this.d.Insert(a + i, x);
			}
			this.Changed(a + text.Length);
		}

		private string Text()
		{
			StringBuilder t = new StringBuilder();
			for (int i = 0; i < this.d.Count - 1; i++)
				t.Append(this.d[i].C);
			return t.ToString();
		}

		/// <summary>Shows the document's text, with the caret at the given place when the text changed.</summary>
		private void Changed(int caret)
		{
			string t = this.Text();
			if (this.view.Text != t)
			{
				this.view.Text = t;
				this.view.Select(Math.Min(caret, t.Length), 0);
			}
			this.Fire("change", null);
		}

		/// <summary>Takes what the user typed, deleted or pasted in the view into the document.</summary>
		private void Typed(object sender, EventArgs e)
		{
			string t = this.view.Text, o = this.Text();
			if (t == o)
				return;
			int caret = this.view.SelectionStart, a = 0, b = 0;
			while (b < t.Length - caret && b < o.Length && t[t.Length - 1 - b] == o[o.Length - 1 - b])
				b++;
			while (a < t.Length - b && a < o.Length - b && t[a] == o[a])
				a++;
			this.Put(a, o.Length - b - a, t.Substring(a, t.Length - b - a), null);
		}

		private void Fire(string type, MouseEventArgs m)
		{
			EventObj e = new EventObj();
			e.name = type;
			e.at = m != null ? m.Location : this.view.PointToClient(Control.MousePosition);
			if (type == "mousedown")
			{
				int at = this.view.GetCharIndexFromPosition(e.at);
				this.drag = m.Button == MouseButtons.Left && at >= this.selStart && at < this.selStart + this.selLength;
			}
			else if (type != "mousemove" || m.Button != MouseButtons.Left)
				this.drag = false;
			HTMLDocumentEventHandler h = (HTMLDocumentEventHandler)typeof(HTMLDocument).GetField("on" + type, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
			if (h != null)
				h(e);
			if (this.drag && type == "mousemove")
			{
				this.drag = false;
				this.Fire("dragstart", m);
			}
			this.selStart = this.view.SelectionStart;
			this.selLength = this.view.SelectedText.Length;
		}

		private static object Prompt()
		{
			using (Form f = new Form())
			{
				TextBox address = new TextBox();
				Button ok = new Button(), cancel = new Button();
				f.Text = "Insert Image";
				f.ClientSize = new System.Drawing.Size(300, 64);
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				address.SetBounds(8, 8, 284, 20);
				ok.SetBounds(136, 36, 75, 23);
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				cancel.SetBounds(217, 36, 75, 23);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				f.Controls.AddRange(new Control[] { address, ok, cancel });
				return f.ShowDialog() == DialogResult.OK ? address.Text : null;
			}
		}
	}
}
