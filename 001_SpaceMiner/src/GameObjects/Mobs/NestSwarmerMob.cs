/*
 * Defines the nest swarmer mob: the constructor sets its model, entity type and base hostile
 * range, and queues an egg-laying sound. Its aggression range shrinks by day, and attack damage is
 * a random roll with a rare high-damage hit. Animation events map to random sounds, and all of
 * them go through the single queuedSound slot. On death the mob gets a non-looping death animation
 * and the kill is credited to player one's logger.
 */
using AiLab.EntityObjects;
using Microsoft.Xna.Framework;
using static SpaceMiner.GameWorld;
using Prilerel.Audio;
using static Prilerel.GlobalHelpers;
using Prilerel.Primitive;

namespace SpaceMiner.GameObjects.Mobs
{
    public class NestSwarmerMob : NonAnimatedEntity
    {
        public NestSwarmerMob(int id, Vector3 pos)
        {
            this.Position = pos;
            this._entityID = id;
            this._model = BaseModel.GetModel("NESTSWARMER");
            this._entityType = (byte)EntityTypes.NestSwarmerMob;
            this.queuedSound = SoundType.NSMLayEgg;
            this.InitBaseStats();
        }

        public void InitBaseStats()
        {
            // Stored squared: a 20-unit range is stored as 400.
            this.HostileRangeSq = 20 * 20;
        }

        public override EntityBase Clone()
        {
            // This copy keeps id, position, model and animation state; the two-argument overload
            // builds a fresh mob instead.
            return new NestSwarmerMob(this._entityID, this.Position)
            {
                CurrentAnimation = this.CurrentAnimation,
                LastAnimation = this.LastAnimation,
                LoopAnimation = this.LoopAnimation,
                DyingTimer = this.DyingTimer,
                TargetRotation = this.TargetRotation,
                _model = this._model,
            };
        }

        public override EntityBase Clone(int id, Vector3 pos)
        {
            return new NestSwarmerMob(id, pos);
        }

        public override int GetHostileRange()
        {
            int range = this.HostileRangeSq;
            int time = (int)GAMEWORLD.gameplayTime.TimeOfDay.TotalHours;
            // The hour check is inclusive at both ends; in daytime the squared value 400 becomes
            // 140.
            if (time >= Prilerel.World.World.DAWNSTART && time <= Prilerel.World.World.DUSKSTART) // Xeno Mobs are 65% less aggressive in the daytime
                range = (int)(this.HostileRangeSq * 0.35f);

            return range;
        }

        public override float GetAttackDamage()
        {
            int hitChance = 0;
            // The upper bound is exclusive, so rolls run from 80 to 202. Only 201 and 202, 2 out
            // of 123, become 300 and play the boom sound; every other roll gives damage from 0.80
            // to 2.00.
            hitChance = GlobalRandom.Next(80, 203);

            if (hitChance > 200)
            {
                hitChance = 300; // 3.0 damage
                this.TriggerSound(SoundType.NSMPurpleBoom);
            }
            return hitChance * 0.01f;
        }

        public override void Die()
        {
            this.CurrentAnimation = AnimationType.MOB_DEATH;
            this.TriggerSound(AnimationType.MOB_DEATH);
            this.LoopAnimation = false;
            Player.PlayerOne.Logger.AddKill();
        }

        public override void TriggerSound(SoundType soundType)
        {
            // Overwrites any sound already queued, so the last trigger wins.
            queuedSound = soundType;
        }

        public override void TriggerSound(AnimationType aniType)
        {
            // Attack gives footsteps 25% and chewing 25% of the time, walk gives 15% and 10%,
            // otherwise nothing plays. Death always picks footsteps, growl or chewing at 25, 25
            // and 50 percent.
            if (aniType == AnimationType.MOB_ATTACK)
            {
                int rand = GlobalRandom.Next(100);
                if(rand < 25)
                    this.TriggerSound(SoundType.NSMFootsteps);
                else if(rand < 50)
                    this.TriggerSound(SoundType.NSMChewing);
            }
            else if (aniType == AnimationType.MOB_WALK)
            {
                int rand = GlobalRandom.Next(100);
                if(rand < 15)
                    this.TriggerSound(SoundType.NSMFootsteps);
                else if(rand < 25)
                    this.TriggerSound(SoundType.NSMChewing);
            }
            else if (aniType == AnimationType.MOB_DEATH)
            {
                int rand = GlobalRandom.Next(100);
                if(rand < 25)
                    this.TriggerSound(SoundType.NSMFootsteps);
                else if(rand < 50)
                    this.TriggerSound(SoundType.NSMGrowl);
                else
                    this.TriggerSound(SoundType.NSMChewing);
            }
        }

        public override BoundingBox Bounds()
        {
            BoundingBox box = new BoundingBox();
            // The position is snapped through Vector3i. Idle uses a 1.4 box starting 0.2 below
            // that corner, and other animations a 2.2 box from -1.1 to +1.1 around it.
            if (this.CurrentAnimation == AnimationType.IDLE)
            {
                box.Min = new Vector3i(this.Position).asVector3() - Vector3.One * 0.2f;
                box.Max = box.Min + Vector3.One * 1.4f;
            }
            else
            {
                box.Min = new Vector3i(this.Position).asVector3();
                box.Max = box.Min + Vector3.One * 2.2f;
                box.Min -= Vector3.One * 1.1f;
            }

            return box;
        }
    }
}
