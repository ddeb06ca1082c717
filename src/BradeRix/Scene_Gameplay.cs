/*
 * Tracks a player on a grid of 80 px cells, along with the trail of cells it has occupied. Setting
 * X or Y keeps the pixel position pos in step with the cell. UpdatePosition reads the current X, Y
 * and C and appends them to scia. It cuts the trail back when the player lands on a matching part
 * of it. It then rebuilds scia_disegno, which gives each trail piece a shape code (t), a
 * quarter-turn rotation (r), and a color that adds up where the trail crosses itself.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace BradeRix
{
    class Player
    {
        private int _index;
        /// <summary>
        /// Pixel position. The X and Y setters keep it at 80 times the cell coordinate.
        /// </summary>
        public Vector2 pos;
        private int _x;
        private int _y;
        private int _c;

        /// <summary>
        /// Trail cells in visit order, oldest first. After UpdatePosition, the last entry is the
        /// current cell.
        /// </summary>
        public List<Casella> scia = new List<Casella>();

        public List<SCasella> scia_disegno = new List<SCasella>();

        public Player()
        {
            pos = new Vector2();
        }

        public int index
        {
            get { return _index; }
        }

        public int X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
                pos.X = value * 80;
            }
        }

        public int Y
        {
            get
            {
                return _y;
            }
            set
          {
                _y = value;
                pos.Y = value * 80;
            }
        }

        public int C
        {
            get { return _c; }
            set { _c = value; }
        }

        internal bool UpdatePosition()
        {
            bool killedYourself = false;

            int index = -1;

            //swap colore precedente

            if (scia.Count > 1 && scia[scia.Count - 2].x == X && scia[scia.Count - 2].y == Y)
            {
                C = scia[scia.Count - 2].color;
            }

            //check 
            index = scia.FindIndex(c => c.x == X && c.y == Y && (c.color == C || c == scia.Last()));



            //colpito se stesso colorato
            if (index >= 0)
            {
                scia.RemoveRange(index, scia.Count - index);
                killedYourself = true;
            }

            scia.Add(new Casella(X,Y,C));


            int deltax1 = 0;
            int deltay1 = 0;
            int deltax2 = 0;
            int deltay2 = 0;

            int T = 0;
            int R = 0;

            // Rebuilt from scratch on each call, with one entry per scia entry in the same order,
            // so index i refers to the same piece in both lists.
            scia_disegno = new List<SCasella>();

            for (int i = 0; i < scia.Count; i++ )
            {
                // Finds the latest piece already built on this cell, which exists if the trail
                // crossed itself there.
                index = scia_disegno.FindLastIndex(c => c.x == scia[i].x && c.y == scia[i].y);

                T = 1;
                R = 0;

                Casella pos_curr = scia[i];
                Casella pos_prec;
                Casella pos_next;

                // The oldest entry uses itself as its predecessor and the newest uses itself as
                // its successor. The resulting zero step marks each as an end in calcT.
                if (i == 0)
                {
                    T = 0;
                    pos_prec = pos_curr;

                    if (scia.Count > 1)
                    {
                        pos_next = scia[i + 1];
                    }
                    else
                    {
                        pos_next = pos_curr;
                    }
                }
                else if (i == scia.Count - 1)
                {
                    T = 2;
                    pos_prec = scia[i-1];
                    pos_next = pos_curr;
                }
                else
                {
                    pos_prec = scia[i - 1];
                    pos_next = scia[i + 1];
                }



                deltax1 = pos_curr.x - pos_prec.x;
                deltay1 = pos_curr.y - pos_prec.y; 

                deltax2 = pos_next.x - pos_curr.x; 
                deltay2 = pos_next.y - pos_curr.y;

                T = calcT(deltax1, deltax2, deltay1, deltay2);

                R = calcR(deltax1, deltax2, deltay1, deltay2, T);

                if (index >= 0)
                {
                    // On a repeated cell, the color is the sum of the earlier piece's drawn color
                    // and this entry's color, so 1 and 2 give 3. lastColor is the previous piece's
                    // drawn color, or 0 for the first piece.
                    scia_disegno.Add(new SCasella(scia[i].x, scia[i].y, scia_disegno[index].color + scia[i].color, T, R, i > 0 ? scia_disegno[i - 1].color : 0));
                }
                else
                {
                    scia_disegno.Add(new SCasella(scia[i].x, scia[i].y, scia[i].color, T, R, i > 0 ? scia_disegno[i - 1].color : 0));
                }
            }

            return killedYourself;
        }

        /// <summary>
        /// Classifies a piece from its incoming step (deltax1, deltay1) and outgoing step (deltax2,
        /// deltay2). It gives 0 with no incoming step, 2 with no outgoing step, 3 or 4 for a turn,
        /// and 1 otherwise, which covers straight runs. An incoming +x step followed by -y gives 3,
        /// and followed by +y gives 4. The other three headings use the same pair rotated, so 3 and
        /// 4 always mean opposite turn directions. A one-entry trail gives 0.
        /// </summary>
        private int calcT(int deltax1, int deltax2, int deltay1, int deltay2)
        {
            int T = 1;

            if (deltax1 == 0 && deltay1 == 0)
            {
                T = 0;
            }
            else if (deltax2 == 0 && deltay2 == 0)
            {
                T = 2;
            }
            else if (deltax1 > 0)
            {
                if (deltay2 < 0)
                {
                    T = 3;
                }
                else if (deltay2 > 0)
                {
                    T = 4;
                }
            }
            else if (deltay1 > 0)
            {
                if (deltax2 > 0)
                {
                    T = 3;
                }
                else if (deltax2 < 0)
                {
                    T = 4;
                }
            }
            else if (deltax1 < 0)
            {
                if (deltay2 > 0)
                {
                    T = 3;
                }
                else if (deltay2 < 0)
                {
                    T = 4;
                }
            }
            else if (deltay1 < 0)
            {
                if (deltax2 < 0)
                {
                    T = 3;
                }
                else if (deltax2 > 0)
                {
                    T = 4;
                }
            }

            return T;
        }

        /// <summary>
        /// Rotation counted in quarter turns from +x: +x gives 0, +y gives 1, -x gives 2, -y gives
        /// 3. Turns and the tail piece (T 2) take it from the incoming step; every other piece
        /// takes it from the outgoing step. A zero step leaves 0.
        /// </summary>
        private int calcR(int deltax1, int deltax2, int deltay1, int deltay2, int T)
        {
            int R = 0;
            int deltax = 0;
            int deltay = 0;

            if (T == 3 || T == 4)
            {
                if (deltax1 > 0)
                {
                    R = 0;
                }
                else if (deltay1 > 0)
                {
                    R = 1;
                }
                else if (deltax1 < 0)
                {
                    R = 2;
                }
                else if (deltay1 < 0)
                {
                    R = 3;
                }

            }
            else
            {
                
                if (T == 2)
                {
                    deltax = deltax1;
                    deltay = deltay1;
                }
                else
                {
                    deltax = deltax2;
                    deltay = deltay2;
                }
                if (deltay > 0)
                {
                    R = 1;
                }
                else if (deltax < 0)
                {
                    R = 2;
                }
                else if (deltay < 0)
                {
                    R = 3;
                }
            }

            return R;
        }

    }

    public class Casella
    {
        /// <summary>
        /// Cell coordinates in grid units rather than pixels, plus a color number.
        /// </summary>
        public int x, y, color;

        public Casella(int x, int y, int color)
        {
            this.x = x;
            this.y = y;
            this.color = color;
        }


    }

    public class SCasella
    {
        public int x, y, color;
        public int t, r;
        /// <summary>
        /// Drawn color of the piece just before this one in scia_disegno.
        /// </summary>
        public int lastColor;

        public SCasella(int x, int y, int color, int T, int R, int lc)
        {
            this.x = x;
            this.y = y;
            this.t = T;
            this.r = R;
            this.color = color;
            this.lastColor = lc;
        }
    }

    
}
