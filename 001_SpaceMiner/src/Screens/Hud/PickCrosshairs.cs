/*
 * Draws the crosshair HUD: rotating ring sprites plus readouts for player elevation, target
 * distance, target elevation and the name of the targeted item or voxel. The readouts live in
 * reused StringBuilders that setters overwrite. Update spins the outer rings in proportion to the
 * tool's jitter and then calls Tool.Update. Clear() blanks the target readouts only when
 * SetVoxelType has not run for 0.1 s. A newly targeted name shows as random letters until it has
 * been reported unchanged for over 0.3 s.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Screens;
using ZalbeTo;

namespace SpaceMiner.Screens.Hud
{
    public class PickCrosshairs : Crosshairs
    {
        #region Constants
        /// <summary>
        /// Placeholder that Clear() writes into the target readouts.
        /// </summary>
        public const string Blank = "--";

        private const int TargetInfoWidth = 0;
        /// <summary>
        /// Jitter is multiplied by π and this factor to get the inner-ring angle. For example,
        /// jitter 0.02 gives about 0.754 rad, while jitter 0.1 gives 3.77 rad, which is capped at
        /// 1.9634955.
        /// </summary>
        private const float JitterMaxRotation = 12f;
        #endregion constants

        #region Private fields
        private SpriteFont _font;
        /// <summary>
        /// Capacities are preset, and each setter empties and refills a builder, so the per-frame
        /// text updates reuse the same objects.
        /// </summary>
        private readonly StringBuilder _elevationBuilder = new StringBuilder(5);
        private readonly StringBuilder _targetElevationBuilder = new StringBuilder(5);
        private readonly StringBuilder _distanceBuilder = new StringBuilder(8);

        /// <summary>
        /// The last name passed to SetVoxelType, compared on the next call to detect a change of
        /// target.
        /// </summary>
        private string _voxelTypeText = "";
        private readonly StringBuilder _voxelTypeBuilder = new StringBuilder(20);


        private Random random = new Random();

        private Texture2D innerRing;
        private Texture2D outterRing1;
        private Texture2D outterRing2;
        private Texture2D textBoxes;

        private Vector2 innerRingOrigin;
        private Vector2 textBoxOrigin;
        private float rotation;
        private float rotation2;
        /// <summary>
        /// Seconds for which the same name has been reported in a row.
        /// </summary>
        private float voxelTypeStableTime;
        private Vector2 elevationTextPosition;
        private Vector2 targetElevationTextPosition;
        private Vector2 distanceTextPosition;
        private Vector2 voxelTypeTextPosition;
        /// <summary>
        /// Seconds since SetVoxelType last ran. SetVoxelType resets it to 0, Update advances it,
        /// and Clear() uses it as a gate.
        /// </summary>
        double timeSinceBlink;
        
        /// <summary>
        /// A nonzero network ID makes Draw render the vent fan with DuctAirStrength. Clear zeroes
        /// both values.
        /// </summary>
        public int DuctAirNetworkID { get; set; }
        public int DuctAirStrength { get; set; }
        public int CurrentAirStrength { get; set; }
        

        #endregion private fields

        #region Construction


        public PickCrosshairs()
            : base("P.I.C.K.")
        {
        }
        #endregion construction

        #region Life cycle

        /// <summary>
        /// The font argument is only forwarded to the base class; text uses GameFonts.SmallFont.
        /// The size and origins come from the inner ring and the text-box sprite. The text
        /// positions are fixed screen pixels, not offsets from Position.
        /// </summary>
        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _font = GameFonts.SmallFont;


            innerRing = contentManager.Load("Inner_Rings");
            outterRing1 = contentManager.Load("Outter_Rings1");
            outterRing2 = contentManager.Load("Outter_Rings2");
            textBoxes = contentManager.Load("Reticle_Text_Boxes");
            Width = innerRing.Width;
            Height = innerRing.Height;

            innerRingOrigin = new Vector2(innerRing.Width / 2f, innerRing.Height / 2f);
            textBoxOrigin = new Vector2(textBoxes.Width / 2f, textBoxes.Height / 2f);

            elevationTextPosition = new Vector2(716, 428);

            targetElevationTextPosition = new Vector2(556, 432);

            distanceTextPosition = new Vector2(563, 292);

            voxelTypeTextPosition = new Vector2(726, 291);

            base.LoadContent(contentManager, font);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Tool.GetToolJitter() > 0.001f)
            {
                // extra lies in the range −0.05 to 0.05.
                float extra = (float)(random.NextDouble() - 0.5) / 10;
                rotation = Math.Min(Tool.GetToolJitter() * MathHelper.Pi * JitterMaxRotation, 1.9634955f);
                // This angle is not capped. It can be negative when extra outweighs the jitter;
                // for example, jitter 0.01 with extra −0.04 gives about −0.059 rad.
                rotation2 = (Tool.GetToolJitter() + extra) * 1.9634955f;
            }
            else
            {
                rotation2 = rotation = 0;
            }

            // Runs after the rotations are set. Its frame also advances timeSinceBlink.
            Tool.Update(this, gameTime);
            timeSinceBlink += gameTime.ElapsedGameTime.TotalSeconds;
        }
        #endregion life cycle

        #region Target information
        /// <summary>
        /// Blanks the target readouts only; the player-elevation readout is left unchanged.
        /// </summary>
        public void Clear(string blank)
        {
            SetBlock(_voxelTypeBuilder, blank);
            SetBlock(_distanceBuilder, blank);
            SetBlock(_targetElevationBuilder, blank);
            DuctAirNetworkID = 0;
            DuctAirStrength = 0;
        }

        /// <summary>
        /// Returns early while the last SetVoxelType call is under 0.1 s old, so a target lost for
        /// a frame does not make the readouts blink. Otherwise it also refreshes elevation from the
        /// owner's Y position, truncated to an integer.
        /// </summary>
        public void Clear()
        {
            if (timeSinceBlink < 0.1f)
            {
                return;
            }

            Clear(Blank);
            SetPlayerElevation((int)((WorldAvatar)Owner).Position.Y);
        }

        public void SetPlayerElevation(int elevation)
        {
            SetNumber(_elevationBuilder, elevation);
        }

        /// <summary>
        /// The item's name takes priority. Otherwise a non-Air voxel supplies its name, and Air
        /// gives an empty name.
        /// </summary>
        public void SetVoxelType(BaseItem bi, VoxelType voxelType, GameTime gameTime)
        {
            string Name;
            if (bi != null)
            {
                Name = bi.Name;
            }
            else if (voxelType != VoxelType.Air)
            {
                Name = ItemFactory.GetName(voxelType);
            }
            else
            {
                Name = "";
            }




            // Starts the 0.1 s window in which Clear() does nothing.
            timeSinceBlink = 0;

            if (_voxelTypeText != Name)
            {
                voxelTypeStableTime = 0;
            }
            else
            {
                voxelTypeStableTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // At 60 fps a new name scrambles on its first frame and resolves after about 0.3 s of
            // identical reports, some 18 to 19 frames.
            if (voxelTypeStableTime > 0.3f)
            {
                SetVoxelType(Name);
            }
            else
            {
                ScrambleVoxelType();
            }


            // Stored after the comparison so the next call can detect a change.
            _voxelTypeText = Name;
        }


        /// <summary>
        /// Sets the type of the voxel.
        /// </summary>
        /// <param name="text">The text value that should be set.</param>
        protected override void SetVoxelType(string text)
        {
            _voxelTypeBuilder.Length = 0;
            _voxelTypeBuilder.Append(text);
        }

        /// <summary>
        /// Writes 10 random lowercase letters, since Next(0, 26) returns 0 to 25. The text changes
        /// on every call while the name is unstable.
        /// </summary>
        void ScrambleVoxelType()
        {
            _voxelTypeBuilder.Length = 0;

            for (int i = 0; i < 10; ++i)
            {

                var rn = GlobalHelpers.GlobalRandom.Next(0, 26);
                char c = (char)('a' + rn);

                _voxelTypeBuilder.Append(c);
            }
        }

        /// <summary>
        /// Sets the target elevation/altitude (the height of the target voxel relative to the player).
        /// </summary>
        /// <param name="elevation">The height of the target voxel relative to the player.</param>
        public void SetTargetElevation(int elevation)
        {
            SetNumber(_targetElevationBuilder, elevation);
        }

        public void SetTargetDistance(int distance)
        {
            SetNumber(_distanceBuilder, distance);
        }



        private void SetNumber(StringBuilder numberBuilder, int number)
        {
            // Setting Length to 0 empties the builder and keeps its buffer for reuse.
            numberBuilder.Length = 0;
            numberBuilder.AppendNumber(number);
        }


        private void SetBlock(StringBuilder numberBuilder, string blank)
        {
            numberBuilder.Length = 0;
            numberBuilder.Append(blank);
        }
        #endregion target information

        #region Draw

        /// <summary>
        /// Nothing past the base draw is shown when there is no Tool. Each sprite is drawn twice:
        /// first as a translucent black copy offset by 2 pixels, then in Color at Position, so the
        /// colored copy covers the shadow.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Draw(spriteBatch, gameTime);

            if (Tool == null)
            {
                return;
            }
            Color shadowColor = Color.Black;
            shadowColor.A = 70;
            spriteBatch.Draw(innerRing, Position + Vector2.One * 2, null,
            shadowColor, 0, innerRingOrigin, 1, SpriteEffects.None, 0);


            // The outer rings rotate around innerRingOrigin by the angles computed in Update.
            spriteBatch.Draw(outterRing1, Position + Vector2.One * 2, null,
            shadowColor, rotation, innerRingOrigin, 1, SpriteEffects.None, 0);

            spriteBatch.Draw(outterRing2, Position + Vector2.One * 2, null,
            shadowColor, rotation2, innerRingOrigin, 1, SpriteEffects.None, 0);

            spriteBatch.Draw(textBoxes, Position + Vector2.One * 2, null,
            shadowColor, 0, textBoxOrigin, 1, SpriteEffects.None, 0);


            spriteBatch.Draw(innerRing, Position, null,
            Color, 0, innerRingOrigin, 1, SpriteEffects.None, 0);


            spriteBatch.Draw(outterRing1, Position, null,
            Color, rotation, innerRingOrigin, 1, SpriteEffects.None, 0);

            spriteBatch.Draw(outterRing2, Position, null,
            Color, rotation2, innerRingOrigin, 1, SpriteEffects.None, 0);

            spriteBatch.Draw(textBoxes, Position, null,
            Color, 0, textBoxOrigin, 1, SpriteEffects.None, 0);



            // Elevation and voxel-type text have origin x = 0, so they are left-aligned at their
            // positions. Distance and target elevation use the string width as origin x, so they
            // end at their positions. All four are centered vertically. An exception is logged,
            // and the remaining text for that frame is skipped.
            try
            {
                Vector2 origin = new Vector2(0, _font.MeasureString(_elevationBuilder).Y / 2);
                spriteBatch.DrawString(_font, _elevationBuilder, elevationTextPosition + Vector2.One * 2, Color.Black, 0, origin, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _elevationBuilder, elevationTextPosition, Color, 0, origin, 1, SpriteEffects.None, 0);
                origin = new Vector2(_font.MeasureString(_distanceBuilder).X, _font.MeasureString(_distanceBuilder).Y / 2);
                spriteBatch.DrawString(_font, _distanceBuilder, distanceTextPosition + Vector2.One * 2, Color.Black, 0, origin, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _distanceBuilder, distanceTextPosition, Color, 0, origin, 1, SpriteEffects.None, 0);


                origin = new Vector2(_font.MeasureString(_targetElevationBuilder).X, _font.MeasureString(_targetElevationBuilder).Y / 2);
                spriteBatch.DrawString(_font, _targetElevationBuilder, targetElevationTextPosition + Vector2.One * 2, Color.Black, 0, origin, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _targetElevationBuilder, targetElevationTextPosition, Color, 0, origin, 1, SpriteEffects.None, 0);

                origin = new Vector2(0, _font.MeasureString(_voxelTypeBuilder).Y / 2);
                spriteBatch.DrawString(_font, _voxelTypeBuilder, voxelTypeTextPosition + Vector2.One * 2, Color.Black, 0, origin, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(_font, _voxelTypeBuilder, voxelTypeTextPosition, Color, 0, origin, 1, SpriteEffects.None, 0);


                if (DuctAirNetworkID != 0)
                {
                    // The fan icon sits 5 pixels right of and 23 pixels below the voxel-type text.
                    PrilerelResources.VentFan.Render(spriteBatch, voxelTypeTextPosition + new Vector2(5, 23), Color, 1f, DuctAirStrength);
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
        }
        #endregion draw
    }
}
