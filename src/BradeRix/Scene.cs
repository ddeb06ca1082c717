/*
 * Base for every screen. It holds the content manager and device, builds a white texture for
 * overlays, and runs a frame-counted transition (wait, then fade-out, then fade-in) before any
 * input is read. Subclasses fill the parallel arrays areas, texts and actions to get clickable
 * text labels. They override process_input for keys and on_fadeout_finished for the moment the
 * screen is fully covered. They must create spriteBatch themselves, because Draw and UnloadContent
 * use it. Leaving the screen is requested through next_scene, which the host reads each Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BradeRix
{
    public class Scene
    {
        private GraphicsDeviceManager graphics;

        protected ContentManager Content;
        protected GraphicsDevice GraphicsDevice;
        protected SpriteBatch spriteBatch;
        /// <summary>
        /// Countdowns measured in Update calls. Only one phase advances per Update, checked in the
        /// order wait, fadeout, fadein.
        /// </summary>
        protected int fadeout, fadein, wait;

        /// <summary>
        /// Index i of areas, texts and actions together describe one label, so the three arrays
        /// must have the same length.
        /// </summary>
        protected Rectangle[] areas = new Rectangle[0];
        protected string[] texts = new string[0];
        protected Action[] actions = new Action[0];

        protected Keys[] last_pressed_keys;
        protected Keys[] pressed_keys;
        protected Texture2D white;

        /// <summary>
        /// Once the clock passes this time, the next Update treats every held key as newly pressed.
        /// MaxValue keeps this off.
        /// </summary>
        protected DateTime reset_press_in = DateTime.MaxValue;

        public string next_scene;

        private MouseState mouse, old_mouse;

        protected SpriteFont text_font;

        protected Color text_color;

        public Scene(ContentManager content, GraphicsDevice device, GraphicsDeviceManager graphics)
        {
            Content = content;
            GraphicsDevice = device;
            this.graphics = graphics;

            // Black at alpha 212 out of 255.
            text_color = new Color(0,0,0,212);
        }

        public virtual void Initialize()
        {

        }

        public virtual void LoadContent()
        {
            // create texture
            int width = 32;
            int height = 32;
            // A 32x32 texture is enough because Draw stretches it over the whole screen.
            white = new Texture2D(GraphicsDevice, width, height);

            // create pixel data
            Color[] colorArray = new Color[width * height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    colorArray[x + y * width] = Color.White;
                }
                
            }

            white.SetData(colorArray);
            
            text_font = Content.Load<SpriteFont>("Cursive");
        }

        /// <summary>
        /// Releases what LoadContent made; Game1 calls it on the scene it replaces.
        /// </summary>
        public virtual void UnloadContent()
        {
            white.Dispose();
            spriteBatch.Dispose();
        }

        public virtual void Update(GameTime gameTime)
        {
            // While any countdown runs, Update returns early, so neither keys nor the mouse are
            // read during a transition. When wait reaches zero, the fade-out starts.
            if (wait > 0)
            {
                wait--;

                if (wait == 0)
                {
                    fadeout = 50;
                }

                return;
            }

            if (fadeout > 0)
            {
                fadeout--;
                if (fadeout == 0)
                {
                    // Runs when the overlay is fully opaque, so a subclass can change what is
                    // underneath before the 50-Update fade-in begins.
                    on_fadeout_finished();
                    fadein = 50;
                }

                return;
            }

            if (fadein > 0)
            {
                fadein--;
                return;
            }

            KeyboardState keyState = Keyboard.GetState();

            if (DateTime.Now > reset_press_in)
            {
                last_pressed_keys = new[] { Keys.None };
                reset_press_in = DateTime.MaxValue;
            }
            else
                last_pressed_keys = pressed_keys;
            // A key is reported only in the Update where it appears after being absent. On the
            // first active Update, last_pressed_keys is null, so keys already held when the scene
            // starts are never reported.
            pressed_keys = keyState.GetPressedKeys();

            if (last_pressed_keys != null && pressed_keys.Length > 0)
            {
                foreach (Keys key in pressed_keys)
                {
                    if (!last_pressed_keys.Contains(key))
                    {
                        process_input(key);
                    }
                }
            }

            

            old_mouse = mouse;
            mouse = Mouse.GetState();

            // old_mouse starts as a default state with the button released, so the first Update
            // cannot produce a click.
            process_input(mouse, old_mouse);
        }

        protected virtual void process_input(MouseState mouse, MouseState old_mouse)
        {
            // A click fires on release of the left button. Every area under the cursor runs its
            // action, not just the first one.
            if (old_mouse.LeftButton == ButtonState.Pressed && mouse.LeftButton == ButtonState.Released)
                for (int i = 0; i < areas.Length; i++)
                    if (areas[i].Contains(mouse.X, mouse.Y))
                        actions[i]();
        }

        protected virtual void process_input(Keys key)
        {
        }

        protected virtual void on_fadeout_finished()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            for (int i = 0; i < areas.Length; i++)
            {
                string text = texts[i];

                
                // Each label's top-left sits at its area's corner, so an area sized with
                // MeasureString covers its text exactly.
                spriteBatch.DrawString(text_font, text, new Vector2(areas[i].X, areas[i].Y), text_color);
            }

            if (fadeout > 0)
            {
                // Alpha rises as fadeout counts down, and Color clamps it to 0..1: fadeout 50 down
                // to 40 gives 0, 20 gives 0.5, and 1 gives 0.975. All four channels get the same
                // value, so the screen fades to white.
                spriteBatch.Draw(white, new Rectangle(0, 0, 1280, 720), new Color(new Vector4((40 - fadeout) / (40.0f))));
            }
            else if (fadein > 0)
            {
                // Fade-in mirrors the fade-out: fadein 50 down to 40 stays fully white, 20 gives
                // 0.5, and the overlay clears as it nears 0.
                spriteBatch.Draw(white, new Rectangle(0, 0, 1280, 720), new Color(new Vector4((fadein) / (40.0f))));
            }
            spriteBatch.End();
        }
    }
}
