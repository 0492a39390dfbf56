/*
 * Scrolling HUD message log: the static QueueMessage calls word-wrap text into lines and append
 * them to a queue shared by all instances. Each Update takes one line at a time, reveals it
 * typewriter-style, then pushes it onto the front of this instance's entry list. Entries fade out
 * over 30 minutes of gameplay time, and at most 15 are kept. Draw puts the line being revealed at
 * the base position and stacks older entries upward. Queuing does nothing until LoadContent has
 * set the shared font.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Helpers;

namespace SpaceMiner.Screens.Hud
{
    internal class HudMessages : HudItem
    {
        private HudMessageItem currentMessage;
        private string currentString;
        private float timer;

        /// <summary>
        /// Static, so lines queued before or between HUD instances wait here for whichever instance
        /// updates next.
        /// </summary>
        static readonly List<HudMessageItem> queuedMessages = new List<HudMessageItem>();

        private readonly List<HudMessageItem> entries = new List<HudMessageItem>();

        private static SpriteFont spriteFont;

        private Vector2 bgPos;
        private Texture2D bgTexture;

        public HudMessages()
        {
            OffWhenFocusLost = true;
            bgPos = new Vector2(80f, 450f);
        }

        public static void QueueMessage(string message, float speed)
        {
            if (spriteFont == null)
            {
                return;
            }
            message = WordWrapper.WrapText(spriteFont, message, 350.0f);
            // Drops the last two characters of the wrapped text before splitting; a wrapped result
            // under two characters makes Substring throw.
            message = message.Substring(0, message.Length - 2);
            foreach (string subString in message.Split('\n'))
            {
                var item = new HudMessageItem(subString, speed);
                queuedMessages.Add(item);
            }
        }

        public static void ClearMessageQueue()
        {
            queuedMessages.Clear();
        }

        public static void QueueMessage(string message)
        {
            if (spriteFont == null)
            {
                return;
            }

            message = WordWrapper.WrapText(spriteFont, message, 350f);
            message = message.Substring(0, message.Length - 2);
            foreach (string subString in message.Split('\n'))
            {
                // Unlike the speed overload, this one passes each line through StringCleaner
                // against the font and uses the default speed of 15.
                string checkedSubString = StringCleaner.GetCleanString(subString, spriteFont);
                var item = new HudMessageItem(checkedSubString);
                queuedMessages.Add(item);
            }

        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            // The font argument is not used; the shared tiny font is stored instead.
            spriteFont = GameFonts.TinyFont;
            bgTexture = contentManager.Load<Texture2D>("HUD\\Actions_Window");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (currentMessage == null && queuedMessages.Count > 0)
            {
                currentMessage = queuedMessages[0];
                timer = 0f;
                queuedMessages.RemoveAt(0);
                if (queuedMessages.Count == 0)
                {
                    // Taking the last queued line also triggers the FirstAidMed tutorial.
                    GameWorld.ShowTutorial(TutorialTypes.FirstAidMed);
                }
            }
            if (currentMessage != null)
            {
                timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                {
                    // A finished line is shown in full for one Update before it moves into the
                    // log.
                    if (currentString == currentMessage.message)
                    {
                        currentMessage.createdTime = GameWorld.GAMEWORLD.gameplayTime;
                        entries.Insert(0, currentMessage);
                        currentMessage = null;
                        currentString = null;
                    }
                    else if (timer >= currentMessage.message.Length / currentMessage.speed)
                    {
                        // Once timer reaches length/speed seconds the whole line is shown; for a
                        // 30-character line at speed 15 that takes 2 seconds.
                        currentString = currentMessage.message;
                    }
                    else
                    {
                        int index = GlobalHelpers.GlobalRandom.Next(0, 26);
                        char letter = (char)(97 + index);
                        // Shows timer*speed characters plus one random lowercase letter; at 1
                        // second and speed 15 that is the first 15 characters and a random letter.
                        currentString = currentMessage.message.Substring(0, (int)(timer * currentMessage.speed)) + letter;
                    }
                }
            }
            if (entries.Count > 15)
            {
                // Only one entry is dropped per Update, which is enough because at most one is
                // inserted per Update.
                entries.RemoveRange(15, 1);
            }
            for (int a = 0; a < entries.Count; a++)
            {
                HudMessageItem entry = entries[a];
                if (entry.createdTime.AddMinutes(30f) > GameWorld.GAMEWORLD.gameplayTime)
                {
                    // Alpha falls linearly with age: an entry 15 minutes old is drawn at 0.5.
                    entry.alpha = 1.0f - MathHelper.Clamp((float)Math.Abs((entry.createdTime - GameWorld.GAMEWORLD.gameplayTime).TotalMinutes / 30f), 0f, 1f);
                }
                else
                {
                    // Decrementing a keeps the loop from skipping the entry that shifts into the
                    // removed slot.
                    entries.RemoveAt(a);
                    a--;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            var bgColor = new Color(12, 144, 246);
            Vector2 tempBgPos = bgPos;
            if (currentString != null)
            {
                // Each line is drawn twice, first in black offset one pixel left and down as a
                // shadow.
                spriteBatch.DrawString(spriteFont, currentString, tempBgPos + new Vector2(-1.0f, 1.0f), Color.Black);
                spriteBatch.DrawString(spriteFont, currentString, tempBgPos, bgColor);
                tempBgPos.Y -= 20;
            }
            foreach (HudMessageItem entry in entries)
            {
                spriteBatch.DrawString(spriteFont, entry.message, tempBgPos + new Vector2(-1.0f, 1.0f), Color.Black * entry.alpha);
                spriteBatch.DrawString(spriteFont, entry.message, tempBgPos, bgColor * entry.alpha);
                tempBgPos.Y -= 20;
            }
        }
    }
}
