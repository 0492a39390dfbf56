/*
 * Holds the one running game in a static property and forwards queries and commands to it, so
 * other code can reach the title, aspect ratio, screen manager or player info without a reference
 * to the game. Each accessor reads Game once into a local and returns a fallback when no game is
 * running. Run<T> creates the game, publishes it in Game while its loop runs, logs any escaping
 * exception and hands it to the caller's handler or to an error report, and then clears Game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;

namespace Prilerel
{
    public static class GameManager
    {
        public static PrilerelGame Game { get; internal set; }

        public static ScreenManager ScreenManager
        {
            get
            {
                var game = Game;
                if (game == null) return null;
                return game.ScreenManager;
            }
        }

        public static string Title
        {
            get
            {
                var game = Game;
                return game == null ? string.Empty : game.Title;
            }
        }

        public static float AspectRatio
        {
            get
            {
                var game = Game;
                // With no game running this falls back to a 5:3 ratio, about 1.667.
                return game == null ? 5f / 3f : game.GraphicsDevice.Viewport.AspectRatio;
            }
        }

        public static bool IsNetworkSupported
        {
            get
            {
                var game = Game;
                return game != null && game.IsNetworkSupported;
            }
        }

        public static void Exit()
        {
            var game = Game;
            if (game != null)
            {
                game.Quit();
                game.Exit();
            }
        }

        public static void ResetGame()
        {
            var game = Game;
            if (game != null)
            {
                game.ResetGame();
            }
        }

        public static IPlayerMod GetPlayerInfo()
        {
            var game = Game;
            return game == null ? null : game.GetPlayerInfo();
        }

        public static void Run<T>() where T : PrilerelGame, new()
        {
            Run<T>(null);
        }

        public static void Run<T>(Action<string> errorHandler) where T : PrilerelGame, new()
        {
            try
            {
                // Game is set only inside the using block, so it refers to a live instance while
                // game.Run() blocks.
                using (var game = new T())
                {
                    Game = game;
                    game.Run();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // Sound failures go to errorHandler only when one was given; every other
                // exception, and a sound failure with no handler, is shown through an
                // ErrorReporter titled with the current Title.
                if ((ex is SoundException) && (errorHandler != null))
                {
                    errorHandler(ex.Message);
                }
                else using (var report = new ErrorReporter(Title, ex))
                {
                    report.Run();
                }
            }
            finally
            {
                // Cleared after the game loop and any error reporting, whether or not an exception
                // occurred.
                Game = null;
            }
        }
    }
}
