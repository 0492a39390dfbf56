using System;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;


namespace SpaceMiner.GameObjects.Mobs
{
    // This is the base class for all animated entities (Spaceminer-specific).  I added Draw() overrides since any AnimatedEntity will use the
    // same Draw code.

    public class AnimatedEntity : SMEntityBase
    {
        // NEW - AnimatedModel properties for all animated entities.

        protected int[] AniFrameStart;
        protected int[] AniFrameEnd;

        /// <summary>
        /// The world matrix uses Position minus the camera position, so the model is drawn in
        /// camera-relative space.
        /// </summary>
        public override void Draw(Player player, SpaceMiner.GameWorld world)
        {
            // Computes the vector from the mob model to the camera, and passes that to the drawmanager.

            _cameraVector = Vector3.Transform(new Vector3(0.0f, 0.1f, 0.0f),
                                                 Player.PlayerOne.PlayerController.Camera.cameraRotation);

            // Compute the vector from the mob to the surface of the planet.

            Vector3 LookVector = Player.PlayerOne.PlayerController.Camera.LookVector +
                                    Player.PlayerOne.PlayerController.PersonalDown * 0.2f;

            // The look vector is tilted 0.2 toward the player's down direction, then normalized so
            // the tilt doesn't change its length.
            LookVector = Vector3.Normalize(LookVector);

            // Get player light information to pass on as well.

            float lightModifier;
            Vector4 playerColor = Player.PlayerOne.GetLightColor(out lightModifier);

            // Compute the world matrix for current mob animation frame.

            Matrix world2 = Matrix.CreateWorld(this.Position - player.PlayerController.Camera.position, this.Rotation,
                                                  Vector3.Up);

            // Call AnimatedModel to draw.

            ((AnimatedModel)_model).Draw(player.Camera, world2, world.LightDir, world.SunLevel(this.Position), LookVector, _cameraVector,
                        playerColor, lightModifier, world.LightLevel(this.Position), world.Brightness);
        }

        public override void Update(GameTime gameTime)
        {
            // This function is called on a per-mob basis.  Make sure to call the base class Update.

            base.Update(gameTime);

            // Determines animation properties.

            if (CurrentAnimation != LastAnimation)
            {
                SetAnimation();
                LastAnimation = CurrentAnimation;
            }

            // Update internal animation (lol).

            ((AnimatedModel)_model).Update(gameTime);
        }

        protected void SetAnimation()
        {
            // New method to set up AnimatedModel aciton.

            ((AnimatedModel)_model).PlayClipSegment(AniFrameStart[(byte)CurrentAnimation], AniFrameEnd[(byte)CurrentAnimation],
                                   LoopAnimation);

            // Computes the length of this animation in seconds.

            _clipLength_sec = (AniFrameEnd[(byte)CurrentAnimation] - AniFrameStart[(byte)CurrentAnimation] + 1)/30f;
        }
    }
}
