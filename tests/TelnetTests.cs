/*
 * Checks the terminal's Telnet option handling. Bytes from the server end are built with B and the
 * replies read back with Read, while Parsing feeds bytes straight into one terminal.
 */
using System.Linq;
using System.Text;
using Xunit;
using belmeVik;
using static belmeVik.Tests.Peer;

namespace belmeVik.Tests
{
    public class TelnetTests
    {
        [Fact]
        public void NegotiationIsAnswered()
        {
            using (var p = new Peer())
            {
                // The server asks for and offers SGA and echo, asks for the terminal type and its
                // value, and asks for the window size.
                p.Server.Send(B(255, 253, 3, 255, 251, 3, 255, 253, 1, 255, 251, 1, 255, 253, 24,
                    255, 250, 24, 1, 255, 240, 255, 253, 31));
                byte[] naws = B(255, 250, 31, 0, CharPanel.iSizeX, 0, CharPanel.iSizeY, 255, 240);
                // SGA and echo are accepted both ways and the type is sent as VT100. DO 31 is
                // answered with the size report alone, with no WILL before it.
                byte[] want = B(255, 251, 3, 255, 253, 3, 255, 251, 1, 255, 253, 1, 255, 251, 24)
                    .Concat(B(255, 250, 24, 0)).Concat(Encoding.ASCII.GetBytes("VT100")).Concat(B(255, 240))
                    .Concat(naws).ToArray();
                Assert.Equal(want, p.Read(want.Length));
            }
        }

        [Fact]
        public void OtherOptionsAreRefused()
        {
            using (var p = new Peer())
            {
                // DO and DONT get WONT, WILL and WONT get DONT; DONT SGA and WILL TYPE too.
                p.Server.Send(B(255, 253, 99, 255, 254, 3, 255, 251, 99, 255, 252, 1, 255, 251, 24));
                Assert.Equal(B(255, 252, 99, 255, 252, 3, 255, 254, 99, 255, 254, 1, 255, 254, 24), p.Read(15));
            }
        }

        [Fact]
        public void CommandsBeforeTextAreTakenAndTheTextShown()
        {
            using (var p = new Peer())
            {
                // A doubled IAC and an unknown command are consumed; the text follows.
                p.Server.Send(B(255, 255, 255, 241, 255, 253, 99, 'o', 'k'));
                Assert.Equal(B(255, 252, 99), p.Read(3));
                Peer.WaitFor(() => p.Row(0) == "ok");
                // An IAC left open in one terminal does not take another terminal's text.
                using (var q = new Peer())
                {
                    p.Vt.Parsing(B(255));
                    q.Parse("ok");
                    Assert.Equal("ok", q.Row(0));
                }
            }
        }

        [Fact]
        public void CharacterSplitAcrossTwoReadsIsShownWhole()
        {
            using (var p = new Peer())
            {
                // The first read ends inside a multi-byte character, and nothing of it is drawn
                // until its last byte arrives in the next read.
                p.Vt.Parsing(B('a', 0xe2, 0x94));
                Assert.Equal("a", p.Row(0));
                // The second read likewise ends mid-character and is completed by the third.
                p.Vt.Parsing(B(0x80, 0xc3));
                p.Vt.Parsing(B(0xa9, 'b'));
                Assert.Equal("a─éb", p.Row(0));
            }
        }
    }
}
