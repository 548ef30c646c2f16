/*
 * Paints a board model onto a Graphics that is set by BeginDraw and cleared by EndDraw, so every
 * Draw call must fall between the two. The layout is a grid of 13 columns, each PointWidth wide,
 * starting at Left, with a TextHeight strip at Top above a board BoardHeight tall. Column and
 * CheckerCenter turn board positions into pixels, and both DrawBoard and DrawMarkers use them.
 * DrawBoard paints the background, the triangles, the checkers, the cube, the dice, the player
 * lines and the borne-off counts in that order, so later items lie on top of earlier ones.
 */
using System.Drawing;
using Ralvoro.Corel;
using Ralvoro.Types;

namespace Ralvoro
{
    /// <summary>
    /// Draws a board on a canvas: points 13..24 along the top from left to right, 12..1 along the
    /// bottom, the bar in the middle (black's bar 0 below, white's bar 25 above), the cube, the
    /// dice, and each player's name, pips and display text.
    /// </summary>
    public class TSolvatoFormPainter : TSolvatoPainterBase, ISolvatoFormPainter
    {
        /// <summary>
        /// Serves as both the column width and the checker diameter; 13 columns make the board 416
        /// px wide.
        /// </summary>
        public const int PointWidth = 32;
        public const int BoardHeight = 380;
        /// <summary>
        /// Height of the strip above the board that holds white's player line; the board itself
        /// starts at Top + TextHeight.
        /// </summary>
        private const int TextHeight = 20;
        /// <summary>
        /// Built once per painter instance and later drawn centred on CheckerCenter.
        /// </summary>
        private Image FWhiteChecker = CheckerImage(Color.Ivory);
        private Image FBlackChecker = CheckerImage(Color.FromArgb(40, 40, 40));

        public int Left { get; set; }
        public int Top { get; set; }
        public Graphics Canvas { get; set; }
        public Image GetWhiteChecker { get { return FWhiteChecker; } }
        public Image GetBlackChecker { get { return FBlackChecker; } }

        public TSolvatoFormPainter(TSolvatoBoard aBoard) : base(aBoard)
        {
        }

