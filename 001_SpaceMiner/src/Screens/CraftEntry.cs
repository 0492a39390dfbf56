/*
 * Defines menu entries for crafting and repair lists. An entry built from plain text is an
 * unselectable header with Level -1 and white text. An entry built from an item is selectable,
 * shows the item name and changes color with focus. CompareTo orders entries by Level, then by
 * SortName, the text given at construction. RepairEntry adds repair and reclaim flags taken from
 * the item and shows the stack amount for reclaimable stacks.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Prilerel;
using Prilerel.Helpers;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Helper class represents a crafting entry.
    /// </summary>
    public class CraftEntry : MenuEntry
    {
        #region Fields

        
        /// <summary>
        /// Item setter/getter.
        /// </summary>
        public BaseItem Item { get; protected set; }
       
        
        /// <summary>
        /// Level of the MenuEntry.
        /// </summary>
        public int Level { get; protected set; }


        /// <summary>
        /// Gets or Sets the sort name
        /// </summary>
        protected string SortName{get;set;}

        #endregion

        #region Constructor


        /// <summary>
        /// Constructor.
        /// </summary>
        public CraftEntry(SpriteFont font, string text) : base(font, text)
        {
            // Text-only entries act as headers: they cannot be selected, and Level -1 sorts them
            // before any entry with a higher Level.
            this.CanSelect = false;
            this.Level = -1;
            this.SortName = text;
        }
        

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public CraftEntry(SpriteFont font, BaseItem item) : this(font, item.Name)
        {
            // Chains to the text constructor with the item's name, so SortName becomes the item
            // name before the entry is made selectable.
            Item = item;
            base.CanSelect = true;
        }


        /// <summary>
        /// Gets the item's name.
        /// </summary>
        public string ItemName
        {
            get
            {
                // Header entries carry no item, so an empty name is returned instead of
                // dereferencing null.
                if (Item == null)
                {
                    return string.Empty;
                }
                return Item.Name;
            }
        }


        /// <summary>
        /// Draws the MenuEntry.
        /// </summary>
        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            SpriteBatch sb = screen.SpriteBatch;
            // Item and header text are both drawn at three quarters of the entry's scale.
            sb.DrawShadowString(Font, Text, Position, Scale*0.75f, TextColor, screen.TransitionAlpha);
        }


        /// <summary>
        /// Dynamic text color.
        /// </summary>
        protected override Color TextColor
        {
            get
            {
                // White marks headers; item entries are HUD blue normally and yellow while
                // focused.
                if(Item == null){
                    return Color.White;
                }else if (!HasFocus)
                {
                    return GlobalHelpers.HudBlueColor;
                }
                else return Color.Yellow;
            }
        }
        #endregion

        #region IComparable Override

        public override int CompareTo(Object obj)
        {
            // Null or non-CraftEntry objects compare as -1, which places this entry before them.
            CraftEntry m = obj as CraftEntry;
            if (m == null)
            {
                return -1;
            }
            // Level wins first, so Level 1 "Drill" precedes Level 2 "Axe". At equal Level,
            // SortName decides by culture-sensitive string comparison.
            if (m.Level != this.Level)
                return this.Level.CompareTo(m.Level);
            else
                return this.SortName.CompareTo(m.SortName);
        }
        #endregion
    }


    /// <summary>
    /// Helper class represents a Repair MenuEntry.
    /// </summary>
    public class RepairEntry : CraftEntry
    {
        #region Fields

        private bool repairable;
        public bool Repairable
        {
            get { return repairable; }
            set { repairable = value; }
        }

        private bool reclaimable;
        public bool Reclaimable
        {
            get { return reclaimable; }
            private set { reclaimable = value; }
        }

        #endregion

        #region Constructor
        
        /// <summary>
        /// Overload constructor.
        /// </summary>
        public RepairEntry(SpriteFont font, BaseItem item, bool reclaimable) : base(font, item)
        {
            // Repairable holds only when the item's Damage is above zero. Reclaimable has a
            // private setter, so it is fixed here.
            this.Repairable = item.Damage > 0;
            this.Reclaimable = reclaimable;
            if (reclaimable && item.Amount > 1)
            {
                // A reclaimable stack "Ore" with Amount 5 shows "Ore (5)". SortName keeps the
                // plain name because it was set before this change.
                this.Text = string.Format("{0} ({1})", this.Text, item.Amount);
            }
        }

        #endregion
    }
}
