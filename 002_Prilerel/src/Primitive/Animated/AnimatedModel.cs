/*
 * Animates and draws a skinned model and tests rays against spheres attached to its bones. Setup,
 * through LoadContent or the copy constructor, does four things: it takes the ModelExtra stored in
 * the model's Tag, rebuilds the Bone list from the model's bones and starts an AnimationPlayer on
 * the first clip; LoadContent then also builds the intersection spheres. Each frame, Update
 * advances the player, and Draw recomputes bone transforms, fills the skeleton palette and hands
 * it to the effect. Draw and SetMeshVisibility read meshVisible, which only Decompose allocates;
 * the copy constructor calls Decompose but LoadContent does not, so a model set up by LoadContent
 * needs Decompose before drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;

using AnimationAux;

namespace Prilerel.Primitive.Animated
{
    public class AnimatedModel : BaseModel
    {
        /// <summary>
        /// Read from the model's Tag with as. It supplies Skeleton, the list of bone indices whose
        /// matrices form the skinning palette, and Clips. It is null if the Tag holds another type,
        /// and the members that read it then throw.
        /// </summary>
        protected AnimationAux.ModelExtra modelExtra;

        /// <summary>
        /// Entry 0 is a broad-phase sphere on the first skeleton bone that Intersect tests before
        /// any other. The rest are POINT spheres centred on one bone or LERPED spheres halfway
        /// between boneIndex0 and boneIndex1.
        /// </summary>
        protected BoneIntersectSphere[] m_boneIntersectIndexes;
        
        /// <summary>
        /// Index i here matches ModelBone.Index i in the model, because GenerateBones adds bones in
        /// the model's order; Draw, BuildBounds and Intersect rely on that.
        /// </summary>
        protected List<Bone> bones = new List<Bone>();

        protected AnimationPlayer player;

        /// <summary>
        /// Optional per-bone absolute transforms. When non-null, Draw recomputes every bone and the
        /// named-parameter path places each mesh by its parent bone; when null, only skeleton bones
        /// are recomputed and meshes use the world matrix alone. DrawMeshPart's named-parameter
        /// path requires it.
        /// </summary>
        protected Microsoft.Xna.Framework.Matrix[] boneTransforms;
        /// <summary>
        /// Skinning palette with one matrix per modelExtra.Skeleton entry, rewritten on every Draw
        /// and sent to the custom effect.
        /// </summary>
        protected Microsoft.Xna.Framework.Matrix[] skeleton;

        private Prilerel.Primitive.Models.AnimationStateInterpreter animationTransitionHelper;
        /// <summary>
        /// One flag per mesh in model order; Draw skips meshes whose flag is false.
        /// </summary>
        private bool[] meshVisible;

        public Microsoft.Xna.Framework.Graphics.Model Model { get { return ms_model; } }
        public Prilerel.Primitive.Models.AnimationStateInterpreter AnimationTransitionHelper { get { return animationTransitionHelper; } protected set { animationTransitionHelper = value; } }
        public AnimationPlayer Player { get { return player; } }
        public List<Bone> Bones { get { return bones; } }
        public List<AnimationClip> Clips { get { return modelExtra.Clips; } }

        #region Constructors
        public AnimatedModel()
        {
        }

        /// <summary>
        /// The model, texture, intersection spheres, boneTransforms and skeleton arrays are shared
        /// by reference with clone, so both instances write into the same skeleton array. The Bone
        /// list and player are built fresh, so each copy animates on its own.
        /// </summary>
        public AnimatedModel(AnimatedModel clone)
        {
            this.ms_model = clone.ms_model;
            this.ScaleNorm = clone.ScaleNorm;
            this.m_texture = clone.m_texture;

            this.modelExtra = this.ms_model.Tag as ModelExtra;
            this.m_boneIntersectIndexes = clone.m_boneIntersectIndexes;
            this.boneTransforms = clone.boneTransforms;
            this.skeleton = clone.skeleton;
            this.AnimationTransitionHelper = clone.AnimationTransitionHelper;

            GenerateBones();

            // Every copy starts its own player on the first clip, whatever clone was playing, so
            // the model needs at least one clip.
            this.player = new AnimationPlayer(modelExtra.Clips[0], this);
            // Decompose makes all meshes visible, so meshes hidden on clone are not hidden on the
            // copy.
            Decompose();
        }

        /// <summary>
        /// Order matters here. The base call must leave ms_model set, since its Tag and bones are
        /// read next; the player and BuildBounds need the Bone list; and
        /// InitializeAnimationTransitions, empty in this class, runs last for subclasses.
        /// </summary>
        public override void LoadContent(GraphicsDevice graphicsDevice, ContentManager content, string contentPath, BlendState blendState, DepthStencilState depthStencilState)
        {
            base.LoadContent(graphicsDevice, content, contentPath, blendState, depthStencilState);

            this.modelExtra = this.ms_model.Tag as ModelExtra;
            GenerateBones();

            this.player = new AnimationPlayer(modelExtra.Clips[0], this);
            BuildBounds();

            this.InitializeAnimationTransitions();
        }
        
        /// <summary>
        /// Bones, distributed: reference bounding spheres
        /// </summary>
        protected override void BuildBounds()
        {
            // The palette is allocated here with one slot per skeleton entry, so BuildBounds must
            // run before Draw fills it.
            this.skeleton = new Matrix[this.modelExtra.Skeleton.Count];

            // First pass: each skeleton bone is placed by transforming its Translation with its
            // AbsoluteTransform, and an axis-aligned box is grown around those points.
            Vector3 minV = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), maxV = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            float maxDist = 1.0f;
            for (int i = 0; i < this.modelExtra.Skeleton.Count; i++)
            {
                var boneIndex = this.modelExtra.Skeleton[i];

                var skelBone = bones[boneIndex];
                Vector3 bonePos = Vector3.Transform(this.bones[boneIndex].Translation, this.bones[boneIndex].AbsoluteTransform);

                minV.X = Math.Min(minV.X, bonePos.X);
                minV.Y = Math.Min(minV.Y, bonePos.Y);
                minV.Z = Math.Min(minV.Z, bonePos.Z);

                maxV.X = Math.Max(maxV.X, bonePos.X);
                maxV.Y = Math.Max(maxV.Y, bonePos.Y);
                maxV.Z = Math.Max(maxV.Z, bonePos.Z);
            }
            // maxDist becomes the box diagonal and sets every radius below. Example: bones
            // spanning (0,0,0) to (0,4,0) give maxDist 4, boneRadius 0.5, maxBoneDistance 0.75 and
            // a broad-phase radius of 2.5. A single-bone skeleton gives a zero diagonal and zero
            // radii.
            maxDist = Vector3.Distance(minV, maxV);
            Vector3 mid = Vector3.Lerp(minV, maxV, 0.5f);

            float boneRadius = 0.125f * maxDist;
            float maxBoneDistance = 0.125f * maxDist * 1.5f;

            List<BoneIntersectSphere> bisList = new List<BoneIntersectSphere>();
            BoneIntersectSphere bis = new BoneIntersectSphere();

            bis.type = BoneIntersectSphere.BISType.POINT;
            // Reading Skeleton[0] requires a non-empty skeleton. This first entry is the
            // broad-phase sphere that Intersect expects at index 0, centred on the first skeleton
            // bone.
            bis.boneIndex0 = this.modelExtra.Skeleton[0];
            bis.boneIndex1 = -1;
            bis.translation = Vector3.Zero;
            bis.Name = "BOUNDS";
            bis.radius = maxDist * 0.625f;
            bisList.Add(bis);

            for (int i = 0; i < this.modelExtra.Skeleton.Count; i++)
            {
                var boneIndex = this.modelExtra.Skeleton[i];

                Bone bone = bones[boneIndex];
                Vector3 bonePos = Vector3.Transform(this.bones[boneIndex].Translation, this.bones[boneIndex].AbsoluteTransform);

                // A bone with a parent gets a POINT sphere only if it sits farther than boneRadius
                // from the parent or has no children, so short inner links add no sphere.
                if (bone.Parent != null)
                {
                    Bone parent = bone.Parent;
                    Vector3 parentPos = Vector3.Transform(bone.Parent.Translation, bone.Parent.AbsoluteTransform);
                    float boneDist = Vector3.Distance(parentPos, bonePos);
                    if (boneDist > boneRadius || bone.Children == null || bone.Children.Count == 0)
                    {
                        bis.boneIndex0 = boneIndex;
                        bis.boneIndex1 = -1;
                        bis.radius = boneRadius;
                        bis.type = BoneIntersectSphere.BISType.POINT;
                        bis.translation = Vector3.Zero;
                        bis.Name = bone.Name;
                        bisList.Add(bis);

                        // Long links also get a LERPED sphere, which Intersect centres halfway
                        // between parent and bone. With maxDist 4, a bone 1.0 from its parent
                        // exceeds 0.75 and gets both spheres.
                        if (boneDist > maxBoneDistance)
                        {
                            // The parent's index is found by a reference search over the Bone
                            // list. If the parent is not there, the LERPED sphere is skipped but
                            // the POINT sphere above stays.
                            int index = 0;
                            for (; index < this.bones.Count; index++)
                            {
                                if (this.bones[index] == bone.Parent)
                                {
                                    break;
                                }
                            }
                            if (index == bones.Count)
                            {
                                continue;
                            }
                            bis.boneIndex0 = index;
                            bis.boneIndex1 = boneIndex;
                            bis.radius = boneRadius;
                            bis.type = BoneIntersectSphere.BISType.LERPED;
                            bis.translation = Vector3.Zero;
                            bis.Name = "Lerp";
                            bisList.Add(bis);
                        }
                    }
                }
                else
                {
                    // Root bones always get a POINT sphere.
                    bis.boneIndex0 = boneIndex;
                    bis.boneIndex1 = -1;
                    bis.radius = boneRadius;
                    bis.type = BoneIntersectSphere.BISType.POINT;
                    bis.translation = Vector3.Zero;
                    bis.Name = bone.Name;
                    bisList.Add(bis);
                }
            }
            this.m_boneIntersectIndexes = bisList.ToArray();
        }
        #endregion

        protected virtual void InitializeAnimationTransitions() { }

        /// <summary>
        /// Replaces the player outright with a new one for clip on aModel, which may be another
        /// model, and rewinds it; the old player's state is dropped.
        /// </summary>
        public void setAnimationModel(AnimatedModel aModel, AnimationClip clip)
        {
            this.player = new AnimationPlayer(clip, aModel);
            this.player.Rewind();
        }

        /// <summary>
        /// An out-of-range clip index is ignored, and the current player keeps running.
        /// </summary>
        public void SetAnimationModel(int clipIndex)
        {
            if (clipIndex >= 0 && clipIndex < Clips.Count())
            {
                this.setAnimationModel(this, Clips[clipIndex]);
            }
        }

        /// <summary>
        /// Builds one Bone per ModelBone in model order and links each to its already-built parent
        /// through bones[mBone.Parent.Index]. That lookup needs every parent to come before its
        /// children, and Clear keeps a rebuild from appending to the old list.
        /// </summary>
        private void GenerateBones()
        {
            this.bones.Clear();

            //copy bones
            Bone bone;

            foreach (ModelBone mBone in this.ms_model.Bones)
            {
                bone = new Bone(mBone.Name, mBone.Transform, mBone.Parent != null ? bones[mBone.Parent.Index] : null);
                this.bones.Add(bone);
            }
        }

        /// <summary>
        /// Linear search that returns the first bone with exactly that name. On a miss it returns
        /// null, and boneIndex keeps the caller's value.
        /// </summary>
        public Bone FindBone(string name, ref int boneIndex)
        {
            for (int i = 0; i < this.Bones.Count; i++)
            {
                if (this.Bones[i].Name == name)
                {
                    boneIndex = i;
                    return this.Bones[i];
                }
            }
            return null;
        }

        public void PlayClip(bool loop, bool loopLastFrame, bool interrupt)
        {
            PlayClipSegment(0, 0, loop, loopLastFrame, interrupt);
        }

        /// <summary>
        /// Does nothing before a player exists. The looping flags are set after ReInitialize, so
        /// the values passed here are the ones left on the player.
        /// </summary>
        public void PlayClipSegment(int frameStart, int frameEnd, bool loop, bool loopLast = false, bool interrupt = false)
        {
            if (player == null) return;
            player.ReInitialize(this, frameStart, frameEnd);

            player.Looping = loop;
            player.LoopLastFrame = loopLast;
        }

        public void Update(GameTime gameTime)
        {
            if (this.player != null)
            {
                this.player.Update(gameTime);
            }
        }

        public void UpdateDPos(float pos)
        {
            if (this.player != null)
            {
                this.player.UpdateDPos(pos);
            }
        }

        public void Draw(Camera camera, Matrix world, Vector3 LightDir, float LightPower, Vector3 HeadLightDir, Vector3 HeadLightPos, Vector4 LightColor, float LightRadius, Vector4 AmbientColor, float gameBrightness)
        {
            if (this.ms_model == null) return;

            // When boneTransforms exists, every bone is recomputed in list order and copied out.
            // Otherwise only the bones listed in Skeleton are recomputed, which are all the
            // palette below reads.
            if (this.boneTransforms != null)
            {
                for (int i = 0; i < bones.Count; i++)
                {
                    Bone bone = bones[i];
                    bone.ComputeAbsoluteTransform();
                    this.boneTransforms[i] = bone.AbsoluteTransform;
                }
            }
            else
            {
                for (int s = 0; s < this.modelExtra.Skeleton.Count; s++)
                {
                    bones[this.modelExtra.Skeleton[s]].ComputeAbsoluteTransform();
                }
            }
            for (int i = 0; i < this.modelExtra.Skeleton.Count; i++)
            {
                Bone bone = bones[this.modelExtra.Skeleton[i]];
                // With XNA's row-vector matrices, a vertex gets the skin transform first and then
                // the bone's current absolute transform.
                this.skeleton[i] = bone.SkinTransform * bone.AbsoluteTransform;
            }

            // Only the first mesh's first effect decides the path and receives the parameters; on
            // either path every visible mesh is then drawn.
            if (this.ms_model.Meshes[0].Effects[0] is CustomSkinnedEffectCollapsed)
            {
                // CUSTOM SHADER DRAW
                CustomSkinnedEffectCollapsed safeEffect = this.ms_model.Meshes[0].Effects[0] as CustomSkinnedEffectCollapsed;

                safeEffect.World = world;
                safeEffect.View = camera.viewMatrix;
                safeEffect.Projection = camera.projectionMatrix;

                safeEffect.SetBoneTransforms(skeleton);
                
                // A null texture leaves whatever texture the effect already held.
                if (m_texture != null)
                {
                    safeEffect.Texture = m_texture;
                }
                if (m_normTexture != null)
                {
                   safeEffect.TextureNorm = m_normTexture;
                }

                safeEffect.SunDirection = LightDir;
                safeEffect.SunPower = LightPower;
                safeEffect.Brightness = gameBrightness;

                safeEffect.LightColor = LightColor;
                safeEffect.LightDirection = HeadLightDir;
                safeEffect.LightPosition = HeadLightPos;

                safeEffect.LightRadius = LightRadius;
                safeEffect.AmbientColor = AmbientColor;

                for (int i = 0; i < this.ms_model.Meshes.Count; i++)
                {
                    if (meshVisible[i])
                    {
                        this.ms_model.Meshes[i].Draw();
                    }
                }
                return; // Custom Shader has been used
            }

            // DEPRECATED

            Effect effect = this.ms_model.Meshes[0].Effects[0];

            // This named-parameter path needs each named parameter and the Textured or
            // TexturedNormal technique to exist in the effect. The skeleton palette, AmbientColor
            // and gameBrightness are not passed on this path.
            effect.Parameters["xView"].SetValue(camera.viewMatrix);
            effect.Parameters["xProjection"].SetValue(camera.projectionMatrix);
            effect.Parameters["xTexture"].SetValue(this.m_texture);

            effect.Parameters["xSunPos"].SetValue(LightDir);
            effect.Parameters["xLightPower"].SetValue(LightPower);

            effect.Parameters["xLightPos"].SetValue(HeadLightPos);
            effect.Parameters["xLightDir"].SetValue(HeadLightDir);
            effect.Parameters["xLightColor"].SetValue(LightColor);
            effect.Parameters["xLightRadius"].SetValue(LightRadius);
            if (m_normTexture != null)
            {
                effect.CurrentTechnique = effect.Techniques["TexturedNormal"];
            }
            else
            {
                effect.CurrentTechnique = effect.Techniques["Textured"];
            }
            
            if (boneTransforms != null)
            {
                for (int i = 0; i < this.ms_model.Meshes.Count; i++)
                {
                    if (meshVisible[i])
                    {
                        // Each mesh is placed by its parent bone's absolute transform, then by
                        // world.
                        effect.Parameters["xWorld"].SetValue(boneTransforms[this.ms_model.Meshes[i].ParentBone.Index] * world);
                        this.ms_model.Meshes[i].Draw();
                    }
                }
            }
            else
            {
                effect.Parameters["xWorld"].SetValue(world);
                for (int i = 0; i < this.ms_model.Meshes.Count; i++)
                {
                    if (meshVisible[i])
                    {
                        this.ms_model.Meshes[i].Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Draws every mesh whose name matches and ignores meshVisible. The custom path sets camera
        /// and lights but not the bone palette, texture or brightness, so the mesh draws with
        /// whatever values the effect holds from earlier calls such as Draw or
        /// ResetMeshPartTransforms. The named-parameter path uses technique 0 and needs
        /// boneTransforms.
        /// </summary>
        public void DrawMeshPart(string meshName, Camera camera, Matrix world, Vector3 LightDir, float LightPower, Vector3 HeadLightDir, Vector3 HeadLightPos, Vector4 LightColor, float LightRadius, Vector4 AmbientColor)
        {
            if (this.ms_model == null) return;

            for (int i = 0; i < this.ms_model.Meshes.Count; i++)
            {
                if (ms_model.Meshes[i].Name == meshName)
                {
                    if (this.ms_model.Meshes[i].Effects[0] is CustomSkinnedEffectCollapsed)
                    {
                        // CUSTOM SHADER DRAW
                        CustomSkinnedEffectCollapsed safeEffect = this.ms_model.Meshes[i].Effects[0] as CustomSkinnedEffectCollapsed;

                        safeEffect.World = world;
                        safeEffect.View = camera.viewMatrix;
                        safeEffect.Projection = camera.projectionMatrix;

                        safeEffect.SunDirection = LightDir;
                        safeEffect.SunPower = LightPower;

                        safeEffect.LightPosition = HeadLightPos;
                        safeEffect.LightDirection = HeadLightDir;
                        safeEffect.LightColor = LightColor;
                        safeEffect.LightRadius = LightRadius;
                        safeEffect.AmbientColor = AmbientColor;

                        ms_model.Meshes[i].Draw();
                    }
                    else
                    {
                        // DEPRECATED
                        Effect effect = this.ms_model.Meshes[i].Effects[0];

                        effect.Parameters["xView"].SetValue(camera.viewMatrix);
                        effect.Parameters["xProjection"].SetValue(camera.projectionMatrix);
                        effect.Parameters["xTexture"].SetValue(this.m_texture);

                        effect.Parameters["xSunPos"].SetValue(LightDir);
                        effect.Parameters["xLightPower"].SetValue(LightPower);

                        effect.Parameters["xLightPos"].SetValue(HeadLightPos);
                        effect.Parameters["xLightDir"].SetValue(HeadLightDir);
                        effect.Parameters["xLightColor"].SetValue(LightColor);
                        effect.Parameters["xLightRadius"].SetValue(LightRadius);
                        effect.CurrentTechnique = effect.Techniques[0];
                        effect.Parameters["xWorld"].SetValue(boneTransforms[this.ms_model.Meshes[i].ParentBone.Index] * world);
                        this.ms_model.Meshes[i].Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Two-stage ray test: the broad-phase sphere at index 0 must be hit within distance before
        /// the rest are tried. Otherwise false is returned, and hitPoint and hitNormal are left
        /// untouched.
        /// </summary>
        public override bool Intersect(Ray ray, Matrix world, float distance, ref Vector3 hitPoint, ref Vector3 hitNormal, bool exact)
        {
            BoundingSphere sphere = new BoundingSphere();
            int boneIndex = this.m_boneIntersectIndexes[0].boneIndex0;

            Vector3 hit = Vector3.Zero;
            Vector3 normal = Vector3.Zero;
            // Nearest hit so far for the exact search; any hit beats this start value unless its
            // distance is 999999 or more.
            float temp = 999999.0f;

            sphere.Center = Vector3.Transform((bones[boneIndex].Translation * this.ScaleNorm), bones[boneIndex].AbsoluteTransform * world);
            sphere.Radius = this.m_boneIntersectIndexes[0].radius * this.ScaleNorm;
            float? value = sphere.Intersects(ray);

            bool result = false;

            if (value.HasValue && value.Value <= distance)
            {
                for (int i = 1; i < this.m_boneIntersectIndexes.Length; i++)
                {
                    boneIndex = this.m_boneIntersectIndexes[i].boneIndex0;
                    int boneIndex2 = this.m_boneIntersectIndexes[i].boneIndex1;

                    if (this.m_boneIntersectIndexes[i].type == BoneIntersectSphere.BISType.LERPED)
                    {
                        // LERPED spheres sit halfway between the two bones' world positions.
                        Vector3 posBone0 = Vector3.Transform((bones[boneIndex].Translation + this.m_boneIntersectIndexes[i].translation), (bones[boneIndex].AbsoluteTransform * world));
                        Vector3 posBone1 = Vector3.Transform((bones[boneIndex2].Translation + this.m_boneIntersectIndexes[i].translation), (bones[boneIndex2].AbsoluteTransform * world));

                        sphere.Center = Vector3.Lerp(posBone0, posBone1, 0.5f);

                        sphere.Radius = this.m_boneIntersectIndexes[i].radius * this.ScaleNorm;

                        value = sphere.Intersects(ray);
                        if (value.HasValue)
                        {
                            if (value.Value <= distance)
                            {
                                // The hit point comes from the ray parameter, and the normal
                                // points from the sphere centre to that point.
                                hit = ray.Position + ray.Direction * (float)value;
                                normal = Vector3.Normalize(hit - sphere.Center);

                                // With exact, the nearest hit over all spheres wins: hits at 5 and
                                // then 3 leave 3. Without exact, the first sphere hit in list
                                // order is returned at once, even if a later one is closer.
                                if (exact)
                                {
                                    if (value.Value < temp)
                                    {
                                        temp = value.Value;
                                        hitNormal = normal;
                                        hitPoint = hit;
                                        result = true;
                                    }
                                }
                                else
                                {
                                    hitNormal = normal;
                                    hitPoint = hit;
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A POINT sphere is centred on one bone, offset by the entry's translation
                        // before the bone and world transforms are applied.
                        sphere.Center = Vector3.Transform((bones[boneIndex].Translation + this.m_boneIntersectIndexes[i].translation), bones[boneIndex].AbsoluteTransform * world);
                        sphere.Radius = this.m_boneIntersectIndexes[i].radius * this.ScaleNorm;

                        value = sphere.Intersects(ray);

                        if (value.HasValue)
                        {
                            if (value.Value <= distance)
                            {
                                hit = ray.Position + ray.Direction * (float)value;
                                normal = Vector3.Normalize(hit - sphere.Center);

                                if (exact)
                                {
                                    if (value.Value < temp)
                                    {
                                        temp = value.Value;
                                        hitNormal = normal;
                                        hitPoint = hit;
                                        result = true;
                                    }
                                }
                                else
                                {
                                    hitNormal = normal;
                                    hitPoint = hit;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Must run before Draw or SetMeshVisibility; it sets every mesh to visible.
        /// </summary>
        protected void Decompose()
        {
            this.meshVisible = new bool[this.ms_model.Meshes.Count];
            for (int i = 0; i < this.meshVisible.Length; i++)
            {
                this.meshVisible[i] = true;
            }
        }

        /// <summary>
        /// Applies to every mesh with that name; an unknown name changes nothing.
        /// </summary>
        public void SetMeshVisibility(string meshName, bool visible)
        {
            for (int i = 0; i < this.meshVisible.Length; i++)
            {
                if (ms_model.Meshes[i].Name == meshName)
                {
                    this.meshVisible[i] = visible;
                }
            }
        }


        /// <summary>
        /// Resets all skinning transforms of the custom skinned effect to identity.
        /// </summary>
        public void ResetMeshPartTransforms()
        {
            // Has an effect only with the custom effect. It writes identity into the skeleton
            // array, which copies made by the copy constructor share, and the next Draw rebuilds
            // that array from the bones.
            if (this.ms_model.Meshes[0].Effects[0] is CustomSkinnedEffectCollapsed)
            {
                for (int i = 0; i < this.skeleton.Length; i++)
                {
                    this.skeleton[i] = Matrix.Identity;
                }
                
                CustomSkinnedEffectCollapsed safeEffect = this.ms_model.Meshes[0].Effects[0] as CustomSkinnedEffectCollapsed;
                safeEffect.SetBoneTransforms(skeleton);
            }
        }

    }
}
