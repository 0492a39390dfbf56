/*
 * Base for center-screen reticles that take their color from the owner's current tool and from
 * what the owner is aiming at. Update caches the tool from Owner, so Owner must be set before the
 * first Update, and Draw does nothing until a tool is cached. Draw asks the tool whether it can
 * interact with the object hit by an X interaction. It shows a pulsing X button when told to,
 * passes any returned name to the SetVoxelType hook, and stores the chosen color for derived
 * classes.
 */
#region

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;

using Prilerel.Screens;

#endregion

namespace SpaceMiner
{
    namespace Screens.Hud
    {
        public abstract class Crosshairs : HudItem
        {
            private Texture2D _xButton;
            
            public string Name { get; private set; }
            protected PlayerToolBase Tool { get; private set; }
            protected IInteractive Item { get; private set; }
            protected Color Color { get; private set; }
            public Player Owner { get; set; }

            public Crosshairs(string name)
            {
                Name = name;
                OffWhenFocusLost = true;
                Position = new Vector2(640, 360);
            }

            public override void LoadContent(ContentManager contentManager, SpriteFont font)
            {
                _xButton = contentManager.Load("X_Button");
            }

            public override void Update(GameTime gameTime)
            {
                Tool = Owner.GetTool();
            }

            protected void DrawIndicator(SpriteBatch spriteBatch, GameTime gameTime, Color color)
            {
                // The X button is centered horizontally over Position, 200 pixels above it, and
                // its alpha is |sin(3t)|, which repeats about every 1.05 seconds.
                spriteBatch.Draw(_xButton, Position + new Vector2(-_xButton.Width / 2, -200), color * (float)Math.Abs(Math.Sin(gameTime.TotalGameTime.TotalSeconds * 3)));
            }

            public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
            {
                if (Tool == null)
                {
                    return;
                }
            
                Item = Owner.ObjectIntersect(false, InteractionType.XInteract);
                string name;
                Color color;
                bool drawX;
                if (Tool.InteractsWith(Item, out name, out color, out drawX))
                {
                    if (name != null)
                    {
                        SetVoxelType(name);
                    }
                    if(drawX)
                    {
                        DrawIndicator(spriteBatch, gameTime, color);
                    }
                }
                else
                {
                    // When the tool cannot interact with the target, it supplies its own reticle
                    // color.
                    color = Tool.GetReticleColor();
                }
                Color = color;
            }

            /// <summary>
            /// Hook for derived classes; the base ignores the name.
            /// </summary>
            protected virtual void SetVoxelType(string text)
            {
                
            }
        }

    }
}
