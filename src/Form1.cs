/*
 * Builds a test form around a DHTMLTextBox editor, with a toolbar of formatting and editing
 * commands, font name and font size pickers, a list of seen HTML event types, and a status bar
 * showing mouse coordinates. Toolbar clicks act on the editor's selection and then call SelChange,
 * which copies the selection's state back into the toolbar buttons, the undo and redo buttons, and
 * both pickers. The pickers' TextChanged handlers write to the editor in the other direction. They
 * share the bFontChanging flag so that text set in code is not applied back to the editor as if
 * the user had chosen it.
 */
namespace DHTMLTextBoxTest
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using Accentra.DHTMLTextBox;
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shows the HTML of the current selection, set by SelChange.
		/// </summary>
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.StatusBar statusBar1;
		/// <summary>
		/// Collects each distinct HTML event type once, filled by Bubble.
		/// </summary>
		private System.Windows.Forms.CheckedListBox checkedListBox1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton tbBold;
		private System.Windows.Forms.ToolBarButton tbItalic;
		private System.Windows.Forms.ToolBarButton tbUnderline;
		private System.Windows.Forms.ToolBarButton tbBullets;
		private System.Windows.Forms.ToolBarButton tbNumberList;
		private System.Windows.Forms.ToolBarButton tbInsertImage;
		private System.Windows.Forms.ToolBarButton tbUndo;
		private System.Windows.Forms.ToolBarButton tbRedo;
		private System.Windows.Forms.ToolBarButton tbCut;
        private System.Windows.Forms.ToolBarButton tbPaste;
		private System.Windows.Forms.Label label2;
        /// <summary>
        /// The editor. Almost all of its HTML events go to Bubble; mouse moves also go to
        /// dhtmlTextBox1_MouseMove.
        /// </summary>
        private DHTMLTextBox dhtmlTextBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox txtFont;
		private System.Windows.Forms.ComboBox txtFontSize;
        private System.Windows.Forms.TextBox textBox1;
        /// <summary>
        /// True while code is setting a picker's text. The picker handlers return at once while it
        /// is set, so they do not write back to the editor or call themselves again.
        /// </summary>
        private bool bFontChanging = false;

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.tbBold = new System.Windows.Forms.ToolBarButton();
			this.tbItalic = new System.Windows.Forms.ToolBarButton();
			this.tbUnderline = new System.Windows.Forms.ToolBarButton();
			this.tbBullets = new System.Windows.Forms.ToolBarButton();
			this.tbNumberList = new System.Windows.Forms.ToolBarButton();
			this.tbInsertImage = new System.Windows.Forms.ToolBarButton();
			this.tbUndo = new System.Windows.Forms.ToolBarButton();
			this.tbRedo = new System.Windows.Forms.ToolBarButton();
			this.tbCut = new System.Windows.Forms.ToolBarButton();
			this.tbPaste = new System.Windows.Forms.ToolBarButton();
			this.label2 = new System.Windows.Forms.Label();
			this.dhtmlTextBox1 = new Accentra.DHTMLTextBox.DHTMLTextBox();
			this.txtFont = new System.Windows.Forms.ComboBox();
			this.txtFontSize = new System.Windows.Forms.ComboBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(160, 88);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(344, 24);
			this.label1.TabIndex = 1;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 317);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.statusBarPanel1});
			this.statusBar1.Size = new System.Drawing.Size(552, 24);
			this.statusBar1.TabIndex = 2;
			this.statusBar1.Text = "statusBar1";
			// 
			// checkedListBox1
			// 
			this.checkedListBox1.Location = new System.Drawing.Point(16, 80);
			this.checkedListBox1.Name = "checkedListBox1";
			this.checkedListBox1.Size = new System.Drawing.Size(120, 229);
			this.checkedListBox1.TabIndex = 3;
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.tbBold,
																						this.tbItalic,
																						this.tbUnderline,
																						this.tbBullets,
																						this.tbNumberList,
																						this.tbInsertImage,
																						this.tbUndo,
																						this.tbRedo,
																						this.tbCut,
																						this.tbPaste});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(552, 42);
			this.toolBar1.TabIndex = 5;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// tbBold
			// 
			this.tbBold.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbBold.Text = "Bold";
			// 
			// tbItalic
			// 
			this.tbItalic.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbItalic.Text = "Italic";
			// 
			// tbUnderline
			// 
			this.tbUnderline.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbUnderline.Text = "Underline";
			// 
			// tbBullets
			// 
			this.tbBullets.Text = "Bullets";
			// 
			// tbNumberList
			// 
			this.tbNumberList.Text = "NumberList";
			// 
			// tbInsertImage
			// 
			this.tbInsertImage.Text = "InsertImage";
			// 
			// tbUndo
			// 
			this.tbUndo.Enabled = false;
			this.tbUndo.Text = "Undo";
			// 
			// tbRedo
			// 
			this.tbRedo.Enabled = false;
			this.tbRedo.Text = "Redo";
			// 
			// tbCut
			// 
			this.tbCut.Text = "Cut";
			// 
			// tbPaste
			// 
			this.tbPaste.Text = "Paste";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 64);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Known events";
			// 
			// dhtmlTextBox1
			// 
			this.dhtmlTextBox1.AutoReset = true;
			this.dhtmlTextBox1.BackColor = System.Drawing.Color.IndianRed;
			this.dhtmlTextBox1.BodyStyleCssText = @"BORDER-RIGHT: 1px solid; BORDER-TOP: 1px solid; BORDER-LEFT: 1px solid; CURSOR: default; BORDER-BOTTOM: 1px solid";
			this.dhtmlTextBox1.BorderColor = System.Drawing.Color.Empty;
			this.dhtmlTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dhtmlTextBox1.BottomMargin = 1;
			this.dhtmlTextBox1.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dhtmlTextBox1.ForeColor = System.Drawing.SystemColors.Info;
			this.dhtmlTextBox1.Html = null;
			this.dhtmlTextBox1.LeftMargin = 1;
			this.dhtmlTextBox1.Location = new System.Drawing.Point(144, 112);
			this.dhtmlTextBox1.Name = "dhtmlTextBox1";
			this.dhtmlTextBox1.RightMargin = 1;
			this.dhtmlTextBox1.Size = new System.Drawing.Size(400, 152);
			this.dhtmlTextBox1.TabIndex = 7;
			this.dhtmlTextBox1.TopMargin = 1;
			this.dhtmlTextBox1.HtmlMouseOver += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlKeyPress += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlClick += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlDragStart += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlMouseDown += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlMouseMove += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlMouseMove += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.dhtmlTextBox1_MouseMove);
			this.dhtmlTextBox1.HtmlDeactivate += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlChanged += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlFocusIn += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlMouseUp += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlDblClick += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlMouseWheel += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlActivate += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlFocusOut += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlKeyUp += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlMouseOut += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			this.dhtmlTextBox1.HtmlKeyDown += new Accentra.DHTMLTextBox.DHTMLTextBox.HTMLEventHandler(this.Bubble);
			// 
			// txtFont
			// 
			this.txtFont.Items.AddRange(new object[] {
														 "(Default)"});
			this.txtFont.Location = new System.Drawing.Point(160, 56);
			this.txtFont.Name = "txtFont";
			this.txtFont.Size = new System.Drawing.Size(152, 21);
			this.txtFont.TabIndex = 8;
			this.txtFont.TextChanged += new System.EventHandler(this.txtFont_TextChanged);
			this.txtFont.Click += new System.EventHandler(this.txtFont_Click);
			// 
			// txtFontSize
			// 
			this.txtFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.txtFontSize.Items.AddRange(new object[] {
															 "(Default)",
															 "1",
															 "2",
															 "3",
															 "4",
															 "5",
															 "6"});
			this.txtFontSize.Location = new System.Drawing.Point(320, 56);
			this.txtFontSize.Name = "txtFontSize";
			this.txtFontSize.Size = new System.Drawing.Size(104, 21);
			this.txtFontSize.TabIndex = 9;
			this.txtFontSize.TextChanged += new System.EventHandler(this.txtFontSize_TextChanged);
			this.txtFontSize.SelectedIndexChanged += new System.EventHandler(this.txtFontSize_TextChanged);
			this.txtFontSize.Click += new System.EventHandler(this.txtFontSize_Click);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(144, 272);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(384, 40);
			this.textBox1.TabIndex = 10;
			this.textBox1.Text = "textBox1";
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.Text = "statusBarPanel1";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(552, 341);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.txtFontSize);
			this.Controls.Add(this.txtFont);
			this.Controls.Add(this.dhtmlTextBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.checkedListBox1);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.toolBar1);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		[STAThread]
		static void Main() 
		{
			// STAThread on Main is needed because the editor works through COM HTML objects.
			Application.Run(new Form1());
		}

        void SelChange(mshtml.HTMLDocument document, mshtml.IHTMLEventObj eventObj)
		{
			try 
			{
                // If createRange or the cast fails, label1 keeps its old text and the remaining
                // updates still run.
                label1.Text = ((mshtml.IHTMLTxtRange)document.selection.createRange()).htmlText;
			} catch 
			{
			}
            tbBold.Pushed = dhtmlTextBox1.Selection.Bold;
            tbItalic.Pushed = dhtmlTextBox1.Selection.Italic;
            tbUnderline.Pushed = dhtmlTextBox1.Selection.Underline;

            tbUndo.Enabled = dhtmlTextBox1.CanUndo;
            tbRedo.Enabled = dhtmlTextBox1.CanRedo;

			// make sure the font and the font size both match the selected text
			bFontChanging = true;
			txtFont.Text = dhtmlTextBox1.Selection.FontName;
			bFontChanging = false;
            // The size picker is only touched when the value has changed. The editor's size 0, or
            // an empty string, is shown as "(default)".
            if (dhtmlTextBox1.Selection.FontSize.ToString() != txtFontSize.Text) 
			{
				bFontChanging = true;
				string size = dhtmlTextBox1.Selection.FontSize.ToString();
				if(size == "0" || size=="")
				{
					size="(default)";
				}
                txtFontSize.Text = size;
				bFontChanging = false;
			}
		}

        void dhtmlTextBox1_MouseMove(mshtml.HTMLDocument document, mshtml.IHTMLEventObj eventObj)
		{
			// Client coordinates of the HTML mouse event, for example "120, 45".
			statusBar1.Text = eventObj.x.ToString() + ", " + eventObj.y.ToString();
		}
		void Bubble(mshtml.HTMLDocument document, mshtml.IHTMLEventObj e)
		{
			try {
				// The list is searched one item at a time, so a type such as "mousemove" is added
				// only the first time. Any exception is swallowed so that event handling never
				// fails.
				bool dup = false;
                for (int i = 0; i < checkedListBox1.Items.Count; i++)
                {
                    if ((string)checkedListBox1.Items[i] == e.type) 
					{
						dup=true;
						break;
					}
				}
				if(!dup) 
				{
                    checkedListBox1.Items.Add(e.type);
				}
			} catch 
			{
			}
		}
		void changed(mshtml.HTMLDocument document, mshtml.IHTMLEventObj e)
		{
            // Inserts at the top on every call, so repeated changes add repeated entries.
            checkedListBox1.Items.Insert(0, "Changed");
		}
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// get the installed fonts
            Graphics g = this.CreateGraphics();
            // The font families are appended after the "(Default)" item that the designer already
            // placed in the list.
            FontFamily[] ff = FontFamily.GetFamilies(g);
            g.Dispose();
			for(int i = 0; i < ff.Length; i++)
			{
                txtFont.Items.Add(ff[i].Name);
            }
			Stream s = this.GetType().Assembly.GetManifestResourceStream("DHTMLTextBoxTest.MainMenu.xml");
			// If the resource is missing, textBox1 keeps its designer text.
			if(s!=null)
			{
                StreamReader reader = new StreamReader(s);
                string text = reader.ReadToEnd();
                reader.Close();
                if (text == null)
                {
                    text = "";
                }
                textBox1.Text = text;
			}

			// Make sure we start off alright
            dhtmlTextBox1.Html = "";
		}
        void cmdBold_Click(object sender, System.EventArgs e)
		{
            dhtmlTextBox1.Selection.Bold = !dhtmlTextBox1.Selection.Bold;
            // Passing a null event object is fine because SelChange only reads the document.
            SelChange(dhtmlTextBox1.document, null);
		}



		/// <summary>
		/// Runs the button's command, then brings the toolbar state in line with the selection.
		/// Any failure is shown to the user.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try 
			{
                if (e.Button == tbBold)
                {
                    dhtmlTextBox1.Selection.Bold = !dhtmlTextBox1.Selection.Bold;
                }
                else if (e.Button == tbItalic)
                {
                    dhtmlTextBox1.Selection.Italic = !dhtmlTextBox1.Selection.Italic;
                }
                else if (e.Button == tbUnderline)
                {
                    dhtmlTextBox1.Selection.Underline = !dhtmlTextBox1.Selection.Underline;
                }
                else if (e.Button == tbBullets)
                {
                    dhtmlTextBox1.Selection.InsertUnorderedList();
                }
                else if (e.Button == tbNumberList)
                {
                    dhtmlTextBox1.Selection.InsertOrderedList();
                }
                else if (e.Button == tbInsertImage)
                {
                    dhtmlTextBox1.Selection.InsertImage();
                }
                else if (e.Button == tbUndo)
                {
                    dhtmlTextBox1.Undo();
                }
                else if (e.Button == tbRedo)
                {
                    dhtmlTextBox1.Redo();
                }
                else if (e.Button == tbCut)
                {
                    dhtmlTextBox1.Selection.Cut();
                }
                else if (e.Button == tbPaste)
                {
                    dhtmlTextBox1.Selection.Paste();
                }
                // Runs after every button, so Pushed and Enabled always show the editor's state
                // after the command. An exception thrown here is also shown in the message box.
                SelChange(dhtmlTextBox1.document, null);
			} catch(Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void txtFont_Click(object sender, System.EventArgs e)
		{
		}

		private void txtFontSize_Click(object sender, System.EventArgs e)
		{
		}

		private void txtFont_TextChanged(object sender, System.EventArgs e)
		{
			if (bFontChanging)
				return;
			bFontChanging = true;

			// "(default)" is compared without regard to case and means clearing the font name.
			if ( txtFont.Text.ToLower() != "(default)" )
				dhtmlTextBox1.Selection.FontName = txtFont.Text;
			else
				dhtmlTextBox1.Selection.FontName = "";

			// The picker is set from the name the editor reports, so it shows what was actually
			// applied. The flag stops this assignment from re-entering the handler.
			txtFont.Text = dhtmlTextBox1.Selection.FontName;

			if (txtFont.Text == "") 
				txtFont.Text = "(default)";

			bFontChanging = false;
		}

		/// <summary>
		/// Wired to both TextChanged and SelectedIndexChanged, so one pick can run this twice in a
		/// row. The flag only blocks nested calls.
		/// </summary>
		private void txtFontSize_TextChanged(object sender, System.EventArgs e)
		{
			if (bFontChanging)
				return;
			bFontChanging = true;

			// The items are "1" to "6" and "(Default)", so int.Parse only sees digits. "(Default)"
			// sets size 0, which is read back as "0" and shown as "(default)".
			if ( txtFontSize.Text.ToLower() != "(default)")
                dhtmlTextBox1.Selection.FontSize = int.Parse(txtFontSize.Text);
			else
                dhtmlTextBox1.Selection.FontSize = 0;

            txtFontSize.Text = dhtmlTextBox1.Selection.FontSize.ToString();

            if (txtFontSize.Text == "0" || txtFontSize.Text == "") 
			{
				txtFontSize.Text="(default)";
			}

			bFontChanging = false;
		}

	}
}
