/*
 * Draws two HUD readouts each frame: the game world's time of day as HH:MM, and a compass strip
 * naming three directions around the player's heading. Both texts are rebuilt into StringBuilders
 * that are reused and cleared each frame. Each text is centred on its draw point by using half its
 * measured size as the origin. The heading comes from rotating the player's personal forward
 * vector about the down axis by the negated camera yaw, then taking its signed angle from
 * Vector3.Forward. When the player's down direction is not world down, a placeholder replaces the
 * heading.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.GameObjects;
using SpaceMiner.GameObjects;

namespace SpaceMiner.Screens.Hud
{
    /// <summary>
    /// Displays two readouts. On the left is daylight time, on the right the compass heading.
    /// </summary>
    public class Clock : HudItem
    {
         
        #region Fields

        private SpriteFont font;
        private StringBuilder timeString = new StringBuilder();
        private StringBuilder degreeString = new StringBuilder();
        
        private readonly Vector2 clockPosition = new Vector2(400, 700);
        private readonly Vector2 compassPosition = new Vector2(910, 700);

        #endregion

        #region Constructors

        public Clock()
        {
            OffWhenFocusLost = true;
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Stores the font and sets the size.
        /// </summary>
        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            this.font = font;
            Width = 200;
            Height = 100;
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Draw Clock
            DateTime gameTime01 = GameWorld.GAMEWORLD.gameplayTime;
            BuildTimeString(ref timeString, gameTime01.Hour, gameTime01.Minute);
            Vector2 pos = font.MeasureString(timeString);
            // An origin of half the measured size centres the time text on (400, 18).
            spriteBatch.DrawString(font, timeString, new Vector2(400f, 18), HudColor, 0f, pos / 2f, 1f, SpriteEffects.None, 0f);
                    
            // Draw Direction
            BuildDirectionString(ref degreeString);
            pos = font.MeasureString(degreeString);
            spriteBatch.DrawString(font, degreeString, new Vector2(880, 18), HudColor, 0f, pos / 2f, 1f, SpriteEffects.None, 0f);
        }
        #endregion


        #region Helpers

        private void BuildTimeString(ref StringBuilder tString, int hour, int minute)
        {
            // Setting Length to zero clears the builder while keeping it for reuse.
            tString.Length = 0;
            // Zero padding keeps two digits, so hour 7 and minute 5 become "07:05".
            if (hour < 10)
            {
                tString.Append("0");
            }
            tString.AppendNumber(hour);
            tString.Append(":");
            if (minute < 10)
            {
                tString.Append("0");
            }
            tString.AppendNumber(minute);
        }

        private void BuildDirectionString(ref StringBuilder tString)
        {
            tString.Length = 0;
            PlayerController controller = Player.PlayerOne.PlayerController;
            // This is an exact vector comparison: only an unchanged world-down orientation gets a
            // heading, since the sectors below are measured against Forward and Right.
            if (controller.PersonalDown != Vector3.Down)
            {
                tString.Append("??--??--??");
                return;
            }
            // Rotating the forward vector by the negated left-right camera rotation about the down
            // axis gives the horizontal direction being faced.
            Vector3 lookVector = Vector3.Transform(controller.PersonalForward, Quaternion.CreateFromAxisAngle(controller.PersonalDown, -controller.Camera.RightLeftRotation));
            
            double degrees = GetSignedAngleBetween2DVectors(lookVector, Vector3.Forward, Vector3.Right);
            // Converts radians to degrees, giving a value from -180 to 180.
            degrees *= 180 / Math.PI;

            // Each 45-degree sector is centred on a compass point, with boundaries 22.5 degrees
            // either side. For example, 100 degrees is not below 67.5 but is below 112.5, so it
            // shows NE--E--SE. Values beyond ±157.5 at either end show SE--S--SW.
            if (degrees < -180 + 22.5)
            {
                tString.Append("SE--S--SW");
            }
            else if (degrees < -180 + 45 + 22.5)
            {
                tString.Append("S--SW--W");
            }
            else if (degrees < -180 + 90 + 22.5)
            {
                tString.Append("SW--W--NW");
            }
            else if (degrees < -180 + 135 + 22.5)
            {
                tString.Append("W--NW--N");
            }
            else if (degrees < 180 - 135 - 22.5)
            {
                tString.Append("NW--N--NE");
            }
            else if (degrees < 180 - 90 - 22.5)
            {
                tString.Append("N--NE--E");
            }
            else if (degrees < 180 - 45 - 22.5)
            {
                tString.Append("NE--E--SE");
            }
            else if (degrees < 180 - 22.5)
            {
                tString.Append("E--SE--S");
            }
            else
            {
                tString.Append("SE--S--SW");
            }
        }

        /// <summary>
        /// Returns the angle in radians between FromVector and DestVector, from 0 to π, negated
        /// when FromVector leans away from DestVectorsRight. For example, Vector3.Right against
        /// Forward gives π/2 and Vector3.Left gives -π/2. The Vector3 arguments are struct copies,
        /// so normalizing them leaves the caller's vectors unchanged.
        /// </summary>
        public static double GetSignedAngleBetween2DVectors(Vector3 FromVector, Vector3 DestVector, Vector3 DestVectorsRight)
        {
            //normalize input vectors
            FromVector.Normalize();
            DestVector.Normalize();
            DestVectorsRight.Normalize();
            //get cosine of angle between vectors (between -1 and 1)
            float CosAng = Vector3.Dot(FromVector, DestVector);

            //get side relative to the right vector (sign of the angle)
            float Ang = Vector3.Dot(FromVector, DestVectorsRight);

            //clamp, because of float precision issues cosAng can be -1.0000000043 -  which would be invalid point for Math.Acos
            CosAng = MathHelper.Clamp(CosAng, -1.0f, 1.0f);

            //get angle in radians
            double AngleInRad = Math.Acos(CosAng);

            // A side value of exactly zero keeps the angle positive, so facing straight backwards
            // yields +π.
            if (Ang < 0)
                AngleInRad *= -1;
            return AngleInRad;
        }
        #endregion
    }
}
