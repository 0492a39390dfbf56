/*
 * Holds shared textures and HUD assets as static members that are filled once through Load. Load
 * first builds a small white texture with CreateBlank and stores it in Blank. It then loads the
 * mouse cursor through LoadTexture, which falls back to Blank when the content load throws, so
 * Blank must already be set at that point. Last, Load passes the content manager to LookAndFeel,
 * the minimap holder and the vent fan holder, and each fills its own static fields. Background and
 * TitleCopyright have public setters and are not assigned by Load.
 */
#region Using Directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Menu;

#endregion

namespace Prilerel
{
	//The Global Container to load all of the assets
	public static class PrilerelResources
	{

        public static Texture2D Blank { get; private set; }
        public static Texture2D MousePointer { get; private set; }

		//Backgrounds.
		public static Texture2D Background { get; set; }
		public static Texture2D TitleCopyright { get; set; }

        #region User Interface

        /// <summary>
        /// Static fields for the minimap effect and HUD textures; they stay null until LoadContent
        /// runs.
        /// </summary>
        public static class MiniMapResource
        {
            public static MiniMapEffect _minimapEffect;
            public static Texture2D _mapDot;
            public static Texture2D _mapRangeRing;
            public static Texture2D _minimapBackPlate;
            public static Texture2D _mapEdgeArrow;

            //Custom Effect and Textures
            public static void LoadContent(ContentManager content)
            {
                _minimapEffect = new MiniMapEffect(content.Load<Effect>("MinimapEffect"));
                _mapDot = content.Load<Texture2D>(@"Hud/MapDot");
                _mapRangeRing = content.Load<Texture2D>("Hud/MapRangeRing");
                _mapEdgeArrow = content.Load<Texture2D>(@"Hud/MapArrow");
                _minimapBackPlate = content.Load<Texture2D>(@"Hud/radar-bkg");
            }
        
        }
        public class VentFan
        {
            static Texture2D _blades;

            /// <summary>
            /// One source rectangle for each blade frame, indexed 0 to 3 by Render.
            /// </summary>
            static Rectangle?[] _bladeSources;

            public static void LoadContent(ContentManager contentManager)
            {
                _blades = contentManager.Load<Texture2D>(@"Hud/ventFan-4");
                _bladeSources = new Rectangle?[4];

                // Cuts the strip into four equal frames left to right: a 256-pixel-wide texture
                // gives frames at x = 0, 64, 128 and 192, each 64 wide.
                for (int i = 0; i < 4; i++)
                    _bladeSources[i] = new Rectangle(i*_blades.Width/4, 0, _blades.Width/4, _blades.Height);
            }

            /// <summary>
            /// LoadContent must run first, and bladeCount must be 0 to 3 to index _bladeSources.
            /// The origin is zero, so position is the top-left corner and scale grows the frame
            /// from there.
            /// </summary>
            public static void Render(SpriteBatch spriteBatch, Vector2 position, Color color, float scale, int bladeCount)
            {
                spriteBatch.Draw(_blades, position, _bladeSources[bladeCount], color, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
            }
        }
        #endregion



        public static void Load(GraphicsDevice graphics, ContentManager content)
        {
           
            // A 5x5 white texture that LoadTexture uses as its fallback, so it is created before
            // any texture loads.
            Blank = CreateBlank(5, 5, graphics);
            MousePointer = LoadTexture(content, "mouseCursor");
        
            LookAndFeel.LoadContent(content);
            MiniMapResource.LoadContent(content);
            VentFan.LoadContent(content);
        }
	    
        //Pass a file path to a texture object.
		private static Texture2D LoadTexture(ContentManager contentManager, String path)
		{
            // Starts as Blank, so a failed load returns a white texture instead of throwing, and
            // the missing path is written to the log.
            Texture2D texture = Blank;
            try
            {
                texture = contentManager.Load<Texture2D>(path);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, string.Format("ADD {0} TO CONTENT", path));
            }
            return texture;
		}

        //Create a Texture of a particular size
        //This is used for the overlays to create lines and boxes of various sizes using SpriteBatch Rendering
        public static Texture2D CreateBlank(int width, int height, GraphicsDevice graphics)
        {
            // No mipmaps and Color format, so the data array needs exactly width * height entries
            // for SetData.
            var blank = new Texture2D(graphics, width, height, false, SurfaceFormat.Color);
            var whiteData = new Color[width * height];
            for (int pixel = 0; pixel < whiteData.Length; pixel++)
                whiteData[pixel] = Color.White;

            blank.SetData(whiteData);
            return blank;
        }

	}
}
