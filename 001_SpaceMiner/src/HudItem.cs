/*
 * Base for heads-up display elements: each subclass loads its own content and draws itself, while
 * this class holds the shared placement, size, visibility and color state that a HUD owner can
 * read. Width and Height can only be set by subclasses, usually from a loaded background texture.
 * RenderDirectlyToScreen likewise stays false unless a subclass sets it. Update and
 * DrawToRenderTargets do nothing here, so subclasses override only the passes they need.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner
{
    public abstract class HudItem
    {
        private float _value;
        private Vector2 _position;
        private short _locale;
        private bool _offWhenFocusLost;
        private float _width;
        private float _height;
        private bool _open;
        private Color _hudColor;
        private bool _renderDirectlyToScreen;

        public abstract void LoadContent(ContentManager contentManager, SpriteFont font);

        public abstract void Draw(SpriteBatch spriteBatch, GameTime gameTime);

        public float Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public virtual Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public short Location
        {
            get { return _locale; }
            set { _locale = value; }
        }

        public bool OffWhenFocusLost
        {
            get { return _offWhenFocusLost; }
            set { _offWhenFocusLost = value; }
        }

        public float Width
        {
            get { return _width; }
            protected set { _width = value; }
        }

        public float Height
        {
            get { return _height; }
            protected set { _height = value; }
        }

        public bool Display
        {
            get { return _open; }
            set { _open = value; }
        }

        public Color HudColor
        {
            get { return _hudColor; }
            set { _hudColor = value; }
        }

        public bool RenderDirectlyToScreen
        {
            get { return _renderDirectlyToScreen; }
            protected set { _renderDirectlyToScreen = value; }
        }

        /// <summary>
        /// Items start visible and tinted with the same blue that HudMessages uses for its text.
        /// </summary>
        protected HudItem()
        {
            Display = true;
            HudColor = new Color(12, 144, 246);
        }

        public virtual void Update(GameTime gameTime) {}

        public virtual void DrawToRenderTargets(SpriteBatch spriteBatch, GameTime gameTime) {}
    }
}
