/*
 * Holds a camera's view and projection matrices, and in first-person mode turns a player's
 * down/right/forward basis plus yaw and pitch angles into them. Each frame Update hands the player
 * position and target basis to UpdateFirstPerson. That method eases the current basis toward the
 * target, snaps it once CameraDoneRotating reports it close, and builds a rotation-only view at
 * the origin plus a second view offset from the particle system origin. SwitchCameraMode and
 * ResetCamera set clip planes, position and projection, and Zoom and ResetZoom rebuild the
 * projection from those stored values. CameraOrthoGraphic swaps in an orthographic projection.
 */
#region using statements

using System;
using Microsoft.Xna.Framework;

using Prilerel.Helpers;
using Prilerel.Primitive;

#endregion

namespace Prilerel
{
    public class Camera
    {
        public CameraMode currentCameraMode;

        public float cameraDistance = 150.0f;
        public float fov = MathHelper.PiOver4;


        public Vector3 position;
        public Vector3 target;
        public Vector3 camUp;

        public Matrix viewMatrix;
        public Matrix projectionMatrix;
        public float aspectRatio;

        /// <summary>
        /// View for particles: unlike viewMatrix it includes a translation, the player position
        /// relative to the particle system origin.
        /// </summary>
        public Matrix psViewMatrix;

        private Vector3 previousPosition;
        private Vector3 previousTarget;

        public float UpDownRotation = 0.0f;
        public float RightLeftRotation = 0.0f;
        public Vector3 LookVector;

        public float nearClip;
        public float farClip;

        public enum CameraMode { chase, interior, firstPerson };

        /// <summary>
        /// Current basis, eased toward the target fields below on each first-person update;
        /// CameraOrthoGraphic also writes these directly.
        /// </summary>
        public Vector3 PlayerDown = Vector3.Down;
        public Vector3 PlayerRight = Vector3.Right;
        public Vector3 PlayerForward = Vector3.Forward;

        private Vector3 targetDown = Vector3.Down;
        private Vector3 targetRight = Vector3.Right;
        private Vector3 targetForward = Vector3.Forward;

        private static float defaultFov = MathHelper.ToRadians(70.0f);

        public Quaternion cameraRotation;

        public Camera() {
        }

        /// <summary>
        /// Ends in chase mode whatever the prior mode, then rebuilds clip planes, position and
        /// projection through ResetCamera.
        /// </summary>
        public void SwitchCameraMode(
            float aspectRatio ) {

            this.aspectRatio = aspectRatio;

            this.currentCameraMode = CameraMode.chase;

            if(currentCameraMode > CameraMode.interior)
                currentCameraMode = CameraMode.chase;

            ResetCamera(aspectRatio);
        }

        public void ResetCamera( float aspectRatio ) {
            this.aspectRatio = aspectRatio;

            previousPosition = position;
            previousTarget = target;

            this.farClip = 20000.0f;


            // Near clip depends on the mode: 0.1 for chase, 10 for interior, 0.01 for first
            // person.
            switch(currentCameraMode) {
                case CameraMode.chase: this.nearClip = 0.1f; break;
                case CameraMode.interior: this.nearClip = 10f; break;
                case CameraMode.firstPerson: this.nearClip = 0.01f; break;
            }

            position = new Vector3(0, 0, (50));
            target = Vector3.Zero;
            this.viewMatrix = Matrix.Identity;
            // Runs after aspectRatio, nearClip and farClip are set, because ResetZoom builds the
            // projection from them.
            this.ResetZoom();
        }

        /// <summary>
        /// Only first-person mode changes any state here; chase and interior leave the matrices as
        /// they were.
        /// </summary>
        public void Update( Vector3d Position, Vector3 newDown, Vector3 newRight, Vector3 newForward, GameTime gameTime ) {
            switch(currentCameraMode) {
                case CameraMode.chase:
                    break;
                case CameraMode.interior:
                    break;
                case CameraMode.firstPerson:
                    UpdateFirstPerson(Position, newDown, newRight, newForward, gameTime);
                    break;
            }
        }


        public void Zoom( int zoomLevel ) {
            // Field of view shrinks in proportion to zoomLevel: level 2 gives 35 degrees from the
            // 70 degree default, and level 1 gives the default.
            fov = defaultFov / zoomLevel;
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov,
                  aspectRatio, nearClip, farClip);
        }

