using AiLab.EntityObjects;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
using Prilerel.World;

namespace SpaceMiner.GameObjects.Mobs
{
    // Venator, a variation of the Mole alien.  My animated mob class.
    public class TurretOne : AnimatedEntity
    {
        public TurretOne(int id, Vector3 pos)
        {
            // Sets up the base stats (visible mob range, attack range), sets stationary animation as default, sets up animation lookup tables.

            Position = pos;
            _entityID = id;

            // Copies the shared "VENATOR" model so this turret gets its own animation state.
            _model = new AnimatedModel((AnimatedModel)BaseModel.GetModel("VENATOR"));
            _entityType = 2;

            ((AnimatedModel)_model).setAnimationModel((AnimatedModel)_model, ((AnimatedModel)_model).Clips[0]);

            queuedSound = Prilerel.Audio.SoundType.no_sound;

            InitBaseStats();
        }

        public void InitBaseStats()
        {
            // Sets up visible range, attacking range.  Lower values = shorter ranges.

            HostileRangeSq = 625;
            RangedRangeSq = 400f;
        }

        public override EntityBase Clone()
        {
            // The clone shares this turret's model and frame tables, replacing the model its
            // constructor made. Animation on one shows on the other.
            TurretOne clone = new TurretOne(_entityID, this.Position);

            // Copies the non-static class members, including the animation table and the model.

            clone.CurrentAnimation = this.CurrentAnimation;
            clone.LastAnimation = this.LastAnimation;
            clone.LoopAnimation = this.LoopAnimation;
            clone.AniFrameEnd = this.AniFrameEnd;
            clone.AniFrameStart = this.AniFrameStart;
            clone.DyingTimer = this.DyingTimer;
            clone.TargetRotation = this.TargetRotation;

            clone._model = this._model;

            return clone;
        }

        public override EntityBase Clone(int id, Vector3 pos)
        {
            // Returns a fresh turret with default animation state.
            return new TurretOne(id, pos);
        }

        // Creates the visible range of the mob.  Called by MobSystem on a per-mob basis, and is checked against whether the player is visible or not.  Range is based on distance and the time of day. 

        public override int GetHostileRange()
        {
            int range = HostileRangeSq;
            int time = (int)GameWorld.GAMEWORLD.gameplayTime.TimeOfDay.TotalHours;
            // From DAWNSTART to DUSKSTART hours inclusive, sight drops to 35% of the squared
            // range. For example, 625 * 0.35 = 218.75, truncated to 218, about 14.8 units.
            if (time >= World.DAWNSTART && time <= World.DUSKSTART)
            {
                range = (int)(HostileRangeSq * 0.35f);
            }

            return range;
        }

        // Creates random damage value for turret, and also sets whether it is a shooting command or not.  300 is a special value used with a conditional in MobHitPlayer to play the shot sound.  (Read in PlayerUpdateMessage.cs).

        public override float GetAttackDamage()
        {
            // Next(80, 203) yields 80–202. Only 201 and 202 become the shot value 300 and queue
            // the shoot sound.
            int rand = GlobalHelpers.GlobalRandom.Next(80, 203);
            if (rand > 200)
            {
                rand = 300;
                TriggerSound(Prilerel.Audio.SoundType.mob_shoot);
            }
           
            // Damage is 0.80–2.00, or 3.00 for a shot.
            return rand * 0.01f;

        }

        public override void Die()
        {
            CurrentAnimation = AnimationType.Die;
            TriggerSound(AnimationType.Die);
            LoopAnimation = false;
            // The kill is logged on the local player's logger.
            Player.PlayerOne.Logger.AddKill();
        }

        public override void TriggerSound(Prilerel.Audio.SoundType soundType)
        {
            // Called directly by specific actions, such as firing. 
            queuedSound = soundType;
        }

        // Sound action checks based on animation type.  These are somewhat randomized, with a percentage chance of each sound playing under different animations.  MobHitPlayer listens to these flags on a per-mob basis.

        public override void TriggerSound(AnimationType aniType)
        {
            // Walk gives growl 25%, pain 25% and silence 50%. Attack gives growl 15%, pain 10% and
            // silence 75%. Die always plays one of growl, pooh or pain.
            if (aniType == AnimationType.Walk)
            {
                int soundrand = GlobalHelpers.GlobalRandom.Next(100);
                if (soundrand < 25)
                {
                    TriggerSound(Prilerel.Audio.SoundType.hive_growl);
                }
                else if (soundrand < 50)
                {
                    TriggerSound(Prilerel.Audio.SoundType.mob_pain);
                }
            }
            else if (aniType == AnimationType.Attack)
            {
                int soundrand = GlobalHelpers.GlobalRandom.Next(100);
                if (soundrand < 15)
                {
                    TriggerSound(Prilerel.Audio.SoundType.hive_growl);
                }
                else if (soundrand < 25)
                {
                    TriggerSound(Prilerel.Audio.SoundType.mob_pain);
                }
            }
            else if (aniType == AnimationType.Die)
            {
                int soundrand = GlobalHelpers.GlobalRandom.Next(100);
                if (soundrand < 25)
                {
                    TriggerSound(Prilerel.Audio.SoundType.hive_growl);
                }
                else if (soundrand < 50)
                {
                    TriggerSound(Prilerel.Audio.SoundType.mob_pooh);
                }
                else
                {
                    TriggerSound(Prilerel.Audio.SoundType.mob_pain);
                }
            }
        }

        public override BoundingBox Bounds()
        {
            // Creates the bounding box for the animated model.  SInce the model doesn't rotate around y/z, it remains the same.
            var bb = new BoundingBox();

            // Position is snapped by Vector3i first. Stationary gives a 1.4 cube starting 0.2
            // below the snapped point; any other animation gives a 2.2 cube centred on it.
            if (this.CurrentAnimation == AnimationType.Stationary)
            {
                bb.Min = new Vector3i(this.Position).asVector3() - Vector3.One * 0.2f;
                bb.Max = bb.Min + Vector3.One * 1.4f;
            } 
            else
            {
                bb.Min = new Vector3i(this.Position).asVector3();
                bb.Max = bb.Min + Vector3.One * 2.2f;
                bb.Min = bb.Min - Vector3.One * 1.1f;
            }    

            return bb;
        }
    }
}
