/*
 * Drives a terminal connected to a loopback Peer by raising key events and clicking menu items. It
 * then checks the bytes the peer receives and what the screen and the history window show.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using belmeVik;
using static belmeVik.Tests.Peer;

namespace belmeVik.Tests
{
    public class KeyTests
    {
        [Fact]
        public void TypedKeysAreSentInTheChosenEncoding()
        {
            using (var p = new Peer())
            {
                p.Key('é');
                p.Key('\r');
                // é is C3 A9 in UTF-8, and Enter with cr 0 sends CR, 13.
                Assert.Equal(B(0xc3, 0xa9, 13), p.Read(3));
                p.KeyUp(Keys.Up);
                p.KeyUp(Keys.Down);
                p.KeyUp(Keys.Right);
                p.KeyUp(Keys.Left);
                // Arrow keys are sent on key up as ESC O and a letter, three bytes each, so four
                // keys give 12 bytes; without local echo, row 0 stays empty.
                Assert.Equal(Encoding.ASCII.GetBytes("\x1bOA\x1bOB\x1bOC\x1bOD"), p.Read(12));
                Assert.Equal("", p.Row(0));
            }
            using (var p = new Peer("iso-8859-1"))
            {
                p.Key('é');
                // In iso-8859-1 the same é is the single byte E9.
                Assert.Equal(B(0xe9), p.Read(1));
            }
        }

        [Fact]
        public void EnterIsTranslatedAsChosen()
        {
            using (var p = new Peer(cr: 1))
            {
                p.Key('\r');
                p.Key('a');
                // With cr 1, Enter becomes LF, 10, on its own, so the next byte read is already
                // the 'a'.
                Assert.Equal(B(10, 'a'), p.Read(2));
            }
            using (var p = new Peer(cr: 2))
            {
                p.Key('\r');
                // cr 2 sends both, CR then LF.
                Assert.Equal(B(13, 10), p.Read(2));
            }
        }

        [Fact]
        public void LocalEchoShowsWhatIsTyped()
        {
            using (var p = new Peer(echo: true))
            {
                p.Key('h');
                p.Key('i');
                Assert.Equal(B('h', 'i'), p.Read(2));
                // With echo on, the typed text reaches both the peer and row 0 of the screen.
                Assert.Equal("hi", p.Row(0));
            }
        }

        [Fact]
        public void InputBoxGrowsOnlyForComposition()
        {
            using (var p = new Peer())
            {
                var tb = Peer.Field<TextBox>(p.Vt, "tb");
                // Key code 229 widens the input box to 20; any other key, such as A here, sets it
                // back to 0.
                p.KeyDown((Keys)229);
                Assert.Equal(20, tb.Width);
                p.KeyDown(Keys.A);
                Assert.Equal(0, tb.Width);
            }
        }

        [Fact]
        public void CtlSendsTheControlCodeOfTheNextLetter()
        {
            using (var p = new Peer())
            {
                // Item 1, 0 is Menu / Ctl; the first c after it becomes 3, its place in the
                // alphabet, and the second c is sent as it is.
                p.Item(1, 0).PerformClick();
                p.Key('c');
                p.Key('c');
                Assert.Equal(B(3, 'c'), p.Read(2));
                // Any other key ends Ctl and sends nothing.
                p.Item(1, 0).PerformClick();
                p.Key('1');
                p.Key('x');
                // ReadAvailable is used because the '1' sends nothing to wait for; only the x
                // arrives.
                Assert.Equal(B('x'), p.ReadAvailable());
            }
        }

        [Fact]
        public void SpecialKeyMenusSendTheirCodes()
        {
            var want = new Dictionary<string, string>
            {
                { "Tab", "\t" }, { "Esc", "\x1b" }, { "PageUp", "\x1bv" }, { "PageDown", "\x16" },
                { "| (pipe)", "|" }, { "_ (underscore)", "_" }, { "F10", "\x1b" + "0" },
                { "F_1", "\x1bOP" }, { "F_2", "\x1bOQ" }, { "F_3", "\x1bOR" }, { "F_4", "\x1bOS" },
            };
            // F1 to F9 send ESC and the digit, and KP_0 to KP_9 send ESC O and 'p' to 'y'.
            for (int i = 1; i <= 9; i++)
                want["F" + i] = "\x1b" + i;
            for (int i = 0; i <= 9; i++)
                want["KP_" + i] = "\x1bO" + (char)('p' + i);
            using (var p = new Peer())
            {
                var seen = new List<string>();
                // The four submenus after Ctl are walked depth first, and only leaf items are
                // clicked and checked.
                var items = new Stack<MenuItem>(p.Item(1).MenuItems.Cast<MenuItem>().Skip(1).Take(4));
                while (items.Count > 0)
                {
                    MenuItem m = items.Pop();
                    foreach (MenuItem sub in m.MenuItems)
                        items.Push(sub);
                    if (m.MenuItems.Count > 0)
                        continue;
                    m.PerformClick();
                    Assert.Equal(want[m.Text], Encoding.ASCII.GetString(p.Read(want[m.Text].Length)));
                    seen.Add(m.Text);
                }
                // After sorting, the clicked names must equal the expected ones, so no leaf is
                // missed, repeated or unexpected.
                Assert.Equal(want.Keys.OrderBy(k => k), seen.OrderBy(k => k));
            }
        }

        [Fact]
        public void HistoryCopyFillsThePasteSlots()
        {
            using (var p = new Peer())
            {
                // CR LF ends a history line; "prompt$ " has no line end, so it is shown as the
                // last, unfinished line.
                p.Parse("line1\r\nls -l\r\nprompt$ ");
                // The Editor is checked and driven from Answer's thread once it shows, while Item
                // 1, 5 opens it.
                var view = new Answer("Editor", f =>
                {
                    var tb = Peer.Field<TextBox>(f, "tbHistory");
                    Assert.Equal(new[] { "line1", "ls -l", "prompt$ " }, tb.Lines);
                    tb.Select(0, 5);
                    f.Menu.MenuItems[1].PerformClick();
                    // The two copies leave "ls -l" in slot 1 and "line1" in slot 2, because the
                    // first copy is moved down.
                    tb.Select(tb.Text.IndexOf("ls"), 5);
                    f.Menu.MenuItems[1].PerformClick();
                    tb.Select(0, 0);
                    var warning = Answer.Box(DialogResult.OK);
                    // With nothing selected, Copy only warns and leaves the slots as they are.
                    f.Menu.MenuItems[1].PerformClick();
                    Assert.Equal("Text is not selected !", warning.Done());
                    f.Menu.MenuItems[0].PerformClick();
                });
                p.Item(1, 5).PerformClick();
                view.Done();
                Assert.False(p.Vt.History.Visible);

                // The Past menu shows the slots; a filled one is sent, an empty one sends nothing.
                MenuItem past = p.Item(1, 6);
                typeof(MenuItem).GetMethod("OnPopup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(past, new object[] { System.EventArgs.Empty });
                // Slot 3 is empty, so its caption is "Clip".
                Assert.Equal(new[] { "ls -l", "line1", "Clip" }, past.MenuItems.Cast<MenuItem>().Take(3).Select(m => m.Text));
                past.MenuItems[1].PerformClick();
                Assert.Equal("line1", Encoding.ASCII.GetString(p.Read(5)));
                past.MenuItems[2].PerformClick();
                // Clicking the empty slot sends no bytes.
                Assert.Empty(p.ReadAvailable());
            }
        }
    }
}
