/*
 * Runs one puzzle sheet. It reads a grid from a numbered CSV file, lets the player step across it
 * with arrow keys or mouse clicks, and starts a victory pause once every positive cell's latest
 * stroke matches its value. Cell values are colour bitmasks (1 cyan, 2 yellow, 4 magenta, combined
 * by OR); negative values are paint buckets and 0 blocks movement. PrepareLevel resets the board
 * and nulls griglia, so the next Draw calls MakeGrid to bake grid lines, outlines and colour fills
 * into render targets, which ReleaseBoard disposes before the next sheet or at unload.
 */
using System;
using System.IO;
using System.Linq;
using EVVOVIA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BradeRix
{
    class Scene_Gameplay : Scene
    {
        Player player;

        enum Colr
        {
            C=1,
            Y,
            G,
            M,
            B,
            R,
            K
        }

        /// <summary>
        /// Stroke atlas of tileSize-square frames: Draw picks a frame by the stroke's t column, and
        /// column 5 holds the overlay drawn where the colour changed.
        /// </summary>
        Texture2D scia;

        Texture2D wall_tex;

        Song music;

        /// <summary>
        /// Screen position of the board's top-left corner, set in PrepareLevel; it is added to
        /// every board draw and subtracted from mouse positions.
        /// </summary>
        Vector2 centering;

        Texture2D change_tex;
        Texture2D background;

        /// <summary>
        /// Screen-sized grid lines; null means the board textures must be rebuilt, which Draw
        /// checks before using griglia, color_back and bordo_totale.
        /// </summary>
        RenderTarget2D griglia;

        Texture2D spring;

        RenderTarget2D bordo_totale;

        /// <summary>
        /// Colour fills of each cell's layers, drawn faintly under the strokes during play and
        /// strongly over them while wait or fadeout runs.
        /// </summary>
        RenderTarget2D color_back;

        int _level_index;

        Texture2D brush_overlay;
        Texture2D paint_overlay;

        SoundEffect victory;
        SoundEffect gomma;
        SoundEffect splush;

        Texture2D drop;

        Table level = new Table(12,12);
        int tileSize = 80; /*tileSize = dimensione delle celle*/

        /// <summary>
        /// Indexed by colour bitmask, so colors[3] (cyan|yellow) is green and colors[7] is black;
        /// index 0 is white, the entry for no colour bits.
        /// </summary>
        Color[] colors = new Color[] 
{ Color.White, /*define colors for 8 different colors*/
            Color.Cyan, Color.Yellow, Color.Green,
            Color.Magenta, Color.Blue, Color.Red,
            Color.Black
        };

        SpriteFont font2;
        Color blu_penna;

        Texture2D cmy;

        /// <summary>
        /// Row c lists every non-zero bitmask contained in c, e.g. row 6 = {2,4,6}, while row 0
        /// holds just 0. MakeGrid draws one layer per entry, so a mask-7 cell needs seven layers of
        /// four corners each.
        /// </summary>
        int[][] components = new int[][] { /* comp[x] = x in binary: 0-001-010-011-...
                                            * each bit is a bool: 001=1 means cyan, 
                                            * 010=2 means yellow, 101=1+4 cyan and magenta*/
            new int[]{0}, 
            new int[]{1},
            new int[]{2},
            new int[]{1,2,3},
            new int[]{4},
            new int[]{1,4,5},
            new int[]{2,4,6},
            new int[]{1,2,3,4,5,6,7},
        };
        
        public Scene_Gameplay(ContentManager content, GraphicsDevice device, GraphicsDeviceManager graphics)
            : base(content, device, graphics)
        {

        }

        public override void Initialize()
        { 
            base.Initialize();
        }

        Texture2D bucket;
        Texture2D bucket_color;

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            background = Content.Load<Texture2D>("GFX/game_bkg");
            spring = Content.Load<Texture2D>("GFX/spring_overlay");
            brush_overlay = Content.Load<Texture2D>("GFX/brush_overlay");
            paint_overlay = Content.Load<Texture2D>("GFX/paint_overlay");
            drop = Content.Load<Texture2D>("GFX/drop_overlay");
            cmy = Content.Load<Texture2D>("GFX/CMY");
            bucket = Content.Load<Texture2D>("GFX/bucket");
            bucket_color = Content.Load<Texture2D>("GFX/bucket_color");

            font2 = Content.Load<SpriteFont>("Cursive_2");
            blu_penna = new Color(52,50,80,225);

            // Music is optional: if loading fails, music stays null and PrepareLevel's own guard
            // keeps setup going; the sound effects below have no such guard.
            try
            {
                music = Content.Load<Song>("SFX/Music Gameplay");
            }
            catch
            {
                //nothing
            }
            victory = Content.Load<SoundEffect>("SFX/Music Victory");
            gomma = Content.Load<SoundEffect>("SFX/SFX_Gomma3");
            splush = Content.Load<SoundEffect>("SFX/SFX_Splush");
            // Preparing sheet 1 comes last because it plays music and can play splush, so those
            // must already be loaded.
            PrepareLevel(1);
            fadein = 50;
            base.LoadContent();
        }

        
        /// <summary>
        /// called at startup or when we win the game
        /// </summary>
        /// <param name="level_index">can be 1 (initial) or _level_index+1</param>
        private void PrepareLevel(int level_index)
        {
            try
            {
                // Music restarts for every sheet; any media-player exception is swallowed so the
                // sheet still loads.
                MediaPlayer.Volume = .8f;
                MediaPlayer.Stop();
                MediaPlayer.Play(music);
                MediaPlayer.IsRepeating = true;
            }

            catch
            {
                //nothing
            }

            // The index is stored before the file check, so a missing sheet still advances
            // _level_index while level and player keep the previous sheet's state.
            _level_index = level_index;
            // Sheet 3 reads Content/Levels/L03.csv; once no such file exists the scene asks for
            // the end scene instead.
            string level_name = string.Format("Content/Levels/L{0:00}.csv",_level_index);
            if (!File.Exists(level_name))
            {
                next_scene = "end";
                return;
            }

            using (Stream fs = File.OpenRead(level_name))
            {
                level = Table.from_file(fs);
            }

            // A value below -10 marks the start cell and is a bucket value minus 10: -13 becomes
            // -3, so the player starts on a bucket of colour 3. Start stays (0,0) without a
            // marker; break leaves only the inner loop, so with several markers the rightmost
            // column's sets the start.
            int initial_x = 0, initial_y = 0;
            foreach (int pos_x in Enumerable.Range(0, level.sizex))
                foreach (int pos_y in Enumerable.Range(0, level.sizey))
                    if (level[pos_x, pos_y, 0] < -10) /*if player starting position*/
                    {
                        level[pos_x, pos_y, 0] += 10; /*set initial position*/
                        initial_x = pos_x;
                        initial_y = pos_y;
                        break;
                    }

            // Old textures are freed before MakeWallTex rebuilds wall_tex and change_tex; nulling
            // griglia below makes the next Draw rebuild the render targets at the new board size.
            ReleaseBoard();
            MakePlayerTex();
            MakeWallTex();

            player = new Player(); /*initialize player*/

            player.X = initial_x;
            player.Y = initial_y;

            UpdatePlayerColor(); //check for color cells
            player.UpdatePosition(); //snap position

            griglia = null;
            // Centres the board on 1280x720; for even heights one row is dropped from the
            // half-size so centering.Y stays a multiple of tileSize, lining up with griglia's rows
            // from y 0. Example: 8x8 gives (640,360) - (8,7)/2*80 = (320,80); 7x7 gives (360,80).
            centering = new Vector2(1280, 720) / 2 - new Vector2(level.sizex, level.sizey - (level.sizey + 1) % 2) / 2 * tileSize;
        }

        /// <summary>
        /// Picks the edge-atlas column for one quadrant corner. side1 and side2 say whether the two
        /// side neighbours share the colour, diagonal whether the diagonal one does. Result: 0 =
        /// fully enclosed, nothing drawn; 2 = inner corner; 3 or 4 = straight edge; 1 = outer corner.
        /// </summary>
        private static int getCornerShape(bool side1, bool side2, bool diagonal)
        {
            int val = 0;
            if (side1)
            {
                if (side2)
                {
                    if (!diagonal)
                        val = 2;
                    else
                        val = 0;
                }
                else
                    val = 3;
            }
            else
                if (side2)
                    val = 4;
                else
                    val = 1;
            return val;
        }

        //cache background pattern
        private void MakeGrid()
        {
            // Called lazily from Draw after PrepareLevel, since the board-sized targets below
            // depend on the loaded level's sizex and sizey.
            int sizex = tileSize, sizey = tileSize;
            Texture2D grid_tile = new Texture2D(GraphicsDevice, sizex, sizey);

            // Only the first two rows and columns are grey, so tiled copies form one 2-pixel line
            // along each cell's top and left edge.
            Color[] tile_pixels = new Color[sizex * sizey];
            foreach (int i in Enumerable.Range(0, sizex))
                foreach (int j in Enumerable.Range(0, sizey))
                {
                    if (i > 1 && j > 1)
                        tile_pixels[i + j * sizex] = Color.Transparent;
                    else
                        tile_pixels[i + j * sizex] = Color.LightGray;
                }

            grid_tile.SetData(tile_pixels);

            // No multisampling: MonoGame takes a count of 1 as a multisampled target, which stays
            // empty here.
            griglia = new RenderTarget2D(GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            color_back = new RenderTarget2D(GraphicsDevice, level.sizex * tileSize, level.sizey * tileSize, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            GraphicsDevice.SetRenderTarget(griglia);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // Shifts the grid half a tile when the board width is odd, matching centering.X: 7
            // columns give (16-7)%2*80/2 = 40, and centering.X = 640-280 = 360, also 40 past a
            // grid line.
            int offsetx = (1280 / tileSize - level.sizex) % 2 * tileSize / 2;
            int offsety = 0;
            for (float i = -1; i < (1280 / sizex); i++) /*create a table with all tiles drawn*/
                for (float j = -1; j < (720 / sizey); j++)
                    spriteBatch.Draw(grid_tile, new Vector2(i * sizex + offsetx, j * sizex + offsety), Color.White);
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            grid_tile.Dispose();

            /* TOPOLOGY PATTERN CREATOR */

            Table connections = new Table(level.sizex, level.sizey, 7 * 4);
            // The connections table holds, per cell, four corner shapes for each of up to seven
            // colour layers, at slot part*4 + corner, with corners ordered top-left, top-right,
            // bottom-right, bottom-left.
            bool side1, side2, diagonal;
            foreach (int posx in Enumerable.Range(0, level.sizex))
                foreach (int posy in Enumerable.Range(0, level.sizey)) /*select a spot in level*/
                {
                    int c = Math.Abs(level[posx, posy, 0]);
                    if (c > 0)
                    {
                        foreach (int part in Enumerable.Range(0, components[c].Length))
                        {
                            // Example: for a green (3) cell beside a cyan (1) cell, the cyan layer
                            // continues across the shared edge while the yellow and green layers
                            // end there.
                            int current_comp = components[c][part];

                            // Each corner checks its two edge neighbours in clockwise order and
                            // the cell between them; this pairing follows the quarter-turn
                            // rotation used when drawing, so one atlas frame fits all four
                            // corners. Off-board neighbours never match, and the diagonal counts
                            // only when both sides match.
                            side1 = posx > 0 ? verify(level[posx - 1, posy, 0], current_comp) : false; /*tell if contiguous*/
                            side2 = posy > 0 ? verify(level[posx, posy - 1, 0], current_comp) : false;
                            diagonal = (posx > 0 && posy > 0) ? (side1 && side2 && verify(level[posx - 1, posy - 1, 0], current_comp)) : false;

                            connections[posx, posy, part * 4] = getCornerShape(side1, side2, diagonal);

                            side1 = posy > 0 ? verify(level[posx, posy - 1, 0], current_comp) : false;
                            side2 = posx < level.sizex - 1 ? verify(level[posx + 1, posy, 0], current_comp) : false;
                            diagonal = (posx < level.sizex - 1 && posy > 0) ? (side1 && side2 && verify(level[posx + 1, posy - 1, 0], current_comp)) : false;

                            connections[posx, posy, part * 4 + 1] = getCornerShape(side1, side2, diagonal);

                            side1 = posx < level.sizex - 1 ? verify(level[posx + 1, posy, 0], current_comp) : false;
                            side2 = posy < level.sizey - 1 ? verify(level[posx, posy + 1, 0], current_comp) : false;
                            diagonal = (posx < level.sizex - 1 && posy < level.sizey - 1) ? (side1 && side2 && verify(level[posx + 1, posy + 1, 0], current_comp)) : false;

                            connections[posx, posy, part * 4 + 2] = getCornerShape(side1, side2, diagonal);

                            side1 = posy < level.sizey - 1 ? verify(level[posx, posy + 1, 0], current_comp) : false;
                            side2 = posx > 0 ? verify(level[posx - 1, posy, 0], current_comp) : false;
                            diagonal = (posx > 0 && posy < level.sizey - 1) ? (side1 && side2 && verify(level[posx - 1, posy + 1, 0], current_comp)) : false;

                            connections[posx, posy, part * 4 + 3] = getCornerShape(side1, side2, diagonal);
                        }
                    }
                }

            //Edges

            Texture2D edge_atlas = Content.Load<Texture2D>("GFX/bordo");

            bordo_totale = new RenderTarget2D(GraphicsDevice, level.sizex * tileSize, level.sizey * tileSize);

            GraphicsDevice.SetRenderTarget(bordo_totale);
            GraphicsDevice.Clear(Color.Transparent);

            // Atlas frames are half-tile squares; the top row holds the four outline shapes in
            // columns 0 to 3, so shape 3 starts at x = 2*40 = 80.
            Rectangle edge_source = new Rectangle(0, 0, tileSize / 2, tileSize / 2);
            Vector2 pos = new Vector2(0, 0);

            spriteBatch.Begin();
            foreach (int px in Enumerable.Range(0, connections.sizex))
                foreach (int py in Enumerable.Range(0, connections.sizey))
                {
                    int c = Math.Abs(level[px, py, 0]);
                    if (c > 0)
                    {
                        foreach (int part in Enumerable.Range(0, components[c].Length)) /*for each primary colored*/
                        {
                            foreach (int subpart in Enumerable.Range(0, 4))
                            {
                                int color_part = components[c][part];
                                int c_val = connections[px, py, subpart + part * 4];
                                if (c_val != 0)
                                {
                                    edge_source.X = (c_val - 1) * tileSize / 2;
                                    // Position is the quadrant centre: cell (2,1), corner 2 gives
                                    // (160+40+20, 80+40+20) = (220,140), and the frame turns 180
                                    // degrees about its own (20,20) centre.
                                    pos.X = px * tileSize + (subpart == 1 || subpart == 2 ? tileSize / 2 : 0) + tileSize / 4;
                                    pos.Y = py * tileSize + (subpart == 2 || subpart == 3 ? tileSize / 2 : 0) + tileSize / 4;
                                    spriteBatch.Draw(edge_atlas, pos, edge_source, colors[color_part] /*color*/, (float)(Math.PI / 2) * subpart,
                                        Vector2.One * tileSize / 4, 1.0f, SpriteEffects.None, 0);
                                }
                            }
                        }
                    }
                }
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            edge_source = new Rectangle(0, tileSize / 2, tileSize / 2, tileSize / 2);

            GraphicsDevice.SetRenderTarget(color_back);
            GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin();
            Color color_special = new Color(70, 123, 86, 255);
            foreach (int px in Enumerable.Range(0, connections.sizex))
                foreach (int py in Enumerable.Range(0, connections.sizey))
                {
                    int c = Math.Abs(level[px, py, 0]);
                    // Always true after Math.Abs, so empty cells are visited too; their only layer
                    // is 0, which color_part != 0 skips.
                    if (c >= 0)
                    {
                        foreach (int part in Enumerable.Range(0, components[c].Length)) /*for each primary colored*/
                        {
                            foreach (int subpart in Enumerable.Range(0, 4))
                            {
                                int color_part = components[c][part];
                                if (color_part != 0)
                                {
                                    int c_val = connections[px, py, subpart + part * 4];
                                    // An enclosed corner has shape 0, which would give x = -40, so
                                    // it is mapped to the fifth frame at x = 160.
                                    if (c_val == 0)
                                        c_val = 5;
                                    edge_source.X = (c_val - 1) * tileSize / 2;
                                    pos.X = px * tileSize + (subpart == 1 || subpart == 2 ? tileSize / 2 : 0) + tileSize / 4;
                                    pos.Y = py * tileSize + (subpart == 2 || subpart == 3 ? tileSize / 2 : 0) + tileSize / 4;
                                    spriteBatch.Draw(edge_atlas, pos, edge_source, colors[color_part] /*color*/, (float)(Math.PI / 2) * subpart,
                                        Vector2.One * tileSize / 4, 1.0f, SpriteEffects.None, 0);
                                    if (color_part == (int)Colr.K)
                                        for (int xx = 0; xx < 2; xx++) /*brighten the black components*/
                                            spriteBatch.Draw(edge_atlas, pos, edge_source, color_special /*color*/, (float)(Math.PI / 2) * subpart,
                                        Vector2.One * tileSize / 4, 1.0f, SpriteEffects.None, 0);
                                }//portion of the cell drawn
                            }
                        }
                    }
                }
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// True when the cell contains every colour bit of val, whatever its sign.
        /// </summary>
        private bool verify(int cell, int val)
        {
            // Example: verify(-7, 5) is true since 7 & 5 = 5; verify(3, 4) is false.
            return (Math.Abs(cell) & val) == val;
        }


        private void MakeWallTex()
        {
            // Unset pixels keep Color's default, transparent, so wall_tex is a white square inset
            // three pixels on each side, covering rows and columns 3 to 76 of 80.
            int sx = tileSize, sy = tileSize;

            Color[] cellcolors = new Color[sx * sy];
            wall_tex = new Texture2D(GraphicsDevice, sx, sy);

            for (int i = 0; i < sx; i++)
                for (int j = 0; j < sy; j++)
                    if (i > 2 && i < sx - 3 && j > 2 && j < sy - 3)
                        cellcolors[i + j * sx] = Color.White;

            wall_tex.SetData(cellcolors);

            change_tex = new Texture2D(GraphicsDevice, sx, sy);

            cellcolors = new Color[sx * sy];

            // change_tex is a disc centred in the tile: squared distance under 40*40 = 1600 is
            // inside, and above 38*38 = 1444 it forms a 2-pixel grey rim around a white centre.
            for (int i = 0; i < sx; i++)
                for (int j = 0; j < sy; j++)
                {
                    int ii = i - tileSize / 2;
                    int jj = j - tileSize / 2;
                    if (ii * ii + jj * jj < tileSize / 2 * (tileSize / 2))
                        if (ii * ii + jj * jj > (tileSize / 2 - 2) * (tileSize / 2 - 2))
                            cellcolors[i + j * sx] = new Color(196, 196, 196, 255);
                        else
                            cellcolors[i + j * sx] = Color.White;
                }

            change_tex.SetData(cellcolors);
        }

        public void MakePlayerTex()
        {
            scia = Content.Load<Texture2D>("GFX/stroke_atlas");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Releases the textures made for the current level, before the next level's or with the
        /// scene.
        /// </summary>
        private void ReleaseBoard()
        {
            // Each group is created together, wall_tex with change_tex and griglia with color_back
            // and bordo_totale, so one null check covers the group.
            if (wall_tex != null)
            {
                wall_tex.Dispose();
                change_tex.Dispose();
            }
            if (griglia != null)
            {
                griglia.Dispose();
                color_back.Dispose();
                bordo_totale.Dispose();
            }
        }

        public override void UnloadContent()
        {
            ReleaseBoard();
            base.UnloadContent();
        }

        protected override void on_fadeout_finished()
        {
            // When the fade-out ends, the next sheet is prepared, or the end scene requested if it
            // has no file.
            PrepareLevel(_level_index + 1);
        }

        #region Key/Mouse Processors
        protected override void process_input(Keys key)
        {
            // F2 skips to the next sheet without a win and Escape returns to the title; other keys
            // go to MovePlayer, which ignores non-arrow keys.
            if (key == Keys.F2)
            {
                PrepareLevel(_level_index + 1);
                return;
            }

            if (key == Keys.Escape)
            {
                next_scene = "title";
                return;
            }

            MovePlayer(key);
        }

        protected override void process_input(MouseState mouse, MouseState old_mouse)
        {
            base.process_input(mouse, old_mouse);
            if (old_mouse.LeftButton == ButtonState.Pressed)
            {
                // Adding 10 before the int cast makes it round down for clicks up to ten tiles
                // left of or above the board: an offset of -30 px gives 9.625, then 9, then -1,
                // where a plain cast would give 0.
                int xx = (int)((mouse.X - centering.X) / tileSize + 10) - 10;
                int yy = (int)((mouse.Y - centering.Y) / tileSize + 10) - 10;

                // Only clicks in the player's row or column move it, one step toward the click;
                // other clicks do nothing.
                if (xx == player.X && yy == player.Y) return;

                if (xx == player.X)
                {
                    MovePlayer(yy > player.Y ? Keys.Down : Keys.Up);
                }
                else
                    if (yy == player.Y)
                        MovePlayer(xx > player.X ? Keys.Right : Keys.Left);

            }
        }

        private void MovePlayer(Keys key)
        {
            // The step is applied first and checked after; orx and ory restore it when the key is
            // not an arrow, the step leaves the board, or the target cell is 0. The check
            // short-circuits, so the cell is read only when in range.
            int orx = player.X, ory = player.Y;
            bool is_good_input = true;
            switch (key) /*decide which switch to do depending on key pressed*/
            {
                case Keys.Left:
                    player.X--;
                    break;
                case Keys.Right:
                    player.X++;
                    break;
                case Keys.Up:
                    player.Y--;
                    break;
                case Keys.Down:
                    player.Y++;
                    break;
                default:
                    is_good_input = false;
                    break;
            }

            //Do not move player outside table
            if ((!is_good_input) || ((player.X < 0) || (player.Y < 0) || (player.X >= level.sizex) || (player.Y >= level.sizey)) || level[player.X, player.Y, 0] == 0)
            {
                player.X = orx;
                player.Y = ory;
                return;
            }
            UpdatePlayerColor();

            if (player.UpdatePosition()) gomma.Play();

            // A win sets wait to 60, which also switches Draw to the strong colour_back overlay,
            // and drops music to 0.2 under the victory sound.
            if (check_win())
            {
                wait = 60;
                MediaPlayer.Volume = .2f;
                victory.Play();
            }
            reset_press_in = DateTime.Now + TimeSpan.FromSeconds(.2f);
        }
        #endregion

        private bool check_win()
        {
            // Counts satisfied cells: every non-positive cell counts, and a positive cell counts
            // only if its last entry in scia_disegno has exactly its value. Example: a 3 cell
            // painted 1 then 3 counts; painted 3 then 1 does not.
            int done = 0;
            int target;
            SCasella last_stroke;
            for (int i = 0; i < level.sizex; i++)
                for (int j = 0; j < level.sizey; j++)
                {//iterate the whole grid
                    target = level[i, j, 0];
                    if (target <= 0)
                        done++;
                    else
                    {
                        last_stroke = player.scia_disegno.FindLast(s => (s.x == i) && (s.y == j));
                        if (last_stroke != null)
                            if (last_stroke.color == level[i, j, 0])
                                done++;
                    }
                }
            if (done == level.sizex * level.sizey) return true;
            return false;
        }

        private void UpdatePlayerColor()
        {
            // A negative cell is a bucket; stepping on it sets player.C to its colour index, e.g.
            // -5 gives blue, and plays splush. Other cells leave the colour unchanged.
            if (level[player.X, player.Y, 0] < 0)
            {
                player.C = -level[player.X, player.Y, 0];
                splush.Play();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // Must run before spriteBatch.Begin, because MakeGrid starts its own batches and
            // switches render targets.
            if (griglia == null) MakeGrid();

            spriteBatch.Begin();

            spriteBatch.Draw(background, Vector2.Zero, Color.White);

            spriteBatch.Draw(griglia, Vector2.Zero, Color.White);
            if (wait <= 0 && fadeout <= 0)
                spriteBatch.Draw(color_back, centering, new Color(64, 64, 64, 64));

            spriteBatch.Draw(spring, Vector2.Zero, Color.White);
            Rectangle stroke_source = new Rectangle(0, 0, tileSize, tileSize);
            // Strokes are drawn only once there are at least two entries; each uses atlas column
            // t, turns r quarter-turns about the cell centre, and gets the column 5 overlay in
            // lastColor when that differs from color.
            if (player.scia_disegno.Count > 1)
                foreach (var item in player.scia_disegno)
                {
                    stroke_source.X = tileSize * item.t;
                    spriteBatch.Draw(scia, new Vector2(item.x * tileSize + tileSize / 2 + centering.X, item.y * tileSize + tileSize / 2 + centering.Y), stroke_source, colors[item.color], item.r * (float)Math.PI / 2, Vector2.One * tileSize / 2,
                        1.0f, SpriteEffects.None, 0);
                    if (item.lastColor > 0 && item.lastColor != item.color)
                    {
                        stroke_source.X = tileSize * 5;
                        spriteBatch.Draw(scia, new Vector2(item.x * tileSize + tileSize / 2 + centering.X, item.y * tileSize + tileSize / 2 + centering.Y), stroke_source, colors[item.lastColor], item.r * (float)Math.PI / 2, Vector2.One * tileSize / 2,
                            1.0f, SpriteEffects.None, 0);
                    }
                }
            if (wait > 0 || fadeout > 0)
                spriteBatch.Draw(color_back, centering, new Color(196, 196, 196, 196));
            spriteBatch.Draw(bordo_totale, Vector2.Zero + centering, Color.White);

            // Buckets are the negative cells: the fill sprite is tinted with colors[-value], then
            // the untinted bucket goes on top.
            if (level != null)
                for (int x = 0; x < level.sizex; x++)
                    for (int y = 0; y < level.sizey; y++)
                        if (level[x, y, 0] < 0)
                        {
                            Vector2 p = new Vector2(tileSize * x,
                                    tileSize * y);
                            spriteBatch.Draw(bucket_color, p + centering, colors[-level[x, y, 0]]);
                            spriteBatch.Draw(bucket, p + centering, Color.White);
                        }

            // Brush and paint sprites sit 32 px (0.4 of a tile) right of and above the player's
            // drawn position, the paint tinted by player.C.
            spriteBatch.Draw(brush_overlay, player.pos + centering + new Vector2(1*tileSize*0.4f, -1*tileSize*0.4f), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(paint_overlay, player.pos + centering + new Vector2(1 * tileSize * 0.4f, -1 * tileSize * 0.4f), null, colors[player.C], 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            // Placed so 80% of the image's width shows inside the right edge, raised 12 px.
            spriteBatch.Draw(cmy, new Vector2(1280 - cmy.Width * 0.80f, -12), Color.White);

           // Sheets above 9 use the custom format 0 0, which separates the digits with a space: 12
           // prints as sheet 1 2.
           if (_level_index > 9)
               spriteBatch.DrawString(font2, string.Format("sheet {0:0 0}", _level_index), new Vector2(80, 8), blu_penna);
           else
               spriteBatch.DrawString(font2, string.Format("sheet {0:0}", _level_index), new Vector2(80, 8), blu_penna);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
