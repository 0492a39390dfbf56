/*
 * Renders a textured planet sphere and a flat ring around it as a background object. LoadContent
 * must run first: it loads the sphere model, effect and textures, stores the device, and builds a
 * random noise texture and the ring mesh. Draw spins the sphere according to time of day, then
 * draws the ring with the effect's "Ring" technique, reusing the matrices left on the effect by
 * the sphere pass.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

internal class PlanetRenderer
{
	private static float PlanetScale = 750f;

	private static int RingSegments = 40;

	public static Model SphereModel;

	public static Matrix[] BoneTransforms;

	public static VertexPositionNormalTexture[] RingVertices;

	public static short[] RingIndices;

	public static GraphicsDevice Device;

	public static Effect PlanetEffect;

	public static EffectParameter TextureParameter;

	public static EffectParameter NoiseTextureParameter;

	public static EffectParameter LightDirParameter;

	private static Texture2D _planetTexture;

	private static Texture2D _ringTexture;

	private static Texture2D _noiseTexture;

	public static void LoadContent(GraphicsDevice graphicsDevice, ContentManager contentManager)
	{
		SphereModel = contentManager.Load<Model>("SkySphere\\sphere");
		// Copies the model's absolute bone transforms once, so Draw can reuse them every frame.
		BoneTransforms = new Matrix[SphereModel.Bones.Count];
		SphereModel.CopyAbsoluteBoneTransformsTo(BoneTransforms);
		PlanetEffect = contentManager.Load<Effect>("planeteffects");
		_planetTexture = contentManager.Load<Texture2D>("SkySphere\\JupiterTextureLarge");
		_ringTexture = contentManager.Load<Texture2D>("SkySphere\\ringTexture");
		EffectParameterCollection parameters = PlanetEffect.Parameters;
		TextureParameter = parameters["xTexture"];
		NoiseTextureParameter = parameters["xTexture2"];
		LightDirParameter = parameters["LightDir"];
		// Device and NoiseTextureParameter must be set before BuildNoiseTexture, which creates the
		// texture on Device and binds it to that parameter.
		Device = graphicsDevice;
		BuildNoiseTexture();
		BuildRing();
	}

	private static void BuildRing()
	{
		double step = MathHelper.TwoPi / RingSegments;
		// Vertex 0 is the centre, followed by RingSegments rim vertices on a circle of radius 2 in
		// the XZ plane. With 40 segments that is 41 vertices.
		RingVertices = new VertexPositionNormalTexture[RingSegments + 1];
		// The centre takes texture coordinate (1,1), while rim vertices get (0,0), so the ring
		// texture varies from centre to edge.
		RingVertices[0] = new VertexPositionNormalTexture(Vector3.Zero, Vector3.Up, Vector2.One);
		for (int i = 1; i <= RingSegments; i++)
		{
			RingVertices[i] = new VertexPositionNormalTexture(new Vector3((float)Math.Round(Math.Sin(step * (double)i), 4) * 2f, 0f, -(float)Math.Round(Math.Cos(step * (double)i), 4) * 2f), Vector3.Up, default(Vector2));
		}
		RingIndices = new short[RingSegments * 3];
		for (int j = 0; j < RingSegments; j++)
		{
			// Builds a fan: each triangle joins the centre with two neighbouring rim vertices.
			RingIndices[j * 3] = 0;
			RingIndices[j * 3 + 1] = (short)(j + 1);
			RingIndices[j * 3 + 2] = (short)(j + 2);
		}
		// The last triangle would otherwise use index RingSegments+1 (41), one past the final
		// vertex. Setting it to 1 closes the fan back to the first rim vertex.
		RingIndices[RingSegments * 3 - 1] = 1;
	}

	private static void BuildNoiseTexture()
	{
		int size = 128;
		Random random = new Random();
		Microsoft.Xna.Framework.Color[] array = new Microsoft.Xna.Framework.Color[size * size];
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				// Only the red channel is random, ranging from 0 to 0.999 in steps of 0.001.
				array[i + j * size] = new Microsoft.Xna.Framework.Color(new Vector3((float)random.Next(1000) / 1000f, 0f, 0f));
			}
		}
		// Copies the last row into row 0, then the last column into column 0, so opposite edges
		// hold matching values. Because the column pass runs second, corner (0,0) ends up with the
		// value from (127,127).
		for (int k = 0; k < size; k++)
		{
			array[k] = array[k + (size - 1) * size];
		}
		for (int l = 0; l < size; l++)
		{
			array[l * size] = array[size - 1 + l * size];
		}
		_noiseTexture = new Texture2D(Device, size, size, false, SurfaceFormat.Color);
		_noiseTexture.SetData(array);
		NoiseTextureParameter.SetValue(_noiseTexture);
	}

	public static void Draw(Prilerel.GameObjects.PlayerController playerController, float timeOfDay)
	{
		Device.BlendState = BlendState.NonPremultiplied;
		Device.DepthStencilState = DepthStencilState.Default;

		PlanetEffect.CurrentTechnique = PlanetEffect.Techniques["Planet"];
		LightDirParameter.SetValue(SpaceMiner.GameWorld.GAMEWORLD.LightDir);
		TextureParameter.SetValue(_planetTexture);
		foreach (ModelMesh mesh in SphereModel.Meshes)
		{
			foreach (ModelMeshPart meshPart in mesh.MeshParts)
			{
				meshPart.Effect = PlanetEffect;
				// Scale, then a spin of timeOfDay/24·8π (four full turns over 24 units of time),
				// then a fixed tilt and heading, then the bone transform, and finally a move to a
				// fixed point in front of and above the origin.
				PlanetEffect.Parameters["xWorld"].SetValue(Matrix.CreateScale(PlanetScale) * Matrix.CreateRotationY(timeOfDay / 24f * 3.1415926535f * 8f) * Matrix.CreateRotationX(-0.3f) * Matrix.CreateRotationY(1.6f) * BoneTransforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(new Vector3(0f, 400f, -1600f)));
				PlanetEffect.Parameters["xView"].SetValue(playerController.Camera.viewMatrix);
				PlanetEffect.Parameters["xProjection"].SetValue(playerController.Camera.projectionMatrix);
			}
			mesh.Draw();
		}
		// The ring sets no matrices of its own, so it is drawn with the xWorld, xView and
		// xProjection values last set for the sphere.
		PlanetEffect.CurrentTechnique = PlanetEffect.Techniques["Ring"];
		TextureParameter.SetValue(_ringTexture);
		foreach (EffectPass effectPass in PlanetEffect.CurrentTechnique.Passes)
		{
			effectPass.Apply();
			// Draws RingSegments triangles from the RingSegments+1 vertices built in BuildRing.
			Device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, RingVertices, 0, RingSegments + 1, RingIndices, 0, RingSegments);
		}
	}
}
