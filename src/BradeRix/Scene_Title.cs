/*
 * Shows the title screen: a background image, looping menu music, and three menu entries whose
 * screen areas, texts and actions are built in Initialize. Each entry's action, like each handled
 * key in process_input, only sets next_scene to gameplay, credits or exit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BradeRix
{
    class Scene_Title : Scene
    {
        Texture2D back;
        private Color pencolor;

        Song music;

        public Scene_Title(ContentManager content, GraphicsDevice device, GraphicsDeviceManager graphics)
            : base(content, device, graphics)
        {
           
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            back = Content.Load<Texture2D>("GFX/main_menu_logo");
            PlayMusic();

            base.LoadContent();
        }

        public override void Initialize()
        {
            // text_font must already be loaded, since entries are measured here before
            // base.Initialize runs. The first entry is centred on 1280x720; each later one keeps
            // horizontal centring and drops 1.2 text heights. Example: a 400x50 text sits at y
            // 335, then 395, then 455.
            areas = new Rectangle[3];
            texts = new string[3];
            actions = new System.Action[3];
            texts[0] = "press enter to play";
            texts[1] = "c for credits";
            texts[2] = "esc to quit";

            Vector2 meas = text_font.MeasureString(texts[0]);
            Vector2 where = (new Vector2(1280, 720) - meas) / 2;
            areas[0] = new Rectangle((int)where.X, (int)where.Y, (int)meas.X, (int)meas.Y);
            actions[0] = () => next_scene = "gameplay";

            meas = text_font.MeasureString(texts[1]);
            where = new Vector2(1280 - meas.X, 720 - meas.Y) / 2 + new Vector2(0, meas.Y * 1.2f);
            areas[1] = new Rectangle((int)where.X, (int)where.Y, (int)meas.X, (int)meas.Y);
            actions[1] = () => next_scene = "credits";

            meas = text_font.MeasureString(texts[2]);
            where = new Vector2(1280 - meas.X, 720 - meas.Y) / 2 + new Vector2(0, 2 * meas.Y * 1.2f);
            areas[2] = new Rectangle((int)where.X, (int)where.Y, (int)meas.X, (int)meas.Y);
            actions[2] = () => next_scene = "exit";

            base.Initialize();
        }

        private void PlayMusic()
        {
            // A missing song or playback failure is swallowed, leaving the menu silent.
            try
            {
                music = Content.Load<Song>("SFX/Music Lounge");
                MediaPlayer.Play(music);
                MediaPlayer.Volume = .8f;
                MediaPlayer.IsRepeating = true;
            }
            
            catch
            {
                //nothing
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #region Key/Mouse Processors
        protected override void process_input(Keys key)
        {
            // Allows the game to exit
            switch (key)
            {
                // Enter, Space and F2 start play; F3 and C open credits; Escape exits; any other
                // key does nothing.
                case Keys.Enter:
                case Keys.Space:
                case Keys.F2:
                    next_scene = "gameplay";
                    break;
                case Keys.Escape:
                    next_scene = "exit";
                    break;
                case Keys.F3:
                case Keys.C:
                    next_scene = "credits";
                    break;
                default:
                    break;
            }
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            /*background*/
            spriteBatch.Begin();
            // Draws only the background image; the menu texts are not drawn in this method.
            spriteBatch.Draw(back, Vector2.Zero, Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