        public void ResetZoom() {
            fov = MathHelper.ToRadians(70.0f);
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov,
                  aspectRatio, nearClip, farClip);
        }

        /// <summary>
        /// Each of the three current basis vectors is checked against its target with a tolerance
        /// of 0.1; any one miss returns false.
        /// </summary>
        public bool CameraDoneRotating() {
            if(!PlayerDown.CloseCompareVectors(this.targetDown, 0.1f))
                return false;
            if(!PlayerRight.CloseCompareVectors(this.targetRight, 0.1f))
                return false;
            if(!PlayerForward.CloseCompareVectors(this.targetForward, 0.1f))
                return false;
            return true;
        }

        private void UpdateFirstPerson( Vector3d playerPosition, Vector3 newDown, Vector3 newRight, Vector3 newForward, GameTime gameTime ) {
            Vector3d Origin = new Vector3d(Prilerel.ParticleSystems.ParticleSystemManager.Manager.ParticleSystemOrigin);
            bool vectorChange;
            this.position = playerPosition.asVector3();
            this.targetDown = newDown;
            this.targetRight = newRight;
            this.targetForward = newForward;

            // A down vector exactly opposite its target would pass through the zero vector halfway
            // through a lerp, so that case snaps the whole basis straight to the target instead of
            // easing.
            if(PlayerDown.Equals(Vector3.Negate(this.targetDown))) {
                PlayerDown = this.targetDown;
                PlayerRight = this.targetRight;
                PlayerForward = this.targetForward;
            } else {
                // Lerping between unit directions shortens vectors, so down and forward are
                // renormalised before the next step; right is not.
                PlayerDown.Normalize();
                PlayerForward.Normalize();
            }

            // Each vector moves 10% of its remaining gap per call, so the gap shrinks by a factor
            // of 0.9: a gap of 1 is about 0.35 after 10 calls and about 0.098 after 22.
            vectorChange = false;
            if(!PlayerDown.Equals(this.targetDown)) {
                PlayerDown = Vector3.Lerp(PlayerDown, this.targetDown, 0.1f);
                vectorChange = true;
            }
            if(!PlayerRight.Equals(this.targetRight)) {
                PlayerRight = Vector3.Lerp(PlayerRight, this.targetRight, 0.1f);
                vectorChange = true;
            }
            if(!PlayerForward.Equals(this.targetForward)) {
                PlayerForward = Vector3.Lerp(PlayerForward, this.targetForward, 0.1f);
                vectorChange = true;
            }

            // Snapping to the exact targets makes the Equals checks above hold on later calls, so
            // easing stops.
            if(vectorChange && CameraDoneRotating()) {
                PlayerRight = this.targetRight;
                PlayerDown = this.targetDown;
                PlayerForward = this.targetForward;
                vectorChange = false;
            }

            // Yaw turns about the down axis and pitch about the negated right axis, both by the
            // negated stored angles; the combined rotation turns the forward vector into
            // LookVector.
            this.cameraRotation = Quaternion.CreateFromAxisAngle(PlayerDown,
                    (float)(-RightLeftRotation)) * Quaternion.CreateFromAxisAngle(Vector3.Negate(PlayerRight),
                    (float)(-UpDownRotation));
            LookVector = Vector3.Transform(PlayerForward, this.cameraRotation);

            Vector3 camtarget = Vector3.Zero + (LookVector);

            // The eye is fixed at the origin, so viewMatrix holds only orientation, with up taken
            // as the opposite of PlayerDown.
            this.viewMatrix = Matrix.CreateLookAt(Vector3.Zero, camtarget, Vector3.Negate(PlayerDown));



            // The difference is taken on Vector3d before converting, giving the camera position
            // relative to the particle system origin.
            Vector3 psposition = (playerPosition - Origin).asVector3();

            this.psViewMatrix = Matrix.CreateLookAt(psposition, psposition + LookVector, Vector3.Negate(PlayerDown));



        }
    }

    public class CameraOrthoGraphic : Camera
    {
        public CameraOrthoGraphic()
            : base() {
            InitializeOrthographic();
        }

        public void InitializeOrthographic() {
            // Looks down negative Z from z = 1000 toward the origin with Y up, over a 1280 by 720
            // volume with depth 0 to 1000.
            Vector3 campos = new Vector3(0f, 0f, 1000f);
            Vector3 camtarg = new Vector3(0f, 0f, 0f);
            Vector3 camup = new Vector3(0f, 1f, 0f);
            viewMatrix = Matrix.CreateLookAt(campos, camtarg, camup);
            projectionMatrix = Matrix.CreateOrthographic(1280f, 720f, 0f, 1000f);
        }

        /// <summary>
        /// Stores the given basis in the player fields so readers of PlayerDown, PlayerRight or
        /// LookVector see this orientation; down is kept as the negated up vector.
        /// </summary>
        public void InitializeOrthographic( Vector3 inputPosition, Vector3 up, Vector3 forward, Vector3 right, int width, int height ) {

            this.position = inputPosition;
            this.PlayerForward = forward;
            this.LookVector = forward;
            this.PlayerDown = -up;
            this.PlayerRight = right;
            viewMatrix = Matrix.CreateLookAt(position, position + forward, up);
            projectionMatrix = Matrix.CreateOrthographic(width, height, 0f, 1000f);
        }
    }
}
