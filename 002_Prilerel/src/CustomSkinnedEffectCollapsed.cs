using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel
{
	// Custom skinned effect based on XNA's existing SkinnedEffect
	public class CustomSkinnedEffectCollapsed : Effect, IEffectMatrices
	{
		#region Effect Parameters

        /// <summary>
        /// Texture and TextureNorm are read and written directly on these parameters, so they skip
        /// the dirty flags and need no OnApply step.
        /// </summary>
        EffectParameter textureParam;
		EffectParameter textureParamNorm;


		EffectParameter worldParam;
		EffectParameter worldViewProjParam;
		EffectParameter eyePositionParam;

		EffectParameter bonesParam;

		//Sun
		EffectParameter sunDirParam;
		EffectParameter sunPowerParam;
		EffectParameter brightnessParam;

		//HeadLight
		EffectParameter lightDirParam;
		EffectParameter lightPosParam;
		EffectParameter lightColorParam;
		EffectParameter lightRadiusParam;

		EffectParameter ambientColorParam;
        #endregion

        #region Fields

		Matrix worldValue = Matrix.Identity;
		Matrix viewValue = Matrix.Identity;
		Matrix projectionValue = Matrix.Identity;

		Matrix worldView;

        int weightsPerVertexValue = 4;

        /// <summary>
        /// Starts fully dirty so the first Apply uploads every matrix and light value, including
        /// ones that were never set.
        /// </summary>
        EffectDirtyFlags dirtyFlags = EffectDirtyFlags.All;


		/// <summary>
		/// This is the limit for SetBoneTransforms and GetBoneTransforms, and the constructor fills
		/// exactly this many identity bones.
		/// </summary>
		public const int MaxBones = 72;

		#endregion

        #region Public Properties


		/// <summary>
		/// Gets or sets the world matrix.
		/// </summary>
		public Matrix World
		{
			get { return worldValue; }

			set
			{ 
				worldValue = value;
				// World feeds both the combined matrix and the separate World parameter, so both
				// are marked for upload on the next Apply.
				dirtyFlags |= EffectDirtyFlags.WorldViewProj | EffectDirtyFlags.World;
			}
		}


		/// <summary>
		/// Gets or sets the view matrix.
		/// </summary>
		public Matrix View
		{
			get { return viewValue; }

			set
			{
				viewValue = value;
				// A view change invalidates the combined matrix and also re-uploads the eye
				// position.
				dirtyFlags |= EffectDirtyFlags.WorldViewProj | EffectDirtyFlags.EyePosition;
			}
		}


		/// <summary>
		/// Gets or sets the projection matrix.
		/// </summary>
		public Matrix Projection
		{
			get { return projectionValue; }

			set
			{
				projectionValue = value;
				dirtyFlags |= EffectDirtyFlags.WorldViewProj;
			}
		}


		/// <summary>
		/// Gets or sets the eye position.
		/// </summary>
		public Vector3 EyePosition
		{
			get { return eyePositionValue; }

			set
			{
				// These setters compare before flagging, so assigning the same value every frame
				// leaves the flags clean and skips the upload.
				if (eyePositionValue != value)
				{
					eyePositionValue = value;
					dirtyFlags |= EffectDirtyFlags.WorldViewProj | EffectDirtyFlags.World;
				}
			}
		}
		Vector3 eyePositionValue;
		
		/// <summary>
		/// Gets or sets the sun direction.
		/// </summary>
		public Vector3 SunDirection
		{
			get { return sunDirectionValue; }

			set
			{
				if (sunDirectionValue != value)
				{
					sunDirectionValue = value;
					// Sun direction, power, brightness and ambient color share the Sun flag, so
					// changing any one of them re-uploads all four.
					dirtyFlags |= EffectDirtyFlags.Sun;
				}
			}
		}
		Vector3 sunDirectionValue;

		/// <summary>
		/// Gets or sets the sun power.
		/// </summary>
		public float SunPower
		{
			get { return sunPowerValue; }

			set
			{
				if (sunPowerValue != value)
				{
					sunPowerValue = value;
					dirtyFlags |= EffectDirtyFlags.Sun;
				}
			}
		}
		float sunPowerValue;

		/// <summary>
		/// Gets or sets the sun brightness.
		/// </summary>
		public float Brightness
		{
			get { return brightnessValue; }

			set
			{
				if (brightnessValue != value)
				{
					brightnessValue = value;
					dirtyFlags |= EffectDirtyFlags.Sun;
				}
			}
		}
		float brightnessValue;

		/// <summary>
		/// Gets or sets the ambient color.
		/// </summary>
		public Vector4 AmbientColor
		{
			get { return ambientColorValue; }

			set
			{
				if (ambientColorValue != value)
				{
					ambientColorValue = value;
					dirtyFlags |= EffectDirtyFlags.Sun;
				}
			}
		}
		Vector4 ambientColorValue;

		
		/// <summary>
		/// Gets or sets the light direction.
		/// </summary>
		public Vector3 LightDirection
		{
			get { return lightDirectionValue; }

			set
			{
				if (lightDirectionValue != value)
				{
					lightDirectionValue = value;
					// The four headlight values share one flag and are always uploaded together.
					dirtyFlags |= EffectDirtyFlags.HeadLight;
				}
			}
		}
		Vector3 lightDirectionValue;
		

		/// <summary>
		/// Gets or sets the light coords.
		/// </summary>
		public Vector3 LightPosition
		{
			get { return lightPositionValue; }

			set
			{
				if (lightPositionValue != value)
				{
					lightPositionValue = value;
					dirtyFlags |= EffectDirtyFlags.HeadLight;
				}
			}
		}
		Vector3 lightPositionValue;


		/// <summary>
		/// Gets or sets the light color.
		/// </summary>
		public Vector4 LightColor
		{
			get { return lightColorValue; }

			set
			{
				if (lightColorValue != value)
				{
					lightColorValue = value;
					dirtyFlags |= EffectDirtyFlags.HeadLight;
				}
			}
		}
		Vector4 lightColorValue;
		
		/// <summary>
		/// Gets or sets the light radius.
		/// </summary>
		public float LightRadius
		{
			get { return lightRadiusValue; }

			set
			{
				if (lightRadiusValue != value)
				{
					lightRadiusValue = value;
					dirtyFlags |= EffectDirtyFlags.HeadLight;
				}
			}
		}

		float lightRadiusValue;

        /// <summary>
        /// Gets or sets the current material texture.
        /// </summary>
        public Texture2D Texture
        {
            get { return textureParam.GetValueTexture2D(); }
            set { textureParam.SetValue(value); }
        }

        /// <summary>
        /// Gets or sets the current material texture.
        /// </summary>
        public Texture2D TextureNorm
        {
            get { return textureParamNorm.GetValueTexture2D(); }
            set { textureParamNorm.SetValue(value); }
        }


		#endregion

        #region IEffectMatrices Members


		/// <summary>
		/// Gets or sets the number of weights used per vertex.
		/// </summary>
		public int WeightsPerVertex
		{
			get { return weightsPerVertexValue; }

			set
			{
                // Only four weights per vertex are accepted; any other value throws and leaves the
                // stored value unchanged.
                if (value != 4)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                weightsPerVertexValue = value;
			}
		}


		/// <summary>
		/// Sets the bone transforms.
		/// </summary>
		public void SetBoneTransforms(Matrix[] boneTransforms)
		{
            // A null or empty array throws ArgumentNullException, and more than MaxBones (73 or
            // more) throws ArgumentException, so only 1 to 72 bones reach the parameter.
            if (boneTransforms != null && boneTransforms.Length > 0)
            {
                //Check to see if it is greater than the max bones count
                if (boneTransforms.Length > MaxBones)
                    throw new ArgumentException();
            }
            else
                throw new ArgumentNullException("boneTransforms");

            bonesParam.SetValue(boneTransforms);
        }


		/// <summary>
		/// Gets a copy of the current bone transforms.
		/// </summary>
		public Matrix[] GetBoneTransforms(int count)
		{
            Matrix[] bones;
            // count must be 1 to MaxBones; 0, a negative value or 73 throws.
            if (count > 0 && count <= MaxBones)
            {
                bones = bonesParam.GetValueMatrixArray(count);
                for (int i = 0; i < bones.Length; i++)
                    bones[i].M44 = 1; //Values are intialized as 0
            }
            else
                throw new ArgumentOutOfRangeException("count");

            return bones;
		}

        #endregion
		
		#region Constructors


        /// <summary>
        /// Creates a new SkinnedEffect with default parameter settings.
        /// </summary>
        public CustomSkinnedEffectCollapsed(Effect effect) : base(effect)
		{
            // Parameters must be cached before SetBoneTransforms, which writes through bonesParam.
            CacheEffectParameters();

            // Create an array of matrices, one per supported bone.
            Matrix[] t = new Matrix[MaxBones];

            // With every bone at identity, vertices stay where the mesh puts them until real
            // transforms are set.
            for (int i = 0; i < MaxBones; i++)
            {
                t[i] = Matrix.Identity;
            }

            SetBoneTransforms(t);
		}


		/// <summary>
		/// Creates a new SkinnedEffect by cloning parameter settings from an existing instance.
		/// </summary>
        protected CustomSkinnedEffectCollapsed(CustomSkinnedEffectCollapsed cloneSource)
            : base(cloneSource)
		{
			// dirtyFlags is not copied, so the clone starts at All and uploads everything on its
			// first Apply; worldView is rebuilt then too.
			CacheEffectParameters();

			worldValue = cloneSource.World;
			viewValue = cloneSource.View;
			projectionValue = cloneSource.Projection;
            weightsPerVertexValue = cloneSource.weightsPerVertexValue;

			eyePositionValue = cloneSource.EyePosition;
			sunDirectionValue = cloneSource.sunDirectionValue;
            sunPowerValue = cloneSource.sunPowerValue;
			brightnessValue = cloneSource.brightnessValue;
			lightDirectionValue = cloneSource.lightDirectionValue;
			lightPositionValue = cloneSource.lightPositionValue;
			lightColorValue = cloneSource.lightColorValue;
            lightRadiusValue = cloneSource.lightRadiusValue;
			ambientColorValue = cloneSource.ambientColorValue;

		}


		/// <summary>
		/// Creates a clone of the current SkinnedEffect instance.
		/// </summary>
		public override Effect Clone()
		{
            return new CustomSkinnedEffectCollapsed(this);
		}


		/// <summary>
		/// Looks up shortcut references to our effect parameters.
		/// </summary>
		void CacheEffectParameters()
		{
            // These strings must match the parameter names in the loaded effect.
            textureParam = Parameters["Texture"];
			textureParamNorm = Parameters["TextureNorm"];


			worldParam = Parameters["World"];
			worldViewProjParam = Parameters["WorldViewProj"];

			eyePositionParam = Parameters["xEyePosition"];

			bonesParam = Parameters["Bones"];


            //Sun
            sunDirParam = Parameters["xSunDir"];
            sunPowerParam = Parameters["xSunPower"];
            brightnessParam = Parameters["xBrightness"];
			
			//HeadLight
			lightDirParam = Parameters["xLightDir"];
			lightPosParam = Parameters["xLightPos"];
			lightColorParam = Parameters["xLightColor"];
            lightRadiusParam = Parameters["xLightRadius"];

			ambientColorParam = Parameters["xAmbientColor"];
			
		}


		#endregion

		#region Methods

		/// <summary>
		/// Lazily computes derived parameter values immediately before applying the effect.
		/// </summary>
		protected override void OnApply()
		{
			// Recompute the world+view+projection matrix?
			dirtyFlags = SetWorldViewProj(dirtyFlags, ref worldValue, ref viewValue, ref projectionValue, ref worldView, worldViewProjParam);

            // Each helper returns the flags with its own bits cleared, and the result must be
            // stored back or those uploads repeat on every Apply.
            dirtyFlags = SetLightingMatrices(dirtyFlags, ref worldValue, ref viewValue, worldParam, eyePositionParam);

			// If any of these light parameters have changed since the last
			// Apply call, make sure to upload the new values then mark them clean.
            if ((dirtyFlags & EffectDirtyFlags.Sun) != 0)
            {
                sunDirParam.SetValue(SunDirection);
                sunPowerParam.SetValue(SunPower);
                brightnessParam.SetValue(Brightness);
                ambientColorParam.SetValue(AmbientColor);
                dirtyFlags &= ~EffectDirtyFlags.Sun;

            }

			if ((dirtyFlags & EffectDirtyFlags.HeadLight) != 0)
			{
				lightDirParam.SetValue(LightDirection);
				lightPosParam.SetValue(LightPosition);
				lightColorParam.SetValue(LightColor);
                lightRadiusParam.SetValue(LightRadius);
				dirtyFlags &= ~EffectDirtyFlags.HeadLight;

			}
		}

		/// <summary>
		/// Computes world * view * projection, world first as XNA uses row vectors, and leaves
		/// world * view in worldView. An override must clear WorldViewProj in the returned flags.
		/// </summary>
		public virtual EffectDirtyFlags SetWorldViewProj(EffectDirtyFlags dirtyFlags, ref Matrix world, ref Matrix view, ref Matrix projection, ref Matrix worldView, EffectParameter worldViewProjParam)
		{
			
			if ((dirtyFlags & EffectDirtyFlags.WorldViewProj) != 0)
			{
				
				Matrix.Multiply(ref world, ref view, out worldView);
				Matrix worldViewProj;
				Matrix.Multiply(ref worldView, ref projection, out worldViewProj);
				worldViewProjParam.SetValue(worldViewProj);
				dirtyFlags &= ~EffectDirtyFlags.WorldViewProj;
			}

			return dirtyFlags;

		}

		/// <summary>
		/// Uploads the world matrix unchanged and the EyePosition property; the view argument is
		/// not read here.
		/// </summary>
		public virtual EffectDirtyFlags SetLightingMatrices(EffectDirtyFlags dirtyFlags, ref Matrix world,
			ref Matrix view, EffectParameter worldParam, EffectParameter eyePositionParam)
		{
			
			// Recompute the world matrix?
			if ((dirtyFlags & EffectDirtyFlags.World) != 0)
			{
				worldParam.SetValue(world);
				
				dirtyFlags &= ~EffectDirtyFlags.World;
			}
			

			// Recompute the eye position?
			if ((dirtyFlags & EffectDirtyFlags.EyePosition) != 0)
			{
				eyePositionParam.SetValue(EyePosition);

				dirtyFlags &= ~EffectDirtyFlags.EyePosition;
			}

			return dirtyFlags;
		}
		#endregion
	}
}
