/*
 * Drives a live Form1 the way a user would and checks the editor's Html, toolbar states, labels,
 * status text and list of seen events. xUnit makes a new instance per test, so each test shows its
 * own form and Dispose closes it, with no state carried over. Input is handled at once on the test
 * thread, so asserts can follow each step directly. Parallel runs are off for the assembly, which
 * the shared clipboard and Application.OpenForms need.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Accentra.DHTMLTextBox;
using DHTMLTextBoxTest;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job through Form1 as InitializeComponent joins it: keys and the mouse reach the editor's
/// view as window messages, buttons are pressed through the ToolBar's click.
/// </summary>
public class Form1Tests : IDisposable
{
	Form1 form = new Form1();

	public Form1Tests()
	{
		form.Show();
		// Lets the messages queued by showing the form run before the test sends any input.
		Application.DoEvents();
	}

	public void Dispose()
	{
		form.Dispose();
	}

	T Get<T>(string name)
	{
		// Reads a private Form1 field by name, so each name used here must match the designer's
		// field; an unknown name gives null and then a NullReferenceException.
		return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	DHTMLTextBox Box { get { return Get<DHTMLTextBox>("dhtmlTextBox1"); } }
	/// <summary>
	/// NewDocument disposes every old child before Show adds the new view, so index 0 is the
	/// current view.
	/// </summary>
	TextBox View { get { return (TextBox)Box.Controls[0]; } }

	void Send(int msg, int wParam, int lParam)
	{
		// Calling WndProc directly handles the message at once, with no queue and no need for
		// DoEvents.
		Message m = Message.Create(View.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
		typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(View, new object[] { m });
	}

	void Type(string text)
	{
		View.Focus();
		// 0x102 is WM_CHAR; the typing test expects one change event for each character sent.
		foreach (char c in text)
			Send(0x102, c, 0);
	}

	void Press(string button)
	{
		// OnButtonClick raises the toolbar's ButtonClick for the given button, just as a real
		// click does.
		typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(Get<ToolBar>("toolBar1"), new object[] { new ToolBarButtonClickEventArgs(Get<ToolBarButton>(button)) });
	}

	[Fact]
	public void StartFillsTheFontBoxTheMenuTextAndAnEmptyEditor()
	{
		ComboBox font = Get<ComboBox>("txtFont");
		Assert.Equal("(Default)", font.Items[0]);
		Assert.Equal(FontFamily.Families.Length + 1, font.Items.Count);
		Assert.Contains("<Item Text=\"InsertImage\" />", Get<TextBox>("textBox1").Text);
		Assert.Equal("", Box.Html);
	}

	[Fact]
	public void TypingShowsInHtmlAndRaisesHtmlChanged()
	{
		int changes = 0;
		Box.HtmlChanged += delegate { changes++; };
		Type("a<b");
		// Html runs over the document's final '\n', so the text comes out as a paragraph; '<' is
		// HTML-encoded, and the three characters give three changes.
		Assert.Equal("<P>a&lt;b</P>", Box.Html);
		Assert.Equal(3, changes);
	}

	[Fact]
	public void BoldTogglesOnTheSelectedWord()
	{
		Type("one word");
		// Selects "word"; label1 then shows the selection's HTML without a paragraph tag, because
		// the range holds no '\n'.
		View.Select(4, 4);
		Press("tbBold");
		Assert.Equal("<P>one <STRONG>word</STRONG></P>", Box.Html);
		Assert.True(Get<ToolBarButton>("tbBold").Pushed);
		Assert.Equal("<STRONG>word</STRONG>", Get<Label>("label1").Text);
		Press("tbBold");
		Assert.Equal("<P>one word</P>", Box.Html);
		Assert.False(Get<ToolBarButton>("tbBold").Pushed);
	}

	[Fact]
	public void ItalicWithNothingSelectedFormatsWhatIsTypedNext()
	{
		Type("a");
		// Nothing is selected, so Italic only sets a pending format at caret 1, which the next
		// typed character takes.
		Press("tbItalic");
		Assert.True(Get<ToolBarButton>("tbItalic").Pushed);
		Type("b");
		Assert.Equal("<P>a<EM>b</EM></P>", Box.Html);
	}

	[Fact]
	public void ListButtonsMakeAndUnmakeListItems()
	{
		Type("x\ry\rz");
		// Selecting 0 to 3 takes in the paragraph ends at 1 and 3, so x and y become items and z
		// stays a paragraph. The first OL press gives OL because not every end is OL yet. The
		// second press finds all of them OL and clears them.
		View.Select(0, 3);
		Press("tbBullets");
		Assert.Equal("<UL><LI>x</LI><LI>y</LI></UL><P>z</P>", Box.Html);
		Assert.Equal("<UL><LI>x</LI><LI>y</LI></UL>", Get<Label>("label1").Text);
		Press("tbNumberList");
		Assert.Equal("<OL><LI>x</LI><LI>y</LI></OL><P>z</P>", Box.Html);
		Press("tbNumberList");
		Assert.Equal("<P>x</P><P>y</P><P>z</P>", Box.Html);
	}

	void Answer(string address, int button)
	{
		// A Forms timer ticks on the UI thread, so it runs inside ShowDialog's modal loop. It
		// waits until the newest open form is not Form1, then fills the address box at Controls[0]
		// and clicks Controls[1] for OK or Controls[2] for Cancel, in the order Prompt adds them.
		Timer timer = new Timer();
		timer.Interval = 200;
		timer.Tick += delegate
		{
			Form prompt = Application.OpenForms[Application.OpenForms.Count - 1];
			if (prompt == form)
				return;
			timer.Stop();
			prompt.Controls[0].Text = address;
			((Button)prompt.Controls[button]).PerformClick();
		};
		timer.Start();
	}

	[Fact]
	public void InsertImageAsksForThePicture()
	{
		Type("ab");
		View.Select(1, 0);
		Answer("pic.png", 1);
		Press("tbInsertImage");
		Assert.Equal("<P>a<IMG src=\"pic.png\">b</P>", Box.Html);
		// Cancel makes Prompt return null, so execCommand returns false and Html stays as it was.
		Answer("other.png", 2);
		Press("tbInsertImage");
		Assert.Equal("<P>a<IMG src=\"pic.png\">b</P>", Box.Html);
	}

	[Fact]
	public void UndoAndRedoStepThroughChanges()
	{
		Type("word");
		View.Select(0, 4);
		Press("tbUnderline");
		Assert.True(Get<ToolBarButton>("tbUndo").Enabled);
		Press("tbUndo");
		Assert.Equal("<P>word</P>", Box.Html);
		Assert.True(Get<ToolBarButton>("tbRedo").Enabled);
		Press("tbRedo");
		Assert.Equal("<P><U>word</U></P>", Box.Html);
		// Redo emptied the redo stack, so the button is disabled again.
		Assert.False(Get<ToolBarButton>("tbRedo").Enabled);
	}

	[Fact]
	public void CutAndPasteMoveTheSelectedText()
	{
		Type("cut here");
		View.Select(0, 4);
		Press("tbCut");
		Assert.Equal("<P>here</P>", Box.Html);
		Assert.Equal("cut ", Clipboard.GetText());
		Assert.True(Get<ToolBarButton>("tbUndo").Enabled);
		// After the cut the text is "here", so position 4 is its end and the paste appends there.
		View.Select(4, 0);
		Press("tbPaste");
		Assert.Equal("<P>herecut </P>", Box.Html);
	}

	[Fact]
	public void FontBoxSetsAndClearsTheFace()
	{
		ComboBox font = Get<ComboBox>("txtFont");
		Type("abc");
		View.Select(1, 1);
		font.SelectedIndex = 1;
		string face = (string)font.Items[1];
		Assert.Equal("<P>a<FONT face=\"" + face + "\">b</FONT>c</P>", Box.Html);
		Assert.Equal(face, font.Text);
		// Item 0 is "(Default)", which must clear the face and leave the plain text.
		font.SelectedIndex = 0;
		Assert.Equal("<P>abc</P>", Box.Html);
		// Mono keeps the text that names the item already chosen, so "(default)" shows as "".
		Assert.Equal("", font.Text.Replace("(default)", ""));
	}

	[Fact]
	public void SizeBoxSetsAndClearsTheSize()
	{
		ComboBox size = Get<ComboBox>("txtFontSize");
		Type("abc");
		View.Select(0, 2);
		size.SelectedIndex = 3;
		Assert.Equal("<P><FONT size=\"3\">ab</FONT>c</P>", Box.Html);
		size.SelectedIndex = 0;
		Assert.Equal("<P>abc</P>", Box.Html);
	}

	[Fact]
	public void HtmlReadsBackAndAutoResetLeavesNothingToUndo()
	{
		string html = "<P><STRONG>a</STRONG> <EM>b</EM></P><UL><LI><FONT face=\"Arial\" size=\"2\"><U>c</U></FONT></LI></UL>";
		Box.Html = html;
		Assert.Equal(html, Box.Html);
		// Holds only while AutoReset is on, since it is switched off only afterwards. The second
		// set then goes through innerHTML, which saves an undo step.
		Assert.False(Box.CanUndo);
		Assert.Equal(Get<DHTMLTextBox>("dhtmlTextBox1").BodyStyleCssText, Box.document.body.style.cssText);
		Box.AutoReset = false;
		Box.Html = "<b>x</b>\r\n<i>y</i><br>z<div>w</div><span>v</span>";
		// The line break between the runs collapses to one space and BR ends the first paragraph.
		// DIV gives its own paragraph, and the trailing span text gets its own through the '\n'
		// that Load adds at the end.
		Assert.Equal("<P><STRONG>x</STRONG> <EM>y</EM></P><P>z</P><P>w</P><P>v</P>", Box.Html);
		Box.Undo();
		Assert.Equal(html, Box.Html);
	}

	[Fact]
	public void MouseMoveShowsThePositionInTheStatusBar()
	{
		// 0x200 is WM_MOUSEMOVE; lParam holds y in the high word and x in the low, so here x is 10
		// and y is 20.
		Send(0x200, 0, (20 << 16) | 10);
		Assert.Equal("10, 20", Get<StatusBar>("statusBar1").Text);
	}

	[Fact]
	public void KnownEventsListEachTypeOnceInTheOrderSeen()
	{
		Send(0x200, 0, (5 << 16) | 5);
		// 0x201 and 0x202 are left button down and up; wParam 1 marks the left button as held.
		Send(0x201, 1, (5 << 16) | 5);
		Send(0x202, 0, (5 << 16) | 5);
		Send(0x200, 0, (6 << 16) | 6);
		Type("kk");
		CheckedListBox list = Get<CheckedListBox>("checkedListBox1");
		string[] seen = new string[list.Items.Count];
		list.Items.CopyTo(seen, 0);
		Assert.Equal(seen.Length, new System.Collections.Generic.HashSet<string>(seen).Count);
		// "change" must come first although mouse input is sent first here, so it is already
		// listed from startup. The repeated mousemove must not add a second entry.
		Assert.Equal(0, Array.IndexOf(seen, "change"));
		Assert.True(Array.IndexOf(seen, "mousemove") < Array.IndexOf(seen, "mousedown"));
		Assert.True(Array.IndexOf(seen, "mousedown") < Array.IndexOf(seen, "mouseup"));
		Assert.True(Array.IndexOf(seen, "mouseup") < Array.IndexOf(seen, "keypress"));
	}
}
