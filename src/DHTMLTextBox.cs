/*
 * Hosts an MSHTML document inside a Windows Forms user control and re-raises its events. Each new
 * document is shown in the control, and every event it declares goes to one handler, which raises
 * the matching Html… event. Html, the body style and the margins are written to whatever document
 * is current. The style and margins are also kept in fields, so NewDocument can apply them again
 * after it replaces the document. HtmlSelection keeps the control rather than a document, so each
 * format property or action runs queryCommand… or execCommand on the document of the moment.
 */
namespace Accentra.DHTMLTextBox
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// An HTML editing box: hosts an MSHTML document in its window and raises the document's
	/// events as its own.
	/// </summary>
	public class DHTMLTextBox : System.Windows.Forms.UserControl
	{
		public delegate void HTMLEventHandler(mshtml.HTMLDocument document, mshtml.IHTMLEventObj eventObj);

		/// <summary>
		/// Each of these is field-like, so it has a private field of its own name. OnHtmlEvent
		/// finds that field by reflection, so an event must stay named "Html" plus the document's
		/// event type, ignoring case.
		/// </summary>
		public event HTMLEventHandler HtmlMouseOver, HtmlMouseOut, HtmlMouseMove, HtmlMouseDown, HtmlMouseUp, HtmlClick, HtmlDblClick,
			HtmlMouseWheel, HtmlKeyDown, HtmlKeyPress, HtmlKeyUp, HtmlFocusIn, HtmlFocusOut, HtmlActivate, HtmlDeactivate, HtmlDragStart, HtmlChanged;

		/// <summary>
		/// NewDocument replaces this field, so a reference kept from it no longer points at the
		/// shown document once AutoReset starts a new one.
		/// </summary>
		public mshtml.HTMLDocument document;
		private HtmlSelection selection;
		private bool autoReset = false;
		/// <summary>
		/// Kept so NewDocument can give each new body the same style; it starts empty.
		/// </summary>
		private string bodyStyleCssText = "";
		/// <summary>
		/// Stored here because each new document's body starts without them; SetMargins copies all
		/// four at once.
		/// </summary>
		private int leftMargin, topMargin, rightMargin, bottomMargin;
		/// <summary>
		/// Color.Empty, the default, means no border is drawn.
		/// </summary>
		private Color borderColor = Color.Empty;

		public DHTMLTextBox()
		{
			this.selection = new HtmlSelection(this);
			// The first document is made here, so document is set once the constructor returns.
			this.NewDocument();
		}

		/// <summary>
		/// Replaces the document with a new one in the window, with the body style and margins.
		/// </summary>
		private void NewDocument()
		{
			// Disposing a child removes it from Controls, so this loop ends; it clears every
			// child, the previous document's view included.
			while (this.Controls.Count > 0)
				this.Controls[0].Dispose();
			this.document = new mshtml.HTMLDocument();
			// The single handler is added to every event the document type declares;
			// AddEventHandler throws if an event's delegate type is not HTMLDocumentEventHandler.
			foreach (EventInfo ev in typeof(mshtml.HTMLDocument).GetEvents())
				ev.AddEventHandler(this.document, new mshtml.HTMLDocumentEventHandler(this.OnHtmlEvent));
			this.document.Show(this);
			// Style and margins are reapplied from the fields after Show, since the new body does
			// not carry over the old one's.
			this.document.body.style.cssText = this.bodyStyleCssText;
			this.SetMargins();
		}

		/// <summary>
		/// Raises the event named for the document event: "dblclick" raises HtmlDblClick, and the
		/// change notice HtmlChanged.
		/// </summary>
		private void OnHtmlEvent(mshtml.IHTMLEventObj e)
		{
			// For e.type "focusin" this looks up "Htmlfocusin", which IgnoreCase matches to the
			// HtmlFocusIn field. "change" is mapped by hand because that event is named
			// HtmlChanged. The field holds null when nobody has subscribed.
			HTMLEventHandler h = (HTMLEventHandler)typeof(DHTMLTextBox).GetField(e.type == "change" ? "HtmlChanged" : "Html" + e.type,
				BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
			if (h != null)
				h(this.document, e);
		}

		private void SetMargins()
		{
			mshtml.IHTMLBodyElement body = (mshtml.IHTMLBodyElement)this.document.body;
			body.leftMargin = this.leftMargin;
			body.topMargin = this.topMargin;
			body.rightMargin = this.rightMargin;
			body.bottomMargin = this.bottomMargin;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The border is drawn over the client area after the base painting, only once
			// BorderColor has been given a colour.
			if (!this.borderColor.IsEmpty)
				ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, this.borderColor, ButtonBorderStyle.Solid);
		}

		public string Html
		{
			get
			{
				// A null innerHTML is returned as "", so callers never get null.
				string html = this.document.body.innerHTML;
				return html == null ? "" : html;
			}
			set
			{
				// With AutoReset the HTML is written into a fresh document from NewDocument;
				// otherwise the current body's content is replaced in place, with null taken as
				// "".
				if (this.autoReset)
				{
					this.NewDocument();
					this.document.write(value);
				}
				else
					this.document.body.innerHTML = value == null ? "" : value;
			}
		}

		/// <summary>When true, setting Html starts a new document, with nothing to undo.</summary>
		public bool AutoReset
		{
			get { return this.autoReset; }
			set { this.autoReset = value; }
		}

		public string BodyStyleCssText
		{
			// Reads the live document, while the setter also keeps the value so a later
			// NewDocument applies it again.
			get { return this.document.body.style.cssText; }
			set
			{
				this.bodyStyleCssText = value;
				this.document.body.style.cssText = value;
			}
		}

		/// <summary>
		/// Each margin setter stores its side and then pushes all four stored margins into the
		/// current body.
		/// </summary>
		public int LeftMargin
		{
			get { return this.leftMargin; }
			set { this.leftMargin = value; this.SetMargins(); }
		}

		public int TopMargin
		{
			get { return this.topMargin; }
			set { this.topMargin = value; this.SetMargins(); }
		}

		public int RightMargin
		{
			get { return this.rightMargin; }
			set { this.rightMargin = value; this.SetMargins(); }
		}

		public int BottomMargin
		{
			get { return this.bottomMargin; }
			set { this.bottomMargin = value; this.SetMargins(); }
		}

		public Color BorderColor
		{
			get { return this.borderColor; }
			// Invalidate makes OnPaint run again, so the new border, or its removal, shows.
			set { this.borderColor = value; this.Invalidate(); }
		}

		public HtmlSelection Selection
		{
			get { return this.selection; }
		}

		public bool CanUndo
		{
			get { return this.document.queryCommandEnabled("Undo"); }
		}

		public bool CanRedo
		{
			get { return this.document.queryCommandEnabled("Redo"); }
		}

		public void Undo()
		{
			this.document.execCommand("Undo", false, null);
		}

		public void Redo()
		{
			this.document.execCommand("Redo", false, null);
		}
	}

	/// <summary>
	/// The format and the commands of the selected text, or of what is typed next when nothing
	/// is selected.
	/// </summary>
	public class HtmlSelection
	{
		private DHTMLTextBox box;

		public HtmlSelection(DHTMLTextBox box)
		{
			this.box = box;
		}

		/// <summary>
		/// Reads box.document at each call, so commands follow the current document after
		/// NewDocument replaces it.
		/// </summary>
		private bool Exec(string cmdID, bool showUI, object value)
		{
			return this.box.document.execCommand(cmdID, showUI, value);
		}

		public bool Bold
		{
			get { return this.box.document.queryCommandState("Bold"); }
			// Bold is a toggle, so the command runs only when the wanted state differs; setting
			// true on text that is already bold changes nothing.
			set { if (value != this.Bold) this.Exec("Bold", false, null); }
		}

		public bool Italic
		{
			get { return this.box.document.queryCommandState("Italic"); }
			set { if (value != this.Italic) this.Exec("Italic", false, null); }
		}

		public bool Underline
		{
			get { return this.box.document.queryCommandState("Underline"); }
			set { if (value != this.Underline) this.Exec("Underline", false, null); }
		}

		public string FontName
		{
			get
			{
				object name = this.box.document.queryCommandValue("FontName");
				// A null command value reads as "", so the property never returns null.
				return name == null ? "" : name.ToString();
			}
			set { this.Exec("FontName", false, value); }
		}

		public int FontSize
		{
			get
			{
				object size = this.box.document.queryCommandValue("FontSize");
				// Convert.ToInt32 turns either a string "3" or a boxed 3 into 3; null gives 0.
				return size == null ? 0 : Convert.ToInt32(size);
			}
			set { this.Exec("FontSize", false, value); }
		}

		public void InsertUnorderedList()
		{
			this.Exec("InsertUnorderedList", false, null);
		}

		public void InsertOrderedList()
		{
			this.Exec("InsertOrderedList", false, null);
		}

		public void InsertImage()
		{
			// showUI is true, so the document asks the user for the picture itself.
			this.Exec("InsertImage", true, null);
		}

		public void Cut()
		{
			this.Exec("Cut", false, null);
		}

		public void Paste()
		{
			this.Exec("Paste", false, null);
		}
	}
}
