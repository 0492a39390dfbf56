/*
 * Defines a hostile animated mob whose overrides replace entity defaults. At spawn it picks a
 * texture by biome, sets squared ranges and per-animation frame spans, and queues an idle sound.
 * It rolls attack damage with a critical chance, shrinks its hostile range during the day and
 * queues sounds into a single queuedSound slot. On the client, network updates choose an idle,
 * walk or attack animation from how far the mob moved and then hand over to the base update. The
 * bounding box depends on whether the mob is idle.
 */
using System;
using AiLab.EntityObjects;
using Microsoft.Xna.Framework;
using Prilerel.Audio;
using static Prilerel.GlobalHelpers;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
using Prilerel.World;
using static SpaceMiner.GameWorld;
using SpaceMiner.XM_TerrainSystem;

namespace SpaceMiner.GameObjects.Mobs
{
    public class HunterMob : AnimatedEntity
    {
        /// <summary>Shell to represent an entity within the game world. Contains all basic life stats.
        /// AnimatedEntities are represented by a .FBX model.</summary>
        /// <param name="id">Entity network id</param>
        /// <param name="pos">The position to spawn</param>
        public HunterMob(int id, Vector3 pos)
        {
            Position = pos;
            _entityID = id;
            _model =
                new AnimatedModel((AnimatedModel)BaseModel.GetModel("VENATOR"));

            // Keep spawn position and biome texture
            if (pos != Vector3.Zero)
            {
                // A zero spawn position skips this block, so the texture stays whatever the copied
                // model already had. Shifting a coordinate right by 4 divides it by 16, which
                // gives the 16-cell grid that SelectBiome is called with. For example, X = 37
                // gives 2.
                XenominerBiome_TerrainSystem terrain = GAMEWORLD._terrainSystem as XenominerBiome_TerrainSystem;
                if (terrain != null)
                {
                    int regionID = terrain.SelectBiome((int)pos.X >> 4, (int)pos.Z >> 4);
                    // Clamping to 0..3 keeps the index inside VenatorsByBiome: a region of 5 uses
                    // texture 3, and a negative region uses 0.
                    regionID = Math.Max(0, Math.Min(regionID, 3));

                    _model.m_texture = StaticResources.VenatorsByBiome[regionID];
                }
                else
                {
                    // If the terrain system is not the biome terrain system, texture 1 is used.
                    _model.m_texture = StaticResources.VenatorsByBiome[1];
                }
            }

            _entityType = (byte)EntityBase.EntityTypes.HUNTER;

            ((AnimatedModel)_model).setAnimationModel((AnimatedModel)_model, ((AnimatedModel)_model).Clips[(int)AnimationType.IDLE]);

            // The mob starts with the idle sound queued, and any later TriggerSound call
            // overwrites it.
            queuedSound = SoundType.spacewolf_idle_k1;
            InitBaseStats();
        }

        public void InitBaseStats()
        {
            // Ranges are stored squared so they can be compared with squared distances, so 625
            // means a 25-unit radius.
            HostileRangeSq = 25 * 25; 

            // A squared value of 3.5 is a melee reach of about 1.87 units.
            MeleeRangeSq = 3.5f;

            // Start and end frames are indexed by animation number, as the comments mark. For
            // example, running plays frames 80 to 130.
            AniFrameStart = new int[]
                                {
                                    310,    // IDLE 0
                                    0,      // WALK 1
                                    80,     // RUNNING 2
                                    450,    // DEATH 3
                                    50      // ATTACK 4
                                };

            AniFrameEnd = new int[]
                              {
                                  450,  //IDLE 0
                                  40,   //WALK 1
                                  130,  //RUNNING 2
                                  500,  //DEATH 3
                                  70    //ATTACK 4
                              };
        }
        /// <summary>
        /// Copies animation state onto a newly constructed mob. The frame arrays and _model are
        /// assigned by reference, so the clone and the original share them, and the model the
        /// constructor built is replaced.
        /// </summary>
        public override EntityBase Clone()
        {
            HunterMob clone = new HunterMob(_entityID, Position);
            
            clone.CurrentAnimation = CurrentAnimation;
            clone.LastAnimation = LastAnimation;
            clone.LoopAnimation = LoopAnimation;
            
            clone.AniFrameEnd = AniFrameEnd;
            clone.AniFrameStart = AniFrameStart;
            
            clone.DyingTimer = DyingTimer;
            
            clone.TargetRotation = TargetRotation;
            clone._model = this._model;

            return clone;
        }
        /// <summary>
        /// Builds a fresh mob, so the texture and stats are worked out again for the new position
        /// instead of being copied.
        /// </summary>
        public override EntityBase Clone(int id, Vector3 pos)
        {
            return new HunterMob(id, pos);
        }

        #region Mob Behaviour

