/*
 * Draws HUD pieces through one shared shader effect, `hudEffect`. The constructor loads the effect
 * and its textures, caches parameter handles, builds the matrices and a unit quad, and sets the
 * static Instance, so it must run before any draw call. Each Draw method picks a technique, sets
 * the blend, depth and rasterizer state, fills in the parameters it needs and draws. Flat elements
 * scale and move the unit quad through a world matrix under a 1280x720 orthographic camera. The
 * helmet hemisphere is drawn from its model under a perspective camera. Effect parameters persist
 * between calls, so every method sets view and projection again rather than trusting the values
 * left by the previous draw.
 */
using System;
using Prilerel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZalbeTo;

class HudEffectRenderer
{
    /// <summary>
    /// Culling is off so the quad shows whatever its winding. DrawTextured sets this state and
    /// afterwards puts defaultRasterizerState back on the device.
    /// </summary>
    static RasterizerState cullNoneState = new RasterizerState
    {
        CullMode = CullMode.None
    };

    static RasterizerState defaultRasterizerState = new RasterizerState();
    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed renderer.
    /// </summary>
    public static HudEffectRenderer Instance = null;
    Effect hudEffect; //HUDEffects

    Texture2D glassTexture; //glass texture for the helmet sphere

    Texture2D fogTexture; //fog texture for the helmet sphere

    Matrix view; //view matrix
    Matrix projection; //projection matrix
    Matrix sphereView; //view matrix for hud sphere

    Matrix sphereProjection; //projection matrix for sphere

    /// <summary>
    /// Loaded by the constructor. Its bone transforms are cached once in HelmetBoneTransforms and
    /// used as the last factor of the sphere's world matrix.
    /// </summary>
    public static Model HelmetModel;//hud model is a simple vertical half hemisphere.
    public static Matrix[] HelmetBoneTransforms;

    GraphicsDevice graphicsDevice;

    /// <summary>
    /// Six vertices forming two triangles that cover the unit square from (0,0) to (1,1) at z = 0.
    /// A world matrix scales this square to pixel size.
    /// </summary>
    VertexPositionTexture[] quadVertices; //make me a sprite quad.

    EffectParameter viewParam;
    EffectParameter projectionParam;
    EffectParameter worldParam;
    EffectParameter textureParam;
    EffectParameter textureNormParam;
    EffectParameter glowThresholdParam;
    EffectParameter glowColorParam;
    EffectParameter lightDirectionParam;
    EffectParameter sineOffsetParam;
    EffectParameter sineFreqParam;

    /// <summary>
    /// StatusBar, SineWave, Trace, TexturedGlow and NormalMapped set this state on the device and
    /// do not reset it after drawing.
    /// </summary>
    RasterizerState quadRasterizerState = new RasterizerState
    {
        CullMode = CullMode.None
    };

    /// <summary>
    /// Asset and parameter names must match the content project and the effect file. The matrices
    /// are fixed at construction, so the sphere's aspect ratio comes from the viewport as it is at
    /// this moment.
    /// </summary>
    public HudEffectRenderer(Microsoft.Xna.Framework.Game xnaGame)
    {
        Instance = this;

        graphicsDevice = xnaGame.GraphicsDevice;

        hudEffect = xnaGame.Content.Load<Effect>("hudEffects");
        HudEffectRenderer.HelmetModel = xnaGame.Content.Load<Model>("SkySphere\\HelmetHemisphere");
        glassTexture = xnaGame.Content.Load<Texture2D>("HUD\\HUD_FS_Glass");
        fogTexture = xnaGame.Content.Load<Texture2D>("HUD\\Fog");

        // The array is sized to the model's bone count. CopyAbsoluteBoneTransformsTo fills it with
        // each bone's transform already combined with its parents' transforms.
        HudEffectRenderer.HelmetBoneTransforms = new Microsoft.Xna.Framework.Matrix[HudEffectRenderer.HelmetModel.Bones.Count];
        HudEffectRenderer.HelmetModel.CopyAbsoluteBoneTransformsTo(HudEffectRenderer.HelmetBoneTransforms);

        EffectParameterCollection effectParameters = hudEffect.Parameters;
        viewParam = effectParameters["xView"];
        // Maps x from 0 to 1280 and y from 0 to 720 with y pointing up, so the origin is the
        // bottom-left corner. The camera sits at z = 50 looking at the origin, which puts quads at
        // z = 0 fifty units away, inside the 0.1 to 100 depth range.
        projection = Matrix.CreateOrthographicOffCenter(0, 1280, 0, 720, 0.1f, 100);
        view = Matrix.CreateLookAt(new Vector3(0, 0, 50), new Vector3(0, 0, 0), new Vector3(0, 1, 0));
        // The sphere camera sits at the origin inside the hemisphere, looks along +Y and uses +Z
        // as its up vector.
        sphereProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, graphicsDevice.Viewport.AspectRatio, 0.01f, 300);
        sphereView = Matrix.CreateLookAt(new Vector3(0, 0, 0), Vector3.Up, Vector3.Backward);
        projectionParam = effectParameters["xProjection"];
        worldParam = effectParameters["xWorld"];
        textureParam = effectParameters["xTexture"];
        textureNormParam = effectParameters["xTextureNorm"];

