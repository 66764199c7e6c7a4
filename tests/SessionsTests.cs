/*
 * Drives the Sessions and SessName dialogs and MainForm's save and load menus against real
 * registry keys under LocalMachine\belmeVik\Sessions. Write seeds a profile, and Open and Delete
 * inspect and remove it; each test deletes its keys in a finally block so a failing assert leaves
 * nothing behind. Modal dialogs are handled by an Answer created before the click that opens them,
 * and its action fills fields and presses menu items. Answer.Box answers a message box, and its
 * Done returns the box's text. In Sessions, menu item 0 accepts, and under item 1 come cancel,
 * edit and delete.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using belmeVik;

namespace belmeVik.Tests
{
    public class SessionsTests
    {
        /// <summary>
        /// Every value a profile holds. Write sets all of them, so the edit test can check that
        /// each one survives a rename.
        /// </summary>
        static readonly string[] Names = { "Servername", "Port", "IsSSH", "ScreenFont", "Username", "Password", "CR", "LocalEcho", "Encoding" };

        static void Write(string name, string server)
        {
            RegistryKey k = Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions\\" + name);
            foreach (string v in Names)
                k.SetValue(v, v == "Servername" ? server : v == "Password" ? SessName.EncPass("pw") : "1");
            k.Close();
        }

        static RegistryKey Open(string name)
        {
            // OpenSubKey returns null for a missing key, which the tests use to assert that a
            // profile is gone.
            return Registry.LocalMachine.OpenSubKey("belmeVik\\Sessions\\" + name);
        }

        static void Delete(params string[] names)
        {
            // CreateSubKey opens the parent, creating it if absent. The Contains check skips names
            // never written, since DeleteSubKeyTree throws on a missing key.
            RegistryKey k = Registry.LocalMachine.CreateSubKey("belmeVik\\Sessions");
            foreach (string n in names)
                if (k.GetSubKeyNames().Contains(n))
                    k.DeleteSubKeyTree(n);
            k.Close();
        }

        static ComboBox List(Form f) { return Peer.Field<ComboBox>(f, "lbSess"); }

        /// <summary>Shows Sessions, lets act drive it, and returns how it closed.</summary>
        static DialogResult Show(Sessions s, System.Action<Form> act)
        {
            // The Answer must exist before ShowDialog, which blocks until act closes the form.
            // Done runs only after ShowDialog has returned.
            var a = new Answer("Sessions", act);
            DialogResult r = s.ShowDialog();
            a.Done();
            return r;
        }

        [Fact]
        public void OkReturnsTheSelectedProfileOfTheSortedList()
        {
            Write("test-b", "b");
            Write("test-a", "a");
            try
            {
                var s = new Sessions();
                string[] items = null;
                string warning = null;
                Assert.Equal(DialogResult.OK, Show(s, f =>
                {
                    items = List(f).Items.Cast<string>().ToArray();
                    // With nothing selected, OK only warns and keeps the dialog open, so the later
                    // click still returns OK.
                    List(f).SelectedIndex = -1;
                    var box = Answer.Box(DialogResult.OK);
                    f.Menu.MenuItems[0].PerformClick();
                    warning = box.Done();
                    List(f).SelectedItem = "test-b";
                    f.Menu.MenuItems[0].PerformClick();
                }));
                Assert.Equal("Session is not selected !", warning);
                // The list must already be in current-culture order, so test-a comes before test-b
                // even though it was written second.
                Assert.Equal(items.OrderBy(n => n, System.StringComparer.CurrentCulture), items);
                Assert.True(System.Array.IndexOf(items, "test-a") < System.Array.IndexOf(items, "test-b"));
                Assert.Equal("test-b", s.SessionName);

                s = new Sessions();
                // The cancel item closes the dialog with Cancel and leaves SessionName null.
                Assert.Equal(DialogResult.Cancel, Show(s, f => f.Menu.MenuItems[1].MenuItems[0].PerformClick()));
                Assert.Null(s.SessionName);
            }
            finally { Delete("test-a", "test-b"); }
        }

        [Fact]
        public void EditRenamesAndKeepsEveryValue()
        {
            Write("test-old", "host");
            Write("test-other", "other");
            try
            {
                string warning = null, exists = null;
                Show(new Sessions(), f =>
                {
                    List(f).SelectedItem = "test-old";
                    // Another profile's name, in any case, is refused and that profile kept.
                    var taken = new Answer("SessName", n =>
                    {
                        ((SessName)n).SessionName = "TEST-OTHER";
                        n.Menu.MenuItems[0].PerformClick();
                    });
                    var refused = Answer.Box(DialogResult.OK);
                    f.Menu.MenuItems[1].MenuItems[1].PerformClick();
                    // The edit click has returned after the clash, so a taken name closes SessName
                    // instead of keeping it open as an empty name does below.
                    taken.Done();
                    exists = refused.Done();
                    var name = new Answer("SessName", n =>
                    {
                        // The name dialog starts with the selected profile's name.
                        Assert.Equal("test-old", ((SessName)n).SessionName);
                        ((SessName)n).SessionName = "";
                        var box = Answer.Box(DialogResult.OK);
                        n.Menu.MenuItems[0].PerformClick();
                        // An empty name only warns and leaves the dialog open, so the same form
                        // then accepts test-new.
                        warning = box.Done();
                        ((SessName)n).SessionName = "test-new";
                        n.Menu.MenuItems[0].PerformClick();
                    });
                    f.Menu.MenuItems[1].MenuItems[1].PerformClick();
                    name.Done();
                    Assert.Contains("test-new", List(f).Items.Cast<string>());
                    f.Menu.MenuItems[1].MenuItems[0].PerformClick();
                });
                Assert.Equal("Session name is empty !", warning);
                // The warning repeats the name as typed, and the clash is found even though it
                // differs from test-other only in case.
                Assert.Equal("Session TEST-OTHER already exists !", exists);
                using (RegistryKey o = Open("test-other"))
                    Assert.Equal("other", o.GetValue("Servername"));
                // The rename moves the key: the old one is gone, and the new one has every value,
                // with the password still decoding to pw.
                Assert.Null(Open("test-old"));
                RegistryKey k = Open("test-new");
                foreach (string v in Names.Where(v => v != "Servername" && v != "Password"))
                    Assert.Equal("1", k.GetValue(v));
                Assert.Equal("host", k.GetValue("Servername"));
                Assert.Equal("pw", SessName.DecPass((string)k.GetValue("Password")));
                k.Close();
            }
            finally { Delete("test-old", "test-new", "test-other"); }
        }

        [Fact]
        public void DeleteAsksFirst()
        {
            Write("test-del", "host");
            try
            {
                string question = null;
                Show(new Sessions(), f =>
                {
                    List(f).SelectedItem = "test-del";
                    var box = Answer.Box(DialogResult.No);
                    f.Menu.MenuItems[1].MenuItems[2].PerformClick();
                    question = box.Done();
                    Assert.NotNull(Open("test-del"));
                    box = Answer.Box(DialogResult.Yes);
                    f.Menu.MenuItems[1].MenuItems[2].PerformClick();
                    box.Done();
                    Assert.DoesNotContain("test-del", List(f).Items.Cast<string>());
                    f.Menu.MenuItems[1].MenuItems[0].PerformClick();
                });
                Assert.Equal("Session test-del will be deleted !\r\nAre you sure ?", question);
                Assert.Null(Open("test-del"));
            }
            finally { Delete("test-del"); }
        }

        [Fact]
        public void MainFormSavesAndLoadsAProfile()
        {
            try
            {
                var m = new MainForm();
                m.Show();
                Peer.Field<TextBox>(m, "tbServer").Text = "host.example";
                Peer.Field<TextBox>(m, "tbPort").Text = "2323";
                Peer.Field<TextBox>(m, "tbUser").Text = "me";
                Peer.Field<TextBox>(m, "tbPass").Text = "secret";
                Peer.Field<TextBox>(m, "tbFont").Text = "10";
                Peer.Field<ComboBox>(m, "cbCR").SelectedIndex = 2;
                Peer.Field<CheckBox>(m, "chkEcho").Checked = true;
                Peer.Field<ComboBox>(m, "cbEnc").SelectedIndex = 1;
                var save = new Answer("SessName", n =>
                {
                    // SessName offers the server name as the default profile name.
                    Assert.Equal("host.example", ((SessName)n).SessionName);
                    ((SessName)n).SessionName = "test-prof";
                    n.Menu.MenuItems[0].PerformClick();
                });
                m.Menu.MenuItems[1].MenuItems[1].PerformClick();
                save.Done();
                var cancel = new Answer("SessName", n =>
                {
                    ((SessName)n).SessionName = "test-none";
                    // Cancelling the name dialog writes no key, which the check on test-none below
                    // confirms.
                    n.Menu.MenuItems[1].PerformClick();
                });
                m.Menu.MenuItems[1].MenuItems[1].PerformClick();
                cancel.Done();
                m.Dispose();
                Assert.Null(Open("test-none"));
                RegistryKey k = Open("test-prof");
                // The check box is stored as True and the combo boxes by index, while IsSSH is not
                // written at all.
                Assert.Equal(new object[] { "2323", "True", "2", "1", null },
                    new[] { "Port", "LocalEcho", "CR", "Encoding", "IsSSH" }.Select(v => k.GetValue(v)));
                // The password is not stored as typed, yet loading below turns it back into
                // secret.
                Assert.NotEqual("secret", k.GetValue("Password"));
                k.Close();

                m = new MainForm();
                m.Show();
                var load = new Answer("Sessions", f =>
                {
                    List(f).SelectedItem = "test-prof";
                    f.Menu.MenuItems[0].PerformClick();
                });
                m.Menu.MenuItems[1].MenuItems[0].PerformClick();
                load.Done();
                Assert.Equal(new[] { "host.example", "2323", "me", "secret", "10" },
                    new[] { "tbServer", "tbPort", "tbUser", "tbPass", "tbFont" }.Select(n => Peer.Field<TextBox>(m, n).Text));
                Assert.Equal(2, Peer.Field<ComboBox>(m, "cbCR").SelectedIndex);
                Assert.True(Peer.Field<CheckBox>(m, "chkEcho").Checked);
                // Encoding index 1 reads back as iso-8859-1.
                Assert.Equal("iso-8859-1", Peer.Field<ComboBox>(m, "cbEnc").Text);
                m.Dispose();
            }
            finally { Delete("test-prof", "test-none"); }
        }
    }
}
