/*
 * Moves and scales voxel cubes in a straight line between two world positions over a set time.
 * LaunchCube registers an animation, reusing a finished instance when one is pooled. Update,
 * called with frame time from the game update, advances each active animation and moves finished
 * ones into the pool. RenderSet and RenderSetGlass then draw the active cubes, split between
 * opaque and translucent voxel types. The static _cubes list is shared by all four methods, and
 * each locks it while reading or changing it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZalbeTo;
using System.Collections.Generic;
using Prilerel.RenderProcessors;

namespace Prilerel.Primitive
{
    public class VoxelCube_Animate
    {
        //Purpose for this is to Animate an item in an X,Y,Z direction with respect to world space (use within Vector3_Local to translate 
        // back to local space).
        static List<VoxelCube_Animate> _cubes = new List<VoxelCube_Animate>();
        /// <summary>
        /// Finished animations kept for reuse, so LaunchCube does not allocate a new object while
        /// this pool has entries.
        /// </summary>
        static List<VoxelCube_Animate> _removeQueue = new List<VoxelCube_Animate>();

        Vector3 _iVectStart, _iVectEnd;
        float _iStartScale, _iEndScale;
        int _vType;
        /// <summary>
        /// True only while at least one animation was still active at the end of the last Update.
        /// </summary>
        public static bool RenderReady = false;

        float _iTransitionTime;
        float _iElapsed;

        /// <summary>
        /// Interpolated position and scale, computed by Update and read by both render methods.
        /// </summary>
        Vector3 _vUpdate;
        float _sUpdate;


        /// <summary>
        /// This will launch the cube from A->B in a specified time, and make sure all is loaded correctly.
        /// </summary>
        /// <param name="vType">Type of Cube</param>
        /// <param name="startPosition">World Space Start Position</param>
        /// <param name="endPosition">World Space End Location</param>
        /// <param name="startScale">Scaling of Cube at start</param>
        /// <param name="endScale">End Scale of Cube</param>
        /// <param name="transitionTime">Time taken to transition</param>
        public static void LaunchCube(VoxelType vType, Vector3 startPosition, Vector3 endPosition, float startScale, float endScale, float transitionTime)
        {
            VoxelCube_Animate vCanimate;

            // Take the oldest finished instance when there is one. Its start, end, scale, time and
            // type fields are all overwritten below, and elapsed restarts at zero.
            if (_removeQueue.Count != 0)
            {
                vCanimate = _removeQueue[0];
                _removeQueue.RemoveAt(0);
            }
            else
            {
                vCanimate = new VoxelCube_Animate();

            }

            vCanimate._iVectStart = startPosition;
            vCanimate._iVectEnd = endPosition;
            vCanimate._iStartScale = startScale;
            vCanimate._iEndScale = endScale;
            vCanimate._iTransitionTime = transitionTime;
            vCanimate._iElapsed = 0f;
            // Stored as a number because the render methods use it to index both the translucency
            // table and the cube mesh array.
            vCanimate._vType = (byte)vType;

            lock (_cubes)
                _cubes.Add(vCanimate);
        }

        /// <summary>
        /// Update function which should be linked in main game update
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            if (_cubes.Count == 0)
            {
                RenderReady = false;
                return;
            }

            // Frame time in seconds; each active cube's elapsed time grows by this amount.
            float moveTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            lock (_cubes)
            {
                // Move Cubes
                for (int i = 0; i < _cubes.Count; i++)
                {
                    VoxelCube_Animate vCanimate = _cubes[i];

                    vCanimate._iElapsed += moveTime;

                    // When elapsed reaches the transition time, the cube moves to the pool and i
                    // steps back. This keeps the cube that shifts into slot i from being skipped.
                    if (vCanimate._iElapsed >= vCanimate._iTransitionTime)
                    {
                        _cubes.RemoveAt(i);
                        _removeQueue.Add(vCanimate);
                        i--;
                    }

                    // Linear interpolation. For example, start 0,0,0, end 10,0,0, a 2 s transition
                    // and 0.5 s elapsed give a factor of 0.25 and a position of 2.5,0,0. A scale
                    // going from 1 to 0 gives 0.75.
                    float time_factor = vCanimate._iElapsed / vCanimate._iTransitionTime;
                    vCanimate._vUpdate = (vCanimate._iVectEnd - vCanimate._iVectStart) * time_factor + vCanimate._iVectStart;
                    vCanimate._sUpdate = (vCanimate._iEndScale - vCanimate._iStartScale) * time_factor + vCanimate._iStartScale;
                }
                RenderReady = !(_cubes.Count == 0);
            }
        }

        public static void RenderSet(EffectParameter xWorld, EffectTechnique effectTechnique, Vector3 cameraPosition, GraphicsDevice graphicsDevice)
        {
            lock (_cubes)
            {
                foreach (VoxelCube_Animate cube in _cubes)
                {
                    // Translucent types are skipped here and drawn by RenderSetGlass, so each
                    // active cube is drawn by exactly one of the two methods.
                    if (!VertexLightProcessor._translucentTypes[cube._vType])
                    {
                        // The scale applies first, then a translation to the cube's position
                        // relative to the camera. The world matrix therefore holds an offset from
                        // the camera, not absolute coordinates.
                        xWorld.SetValue(Matrix.CreateScale(cube._sUpdate) * Matrix.CreateTranslation(cube._vUpdate - cameraPosition));
                        foreach (EffectPass pass in effectTechnique.Passes)
                        {
                            pass.Apply();
                            TerrainSystem.VoxelCube.VoxelCubes[cube._vType].Draw(graphicsDevice);
                        }

                    }
                }

            }
        }


        public static void RenderSetGlass(EffectParameter xWorld, EffectTechnique effectTechnique, Vector3 cameraPosition, GraphicsDevice graphicsDevice)
        {
            lock (_cubes)
            {
                foreach (VoxelCube_Animate cube in _cubes)
                {
                    if (VertexLightProcessor._translucentTypes[cube._vType])
                    {
                        xWorld.SetValue(Matrix.CreateScale(cube._sUpdate) * Matrix.CreateTranslation(cube._vUpdate - cameraPosition));
                        foreach (EffectPass pass in effectTechnique.Passes)
                        {
                            pass.Apply();
                            TerrainSystem.VoxelCube.VoxelCubes[cube._vType].Draw(graphicsDevice);
                        }

                    }
                }

            }
        }

    }


}
