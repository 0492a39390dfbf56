/*
 * Finds every concrete Awards subclass in the calling assembly, creates one instance of each and
 * keys it by AwardTitle. On the host, or in a game that is not networked, Update checks the awards
 * about once a second. Each award not yet awarded that is now fulfilled gets a queued popup and is
 * then granted. Popups are shown one at a time in queue order, and each is dropped once its
 * duration passes 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.AwardSystem;
using System.Reflection;
using Prilerel.Screens;
using Prilerel.Network;

namespace SpaceMiner.Statistics
{
    /// <summary>
    /// Defines the behavior for awarding award items to a player.
    /// </summary>
    public class AwardManager
    {
        public Dictionary<string, Awards> AwardLookup = new Dictionary<string, Awards>();
        public List<AwardPopup> AwardPopups = new List<AwardPopup>();
        public float posHeight, posWidth;

        public double AwardFadeTimer;
        public bool stopTimer = true;
        public bool startTimer;

        public void InitializeAwards()
        {
            // These fixed values are the screen position every new popup is created at.
            posHeight = 375;
            posWidth = 415;

            // GetCallingAssembly is the assembly of the method that called InitializeAwards. Two
            // award types with the same title make Add throw.
            var types = Assembly.GetCallingAssembly().GetTypes().Where(type => type.IsSubclassOf(typeof(Awards)) && !type.IsAbstract);
            foreach (Type type in types)
            {
                var t = Activator.CreateInstance(type) as Awards;
                if (t != null) { AwardLookup.Add(t.AwardTitle, t); }
            }
   }

        List<Awards> tempList = new List<Awards>();
        float counter;
        public void ProcessAwards()
        {
            tempList.Clear();

            foreach (var a in AwardLookup.Values)
            {
                // The Awarded check stops a granted award from queuing a second popup on later
                // scans.
                if (!a.Awarded && a.CheckFulfilled())                
                {
                    tempList.Add(a);
                    AwardPopup popup = new AwardPopup(a, new Vector2(posWidth, posHeight));
                    AwardPopups.Add(popup);
                }
            }
            // Fulfilled awards are collected during the scan and granted only after it ends.
            foreach (var a in tempList)
            {
                AwardLookup[a.AwardTitle].GrantAward();
            }
        }

        public void Update(GameTime gametime)
        {
            // A network client that is not the host neither checks awards nor advances popups.
            if(PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && !PrilerelNetworkHandler.NetworkHandler.IsHost) { return; }

            
            counter += (float)gametime.ElapsedGameTime.TotalSeconds;
            // The counter is reset to zero rather than reduced by one, so checks run at least a
            // second apart. Any time past the second in the frame that fires is lost.
            if (counter > 1.0f)
            {
                ProcessAwards();
                counter = 0;
            }
            
            
            if (AwardPopups.Count > 0)
            {
                // Only the front popup is updated, so the ones behind it keep their durations
                // until they reach the front.
                AwardPopups[0].Update(gametime);

                if (AwardPopups[0].duration > 5)
                {
                    AwardPopups.RemoveAt(0);
                }
            }
        }

        public void Draw(SpriteBatch spritebatch, GameTime gametime)
        {
            if (AwardPopups.Count > 0)
            {
                AwardPopups[0].Draw(spritebatch, gametime);
            }
        }
    }
}
