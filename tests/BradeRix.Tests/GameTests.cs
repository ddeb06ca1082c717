using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BradeRix.Tests
{
    /// <summary>
    /// Game1 run frame by frame under Xvfb; its scene and the scenes' input handlers are reached by
    /// reflection.
    /// </summary>
    public class GameTests
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        internal static object Get(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Members);
                if (field != null)
                    return field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        internal static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethods(Members & ~BindingFlags.DeclaredOnly)
                .Single(m => m.Name == name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType())));
            return method.Invoke(target, args);
        }

        /// <summary>
        /// Starts a Game1, runs its first frame (the title menu) and hands it to the body.
        /// </summary>
        internal static void Play(Action<Game1> body)
        {
            GameThread.Run(() =>
            {
                using (Game1 game = new Game1())
                {
                    game.RunOneFrame();
                    body(game);
                }
            });
        }

        internal static Scene SceneOf(Game1 game)
        {
            return (Scene)Get(game, "scene");
        }

        /// <summary>
        /// Hands the key to the scene's handler, then runs the frame in which Game1 acts on it.
        /// </summary>
        internal static Scene Press(Game1 game, Keys key)
        {
            Call(SceneOf(game), "process_input", key);
            game.RunOneFrame();
            return SceneOf(game);
        }

        static Scene ClickLabel(Game1 game, int index)
        {
            Point centre = ((Rectangle[])Get(SceneOf(game), "areas"))[index].Center;
            MouseState released = new MouseState(centre.X, centre.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            MouseState pressed = new MouseState(centre.X, centre.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            Call(SceneOf(game), "process_input", released, pressed);
            game.RunOneFrame();
            return SceneOf(game);
        }

        [Fact]
        public void Start_ShowsTheTitleMenuLaidOutFromTheFont()
        {
            Play(game =>
            {
                Scene title = SceneOf(game);
                Assert.IsType<Scene_Title>(title);
                string[] texts = (string[])Get(title, "texts");
                Assert.Equal(new[] { "press enter to play", "c for credits", "esc to quit" }, texts);

                SpriteFont font = (SpriteFont)Get(title, "h");
                Rectangle[] areas = (Rectangle[])Get(title, "areas");
                for (int i = 0; i < texts.Length; i++)
                    Assert.Equal(font.MeasureString(texts[i]).ToPoint(), areas[i].Size);
                Assert.InRange(areas[0].Center.X, 639, 641);
                Assert.InRange(areas[0].Center.Y, 359, 361);
            });
        }
    }
}
