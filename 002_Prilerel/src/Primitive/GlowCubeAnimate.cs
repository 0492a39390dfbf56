/*
 * Animates short-lived glowing cubes at world positions using two static active lists and an Idle
 * pool that recycles finished objects. In Generating the edge, center and crack colors fade out;
 * in Vanishing only the crack alpha rises and falls. The spawn methods take an Idle object or
 * allocate one, reset its timer and colors, and add it to the target list under a lock on that
 * list. Update advances every timer and moves finished cubes to Idle, and RenderSet draws what
 * remains through the caller's effect parameters. Init must run first so RenderSet has a GlowCube
 * to draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Prilerel.Primitive
{
    public class GlowCubeAnimate
    {
        private static List<GlowCubeAnimate> Generating = new List<GlowCubeAnimate>();
        private static List<GlowCubeAnimate> Vanishing = new List<GlowCubeAnimate>();
        private static List<GlowCubeAnimate> Idle = new List<GlowCubeAnimate>();

        /// <summary>
        /// Set by Update: false when nothing is animating, and true while any cube is still active
        /// after the step.
        /// </summary>
        public static bool RenderReady = false;
        private static GlowCube glowCube = null;
        private float timePassed;
        private float transitionTime;
        public Vector3 Position;
        public float Scale;
        public Vector4 EdgeColor;
        public Vector4 CenterColor;
        public Vector4 CrackColor;

        public static void Init(GraphicsDevice graphicsDevice)
        {
            glowCube = new GlowCube(graphicsDevice);
        }

        public static void GlowACube(Vector3 position, float scale, float transitionTime,
            Vector4 edgeColor, Vector4 centerColor, Vector4 crackColor)
        {
            GlowCubeAnimate newItem;
            // Reuses the first pooled object before allocating a new one.
            if (Idle.Count != 0)
            {
                newItem = Idle[0];
                Idle.RemoveAt(0);
            }
            else
            {
                newItem = new GlowCubeAnimate();
            }
            newItem.Position = position;
            newItem.Scale = scale;
            newItem.transitionTime = transitionTime;
            // The timer and all colors must be reset, because a reused object keeps the faded
            // alpha values from its last run.
            newItem.timePassed = 0f;
            newItem.EdgeColor = edgeColor;
            newItem.CrackColor = crackColor;
            newItem.CenterColor = centerColor;
            lock (Generating)
                Generating.Add(newItem);
        }

        /// <summary>
        /// Set up the same way as GlowACube, but the cube joins the Vanishing list and gets the
        /// crack pulse instead of the fade.
        /// </summary>
        public static void GlowAMineralCube(Vector3 position, float scale, float transitionTime,
    Vector4 edgeColor, Vector4 centerColor, Vector4 crackColor)
        {
            GlowCubeAnimate newItem;
            if (Idle.Count != 0)
            {
                newItem = Idle[0];
                Idle.RemoveAt(0);
            }
            else
            {
                newItem = new GlowCubeAnimate();
            }
            newItem.Position = position;
            newItem.Scale = scale;
            newItem.transitionTime = transitionTime;
            newItem.timePassed = 0f;
            newItem.EdgeColor = edgeColor;
            newItem.CrackColor = crackColor;
            newItem.CenterColor = centerColor;
            lock (Vanishing)
                Vanishing.Add(newItem);
        }

        public static void GlowACube_Debug(Vector3 position, float scale, float transitionTime,
    Vector4 edgeColor, Vector4 centerColor, Vector4 crackColor)
        {
            lock (Generating)
            {
                for (int i = 0; i < Generating.Count; i++)
                {
                    // Restarts an existing cube with the same position and edge color instead of
                    // queuing a duplicate. The comparison includes the W component, which Update
                    // rewrites, so a match is found only while the stored alpha still equals the
                    // passed one.
                    if (Generating[i].Position == position && Generating[i].EdgeColor == edgeColor)
                    {
                        Generating[i].timePassed = 0f;
                        return;
                    }
                }
            }
            GlowACube(position, scale, transitionTime, edgeColor, centerColor, crackColor);
        }

        public static void Update(GameTime gameTime)
        {
            // Quick check without a lock; when nothing is active, the render flag drops and the
            // step ends.
            if (Generating.Count == 0 && Vanishing.Count == 0)
            {
                RenderReady = false;
                return;
            }

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            bool anyNotFinished = false;
            if (Generating.Count != 0)
            {
                lock (Generating)
                {
                    for (int i = 0; i < Generating.Count; i++)
                    {
                        var t = Generating[i];
                        t.timePassed += elapsed;
                        // A finished cube moves to Idle, and the index steps back so the element
                        // that shifted into slot i is not skipped. The finished cube's colors are
                        // still updated below during this frame.
                        if (t.timePassed >= t.transitionTime)
                        {
                            Generating.RemoveAt(i);
                            Idle.Add(t);
                            i--;
                        }
                        // Each layer fades at its own rate. At theta 0.5 the center alpha is 0.5,
                        // the crack 0.45 and the edge 0.25, so the edge disappears at theta 2/3
                        // and the cracks at about 0.91. A W of 0 stays 0, so a layer passed in as
                        // transparent never shows.
                        float theta = t.timePassed / t.transitionTime;
                        if(t.CenterColor.W != 0)
                            t.CenterColor.W = 1f - theta;
                        if (t.CrackColor.W != 0)
                            t.CrackColor.W = Math.Max(0, 1f - theta * 1.1f);
                        t.EdgeColor.W = Math.Max(0, 1f - theta * 1.5f);
                    }
                    anyNotFinished |= Generating.Count != 0;
                }
            }
            if (Vanishing.Count != 0)
            {
                lock (Vanishing)
                {
                    for (int i = 0; i < Vanishing.Count; i++)
                    {
                        var t = Vanishing[i];
                        t.timePassed += elapsed;
                        if (t.timePassed >= t.transitionTime)
                        {
                            Vanishing.RemoveAt(i);
                            Idle.Add(t);
                            i--;
                        }
                        float theta = t.timePassed / t.transitionTime;
                        // Rises from 0 at theta 0 to a peak of 0.25 at theta 0.5, then falls back
                        // to 0 at theta 1; for example, theta 0.25 gives 0.125.
                        float coef = 0.25f - Math.Abs(theta - 0.5f) * 0.5f;
                        t.CrackColor.W = coef;
                    }
                    anyNotFinished |= Vanishing.Count != 0;
                }
            }
            RenderReady = anyNotFinished;
        }

        public static void RenderSet(Camera camera, GraphicsDevice graphicsDevice,
            EffectParameter xWorld, EffectTechnique effectTechnique,
            EffectParameter xGlowRetical_Parameter, EffectParameter xCenterOutColor_Parameter,
            EffectParameter xCrackColor_Parameter)
        {
            if (Generating.Count != 0)
            {
                lock (Generating)
                {
                    for (int i = 0; i < Generating.Count; i++)
                    {
                        var t = Generating[i];
                        xGlowRetical_Parameter.SetValue(t.EdgeColor);
                        xCenterOutColor_Parameter.SetValue(t.CenterColor);
                        xCrackColor_Parameter.SetValue(t.CrackColor);
                        // Scales the cube, then translates it relative to the camera position
                        // minus (Scale − 1)/2 on each axis. Scale 1.2 shifts it back by 0.1, which
                        // keeps a mesh spanning 0 to 1 centered on the same point as at scale 1.
                        xWorld.SetValue(Matrix.CreateScale(t.Scale) * Matrix.CreateTranslation(t.Position
                            - camera.position - new Vector3((t.Scale - 1f) * 0.5f)));

                        // The pass is applied after all of this cube's parameters are set, so each
                        // draw uses its own colors and transform.
                        effectTechnique.Passes[0].Apply();
                        glowCube.Draw(graphicsDevice);
                    }
                }
            }
            if (Vanishing.Count != 0)
            {
                var oldDepthStencilState = graphicsDevice.DepthStencilState;
                // Vanishing cubes are drawn with depth testing and depth writing off, so they show
                // through other geometry; the previous state is restored after the loop.
                graphicsDevice.DepthStencilState = DepthStencilState.None;
                lock (Vanishing)
                {
                    for (int i = 0; i < Vanishing.Count; i++)
                    {
                        var t = Vanishing[i];
                        xGlowRetical_Parameter.SetValue(t.EdgeColor);
                        xCenterOutColor_Parameter.SetValue(t.CenterColor);
                        xCrackColor_Parameter.SetValue(t.CrackColor);
                        xWorld.SetValue(Matrix.CreateScale(t.Scale) * Matrix.CreateTranslation(t.Position
                            - camera.position - new Vector3((t.Scale - 1f) * 0.5f)));

                        effectTechnique.Passes[0].Apply();
                        glowCube.Draw(graphicsDevice);
                    }
                }
                graphicsDevice.DepthStencilState = oldDepthStencilState;
            }
        }
    }
}
