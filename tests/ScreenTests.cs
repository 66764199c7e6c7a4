/*
 * Feeds escape sequences and control characters into a terminal through Peer.Parse and checks the
 * resulting character grid, cursor, colours and scroll region. Each test opens its own Peer in a
 * using block and reads state back through Row, Screen.Matrix (indexed column first, then row) and
 * the cursor and region fields. Expected rows carry no trailing blanks, so cleared cells at a
 * line's end vanish while blanks before text stay as spaces.
 */
using System.Drawing;
using Xunit;
using belmeVik;

namespace belmeVik.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void TextAndControlCharacters()
        {
            using (var p = new Peer())
            {
                // The tab after ab jumps from column 2 to column 8, giving six spaces. The
                // backspace puts z over y, and BEL and NUL print nothing.
                p.Parse("ab\tc\r\nxy\bz\x07\0");
                Assert.Equal("ab      c", p.Row(0));
                Assert.Equal("xz", p.Row(1));
                // A tab never passes the last column.
                p.Parse("\r" + new string('\t', 40) + "e");
                Assert.Equal('e', p.Screen.Matrix[CharPanel.iSizeX - 1, 1].chr);
            }
        }

        [Fact]
        public void CursorMovesAndStopsAtTheEdges()
        {
            using (var p = new Peer())
            {
                var s = p.Screen;
                p.Parse("\x1b[3;5H");
                Assert.Equal(new Point(4, 2), new Point(s.iCursorX, s.iCursorY));
                // An empty row parameter counts as 1, so this lands on row 0, column 2.
                p.Parse("\x1b[;3f");
                Assert.Equal(new Point(2, 0), new Point(s.iCursorX, s.iCursorY));
                // From (2,0), 2B gives row 2, and C and 0C each add one column, since a zero count
                // acts as 1. 2D then takes two back, ending at (2,2).
                p.Parse("\x1b[2B\x1b[C\x1b[0C\x1b[2D");
                Assert.Equal(new Point(2, 2), new Point(s.iCursorX, s.iCursorY));
                p.Parse("\x1b[A");
                Assert.Equal(1, s.iCursorY);
                // Counts beyond the edge stop at row 0 and column 0 rather than wrapping.
                p.Parse("\x1b[99A\x1b[99D");
                Assert.Equal(new Point(0, 0), new Point(s.iCursorX, s.iCursorY));
                p.Parse("\x1b[99B\x1b[99C");
                Assert.Equal(new Point(CharPanel.iSizeX - 1, CharPanel.iSizeY - 1), new Point(s.iCursorX, s.iCursorY));
                p.Parse("\x1b[H");
                Assert.Equal(new Point(0, 0), new Point(s.iCursorX, s.iCursorY));
            }
        }

        [Fact]
        public void EraseInLineAndDisplay()
        {
            using (var p = new Peer())
            {
                // The cursor sits at column 2 of row 1, so K keeps only gh. 1K then clears from
                // the row's start through the cursor, leaving nothing.
                p.Parse("abcdef\r\nghijkl\r\nmnopqr\x1b[2;3H\x1b[K");
                Assert.Equal("gh", p.Row(1));
                p.Parse("\x1b[1K");
                Assert.Equal("", p.Row(1));
                // 1J clears from the screen's start through column 3 of row 0, so four blanks
                // remain before ef.
                p.Parse("\x1b[1;4H\x1b[1J");
                Assert.Equal("    ef", p.Row(0));
                p.Parse("\x1b[J");
                Assert.Equal("", p.Row(0));
                Assert.Equal("", p.Row(2));
                p.Parse("\x1b[3;1Hxyz\x1b[2K");
                Assert.Equal("", p.Row(2));
            }
        }

        [Fact]
        public void ColoursAndReverseVideo()
        {
            using (var p = new Peer())
            {
                // 7 swaps the current red and blue, and 0 restores the defaults. 96 and 100 pick
                // the bright cyan and dark grey, and an empty m resets like 0.
                p.Parse("\x1b[31;44mR\x1b[7mV\x1b[0mN\x1b[96;100mL\x1b[mD");
                var m = p.Screen.Matrix;
                Assert.Equal(Color.Red, m[0, 0].clrFg);
                Assert.Equal(Color.Blue, m[0, 0].clrBg);
                Assert.Equal(Color.Blue, m[1, 0].clrFg);
                Assert.Equal(Color.Red, m[1, 0].clrBg);
                Assert.Equal(Terminal.clrFgDef, m[2, 0].clrFg);
                Assert.Equal(Terminal.clrBgDef, m[2, 0].clrBg);
                Assert.Equal(Color.LightCyan, m[3, 0].clrFg);
                Assert.Equal(Color.DarkGray, m[3, 0].clrBg);
                Assert.Equal(Terminal.clrFgDef, m[4, 0].clrFg);
            }
        }

        [Fact]
        public void ScrollRegionScrollsOnlyItsRows()
        {
            using (var p = new Peer())
            {
                // Region rows 2 to 3 are zero-based rows 1 and 2. A line feed at its bottom drops
                // one and blanks row 2, while top and three stay put.
                p.Parse("top\r\none\r\ntwo\r\nthree\x1b[2;3r\x1b[3;1H\n");
                Assert.Equal(new[] { "top", "two", "", "three" }, new[] { p.Row(0), p.Row(1), p.Row(2), p.Row(3) });
                // ESC M at the region's top scrolls it down, ESC D at its bottom up again.
                p.Parse("\x1b[2;1H\x1bM");
                Assert.Equal(new[] { "top", "", "two", "three" }, new[] { p.Row(0), p.Row(1), p.Row(2), p.Row(3) });
                p.Parse("\x1b[3;1H\x1b" + "D");
                Assert.Equal(new[] { "top", "two", "", "three" }, new[] { p.Row(0), p.Row(1), p.Row(2), p.Row(3) });
                // An inverted region falls back to the whole screen.
                p.Parse("\x1b[5;2r");
                Assert.Equal(0, p.Screen.iRegionTop);
                Assert.Equal(CharPanel.iSizeY - 1, p.Screen.iRegionBottom);
            }
        }

        [Fact]
        public void EscapeCommands()
        {
            using (var p = new Peer())
            {
                // ESC 7 8 E I > and H (tab set) are read and ignored.
                p.Parse("a\x1b" + "7b\x1b" + "8c\x1b" + "Ed\x1bIe\x1b>f\x1bHX");
                Assert.Equal("abcdefX", p.Row(0));
                // ESC c resets colour and region as well as clearing the screen. clrFgCurrent is
                // read from the type, so it is state shared by all terminals.
                p.Parse("\x1b[31m\x1b[2;3r\x1b" + "c");
                Assert.Equal("", p.Row(0));
                Assert.Equal(Terminal.clrFgDef, Terminal.clrFgCurrent);
                Assert.Equal(CharPanel.iSizeY - 1, p.Screen.iRegionBottom);
            }
        }

        [Fact]
        public void DeviceAttributesAreAnswered()
        {
            using (var p = new Peer())
            {
                p.Parse("\x1b[c");
                Assert.Equal("\x1b[?1;0c", System.Text.Encoding.ASCII.GetString(p.Read(7)));
            }
        }

        [Fact]
        public void LineDrawing()
        {
            using (var p = new Peer())
            {
                // ESC ) 0 only designates G1; SO switches it on.
                p.Parse("\x1b(0lqkxmj\x1b(B q\x0eq\x0fq\x1b)0tu\x0etu\x0f");
                // The first SO already turns q into ─ before any ESC ) 0, and after SI the same q
                // prints plainly. tu only becomes ├┤ once SO is on after the designation.
                Assert.Equal("┌─┐│└┘ q─qtu├┤", p.Row(0));
            }
        }

        [Fact]
        public void LongLineWrapsAndTheLastRowScrolls()
        {
            using (var p = new Peer())
            {
                // The line feeds put the cursor on the last row. The extra x wraps and scrolls
                // everything up, so first is lost and the w row sits one above the bottom.
                p.Parse("first\r" + new string('\n', CharPanel.iSizeY - 1) + new string('w', CharPanel.iSizeX) + "x");
                Assert.Equal("", p.Row(0));
                Assert.Equal(new string('w', CharPanel.iSizeX), p.Row(CharPanel.iSizeY - 2));
                Assert.Equal("x", p.Row(CharPanel.iSizeY - 1));
            }
        }
    }
}
