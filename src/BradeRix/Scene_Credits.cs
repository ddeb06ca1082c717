/*
 * Shows the credits screen. It draws a background, a heading, a column of names a fixed step
 * apart, a mirrored overlay image at the right edge, and a clickable "enter to continue" label.
 * Enter, Escape, Q or a click on the label all set next_scene to "menu", which the host turns into
 * the title scene. Initialize measures text with the font loaded in LoadContent, so it depends on
 * the host calling LoadContent first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BradeRix
{
    class Scene_Credits : Scene
    {
        private Texture2D back;
        private SpriteFont font;
        private Texture2D spring;

        public Scene_Credits(ContentManager content, GraphicsDevice device, GraphicsDeviceManager graphics)
            : base(content, device, graphics)
        {
        }

        public override void Initialize()
        {
            areas = new Rectangle[1];
            texts = new string[1];
            actions = new Action[1];

            texts[0] = "enter to continue";

            Vector2 size = font.MeasureString(texts[0]);
            // Subtracting the text size from (1120, 720) puts the label's bottom-right corner 160
            // px left of the screen's bottom-right corner.
            Vector2 pos = new Vector2(1120, 720) - size;
            areas[0] = new Rectangle((int)(pos.X), (int)(pos.Y), (int)(size.X), (int)(size.Y));
            actions[0] = new Action(delegate() { next_scene = "menu"; });

            base.Initialize();
        }

        public override void LoadContent()
        {
            // The base class never creates spriteBatch, so it has to exist here before base Draw
            // or UnloadContent use it.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            back = Content.Load<Texture2D>("GFX/back_bkg");
            font = Content.Load<SpriteFont>("Cursive");
            spring = Content.Load<Texture2D>("GFX/spring_overlay");
            
            base.LoadContent();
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
                    next_scene = "menu";
                    break;
            }
            
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            // These draws use their own batch and finish before base.Draw, so the base's label and
            // fade overlay land on top of them.
            spriteBatch.Draw(back, Vector2.Zero, Color.White);
            

            Vector2 line = new Vector2(64,36);
            // Each name sits 86 px below the one before. The first name is moved 32 px right and
            // 128 px down from the heading, which puts it at (96, 164).
            Vector2 line_step = new Vector2(0, 1 * 80 + 6);

            spriteBatch.DrawString(font, "Global Game Jam 2014", line, Color.Black);
            line += new Vector2(32, 80 + 48);
            spriteBatch.DrawString(font, "Dario", line, Color.Black);
            line += line_step;
            spriteBatch.DrawString(font, "Fabio", line, Color.Black);
            line += line_step;
            spriteBatch.DrawString(font, "Lorenzo", line, Color.Black);
            line += line_step;
            spriteBatch.DrawString(font, "Tommaso", line, Color.Black);
            line += line_step;
            spriteBatch.DrawString(font, "Paolo", line, Color.Black);
            line += line_step;
            spriteBatch.DrawString(font, "Renato", line, Color.Black);
            line += line_step;

            // Drawn flipped horizontally, with its right edge placed at x 1280.
            spriteBatch.Draw(spring, new Vector2(1280 - spring.Width, 0), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0.0f);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
