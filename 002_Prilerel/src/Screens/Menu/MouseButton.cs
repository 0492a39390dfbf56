/*
 * A mouse-driven menu button registers itself with its screen and calls an assignable Selected
 * action when chosen. An optional Toggled value turns it into a two-state button: while Toggled is
 * true, selection does nothing and the pressed image shows. Static loaders build buttons from
 * texture names in a content folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu
{
    public class MouseButton : Button
    {
        public MouseButton(MenuScreen screen, Texture2D up, Texture2D down, Texture2D over, Texture2D disabled)
            : base(null, string.Empty, up, down, over, disabled)
        {
            // Selected runs only when the button is enabled and Toggled is null or false.
            OnSelected += (sender, e) =>
            {
                if (IsEnabled)
                {
                    if (!Toggled.GetValueOrDefault() || Toggled == null)
                        if (Selected != null)
                            Selected();
                }
            };
            screen.AddMouseEntry(this);
        }

        public Action Selected { get; set; }
        public bool? Toggled { get; set; }

        /// <summary>
        /// Setting the bounds also moves Position to the rectangle's top-left corner.
        /// </summary>
        public override Microsoft.Xna.Framework.Rectangle Bounds
        {
            get { return _buttonBounds; }
            set
            {
                _buttonBounds = value;
                Position = new Microsoft.Xna.Framework.Vector2(_buttonBounds.X, _buttonBounds.Y);
            }
        }

        /// <summary>
        /// Scratch list shared by all LoadStateButton calls and cleared at the start of each one.
        /// </summary>
        private static readonly List<Texture2D> Textures = new List<Texture2D>(4);
        /// <summary>
        /// Loads four textures named after the button: the base name, then the "-selected",
        /// "-hover" and "-disabled" variants, passed as up, down, over and disabled.
        /// </summary>
        public static MouseButton LoadButton(MenuScreen screen, ContentManager content, string folder, string name)
        {
            var Up = content.Load<Texture2D>(string.Format(@"{0}\{1}", folder, name));
            var Down = content.Load<Texture2D>(string.Format(@"{0}\{1}-selected", folder, name));
            var Over = content.Load<Texture2D>(string.Format(@"{0}\{1}-hover", folder, name));
            var Disabled = content.Load<Texture2D>(string.Format(@"{0}\{1}-disabled", folder, name));

            return new MouseButton(screen, Up, Down, Over, Disabled);
        }

        /// <summary>
        /// Returns null when no names are given; any state without a name of its own reuses the
        /// first texture.
        /// </summary>
        public static MouseButton LoadStateButton(MenuScreen screen, ContentManager content, string folder, params string[] names)
        {
            Textures.Clear();
            foreach (string name in names)
            {
                Textures.Add(content.Load<Texture2D>(string.Format(@"{0}\{1}", folder, name)));
            }

            var count = Textures.Count();

            if (count == 0)
                return null;

            var mainTexture = Textures[0];
            var downTexture = count > 1 ? Textures[1] : mainTexture;
            var overTexture = count > 2 ? Textures[2] : mainTexture;
            var disableTexture = count > 3 ? Textures[3] : mainTexture;
            return new MouseButton(screen, mainTexture, overTexture, downTexture, disableTexture); ;
        }

        /// <summary>
        /// When Toggled is null, the base behavior applies. Otherwise the up image is the default,
        /// a true toggle shows the down image, and focus shows the selected image only when not
        /// toggled. A disabled button always shows the up image.
        /// </summary>
        protected override Texture2D GetImage()
        {
            if (Toggled == null)
                return base.GetImage();

            Texture2D img;
            img = GetUp();
            if (IsEnabled)
            {
                if (Toggled.Value)
                {
                    img = GetDown();
                }
                else if (HasFocus)
                {
                    img = GetSelected();
                }
            }

            return img;
        }
    }
}
