/*
 * Abstract base for a menu item. It keeps a text and a font and remeasures its scaled Width and
 * Height whenever either changes. It holds links to neighbouring entries for navigation, and Link
 * wires them left and right. It raises selected and edited events when the owner calls the
 * matching methods. Each frame the owning screen calls Update with the focus state, which also
 * runs any refresh queued by Refresh, and then Draw, which each subclass supplies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Screens.Menu
{
    public abstract class MenuEntry : IComparable
    {
        private string text;
        private SpriteFont font;
        /// <summary>
        /// Set by Refresh and consumed by the next Update, so RefreshEntry runs at most once per
        /// update however many times Refresh was called.
        /// </summary>
        private bool needsRefresh;

        public event EventHandler<PlayerIndexEventArgs> OnSelected;
        public event EventHandler<PlayerIndexEventArgs> OnEdited;
        /// <summary>
        /// Navigation neighbours, any of which may be null; Link fills only Left and Right.
        /// </summary>
        public MenuEntry Left { get; set; }
        public MenuEntry Right { get; set; }
        public MenuEntry Up { get; set; }
        public MenuEntry Down { get; set; }
        public MenuEntry Tab { get; set; }

        protected static float Scale
        {
            get { return GlobalHelpers.GameScale; }
        }

        public object Tag { get; set; }

        public virtual string Text
        {
            get { return text; }
            set
            {
                // Null becomes an empty string, so measuring and CompareTo never see null; every
                // set remeasures through UpdateEntry.
                if (value == null)
                {
                    value = string.Empty;
                }
                text = value;

                UpdateEntry();
            }
        }

        public SpriteFont Font
        {
            get { return font; }
            set
            {
                // Null keeps the current font instead of clearing it, but the entry is still
                // remeasured.
                if (value == null)
                {
                    value = Font;
                }
                font = value;

                UpdateEntry();
            }
        }

        public float Width { get; protected set; }
        public float Height { get; protected set; }

        public bool CanSelect { get; set; }
        public virtual bool IsEnabled { get; set; }
        public bool Visible { get; set; }

        public virtual Vector2 Position { get; set; }
        public virtual bool HasFocus { get; protected set; }

        public void Refresh()
        {
            needsRefresh = true;
        }

        public virtual bool Contains(Vector2 point)
        {
            // Strict comparisons exclude the edges: with Position X 10 and Width 50, X 10 and X 60
            // both miss.
            return point.X > Position.X && point.X < Position.X + Width && point.Y > Position.Y && point.Y < Position.Y + Height;
        }

        public virtual Rectangle Bounds
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)Width, (int)Height); }
            set { }
        }

        protected virtual Color TextColor
        {
            get
            {
                // Focus picks the highlight shade within the enabled or disabled pair, so a
                // disabled entry still shows that it has focus.
                if (IsEnabled)
                {
                    return HasFocus ? LookAndFeel.Highlight : LookAndFeel.Normal;
                }
                else
                {
                    return HasFocus ? LookAndFeel.DisabledHighlight : LookAndFeel.Disabled;
                }
            }
        }

        public abstract void Draw(MenuScreen screen, GameTime gameTime);

        public virtual bool HandleInput(MenuScreen screen, GameTime gameTime, InputState input)
        {
            return false;
        }

        public static void Link(bool closeLoop, params MenuEntry[] entries)
        {
            // For A,B,C this sets A.Right=B, B.Left=A, B.Right=C and C.Left=B; closeLoop then adds
            // C.Right=A and A.Left=C. Fewer than two entries changes nothing.
            if (entries.Length < 2) return;
            int index = 1;
            for (; index < entries.Length; ++index)
            {
                entries[index - 1].Right = entries[index];
                entries[index].Left = entries[index - 1];
            }
            if (closeLoop)
            {
                // The loop leaves index equal to Length, so step back to the last entry.
                --index;
                entries[index].Right = entries[0];
                entries[0].Left = entries[index];
            }
        }

        protected MenuEntry(SpriteFont font, string text)
        {
            CanSelect = true;
            IsEnabled = true;
            // The font field is set before Text because the Text setter runs UpdateEntry, which
            // measures with this font.
            this.font = font;
            Text = text;
            Visible = true;
        }

        protected virtual void UpdateEntry()
        {
            // Size is the measured text times the game scale, e.g. a 40x12 string at scale 1.5
            // gives Width 60 and Height 18.
            Vector2 measuredWidth = font.MeasureString(text) * Scale;
            Width = measuredWidth.X;
            Height = measuredWidth.Y;
        }

        protected static int ScaleValue(float value)
        {
            return (int)(value * Scale);
        }

        protected static Rectangle GetScaledRect(Texture2D image)
        {
            return new Rectangle(0, 0, (int)(image.Width * Scale), (int)(image.Height * Scale));
        }

        public virtual bool OnSelectEntry(PlayerIndex playerIndex)
        {
            // Returns true only for an enabled entry with a handler; OnEditEntry fires whatever
            // IsEnabled is.
            if (IsEnabled && OnSelected != null)
            {
                OnSelected(this, new PlayerIndexEventArgs(playerIndex));
                return true;
            }
            return false;
        }

        public virtual void OnEditEntry(PlayerIndex playerIndex)
        {
            if (OnEdited != null)
            {
                OnEdited(this, new PlayerIndexEventArgs(playerIndex));
            }
        }

        public virtual void Update(MenuScreen screen, bool hasFocus, GameTime gameTime)
        {
            HasFocus = hasFocus;
            if (needsRefresh)
            {
                RefreshEntry();
                needsRefresh = false;
            }
        }

        protected virtual void RefreshEntry()
        {
        }

        public virtual int CompareTo(object obj)
        {
            MenuEntry menuEntry = obj as MenuEntry;
            // With -1 this entry sorts before any object that is not a MenuEntry, null included.
            if (menuEntry == null)
                return -1;
            return Text.CompareTo(menuEntry.Text);
        }
    }
}