        glowThresholdParam = effectParameters["xGlowThreshold"];
        glowColorParam = effectParameters["xGlowColor"];

        lightDirectionParam = effectParameters["LightDirection"];

        //Time shader parameters.
        sineOffsetParam = effectParameters["sineOffset"];
        sineFreqParam = effectParameters["sineFreq"];

        // The first triangle uses (0,0), (0,1) and (1,1); the second uses (0,0), (1,1) and (1,0).
        quadVertices = new VertexPositionTexture[6];
        quadVertices[0].Position.X = 0f;
        quadVertices[0].Position.Y = 0f;
        quadVertices[2].Position.X = 1f;
        quadVertices[2].Position.Y = 1f;
        quadVertices[1].Position.X = 0f;
        quadVertices[1].Position.Y = 1f;
        quadVertices[3].Position.X = 0f;
        quadVertices[3].Position.Y = 0f;
        quadVertices[5].Position.X = 1f;
        quadVertices[5].Position.Y = 0f;
        quadVertices[4].Position.X = 1f;
        quadVertices[4].Position.Y = 1f;

        // Texture coordinates are u = x and v = 1 − y. Screen y grows upward here while texture v
        // grows downward, so this keeps textures upright; for example position (0,0) samples
        // (0,1).
        quadVertices[0].TextureCoordinate.X = 0f;
        quadVertices[0].TextureCoordinate.Y = 1f;
        quadVertices[2].TextureCoordinate.X = 1f;
        quadVertices[2].TextureCoordinate.Y = 0f;
        quadVertices[1].TextureCoordinate.X = 0f;
        quadVertices[1].TextureCoordinate.Y = 0f;
        quadVertices[3].TextureCoordinate.X = 0f;
        quadVertices[3].TextureCoordinate.Y = 1f;
        quadVertices[5].TextureCoordinate.X = 1f;
        quadVertices[5].TextureCoordinate.Y = 1f;
        quadVertices[4].TextureCoordinate.X = 1f;
        quadVertices[4].TextureCoordinate.Y = 0f;
    }

    /// <summary>
    /// The caller's world matrix must scale the unit quad to pixel size and place it in the
    /// bottom-left-origin space. Each effect pass draws the two quad triangles.
    /// </summary>
    public void DrawTextured(Texture2D texture, Matrix world)
    {
        hudEffect.CurrentTechnique = hudEffect.Techniques["Textured"];
        graphicsDevice.BlendState = BlendState.NonPremultiplied;
        graphicsDevice.DepthStencilState = DepthStencilState.None;

        viewParam.SetValue(view);
        projectionParam.SetValue(projection);
        worldParam.SetValue(world);
        textureParam.SetValue(texture);
        graphicsDevice.RasterizerState = HudEffectRenderer.cullNoneState;

        foreach (EffectPass ep in hudEffect.CurrentTechnique.Passes)
        {
            ep.Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, quadVertices, 0, 2);
        }

        graphicsDevice.RasterizerState = HudEffectRenderer.defaultRasterizerState;

    }

    /// <summary>
    /// The fog texture goes to xTexture2 and the glass texture to xTextureNorm. fTimer receives
    /// total game seconds, noise amount is fixed at 0.01 and minimalHud is always true. These
    /// parameters are looked up by name on every call.
    /// </summary>
    public void DrawHudSphere(Texture2D texture, bool doNoise, float prAmount, GameTime gameTime)
    {
        hudEffect.CurrentTechnique = hudEffect.Techniques["HudSphere"];
        viewParam.SetValue(sphereView);
        hudEffect.Parameters["xTexture2"].SetValue(fogTexture);
        hudEffect.Parameters["doNoise"].SetValue(doNoise);
        hudEffect.Parameters["minimalHud"].SetValue(true);
        hudEffect.Parameters["fNoiseAmount"].SetValue(0.01f);
        hudEffect.Parameters["fTimer"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
        hudEffect.Parameters["prAmount"].SetValue(prAmount);
        projectionParam.SetValue(sphereProjection);
        textureParam.SetValue(texture);
        textureNormParam.SetValue(glassTexture);
        graphicsDevice.BlendState = BlendState.AlphaBlend;
        graphicsDevice.DepthStencilState = DepthStencilState.None;
        foreach (ModelMesh mm in HelmetModel.Meshes)
        {
            foreach (ModelMeshPart mmp in mm.MeshParts)
            {
                // Assigning hudEffect to each part makes mm.Draw use this effect. The world matrix
                // is pitch UpDownLerp and roll LeftRightLerp from the player's controller with yaw
                // 0, then a 0.04 shift down, then the mesh's bone transform, so the visor sways
                // with the player's look input.
                mmp.Effect = hudEffect;
                worldParam.SetValue(
                    Matrix.CreateScale(1.0f)
                    * Matrix.CreateFromYawPitchRoll(0, SpaceMiner.GameObjects.Player.PlayerOne.PlayerController.UpDownLerp, SpaceMiner.GameObjects.Player.PlayerOne.PlayerController.LeftRightLerp)
                    * Matrix.CreateTranslation(0.0f, -0.04f, 0f)
                    * HudEffectRenderer.HelmetBoneTransforms[mm.ParentBone.Index]);
            }
            mm.Draw();
        }

    }

    /// <summary>
    /// Bounds are in top-left-origin screen pixels. The translation y = screenHeight −
    /// bounds.Bottom flips them into the y-up space. With screenHeight 720 and a bar at y 600 with
    /// height 20, Bottom is 620, so the quad spans y 100 to 120. That matches only while
    /// screenHeight equals the projection's 720.
    /// </summary>
    public void DrawStatusBar(Rectangle bounds, float glowThreshold, float maximum)
    {
        hudEffect.CurrentTechnique = hudEffect.Techniques["StatusBar"];
        graphicsDevice.BlendState = BlendState.NonPremultiplied;
        graphicsDevice.DepthStencilState = DepthStencilState.None;
        viewParam.SetValue(view); //pass data to the shader.
        projectionParam.SetValue(projection);
        Matrix world = Matrix.CreateScale(bounds.Width, bounds.Height, 1) * Matrix.CreateTranslation(new Vector3(bounds.Left, GlobalHelpers.screenHeight - bounds.Bottom, 0));                        //setup the world matrix to move the 2dquad to the correct position.
        worldParam.SetValue(world); //pass in the world matrix to the shader.
        glowThresholdParam.SetValue(glowThreshold);
        graphicsDevice.RasterizerState = quadRasterizerState;

        foreach (EffectPass ep in hudEffect.CurrentTechnique.Passes)
        {
            ep.Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, quadVertices, 0, 2);
        }
    }

    /// <summary>
    /// sineOffset and sineFreq drive the wave in the shader. The color is passed as a Vector4 with
    /// components from 0 to 1 into xGlowColor.
    /// </summary>
    public void DrawSineWave(Texture2D texture, Matrix world, float sineOffset, float sineFreq, Color color)
    {
        hudEffect.CurrentTechnique = hudEffect.Techniques["SineWave"];
        graphicsDevice.BlendState = BlendState.NonPremultiplied;
        graphicsDevice.DepthStencilState = DepthStencilState.None;
        viewParam.SetValue(view); //pass data to the shader.
        projectionParam.SetValue(projection);
        worldParam.SetValue(world); //pass in the world matrix to the shader.
        textureParam.SetValue(texture); //pass the texture to the shader to be drawn.
        sineOffsetParam.SetValue(sineOffset);
        sineFreqParam.SetValue(sineFreq);
        glowColorParam.SetValue(color.ToVector4());
        graphicsDevice.RasterizerState = quadRasterizerState;
        foreach (EffectPass ep in hudEffect.CurrentTechnique.Passes)
        {
            ep.Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, quadVertices, 0, 2);
        }
    }

    /// <summary>
    /// Same quad setup as DrawSineWave, but it feeds a glow threshold and color to the Trace
    /// technique.
    /// </summary>
    public void DrawTrace(Texture2D texture, Matrix world, float glowThreshold, Color color, GameTime gameTime)
    {
        hudEffect.CurrentTechnique = hudEffect.Techniques["Trace"];
        graphicsDevice.BlendState = BlendState.NonPremultiplied;
        graphicsDevice.DepthStencilState = DepthStencilState.None;
        viewParam.SetValue(view); //pass data to the shader.
        projectionParam.SetValue(projection);
        worldParam.SetValue(world); //pass in the world matrix to the shader.
        textureParam.SetValue(texture); //pass the texture to the shader to be drawn.
        glowThresholdParam.SetValue(glowThreshold);
        glowColorParam.SetValue(color.ToVector4());
        graphicsDevice.RasterizerState = quadRasterizerState;
        foreach (EffectPass ep in hudEffect.CurrentTechnique.Passes)
        {
            ep.Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, quadVertices, 0, 2);
        }
    }

    /// <summary>
    /// The glow texture reuses the xTextureNorm slot. This method uses AlphaBlend, while the other
    /// quad draws use NonPremultiplied.
    /// </summary>
    public void DrawTexturedGlow(Texture2D texture, Texture2D glowTexture, float glowThreshold, Color color, Matrix world)
    {
        hudEffect.CurrentTechnique = hudEffect.Techniques["TexturedGlow"];
        graphicsDevice.BlendState = BlendState.AlphaBlend;
        graphicsDevice.DepthStencilState = DepthStencilState.None;
        viewParam.SetValue(view); //pass data to the shader.
        projectionParam.SetValue(projection);
        worldParam.SetValue(world); //pass in the world matrix to the shader.
        textureParam.SetValue(texture); //pass the texture to the shader to be drawn.
        textureNormParam.SetValue(glowTexture);

        glowThresholdParam.SetValue(glowThreshold);
        glowColorParam.SetValue(color.ToVector4());

        graphicsDevice.RasterizerState = quadRasterizerState;

        foreach (EffectPass ep in hudEffect.CurrentTechnique.Passes)
        {
            ep.Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, quadVertices, 0, 2);
        }
    }

    /// <summary>
    /// Light and ambient colors are fixed values set by name on every call. Only the light
    /// direction comes from the caller.
    /// </summary>
    public void DrawNormalMapped(Texture2D texture, Texture2D normalTexture, Vector3 lightDirection, Matrix world)
    {
        hudEffect.CurrentTechnique = hudEffect.Techniques["NormalMap"];
        graphicsDevice.BlendState = BlendState.NonPremultiplied;
        graphicsDevice.DepthStencilState = DepthStencilState.None;
        viewParam.SetValue(view); //pass data to the shader.
        projectionParam.SetValue(projection);
        worldParam.SetValue(world); //pass in the world matrix to the shader.
        textureParam.SetValue(texture); //pass the texture to the shader to be drawn.
        textureNormParam.SetValue(normalTexture); //pass the normal texture to the shader to be drawn.

        lightDirectionParam.SetValue(lightDirection);
        hudEffect.Parameters["LightColor"].SetValue(new Vector4(0.7f, 0.7f, 0.8f, 1));
        hudEffect.Parameters["AmbientColor"].SetValue(new Vector4(1.0f, 1.0f, 1.0f, 1));

        graphicsDevice.RasterizerState = quadRasterizerState;

        foreach (EffectPass ep in hudEffect.CurrentTechnique.Passes)
        {
            ep.Apply();
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, quadVertices, 0, 2);
        }
    }
}
