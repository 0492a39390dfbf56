/*
 * Runs a subclass's StartMonitor on a background thread and exposes text, percent and completion
 * for a loading screen to poll. It also holds the screens to show once the work is done. Start
 * launches the work at most once per instance, and IsComplete becomes true only after StartMonitor
 * returns, so the flag stays false if StartMonitor throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens
{
    public abstract class ProgressMonitor
    {
        private bool pStartMonitor;

        private String displayText;
        public String DisplayText
        {
            get
            {
                return displayText;
            }
            protected set
            {
                displayText = value;
            }
        }

        private bool hasPercent;
        public bool HasPercent
        {
            get
            {
                return hasPercent;
            }
            protected set
            {
                hasPercent = value;
            }
        }

        private int percent;
        public int Percent
        {
            get
            {
                return percent;
            }
            protected set
            {
                percent = value;
            }
        }

        private bool isComplete;
        public bool IsComplete
        {
            get
            {
                return isComplete;
            }
            private set
            {
                isComplete = value;
            }
        }

        /// <summary>
        /// Screens for the caller to show after completion; AddMainMenu replaces the contents with
        /// the main menu.
        /// </summary>
        public List<GameScreen> Screens = new List<GameScreen>();

        protected abstract void StartMonitor();

        // Получаем MenuManager
        protected MenuManager MenuManager
        {
            get { return LookAndFeel.MenuManager; }
        }

        public void AddMainMenu()
        {
            // Просто добавляем основное меню в список экранов
            Screens.Clear();
            Screens.Add((GameScreen)MenuManager.GetMainMenu());
        }

        public void Start()
        {
            // The flag turns repeat calls into no-ops, even after the work has finished.
            if (pStartMonitor)
                return;
            pStartMonitor = true;

            Thread thread = new Thread(new ThreadStart(DoWork));
            thread.Start();
        }

        // Метод StartMonitor вызывается внутри этого метода
        private void DoWork()
        {
            StartMonitor();
            // Set on the worker thread once StartMonitor has returned.
            IsComplete = true;
        }

        #region Gospodin dispose ir pomiluj mna

        public void Dispose()
        {
            // Only releases the screen list reference; the worker thread is left running.
            Screens = null;
        }

        #endregion
    }
}
