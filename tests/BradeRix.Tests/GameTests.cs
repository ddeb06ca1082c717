/*
 * Drives a real Game1 from test code one frame at a time, always on the single thread GameThread
 * provides. Reflection helpers read private fields and invoke scene methods by name, so the tests
 * depend on those names. Play starts each game and runs the title frame. Press and ClickLabel feed
 * input to the current scene's process_input, run one frame so Game1 can swap scenes, then read
 * the scene again. Walk feeds moves without running any frame.
 */
using System;
using System.Linq;
using System.Reflection;
using EVVOVIA;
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
        /// <summary>
        /// DeclaredOnly makes each GetField call in Get look at one class only while its loop
        /// climbs the base types; Call strips the flag so inherited methods count too.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        internal static object Get(object target, string name)
        {
            // Searches the runtime type first, then each base in turn, so a field declared on a
            // base scene is still found and the most derived match wins.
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
            // Matches on name and on the exact runtime types of the arguments, so an argument
            // whose type is a subclass of the parameter type matches nothing, and a null argument
            // throws. Single throws when no overload or more than one matches.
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
                // Creating, running and disposing the game all happen inside the job, so every
                // graphics call stays on the game thread.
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
            // Read again after the frame because a scene change replaces the object, and the scene
            // that got the key may no longer be current.
            return SceneOf(game);
        }

        /// <summary>
        /// The walk from the start bucket that paints all of sheet 1.
        /// </summary>
        internal static readonly Keys[] SheetOne = { Keys.Right, Keys.Right, Keys.Right, Keys.Down, Keys.Down, Keys.Left, Keys.Left, Keys.Left };

        /// <summary>
        /// No frame runs between moves, so the win's wait and fade only advance when the caller
        /// runs frames itself.
        /// </summary>
        internal static void Walk(Scene play, params Keys[] keys)
        {
            foreach (Keys key in keys)
                Call(play, "process_input", key);
        }

        static Scene ClickLabel(Game1 game, int index)
        {
            // The index follows the order of the title's texts, so 0 is the play label and 1 the
            // credits label.
            Point centre = ((Rectangle[])Get(SceneOf(game), "areas"))[index].Center;
            MouseState released = new MouseState(centre.X, centre.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            MouseState pressed = new MouseState(centre.X, centre.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            // The two states differ only in the left button, which goes from released to pressed
            // at the label's centre.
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

                SpriteFont font = (SpriteFont)Get(title, "text_font");
                Rectangle[] areas = (Rectangle[])Get(title, "areas");
                for (int i = 0; i < texts.Length; i++)
                    Assert.Equal(font.MeasureString(texts[i]).ToPoint(), areas[i].Size);
                Assert.InRange(areas[0].Center.X, 639, 641);
                Assert.InRange(areas[0].Center.Y, 359, 361);
            });
        }

        [Fact]
        public void TitleMenu_KeysAndClickedLabelsChooseTheScene()
        {
            Play(game => Assert.IsType<Scene_Gameplay>(Press(game, Keys.Enter)));
            Play(game => Assert.IsType<Scene_Credits>(Press(game, Keys.C)));
            Play(game =>
            {
                bool exited = false;
                // The flag records whether Escape on the title raises Exiting during the frame
                // that Press runs.
                game.Exiting += (sender, args) => exited = true;
                Press(game, Keys.Escape);
                Assert.True(exited);
            });
            Play(game => Assert.IsType<Scene_Gameplay>(ClickLabel(game, 0)));
            Play(game => Assert.IsType<Scene_Credits>(ClickLabel(game, 1)));
        }

        [Fact]
        public void PlayASheet_TheMovesPaintItAndAfterTheWinSheetTwoFollows()
        {
            Play(game =>
            {
                Scene play = Press(game, Keys.Enter);
                Table level = (Table)Get(play, "level");
                Player player = (Player)Get(play, "player");
                // The first sheet is index 1, four columns by three rows, and the brush starts at
                // (0, 0) with colour 1.
                Assert.Equal((1, 4, 3), ((int)Get(play, "_level_index"), level.sizex, level.sizey));
                Assert.Equal((0, 0, 1), (player.X, player.Y, player.C));

                // All moves but the last leave the sheet unwon, so wait stays 0.
                Walk(play, SheetOne[..^1]);
                Assert.Equal(0, (int)Get(play, "wait"));
                Walk(play, SheetOne[^1]);
                // The eight moves visit nine cells, right along the top to (3, 0), down to (3, 2)
                // and back to (0, 2), each leaving one piece of colour 1.
                Assert.Equal(9, player.scia_disegno.Count);
                Assert.All(player.scia_disegno, piece => Assert.Equal(1, piece.color));
                Assert.Equal(60, (int)Get(play, "wait"));

                // 60 frames of wait, then 50 of fade out.
                for (int frame = 0; frame < 110; frame++)
                    game.RunOneFrame();
                // After the wait and fade, the same scene has loaded sheet 2, which is five
                // columns wide.
                Assert.Equal(2, (int)Get(play, "_level_index"));
                Assert.Equal(5, ((Table)Get(play, "level")).sizex);
            });
        }

        [Fact]
        public void OnASheet_F2SkipsToTheNextAndEscapeReturnsToTheTitle()
        {
            Play(game =>
            {
                Scene play = Press(game, Keys.Enter);
                // F2 advances the sheet without replacing the gameplay scene.
                Assert.Same(play, Press(game, Keys.F2));
                Assert.Equal(2, (int)Get(play, "_level_index"));
                Assert.IsType<Scene_Title>(Press(game, Keys.Escape));
            });
        }

        [Fact]
        public void AfterTheLastSheet_TheEndScreenLeadsToTheCredits()
        {
            Play(game =>
            {
                Press(game, Keys.Enter);
                Press(game, Keys.F2);
                // A second F2, pressed on sheet 2, leads to Scene_End.
                Assert.IsType<Scene_End>(Press(game, Keys.F2));
                Assert.IsType<Scene_Credits>(Press(game, Keys.Enter));
            });
        }

        [Fact]
        public void Credits_EnterGoesBackToTheMenu()
        {
            Play(game =>
            {
                Assert.IsType<Scene_Credits>(Press(game, Keys.C));
                Assert.IsType<Scene_Title>(Press(game, Keys.Enter));
            });
        }
    }
}
