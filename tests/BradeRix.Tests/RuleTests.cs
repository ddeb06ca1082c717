using System.IO;
using System.Linq;
using System.Text;
using EVVOVIA;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static BradeRix.Tests.GameTests;

namespace BradeRix.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the brush's trail, its moves on the board, the win and the
    /// level tables.
    /// </summary>
    public class RuleTests
    {
        static bool Step(Player player, int x, int y, int color)
        {
            player.X = x;
            player.Y = y;
            player.C = color;
            return player.UpdatePosition();
        }

        static Table Read(string csv)
        {
            return Table.from_file(new MemoryStream(Encoding.ASCII.GetBytes(csv)));
        }

        [Fact]
        public void TableFromFile_ReadsACsvGrid()
        {
            Table table = Read("-11,1,0\n3,-2,7\n");
            Assert.Equal((3, 2, 1), (table.sizex, table.sizey, table.sizez));
            Assert.Equal(new[] { -11, 1, 0, 3, -2, 7 }, table.data);
            Assert.Equal(-2, table[1, 1, 0]);

            // A shorter row and a trailing empty line read as zeros.
            Assert.Equal(new[] { 1, 2, 3, 0, 0, 0 }, Read("1,2\n3\n\n").data);
        }

        [Fact]
        public void Table_BadCellsReadZeroAndOutOfRangeIsLeftAlone()
        {
            Table table = Read("1,x\n2, \n");
            Assert.Equal(new[] { 1, 0, 2, 0 }, table.data);

            Assert.Equal(-1, table[2, 0, 0]);
            Assert.Equal(-1, table[0, -1, 0]);
            Assert.Equal(-1, table[0, 0, 1]);
            table[2, 0, 0] = 9;
            table[-1, 1, 0] = 9;
            Assert.Equal(new[] { 1, 0, 2, 0 }, table.data);
        }

        [Fact]
        public void PlayerTrail_CrossingsMixOrCutAndPiecesTakeTheirShape()
        {
            // Cyan down the middle column and back up the left, then yellow across the middle.
            Player mix = new Player();
            Step(mix, 1, 0, 1);
            Step(mix, 1, 1, 1);
            Step(mix, 1, 2, 1);
            Step(mix, 0, 2, 1);
            Step(mix, 0, 1, 2);
            Assert.False(Step(mix, 1, 1, 2));
            Assert.Equal(new[] { 1, 1, 1, 1, 2, 3 }, mix.scia_disegno.Select(piece => piece.color));

            // Around a square back onto the start in the same colour.
            Player loop = new Player();
            Step(loop, 0, 0, 1);
            Step(loop, 1, 0, 1);
            Step(loop, 1, 1, 1);
            Step(loop, 0, 1, 1);
            Assert.True(Step(loop, 0, 0, 1));
            Assert.Single(loop.scia);

            // A step back takes the colour of the cell it returns to and erases the last stroke.
            Player back = new Player();
            Step(back, 0, 0, 1);
            Step(back, 1, 0, 1);
            Step(back, 2, 0, 2);
            Assert.True(Step(back, 1, 0, 2));
            Assert.Equal(1, back.C);
            Assert.Equal(new[] { 0, 1 }, back.scia.Select(cell => cell.x));

            // Start, straight, turn and end, down then right.
            Player shape = new Player();
            Step(shape, 0, 0, 1);
            Step(shape, 0, 1, 1);
            Step(shape, 0, 2, 1);
            Step(shape, 1, 2, 1);
            Assert.Equal(new[] { (0, 1), (1, 1), (3, 1), (2, 0) }, shape.scia_disegno.Select(piece => (piece.t, piece.r)));
        }

        [Fact]
        public void MovePlayer_LeavesTheBrushAtAnEmptyCellTheEdgeAndOtherKeys()
        {
            Play(game =>
            {
                Scene play = Press(game, Keys.Enter);
                Player player = (Player)Get(play, "player");
                foreach (Keys key in new[] { Keys.Down, Keys.Up, Keys.Left, Keys.A })
                {
                    Walk(play, key);
                    Assert.Equal((0, 0, 1), (player.X, player.Y, player.scia.Count));
                }
            });
        }

        [Fact]
        public void CheckWin_StaysFalseWhileACellsLastStrokeHasAnotherColour()
        {
            Play(game =>
            {
                Scene play = Press(game, Keys.Enter);
                // The sheet's second cell now wants yellow, and the whole walk paints cyan.
                ((Table)Get(play, "level"))[1, 0, 0] = 2;
                Walk(play, SheetOne);
                Assert.False((bool)Call(play, "check_win"));
                Assert.Equal(0, (int)Get(play, "wait"));
            });
        }
    }
}
