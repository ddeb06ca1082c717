/*
 * Hosts the game loop and keeps one active scene, passing each Update and Draw to it. A scene asks
 * to be replaced by setting its public next_scene to a name. At the start of the next Update the
 * host builds the matching scene, unloads the old one, and runs LoadContent and then Initialize on
 * the new one. Scene setup depends on that order. The first scene is the title scene, created in
 * LoadContent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BradeRix
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        

        Scene scene;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // In XNA, base.Initialize calls LoadContent, so scene is already created when
            // scene.Initialize runs below.
            base.Initialize();

            // With a variable time step, Update runs once per frame, so the per-Update fade
            // counters in Scene last longer or shorter depending on frame rate.
            IsFixedTimeStep = false;
            // 1280x720 matches the fixed full-screen rectangle that Scene.Draw covers with its
            // fade overlay.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();

            IsMouseVisible = true;
            scene.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            scene = new Scene_Title(Content, GraphicsDevice, graphics);
            scene.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // A newly built scene starts with next_scene null, so swapping in the new scene clears
            // the request.
            if (scene.next_scene != null)
            {
                process_scene_change(scene.next_scene);
            }

            scene.Update(gameTime);

            base.Update(gameTime);
        }

        private void process_scene_change(string scene_name)
        {
            Scene old = scene;
            // "title" and "menu" both lead to the title scene.
            switch (scene_name)
            {
                case "gameplay":
                    scene = new Scene_Gameplay(Content, GraphicsDevice, graphics);
                    break;
                case "end":
                    scene = new Scene_End(Content, GraphicsDevice, graphics);
                    break;
                case "credits":
                    scene = new Scene_Credits(Content, GraphicsDevice, graphics);
                    break;
                case "title":
                case "menu":
                    scene = new Scene_Title(Content, GraphicsDevice, graphics);
                    break;
                case "exit":
                    Exit();
                    break;


            }

            // The old scene is unloaded only when a different scene object has taken its place.
            if (scene != old)
                old.UnloadContent();

            // LoadContent must come before Initialize, because scenes measure label text with
            // fonts loaded in LoadContent.
            scene.LoadContent();
            scene.Initialize();
        }

        protected override void Draw(GameTime gameTime)
        {
            scene.Draw(gameTime);

            base.Draw(gameTime);
        }
    }
}
