/*
 * Shows a list of tutorial screens one at a time. NextScreen only advances CurrentIndex. Update
 * then adds that screen to the screen manager once the player stands on something, after exiting
 * the previously shown screen, and LastShowIndex stops the same screen being added twice. Passing
 * the last index, or calling SkipTutorial, runs FinishShow, which exits the shown screen and sets
 * ShowComplete so no further screens appear.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using static Prilerel.GlobalHelpers;
using Prilerel;

namespace SpaceMiner
{
    public class TutorialSet
    {
        public List<TutorialScreen> TutorialScreens = new List<TutorialScreen>(10);
        public TutorialScreen ScreenToShow;
        public int CurrentIndex;
        public int LastShowIndex = -1;
        public PlayerIndex? ControllingPlayer;
        public bool ShowComplete;
        /// <summary>0 = default, 1 = adventure controls (LT instead of LB)</summary>
        public TutorialTypes Type;

        /// <summary>Main container for displaying a collection of TutorialScreens
        /// in order</summary>
        public TutorialSet(PlayerIndex? controllingPlayer, TutorialTypes type)
        {
            ControllingPlayer = controllingPlayer;
            Type = type;
        }

        /// <summary>
        /// With a single screen, that screen gets both transitions, and an empty list does nothing.
        /// </summary>
        public void SetFade()
        {
            int last = TutorialScreens.Count;
            if (last == 0)
                return;

            TutorialScreens[0].SetTransitionOn();
            TutorialScreens[last - 1].SetTransitionOff();
        }

        public void Update(GameTime gametime)
        {
            if (CurrentIndex < TutorialScreens.Count)
            {
                if (CurrentIndex != LastShowIndex && !ShowComplete)
                {
                    if (Player.PlayerOne != null)
                    {
                        if (Player.PlayerOne.PlayerController != null)
                        {   // Show current screen only when player is colliding with solid ground
                            // Grounded means touching a neighbour or standing on a voxel that is
                            // not one of the two listed types. While the player is airborne, the
                            // pending index change waits and is checked again on each update.
                            if (Player.PlayerOne.PlayerController.OnNeighbor || (Player.PlayerOne.PlayerController.FootVoxel != ZalbeTo.VoxelType.AIR_BLACK && Player.PlayerOne.PlayerController.FootVoxel != ZalbeTo.VoxelType.WATER_BLACK))
                            {
                                // Remove old screen
                                if (LastShowIndex >= 0)
                                    if (TutorialScreens[LastShowIndex] != null)
                                        TutorialScreens[LastShowIndex].ExitScreen();

                                // Add new screen
                                GlobalHelpers.screenManager.AddScreen(TutorialScreens[CurrentIndex], ControllingPlayer);
                                LastShowIndex = CurrentIndex;
                            }
                        }
                    }
                }
            }
            else
            {
                // This runs only once, because FinishShow sets ShowComplete.
                if (ShowComplete == false)
                    FinishShow();
            }
        }

        /// <summary>Moves show to next tutorial screen</summary>
        public void NextScreen()
        {
            CurrentIndex++;
        }

        /// <summary>Finishes this show and exits the last shown screen</summary>
        public void SkipTutorial()
        {
            // CurrentIndex is left unchanged; ShowComplete on its own stops Update from adding
            // more screens.
            FinishShow();
        }

        public void FinishShow()
        {
            // Remove old screen
            if (LastShowIndex >= 0 && TutorialScreens[LastShowIndex] != null)
                TutorialScreens[LastShowIndex].ExitScreen();

            ShowComplete = true;
        }
    }
}
