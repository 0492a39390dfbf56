/*
 * Shows an earned award as a medal texture chosen by its value, with a centred title and a
 * word-wrapped description. Update adds the seconds shown to duration. Draw plays the award sound
 * on its first call and, once enough time has passed for the sound, draws everything with a fade
 * at both ends of a five-second span.
 */
namespace SpaceMiner.Statistics
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Prilerel.Audio;
    using Prilerel.AwardSystem;
    using Prilerel.Screens;
    using SpaceMiner.Screens;

    public class AwardPopup
    {
        const float maxDuration = 5.0f;
        const float durationFadeInOut = 0.5f;

        private SpriteFont bodyTextFont = GameFonts.SmallFont;
        private SpriteFont awardFont = XenoMinerFonts.AwardsFont;

        public string AwardDescription;
        public string AwardTitle;

        Texture2D awardTexture = StaticResources.BronzeAward;

        public int AwardValue
        {
            set
            {
                // Value 2 picks silver, 3 picks gold, and anything else picks bronze; the property
                // has no getter.
                switch (value)
                {
                    case 2: { awardTexture = StaticResources.SilverAward; break; }
                    case 3: { awardTexture = StaticResources.GoldAward; break; }
                    default: { awardTexture = StaticResources.BronzeAward; break; }
                }
            }
        }

        public Vector2 AwardPosition;
        public Vector2 TitlePosition;
        public Vector2 DescriptionPosition;

        float gameScale = Prilerel.GlobalHelpers.GameScale;

        public float duration;
        public bool playedSound;
        public float playStart;

        public AwardPopup(Awards award, Vector2 pos)
        {
            AwardPosition = pos * gameScale;
            AwardTitle = award.AwardTitle;
            AwardValue = award.AwardValue;

            // Centres the title across a 1280-wide screen, so a 400-wide title starts at x = 440.
            // The title sits 170 below pos and the description 210 below, both from the unscaled
            // pos.
            TitlePosition = new Vector2((1280 - awardFont.MeasureString(AwardTitle).X) / 2f, pos.Y + (200 - 30));
            DescriptionPosition = pos + new Vector2(30, 240 - 30);            
            AwardDescription = WordWrapper.WrapText(bodyTextFont, award.AwardDescription, 400);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (!playedSound)
            {
                // Records the elapsed time of this single frame, not a running total, as the start
                // mark.
                playStart = (float)gameTime.ElapsedGameTime.TotalSeconds;
                playedSound = true;
                AudioManager.PlaySound(SoundType.Shell_085_Crossroads_2);
            }

            // With playStart 0.016, drawing begins once duration exceeds about 2.166 seconds.
            if (duration - playStart > 2.15) // Wait for the sound to play
            {
                float deltaFade = 1; // Full opacity
                if (duration < durationFadeInOut)
                    deltaFade = (duration) / durationFadeInOut; // fade in
                // Past 4.5 seconds alpha falls linearly: at 4.75 it is (5 - 4.75) / 0.5 = 0.5.
                if (duration > maxDuration - durationFadeInOut)
                    deltaFade = (maxDuration - duration) / durationFadeInOut; // fade out

                Color fadeColor = Color.White * deltaFade;

                spriteBatch.Draw(awardTexture, AwardPosition, null, gameScale, fadeColor);
                spriteBatch.DrawString(awardFont, AwardTitle, TitlePosition, gameScale, fadeColor);
                spriteBatch.DrawString(bodyTextFont, AwardDescription, DescriptionPosition, gameScale, fadeColor);
            }
        }

        public void Update(GameTime gameTime)
        {
            this.duration += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}
