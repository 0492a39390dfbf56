/*
 * Lists joinable network sessions and opens a ConnectingScreen for the chosen one. Refresh shows a
 * loading entry and fetches a new session list on a background thread. DoRefresh swaps that list
 * in under m_lockSessionList and raises m_markedForRefresh, and Update later rebuilds the menu
 * entries from it on the game thread. While the flag is raised, further refreshes, tab switches
 * and joins are ignored. A tab switch reuses the current list with the friend filter changed.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Network.PC;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using System;
using System.Threading;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Shows a list of join entries
    /// </summary>
    public class JoinMenu : NetworkMenu
    {
        /// <summary>
        /// Raised when m_sessionList holds data the menu has not shown yet. Update clears it after
        /// the rebuild.
        /// </summary>
        private bool m_markedForRefresh;
        private NetworkSessionList m_sessionList = new NetworkSessionList();
        /// <summary>
        /// Guards m_sessionList between the fetch thread, the rebuild in Update, OnJoin and
        /// disposal.
        /// </summary>
        private readonly object m_lockSessionList = new object();
        private Image m_imageColony;
        private Image m_imageCrew;
        private FriendManager m_friendManager = new FriendManager();
        private ConnectionManager m_connectionManager = new ConnectionManager();

        public JoinMenu()
        {
            FadeBackground = 0.9f;
            MaxEntries = 15;
            SelectionScroll = true;
            
            // Removes the cached image directory from storage each time the menu is constructed.
            ClearCachedWebImages("__Multiplayer");

            GlobalHelpers.ResetThisFuckingStupidStaticClassBullshit();
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");
            AddDisplayButton("Y", "y-refresh");
            base.LoadContent();
            Refresh();

            // Details
            Rectangle scroll = ScrollBounds.Value;
            float detailsX = scroll.X;
            Texture2D mapImage = Content.Load<Texture2D>("MenuTextures\\Networking\\mining-zones");
            Texture2D crewImage = Content.Load<Texture2D>("MenuTextures\\Networking\\available-crew");
            // Both detail images sit directly above the scroll area, raised by the scaled height
            // of the map image. The crew image is placed 5 units in from the scroll area's right
            // edge.
            int detailsY = scroll.Y - (int)(mapImage.Height * GameScreen.Scale);
            m_imageColony = new Image
            {
                Texture = mapImage,
                Position = new Vector2(scroll.X, detailsY)
            };
            m_imageCrew = new Image
            {
                Texture = crewImage,
                Position = new Vector2(scroll.Right - crewImage.Width -  5, detailsY)
            };

            m_friendManager.LoadContent(this, detailsX, detailsY);
            m_connectionManager.LoadContent(this, detailsX, detailsY);
        }

        private void Refresh()
        {
            // A fetched list that Update has not applied yet would be replaced, so the request is
            // dropped.
            if (m_markedForRefresh)
            {
                return;
            }
            MenuEntries.Clear();
            MenuEntries.Add(new Text(Font, "Loading..."));
            MenuIndex = 0;
            (new Thread(DoRefresh)).Start();
        }
        protected override void OnEdit(PlayerIndex playerIndex)
        {
            Refresh();
        }

        protected override void OnBumperLeft(PlayerIndex playerIndex)
        {
            DoTab();
        }

        protected override void OnBumperRight(PlayerIndex playerIndex)
        {
            DoTab();
        }

        private void DoTab()
        {
            if (m_markedForRefresh)
            {
                return;
            }
            // A successful switch changes what FilterListing accepts. Raising the flag makes
            // Update rebuild from the list already held, with no new fetch.
            if (m_friendManager.SwitchList())
            {
                m_markedForRefresh = true;
            }
        }

        private void Dispose(bool disposing)
        {
            lock (m_lockSessionList)
            {
                // The list is null after an earlier call, so a second dispose does nothing.
                if (m_sessionList == null)
                {
                    return;
                }
                m_sessionList.Dispose();
                m_sessionList = null;
            }
        }

        protected override void Dispose()
        {
            base.Dispose();
            Dispose(true);
        }

        protected override void Update(GameTime gameTime)
        {
            // The list is read only while no fetch holds the lock; otherwise the rebuild waits
            // for a later frame.
            if (m_markedForRefresh && Monitor.TryEnter(m_lockSessionList))
            {
                m_markedForRefresh = false;
                // Text of the selected entry, used to keep the same session selected after the
                // rebuild.
                string previousEntry = String.Empty;
                MenuEntry entry = CurrentEntry;
                if (entry != null)
                {
                    previousEntry = entry.Text;
                }
                MenuEntries.Clear();
                int newIndex = -1;
                float maxWidth = ScrollWidth;
                foreach (NetworkSessionInfo networkSessionInfo in m_sessionList.List)
                {
                    if (!FilterListing(networkSessionInfo))
                    {
                        continue;
                    }
                    JoinEntry joinEntry = 
                        new JoinEntry(Font, networkSessionInfo, maxWidth);

                    // Matched by text: if the previously selected session now appears third,
                    // newIndex is 2.
                    if (joinEntry.Text == previousEntry)
                    {
                        newIndex = MenuEntries.Count;
                    }
                    joinEntry.OnSelected += OnJoin;
                    MenuEntries.Add(joinEntry);
                }
                if (!MenuEntries.Any())
                {
                    MenuEntries.Add(new Text(Font, "No network games found"));
                    MenuIndex = 0;
                }
                else if (newIndex != -1)
                {
                    MenuIndex = newIndex;
                }
                else if (MenuIndex >= MenuEntries.Count)
                {
                    // With no match, an index past the end of the new list is clamped to its last
                    // entry; for example, 7 becomes 4 for five entries.
                    MenuIndex = MenuEntries.Count - 1;
                }
                // Released only on the branch that acquired the lock through TryEnter.
                Monitor.Exit(m_lockSessionList);
            }
            base.Update(gameTime);
        }
        private bool FilterListing(NetworkSessionInfo networkSessionInfo)
        {
            // Outside the friend list, a session with property (0,0) unset is shown when property
            // (0,2) is also unset. In every other case, including every session on the friend
            // list, only sessions hosted by a friend are shown.
            if (!m_friendManager.FriendListSelected() && !networkSessionInfo.Properties(0, 0))
            {
                return !networkSessionInfo.Properties(0, 2);
            }
            return m_friendManager.IsFriend(networkSessionInfo.HostGamertag);
        }

        protected void OnJoin(object sender, PlayerIndexEventArgs e)
        {
            if (m_markedForRefresh)
            {
                return;
            }

            if (PrilerelNetworkHandler.NetworkHandler.IsTrialMode)
            {
                DisplayOk(String.Empty, "Multiplayer during Trial Mode prohibited by service.", LookAndFeel.TitleYPos);
                return;
            }

            // Held so that a fetch can't dispose or replace the list while the entry's session is
            // read.
            lock (m_lockSessionList)
            {
                JoinEntry entry = sender as JoinEntry;
                if (entry != null && entry.Session != null)
                {
                    Display(new ConnectingScreen(entry.Session));
                }
            }
        }

        protected override void UpdateMenu(GameTime gameTime)
        {
            base.UpdateMenu(gameTime);
            m_friendManager.Update(this, gameTime);
            // Refresh is passed in so the connection manager can start a new fetch.
            m_connectionManager.Update(this, Refresh, gameTime);
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);

            m_friendManager.Draw(this, gameTime);
            m_connectionManager.Draw(this, gameTime);
            // Draw details
            Color color = Color.White * TransitionAlpha;
            SpriteBatch.DrawImage(m_imageCrew, color);
            SpriteBatch.DrawImage(m_imageColony, color);
        }

        private void ClearCachedWebImages(string directoryName)
        {
            StorageContainerIO.UseStorageContainer(AttemptDeleteMultiplayerImages, directoryName);
        }

        private bool AttemptDeleteMultiplayerImages(StorageContainerIO io, object arg1)
        {
            string directoryName = arg1 as string;
            // Returns false on missing arguments or on a logged exception, and true when the
            // directory was deleted or was absent.
            if (io == null || directoryName == null)
            {
                return false;
            }
            try
            {
                if (io.DirectoryExists(directoryName))
                {
                    io.DeleteDirectory(directoryName);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
            return false;
        }

        private void DoRefresh()
        {
            lock (m_lockSessionList)
            {
                NetworkSessionList newList = PrilerelNetworkHandler.NetworkHandler.GetSessionList();
                // The old list is disposed only after the new one arrives, still under the lock.
                // Dispose(true) takes the same lock again, which Monitor allows on the same
                // thread.
                Dispose(true);
                m_sessionList = newList;
                m_markedForRefresh = true;
            }
        }
    }
}
