/*
 * Shows the closing screen. It draws a background, an overlay image, two centred thank-you lines,
 * and a clickable "enter to continue" label in the bottom-right corner. Looping music starts
 * during LoadContent. Enter, Escape, Q or a click on the label set next_scene to "credits". The
 * scene opens behind a white cover that must fade away before any input is accepted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BradeRix
{
    class Scene_End : Scene
    {
        private Texture2D back;
        private Texture2D spring;
        private Microsoft.Xna.Framework.Media.Song music;

        public Scene_End(ContentManager content, GraphicsDevice device, GraphicsDeviceManager graphics)
            : base(content, device, graphics)
        {
            // Set after the base constructor has run. The base Update reads no input while fadein
            // is above zero, so the first 60 Updates ignore keys and clicks. The screen stays
            // fully white until fadein drops to 40.
            fadein = 60;
        }

        public override void Initialize()
        {
            areas = new Rectangle[1];
            texts = new string[1];
            actions = new Action[1];

            texts[0] = "enter to continue";

            // Needs text_font from LoadContent, which Game1 calls first.
            Vector2 size = text_font.MeasureString(texts[0]);
            // The label's bottom-right corner sits on the screen's bottom-right corner.
            Vector2 pos = new Vector2(1280,720) - size ;
            areas[0] = new Rectangle((int)(pos.X), (int)(pos.Y), (int)(size.X), (int)(size.Y));
            actions[0] = new Action(delegate() { next_scene = "credits"; });

            base.Initialize();
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            back = Content.Load<Texture2D>("GFX/last_bkg");
            spring = Content.Load<Texture2D>("GFX/spring_overlay");

            text_font = Content.Load<SpriteFont>("Cursive");
            
            PlayMusic();


            base.LoadContent();
        }

        void PlayMusic()
        {
                        
            // Any failure to load or play the song is swallowed, so the scene still runs, only
            // without music.
            try
            {
                music = Content.Load<Microsoft.Xna.Framework.Media.Song>("SFX/Music Lounge");

                Microsoft.Xna.Framework.Media.MediaPlayer.Play(music);

                // 0.0f is silent, 1.0f is full volume
                Microsoft.Xna.Framework.Media.MediaPlayer.Volume = 0.8f;

                // Makes the song loop rather than stop after one play.
                Microsoft.Xna.Framework.Media.MediaPlayer.IsRepeating = true;
            }
            catch { }
        }

        public override void Update(GameTime gameTime)
        {
            
            base.Update(gameTime);
        }

        protected override void process_input(Keys key)
        {
            switch(key)
            {
                case Keys.Enter:
                case Keys.Escape:
                case Keys.Q:
                    next_scene = "credits";
                    break;
            }
            
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(back, Vector2.Zero, Color.White);
            spriteBatch.Draw(spring, Vector2.Zero, Color.White);

            string message = "You are awesome,";
            string message2 = "thanks for playing !";

            // The first line is centred horizontally, and its bottom edge lands at the vertical
            // middle: y = (720 - h - h) / 2 = 360 - h, so h 40 gives y 320.
            Vector2 origo = new Vector2(1280,720 - text_font.MeasureString(message).Y);
            Vector2 pos = (origo - text_font.MeasureString(message))/2;

            

            spriteBatch.DrawString(text_font, message, pos, Color.Black);

            // Here the height cancels out: y = (720 + h - h) / 2 = 360, so the second line starts
            // where the first one ends.
            origo = new Vector2(1280, 720 + text_font.MeasureString(message2).Y);
            pos = (origo - text_font.MeasureString(message2)) / 2;

            spriteBatch.DrawString(text_font, message2, pos, Color.Black);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
