namespace Prilerel.Primitive.Models
{
	using System;
	using System.Collections.Generic;
	using Prilerel;
	using Prilerel.GameScreens;
	using Prilerel.GameObjects;
	using Prilerel.Menu;
	using Prilerel.Input;
    using Prilerel.Primitive;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Net;
#if XBOX_TRIAL
#else
	using Microsoft.Xna.Framework.Storage;
#endif

    public class AnimationStateInterpreter
    {
        public enum AnimationState
        {
            Idle,
            Walk,
            WalkLoop,
            Run,
            Jump,
            Fall,
        }

        /// <summary>
        /// Used in evaluating the correct animation to play
        /// </summary>
        public List<AnimationStateTransition> StateTable = new List<AnimationStateTransition>();

        /// <summary>
        /// Find the representation of a given state within the state table
        /// </summary>
        protected AnimationStateTransition FindState(AnimationState searchState)
        {
            return FindState(this.StateTable, searchState);
        }

        protected AnimationStateTransition FindState(List<AnimationStateTransition> states, AnimationState searchState)
        {
            foreach (AnimationStateTransition state in states)
            {
                if (state.ThisState == searchState)
                    return state;
            }
            return null;
        }

        /// <summary>
        /// Updates player's animation state and updates the player's model
        /// </summary>
        public void EvaluateState(PlayerBase player, GameTime gameTime)
        {
            if (player.PlayerModel == null)
                return;

            float speed = 0;

            AnimationStateTransition state = player._modelState;
            if (state == null)
            {
                player._modelState = this.FindState(AnimationState.Idle);
                if (player._modelState == null)
                    return;

                player.PlayerModel.PlayClipSegment(player._modelState.StartFrame, player._modelState.EndFrame, true, true, false);
                return;
            }

            Vector3 dPosition = player.Position - player.LastPosition;
            Vector3 dForward = player.LookVector;
            float distanceFall = 0;
            if (player.PersonalDown.Y != 0)
            {
                distanceFall = dPosition.Y * -player.PersonalDown.Y;
                dPosition.Y = 0;
                dForward.Y = 0;
            }
            else if (player.PersonalDown.Z != 0)
            {
                distanceFall = dPosition.Z * -player.PersonalDown.Z;
                dPosition.Z = 0;
                dForward.Z = 0;
            }
            else if (player.PersonalDown.X != 0)
            {
                distanceFall = dPosition.X * -player.PersonalDown.X;
                dPosition.X = 0;
                dForward.X = 0;
            }

            float distance = dPosition.Length();

            // on ground?
            if (!player.IsOnGround())
            {
                if (distanceFall >= 0)
                {
                    if (state.ThisState != AnimationState.Jump)
                    {
                        // not jump, change state
                        state = FindState(state.TransitionStates, AnimationState.Jump);
                        player._modelState = state;
                        if (state != null)
                            player.PlayerModel.PlayClipSegment(state.StartFrame, state.EndFrame, state.Loop, true, false);
                        return;
                    }
                }
                else if (distanceFall < 0)
                {
                    if (state.ThisState != AnimationState.Fall)
                    {
                        // not fall, change state
                        state = FindState(state.TransitionStates, AnimationState.Fall);
                        player._modelState = state;
                        if (state != null)
                            player.PlayerModel.PlayClipSegment(state.StartFrame, state.EndFrame, state.Loop, true, false);
                        return;
                    }
                }
            }
            else
            {
                if (distance == 0)
                {
                    if (state.ThisState != AnimationState.Idle)
                    {
                        state = FindState(state.TransitionStates, AnimationState.Idle);
                        player._modelState = state;
                        if (state != null)
                            player.PlayerModel.PlayClipSegment(state.StartFrame, state.EndFrame, state.Loop, true, false);
                        return;
                    }
                }
                else
                {
                    speed = (float)(distance / gameTime.ElapsedGameTime.TotalSeconds);

                    dPosition.Normalize();
                    dForward.Normalize();
                    float dot = Vector3.Dot(dPosition, dForward);

                    if (speed < 0.5)
                    {
                        // walk
                        if (state.ThisState != AnimationState.WalkLoop)
                        {
                            // not walk, change state
                            if (state.ThisState == AnimationState.Walk)
                            {
                                // in walk transition to forward
                                int frame = 0;
                                if (state.SetByTime)
                                {
                                    frame = (int)((player.PlayerModel.Player.Position + gameTime.ElapsedGameTime.TotalSeconds) * 30);
                                }
                                else
                                {
                                    frame = (int)((player.PlayerModel.Player.Position + speed * state.PositionRateMultiplier) * 30);
                                }
                                if (frame >= state.CutOverFrameForward)
                                {
                                    state = FindState(state.TransitionStates, AnimationState.WalkLoop);
                                    player._modelState = state;
                                    if (state != null)
                                    {
                                        player.PlayerModel.PlayClipSegment(state.StartFrame, state.EndFrame, state.Loop, false, false);
                                    }
                                    return;
                                }
                            }
                            else
                            {
                                state = FindState(state.TransitionStates, AnimationState.Walk);
                                player._modelState = state;
                                if (state != null)
                                    player.PlayerModel.PlayClipSegment(state.StartFrame, state.EndFrame, state.Loop, true, false);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // run
                        if (state.ThisState != AnimationState.Run)
                        {
                            // not run, change state
                            state = FindState(state.TransitionStates, AnimationState.Run);
                            player._modelState = state;
                            if (state != null)
                                player.PlayerModel.PlayClipSegment(state.StartFrame, state.EndFrame, state.Loop, true, false);
                            return;
                        }
                        else
                        {
                            if (dot < 0)
                                dot = -dot;
                            speed = Math.Max(speed * 0.25f, speed * dot);
                        }
                    }
                }
            }

            if (player._modelState.SetByTime)
            {
                player.PlayerModel.Update(gameTime);
            }
            else
            {
                player.PlayerModel.UpdateDPos((float)(speed * state.PositionRateMultiplier));
            }
        }
    }
}
