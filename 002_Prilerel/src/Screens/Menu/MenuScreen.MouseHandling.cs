using System;
using System.Collections.Generic;
using Prilerel.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Screens.Menu
{
    public partial class MenuScreen
    {
        protected Vector2 MousePos { get; private set; }
        protected bool MouseMoved { get; private set; }

        protected bool IgnoreMouse { get; set; }

        /// <summary>
        /// Returns true when the mouse consumed the input, so HandleInput skips the keyboard and
        /// gamepad handling for this update.
        /// </summary>
        protected bool HandleMouse(GameTime gameTime, InputState input)
        {
            var mousePos = input.GetMousePosition();
            // Check if mouse moved. If the game itself has not been focused for a while, the MousePos vector will be 0. This is to avoid "jumps" when
            // window focus returns. Also set it to IgnoreMouse so that we don't manipulate the selection at once after focuing the window.
            MouseMoved = MousePos != mousePos && MousePos != Vector2.Zero;
            MousePos = mousePos;

            // Moving the mouse again re-enables mouse handling after keyboard or gamepad
            // navigation turned it off.
            if (MouseMoved)
                IgnoreMouse = false;

            if (IgnoreMouse)
                return false;

            // A right click is consumed even when there are no context actions; HasContext then
            // stays false.
            if (input.IsMouseButtonRightClicked())
            {
                HasContext = ShowContext(MousePos);
                return true;
            }

            // See OnSelect method
            return HandleMouseMenu(gameTime, input.IsMouseButtonLeftClicked());
        }

        protected virtual bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            var curIndex = MenuIndex;
            // The mouse entries are tested only when no main entry is under the cursor, and the
            // keyboard selection is cleared (-1) in that case.
            var found = MenuActive && HandleMouseMenu(MenuEntries, ref curIndex, gameTime, clicked);
            MenuIndex = curIndex;
            if (!found)
            {
                MenuIndex = -1;
                found = HandleMouseEntries(gameTime, clicked);
            }
            // Only return true if an entry is under the mouse and the mouse moved
            return found && MouseMoved;
        }

        protected bool HandleMouseEntries(GameTime gameTime, bool clicked)
        {
            return HandleMouseMenu(MouseEntries, ref curMouseEntry, gameTime, clicked);
        }

        /// <summary>
        /// Tracks the entry under the cursor in currentIndex and selects it on a click. A disabled
        /// entry under the cursor stops the search at once, returns true and leaves currentIndex as
        /// it was.
        /// </summary>
        protected bool HandleMouseMenu(List<MenuEntry> menuList, ref int currentIndex, GameTime gameTime, bool clicked)
        {
            var found = false;
            foreach (var entry in menuList)
            {
                if (entry.Contains(MousePos))
                {
                    if (!entry.IsEnabled)
                    {
                        return true;
                    }

                    // IndexOf returns the first match, so the same entry added twice always maps
                    // to its first index.
                    var tmp = menuList.IndexOf(entry);
                    if (currentIndex != tmp)
                    {
                        currentIndex = tmp;
                        PlayMenuMovedSound(gameTime);
                    }
                    found = true;

                    if (clicked)
                    {
                        bool disabled;
                        var playerIndex = ControllingPlayer ?? PlayerIndex.One;
                        if (OnSelect(entry, playerIndex, out disabled))
                            PlaySelectedSound();
                        else if (disabled)
                            AudioManager.PlaySound(LookAndFeel.MenuDisabledSelect);
                    }
                }
            }

            // -1 means no entry is under the cursor, so nothing is highlighted.
            if (!found)
                currentIndex = -1;

            return found;
        }
    }
}