        /// <summary>
        /// Returns a squared range. Time of day is truncated to whole hours. From DAWNSTART through
        /// DUSKSTART inclusive, the 625 base is scaled by 0.35 and cast down to 218, which is about
        /// 14.8 units.
        /// </summary>
        public override int GetHostileRange()
        {
            int range = HostileRangeSq;

            // Get mob range at night
            int hoursSinceMidnight = (int)GAMEWORLD.gameplayTime.TimeOfDay.TotalHours;
            if (hoursSinceMidnight >= World.DAWNSTART && hoursSinceMidnight <= World.DUSKSTART) // Day (Elysiarch)
                range = (int)(HostileRangeSq * 0.35f);

            return range;
        }

        public override float GetAttackDamage()
        {
            // The roll becomes a percentage multiplier, so 150 returns 1.5. Any roll above 200 is
            // a critical hit: it becomes 300, which returns 3.0, and queues the critical sound.
            int attackMult = GlobalRandom.Next(80, 203);
            if (attackMult > 200) // Critical hit
            {
                attackMult = 300;
                TriggerSound(SoundType.spacewolf_attack_critical);
            }

            return attackMult * 0.01f;
        }

        public override void Die()
        {
            // Looping is turned off so the dying animation plays once, and the kill is credited to
            // PlayerOne's logger.
            CurrentAnimation = AnimationType.DYING;
            TriggerSound(AnimationType.DYING);
            LoopAnimation = false;
            Player.PlayerOne.Logger.AddKill();
        }

        #endregion
        #region Sounds
        /// <summary>
        /// Only one sound is held at a time, so a later call replaces an earlier one.
        /// </summary>
        public override void TriggerSound(SoundType soundType)
        {
            queuedSound = soundType;
        }

        /// <summary>
        /// Each roll is out of 100, and rolls that no branch covers leave the queued sound
        /// unchanged. For running, under 25 queues the footstep sound and 25 to 49 queues the
        /// movement sound. Attack uses smaller chances, 15 and then 10. Dying always queues one of
        /// three sounds. Other animation types queue nothing.
        /// </summary>
        public override void TriggerSound(AnimationType aniType)
        {
            switch (aniType)
            {
                case AnimationType.RUNNING:
                    int roll = GlobalRandom.Next(100);
                    if (roll < 25)
                        TriggerSound(SoundType.spacewolf_foot_hard);
                    else if (roll < 50)
                        TriggerSound(SoundType.spacewolf_movement_heavy);
                    break;
                case AnimationType.ATTACK:
                    roll = GlobalRandom.Next(100);
                    if (roll < 15)
                        TriggerSound(SoundType.spacewolf_foot_hard);
                    else if (roll < 25)
                        TriggerSound(SoundType.spacewolf_movement_heavy);
                    break;
                case AnimationType.DYING:
                    roll = GlobalRandom.Next(100);
                    if (roll < 25)
                        TriggerSound(SoundType.spacewolf_foot_hard);
                    else if (roll < 50)
                        TriggerSound(SoundType.spacewolf_death_3);
                    else
                        TriggerSound(SoundType.spacewolf_movement_heavy);
                    break;
            }
        }
        #endregion
        #region Bounding Box

        /// <summary>
        /// The position is first snapped to its integer cell. Idle gives a box 1.4 wide that starts
        /// 0.2 below the cell corner. Otherwise Max is set 2.2 above the corner before Min is moved
        /// 1.1 below it, so the box spans -1.1 to +2.2 on each axis, 3.3 wide.
        /// </summary>
        public override BoundingBox Bounds()
        {
            BoundingBox result = new BoundingBox();
            
            if (CurrentAnimation == AnimationType.IDLE)
            {
                result.Min = new Vector3i(Position).asVector3() - Vector3.One*0.2f;
                result.Max = result.Min + (Vector3.One * 1.4f);
            }
            else
            {
                result.Min = new Vector3i(Position).asVector3();
                result.Max = result.Min + (Vector3.One * 2.2f);
                result.Min = result.Min - Vector3.One * 1.1f;
            }

            return result;
        }

        #endregion

        #region PositionUpdates

        /// <summary>Update all entities with latest network information</summary>
        public override void UpdatePositionNetwork(GameTime gameTime) //Client
        {
            // This is a squared distance, so 0.2 matches a real distance of about 0.447. A
            // 0.3-unit move walks, a 0.5-unit move uses the attack animation, and no move at all
            // idles.
            float distTraveled = Vector3.DistanceSquared(Net_LastPositon, Net_TargetPosition);

            if (distTraveled <= 0)
            {
                if (CurrentAnimation != AnimationType.IDLE)
                {
                    CurrentAnimation = AnimationType.IDLE;
                }
            }
            else if (distTraveled >= 0.2f)
            {
                if (CurrentAnimation != AnimationType.ATTACK)
                {
                    CurrentAnimation = AnimationType.ATTACK;
                }
            }
            else
            {
                if (CurrentAnimation != AnimationType.WALK)
                {
                    CurrentAnimation = AnimationType.WALK;
                }
            }

            // The base update runs only after the animation has been chosen.
            base.UpdatePositionNetwork(gameTime);
        }
        #endregion
    }
}
