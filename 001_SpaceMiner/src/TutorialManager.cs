/*
 * Queues and plays the game's scripted tutorial dialogues, each shown at most once per manager.
 * Callers request a tutorial by type through ShowTutorial, which checks the Shown flag for that
 * type, builds a TutorialSet of speaker and message screens, appends it to a FIFO list and starts
 * its fade. Update, called each frame, advances only the set at the head of that list and drops it
 * once it reports ShowComplete, so queued sets play one after another in request order. The mining
 * and movement tutorials are staged: repeated requests compare player counters against a baseline
 * taken on the first request and queue a follow-up once a condition is met. Equipped maps gear to
 * a tutorial type and forwards it to GameWorld.ShowTutorial.
 */
using System.Collections.Generic;
using System.Linq;
using SpaceMiner.Screens.Tutorial;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using static SpaceMiner.GameObjects.Player;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Prilerel.Network;

namespace SpaceMiner
{
  public class TutorialManager
  {
    #region Variables
    /// <summary>
    /// Read by ShowTutorial before anything else is done. The getter ORs the stored flag with the
    /// network handler's IsNetworkGame, so during a network game it reads true even when
    /// stopShowing is false. The setter writes only the stored flag and has no effect on the
    /// network part.
    /// </summary>
    public static bool StopShowing
    {
        get { return stopShowing || PrilerelNetworkHandler.NetworkHandler.IsNetworkGame; }
        set { stopShowing = value; }
    }

      /// <summary>
      /// Set to true when the first mining hint is queued. Nothing in this class reads it back or
      /// resets it.
      /// </summary>
      public bool BeganMining
      {
          get { return beganMining; }
          set { beganMining = value; }
      }
    /// <summary>
    /// Static, so the stored suppression flag is shared by every TutorialManager instance.
    /// </summary>
    private static bool stopShowing = false;
    /// <summary>
    /// FIFO queue of pending dialogues. Index 0 is the set being played; Update removes it on
    /// completion and ShowTutorial appends new sets at the end.
    /// </summary>
    private readonly List<TutorialSet> tutorialSets = new List<TutorialSet>();
    /// <summary>
    /// int.MaxValue marks that no baseline has been taken yet. The first mining request replaces it
    /// with the player's TotalBlocksRemoved, and later requests measure progress as the difference
    /// from that value.
    /// </summary>
    private int initialBlocksRemoved = int.MaxValue;
    /// <summary>
    /// Same sentinel scheme as initialBlocksRemoved, but for TotalBlocksAdded. The baseline is
    /// captured when the second mining hint first runs.
    /// </summary>
    private int initialBlocksAdded = int.MaxValue;
    /// <summary>
    /// Becomes true once the player has removed at least 10 blocks since the first hint. From then
    /// on the first-hint block is skipped.
    /// </summary>
    private bool DugInitial = false;
    /// <summary>
    /// Gates the second mining hint. It starts true, is set false when the dig goal is met so the
    /// second hint can run, and is set true again after the build goal is met.
    /// </summary>
    private bool showInitial = true;
    /// <summary>
    /// Becomes true once the first movement set has been queued, so later Movement requests skip
    /// that set and only check the follow-up condition.
    /// </summary>
    private bool pressedDPadDown = false;
    private bool beganMining = false;
    /// <summary>
    /// One once-only flag per tutorial type, indexed 0 to 23 by the case order in ShowTutorial's
    /// switch. For example, index 4 is Movement and index 21 is Jetpack. A flag is set when that
    /// type's final set is queued, and it stops the type from being queued again. It is public, so
    /// code outside this class can read or preset it.
    /// </summary>
    public bool[] Shown = new bool[24]{false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false};
    #endregion
    #region Functions