        /// <summary>
        /// Fills an anti-aliased disc inset by one pixel in a PointWidth square, so checkers in
        /// neighbouring columns or slots do not touch, and outlines it in gray.
        /// </summary>
        private static Image CheckerImage(Color aColor)
        {
            Bitmap image = new Bitmap(PointWidth, PointWidth);
            using (Graphics g = Graphics.FromImage(image))
            using (Brush brush = new SolidBrush(aColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.FillEllipse(brush, 1, 1, PointWidth - 2, PointWidth - 2);
                g.DrawEllipse(Pens.Gray, 1, 1, PointWidth - 2, PointWidth - 2);
            }
            return image;
        }

        /// <summary>
        /// Must be called before any Draw method, because every Draw method writes to Canvas.
        /// </summary>
        public void BeginDraw(Graphics aCanvas)
        {
            Canvas = aCanvas;
        }

        public void EndDraw()
        {
            // Drawing after this fails on the null Canvas; the Graphics handed in is valid only
            // while its paint handler runs.
            Canvas = null;
        }

        /// <summary>
        /// The column of a point: 13..24 and 12..1 take columns 0..5 and 7..12, the bar column 6.
        /// </summary>
        private static int Column(int aPos)
        {
            // Example: 13 gives 0 and 18 gives 5, while 19 gives 6 and then 7 to skip the bar; 12
            // gives 0, 7 gives 5, 6 gives 7 and 1 gives 12.
            if (aPos == 0 || aPos == 25) return 6;
            int column = aPos >= 13 ? aPos - 13 : 12 - aPos;
            return column < 6 ? column : column + 1;
        }

        private static bool IsTop(int aPos)
        {
            return aPos >= 13;
        }

        /// <summary>
        /// The centre of the aNo-th checker (from the edge) on point aPos; the bar stacks from
        /// the middle outwards.
        /// </summary>
        public Point CheckerCenter(int aPos, int aNo)
        {
            // Horizontal centre of the column; with Left 4, point 1 is at 4 + 12*32 + 16 = 404.
            int x = Left + Column(aPos) * PointWidth + PointWidth / 2;
            // Distance from the edge to the centre of the aNo-th checker: 16 px for aNo 0, 48 px
            // for aNo 1.
            int step = PointWidth * aNo + PointWidth / 2;
            int top = Top + TextHeight;
            // White's bar stacks upward from one PointWidth above the middle, and black's bar
            // stacks downward from one PointWidth below it.
            if (aPos == 25) return new Point(x, top + BoardHeight / 2 - PointWidth - step);
            if (aPos == 0) return new Point(x, top + BoardHeight / 2 + PointWidth + step);
            // Top points stack down from the top edge and bottom points stack up from the bottom
            // edge.
            return new Point(x, IsTop(aPos) ? top + step : top + BoardHeight - step);
        }

        public override void DrawBoard()
        {
            int top = Top + TextHeight;
            int width = 13 * PointWidth;
            Canvas.FillRectangle(Brushes.SaddleBrown, Left, top, width, BoardHeight);
            // The bar is column 6, painted in its own colour over the board background.
            Canvas.FillRectangle(Brushes.Sienna, Left + 6 * PointWidth, top, PointWidth, BoardHeight);
            for (int pos = 1; pos <= 24; pos++)
            {
                int x = Left + Column(pos) * PointWidth;
                // Triangles reach 2/5 of the height from their edge, which is 152 px with
                // BoardHeight 380.
                int tip = IsTop(pos) ? top + BoardHeight * 2 / 5 : top + BoardHeight * 3 / 5;
                int edge = IsTop(pos) ? top : top + BoardHeight;
                // Colours alternate by the parity of the point number.
                Canvas.FillPolygon(pos % 2 == 0 ? Brushes.Tan : Brushes.DarkRed,
                    new Point[] { new Point(x, edge), new Point(x + PointWidth, edge), new Point(x + PointWidth / 2, tip) });
            }
            // The range 0..25 takes in both bars as well as the 24 points.
            for (int pos = 0; pos <= 25; pos++)
            {
                int count = FBoard.Checkers(pos);
                TSolvatoPlayerColor color = FBoard.Colors(pos);
                // Skips empty positions and any colour that is neither player.
                if (count == 0 || (color != TSolvatoPlayerColor.Black && color != TSolvatoPlayerColor.White)) continue;
                Image image = color == TSolvatoPlayerColor.White ? FWhiteChecker : FBlackChecker;
                // At most five checkers are drawn, which keeps the stack at 5*32 = 160 px on the
                // point.
                for (int i = 0; i < count && i < 5; i++)
                {
                    Point c = CheckerCenter(pos, i);
                    Canvas.DrawImage(image, c.X - PointWidth / 2, c.Y - PointWidth / 2);
                }
                if (count > 5)
                {
                    // For stacks over five, the real count is written in red over the fifth
                    // checker.
                    Point c = CheckerCenter(pos, 4);
                    Canvas.DrawString(count.ToString(), SystemFonts.DefaultFont, Brushes.Red, c.X - 6, c.Y - 6);
                }
            }
            DrawRateDie(FBoard.RateDie.PlayerOwner, FBoard.RateDie.LastOwner, FBoard.RateDie.RateLevel);
            byte d1, d2;
            // A result above 0 means the player has dice to show; white's dice go on the left half
            // and black's on the right.
            if (FBoard.PlayerWhite.GetDice(out d1, out d2) > 0) DrawDice(d1, d2, TSolvatoSide.Left);
            if (FBoard.PlayerBlack.GetDice(out d1, out d2) > 0) DrawDice(d1, d2, TSolvatoSide.Right);
            DrawPlayer(FBoard.PlayerWhite, Top);
            // White's line goes in the text strip above the board, and black's line goes just
            // below the board.
            DrawPlayer(FBoard.PlayerBlack, top + BoardHeight + 2);
            // The borne-off counts sit to the right of the board, just below its middle.
            Canvas.DrawString(string.Format("Off\nwhite {0}\nblack {1}", FBoard.CheckersOff(TSolvatoPlayerColor.White), FBoard.CheckersOff(TSolvatoPlayerColor.Black)),
                SystemFonts.DefaultFont, Brushes.Black, Left + width + 4, top + BoardHeight / 2 + PointWidth);
        }

        private void DrawPlayer(TSolvatoBoardPlayer aPlayer, int y)
        {
            // The active player's line is prefixed with "> ".
            string text = string.Format("{0}{1} ({2}), pips {3}: {4}", aPlayer.PlayerId == FBoard.ActivePlayerId ? "> " : "",
                aPlayer.PlayerName, TSolvatoPlayerColorUtils.GetPlayerColorString(aPlayer.PlayerId), aPlayer.Pips, aPlayer.DisplayText);
            Canvas.DrawString(text, SystemFonts.DefaultFont, Brushes.Black, Left, y + 3);
        }

        /// <summary>
        /// The cube sits on the owner's side of the bar, in the middle while nobody owns it.
        /// </summary>
        public override void DrawRateDie(TSolvatoPlayerColor anOwner, TSolvatoPlayerColor aLastOwner, int aRate)
        {
            // The default y centres the cube vertically; white's cube moves to the top edge and
            // black's to the bottom edge, always to the right of the 13 columns.
            int y = Top + TextHeight + BoardHeight / 2 - PointWidth / 2;
            if (anOwner == TSolvatoPlayerColor.White) y = Top + TextHeight + 2;
            if (anOwner == TSolvatoPlayerColor.Black) y = Top + TextHeight + BoardHeight - PointWidth - 2;
            Rectangle cube = new Rectangle(Left + 13 * PointWidth + 4, y, PointWidth, PointWidth);
            Canvas.FillRectangle(Brushes.White, cube);
            Canvas.DrawRectangle(Pens.Black, cube);
            Canvas.DrawString(aRate.ToString(), SystemFonts.DefaultFont, Brushes.Black, cube.X + 8, cube.Y + 9);
        }

        public override void DrawBoard(TSolvatoPlayerColor anOwner, TSolvatoPlayerColor aLastOwner, int aRate)
        {
            // DrawBoard already paints the board's own cube; the given cube is then painted on top
            // of it.
            DrawBoard();
            DrawRateDie(anOwner, aLastOwner, aRate);
        }

        /// <summary>
        /// Rings the points a move went from and to.
        /// </summary>
        public override void DrawMarkers(TSolvatoMoveMove aMove, RulesType aRules)
        {
            foreach (TSolvatoMovement movement in aMove.Movements)
            {
                // Skips null and empty movements, and positions outside 0..25, which have no point
                // to ring.
                if (movement == null || movement.IsEmpty) continue;
                foreach (int pos in new int[] { movement.MoveFrom, movement.MoveTo })
                {
                    if (pos < 0 || pos > 25) continue;
                    // The ring goes around the slot of the outermost checker (index 0) of the
                    // point.
                    Point c = CheckerCenter(pos, 0);
                    Canvas.DrawEllipse(Pens.Yellow, c.X - PointWidth / 2, c.Y - PointWidth / 2, PointWidth - 1, PointWidth - 1);
                }
            }
        }

        /// <summary>
        /// Two dice in the middle of the left (white) or right (black) half.
        /// </summary>
        public override void DrawDice(byte aDie1, byte aDie2, TSolvatoSide aSide)
        {
            // The left pair starts at Left + 60 and the right pair at Left + 284; each die is 24
            // px wide, and the second one is 30 px to the right of the first.
            int x = Left + (aSide == TSolvatoSide.Left ? 2 : 9) * PointWidth - 4;
            // Minus 12 is half a die, so the dice are centred on the board's middle line.
            int y = Top + TextHeight + BoardHeight / 2 - 12;
            foreach (byte die in new byte[] { aDie1, aDie2 })
            {
                Canvas.FillRectangle(Brushes.White, x, y, 24, 24);
                Canvas.DrawRectangle(Pens.Black, x, y, 24, 24);
                Canvas.DrawString(die.ToString(), SystemFonts.DefaultFont, Brushes.Black, x + 7, y + 5);
                x += 30;
            }
        }
    }
}