    /// <summary>
    /// Advances only the head of the queue, so two dialogues never play at once. When the head
    /// reports ShowComplete it is removed and the method returns, which means the next set begins
    /// updating on the following frame, not the same one. An empty queue does nothing.
    /// </summary>
    public void Update(GameTime gameTime)
    {
      if(tutorialSets.Count > 0 && tutorialSets[0] != null)
      {
        if(tutorialSets[0].ShowComplete == true)
        {
          tutorialSets.RemoveAt(0);
          return;
        }
        tutorialSets[0].Update(gameTime);
      }
    }
    /// <summary>
    /// Turns equipped gear into a tutorial request. GravityBoots requests Movement. BodyArmor
    /// requests Jetpack only when its Jetpack value is above zero. Any other gear requests nothing.
    /// The request goes through GameWorld.ShowTutorial, not through an instance of this class.
    /// </summary>
    public static void Equipped(Gear gear)
    {
        if (gear is GravityBoots)
        {
            GameWorld.ShowTutorial(TutorialTypes.Movement);
            return;
        }
        else if (gear is BodyArmor)
        {
            if (((BodyArmor)gear).Jetpack > 0)
            {
                GameWorld.ShowTutorial(TutorialTypes.Jetpack);
                return;
            }
        }
    }
    /// <summary>
    /// Builds and queues the dialogue for the given type unless its Shown flag is already set. Most
    /// types queue one set and mark themselves shown in a single call. Mining and Movement are
    /// meant to be called repeatedly and advance through stages. ControllingPlayer is passed
    /// unchanged to each TutorialSet.
    /// </summary>
    public void ShowTutorial(TutorialTypes type, PlayerIndex? ControllingPlayer)
    {
        // When suppression is on, every pending set is discarded and nothing is queued. No Shown
        // flag is changed, so the discarded tutorials can still be queued by a later call once
        // StopShowing reads false again.
        if (TutorialManager.StopShowing)
        {
            tutorialSets.Clear();
            return;
        }
        // Local flag, set to false here and not assigned anywhere else in this method. It decides
        // which screens the TrialIntro case adds.
        bool HasFullVersion = false;
        // Holds the most recent set built during this call. The final null check uses it to decide
        // whether SetFade runs.
        TutorialSet newTutorial = null;
        switch (type)
        {
          case TutorialTypes.FirstLoad:
            if(Shown[0] == false)
            {
              newTutorial = new TutorialSet(ControllingPlayer, type);
              // Each TutorialScreen gets a speaker label, a message and a reference to its owning
              // set. Screens play in the order they are added.
              newTutorial.TutorialScreens.Add(new TutorialScreen("??Female voice??", TutorialMessages.FirstLoad01, newTutorial));
              newTutorial.TutorialScreens.Add(new TutorialScreen("??Female voice??", TutorialMessages.FirstLoad02, newTutorial));
              newTutorial.TutorialScreens.Add(new TutorialScreen("DAI-SE?", TutorialMessages.FirstLoad03, newTutorial));
              newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstLoad04, newTutorial));
              newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstLoad05, newTutorial));
              newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstLoad06, newTutorial));
              tutorialSets.Add(newTutorial);
              Shown[0] = true;
            }
            break;
          case TutorialTypes.FirstSunRise:
            if (Shown[1] == false)
            {
              newTutorial = new TutorialSet(ControllingPlayer, type);
              newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstSunrise, newTutorial));
              Shown[1] = true;
              tutorialSets.Add(newTutorial);
            }
        break;
        // Both mining types share one staged flow. Callers are expected to request it repeatedly,
        // because progress is only checked when this case runs.
        case TutorialTypes.Mining1:
        case TutorialTypes.Mining2:
            #region First Hint
            // Stage one runs until the dig goal is met.
            if(!DugInitial && !Shown[2])
            {
                // On the first call the sentinel is still in place. That call queues the intro set
                // and records the current removed-block total as the baseline.
                if (initialBlocksRemoved == int.MaxValue)
                {
                    BeganMining = true;
                    newTutorial = new TutorialSet(ControllingPlayer, type);
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA01, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA02, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA03, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA04, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA05, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjA06, newTutorial));
                    initialBlocksRemoved = PlayerOne.Logger.TotalBlocksRemoved;
                    tutorialSets.Add(newTutorial);
                }
                // Progress is measured against the baseline. Example: a baseline of 40 and a later
                // call with TotalBlocksRemoved at 50 gives 10, which meets the goal. On the call
                // that sets the baseline the difference is 0. Meeting the goal closes stage one
                // and sets showInitial to false, which opens stage two in this same call.
                if ((PlayerOne.Logger.TotalBlocksRemoved - initialBlocksRemoved) >= 10)
                {
                    Shown[2] = true;
                    DugInitial = true;
                    showInitial = false;
                }
            }
            #endregion
            #region Second Hint
            // Stage two runs only after the dig goal has cleared showInitial, and until Shown[3]
            // is set.
            if(showInitial == false && !Shown[3])
            {
                // The first stage-two call queues the build prompt and records TotalBlocksAdded as
                // its baseline. If stage one finished on this same call, two sets were queued, and
                // only this later one reaches the SetFade call at the end.
                if (initialBlocksAdded == int.MaxValue)
                {
                    newTutorial = new TutorialSet(ControllingPlayer, type);
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjB01, newTutorial));
                    initialBlocksAdded = PlayerOne.Logger.TotalBlocksAdded;
                    tutorialSets.Add(newTutorial);
                }
                // The follow-up needs a difference of exactly 10. Example: a baseline of 5
                // triggers only on a call where TotalBlocksAdded is 15. Meeting it queues the
                // closing screens, sets Shown[3] and restores showInitial.
                if((PlayerOne.Logger.TotalBlocksAdded - initialBlocksAdded) == 10)
                {
                    newTutorial = new TutorialSet(ControllingPlayer, type);
                    showInitial = true;
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjB02, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.MiningObjB03, newTutorial));
                    Shown[3] = true;
                    tutorialSets.Add(newTutorial);
                }
            }
            #endregion
            break;
        case TutorialTypes.Movement:
            if (Shown[4] == false)
            {
                // The first Movement request queues the four-screen introduction and sets
                // pressedDPadDown so that introduction is never queued again.
                if (!pressedDPadDown)
                {
                    newTutorial = new TutorialSet(ControllingPlayer, type);
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots01, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots02, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots03, newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots04, newTutorial));
                    pressedDPadDown = true;
                    tutorialSets.Add(newTutorial);
                }
                // The follow-up fires on any call where PersonalDown.Y is not -1. That includes
                // the same call that queued the introduction if the condition already holds, in
                // which case both sets are queued together. Shown[4] is set only here, so Movement
                // requests keep re-checking the condition until it is met.
                if (pressedDPadDown && PlayerOne.PlayerController.PersonalDown.Y != -1)
                {
                    newTutorial = new TutorialSet(ControllingPlayer, type);
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.GravBoots05, newTutorial));
                    Shown[4] = true;
                    tutorialSets.Add(newTutorial);
                }
            }
            break;
        case TutorialTypes.Crafting:
            if (Shown[5] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Crafting01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Crafting02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Crafting03, newTutorial));
                Shown[5] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.Inventory:
            if (Shown[6] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Inventory01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Inventory02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Inventory03, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[6] = true;
            }
            break;
        case TutorialTypes.Bots:
            if (Shown[7] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Bot01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Bot02, newTutorial));
                Shown[7] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.Energy:
            if (Shown[8] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy03, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy04, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Energy05, newTutorial));
                Shown[8] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.Air:
            if (Shown[9] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Air01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Air02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Air03, newTutorial));
                Shown[9] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.Endurium:
            if (Shown[10] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Endurium01, newTutorial));
                Shown[10] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.Centriforge:
            if (Shown[11] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.CentriForge01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.CentriForge02, newTutorial));
                Shown[11] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.Trial:
            if (Shown[12] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                // Unlike the other cases, this screen's message is an inline literal and not a
                // TutorialMessages entry.
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", "Hang on a minute. If we are going to succeed, you need to be completely invested in this. No half measures. If you think you're up to it then press start on your controller, buy the full version, and let's get this adventure started.", newTutorial));
                Shown[12] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.RepairReclaim:
            if (Shown[13] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Reclaim01, newTutorial));
                Shown[13] = true;
                tutorialSets.Add(newTutorial);
            }
            break;
        case TutorialTypes.Forge:
            if (Shown[14] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Forge01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Forge02, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[14] = true;
            }
            break;
        case TutorialTypes.FirstAidMed:
            if (Shown[15] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed03, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed04, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidMed05, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[15] = true;
            }
            break;
        case TutorialTypes.FirstAidRad:
            if (Shown[16] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad03, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad04, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FirstAidRad05, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[16] = true;
            }
            break;
        case TutorialTypes.BuildShelter:
            if (Shown[17] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter03, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.BuildShelter04, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[17] = true;
            }
            break;
        case TutorialTypes.SeekShelter:
            if (Shown[18] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.SeekShelter01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.SeekShelter02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.SeekShelter03, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[18] = true;
            }
            break;
        case TutorialTypes.FlyYouFool:
            if (Shown[19] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FlyYouFool01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FlyYouFool02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.FlyYouFool03, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[19] = true;
            }
            break;
        case TutorialTypes.Doors:
            if (Shown[20] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors03, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors04, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors05, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors06, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Doors07, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[20] = true;
            }
            break;
        case TutorialTypes.Jetpack:
            if (Shown[21] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack02, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack03, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Jetpack04, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[21] = true;
            }
            break;
        case TutorialTypes.Helmet:
            if (Shown[22] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Helmet01, newTutorial));
                newTutorial.TutorialScreens.Add(new TutorialScreen("Daisy", TutorialMessages.Helmet02, newTutorial));
                tutorialSets.Add(newTutorial);
                Shown[22] = true;
            }
            break;
        // The TrialIntro set is queued and Shown[23] is set whatever HasFullVersion holds.
        // HasFullVersion only decides whether the four inline screens are added to it.
        case TutorialTypes.TrialIntro:
            if (Shown[23] == false)
            {
                newTutorial = new TutorialSet(ControllingPlayer, type);
                if (HasFullVersion)
                {
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Lanternfield Games", "Welcome to XenoMiner! This is our fourth update, and mobs are coming next. The following is a truncated tutorial just to get you playing fast.", newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Lanternfield Games", "Pull the LT to Build or Use, RT to Dig. Y will bring up your Inventory, and from there LT or RT to get to your Forge where you can craft. Back out in the main HUD, use the D-Pad to select special gear (lower left corner), and then use B to activate it.", newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Lanternfield Games", "Activating the Grav Boots lets you use the D-Pad to rotate your gravity when near a wall. With the suit activated, click and hold the Left Thumbstick to engage the JetPack.", newTutorial));
                    newTutorial.TutorialScreens.Add(new TutorialScreen("Lanternfield Games", "If you decide to purchase be sure to start a new game in order to experience the full introduction. Good Luck!", newTutorial));
                }
                tutorialSets.Add(newTutorial);
                Shown[23] = true;
            }
            break;
      }

      // Only the set that newTutorial points to at this point gets SetFade. When no case built a
      // set, for example because the type was already shown, nothing happens here.
      if (newTutorial != null)
      {
        newTutorial.SetFade();
      }
    }
    #endregion
  }
}
