/*
 * Samples a box of voxels beneath a world position and counts each voxel id, folding soil types
 * into Regolith and magma into Basalt. It shows the results as two columns of percentages: common
 * trace metals on the right, everything else on the left. The constructor runs the whole scan,
 * then the background animation plays. Once the animation is complete, a timer repeatedly calls
 * Scan, which animates the heading and reveals one sorted entry per tick before enabling input.
 * BlockCount is the shared denominator: selecting an entry toggles its blocks out of or back into
 * that total, and every entry's percentage is recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.TerrainSystem;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
    public class ScanScreen : BaseDialog
    {
        /// <summary>
        /// Substitute ids that CheckBasic and CheckBasalt rewrite grouped voxels to; GetName maps
        /// them to fixed names instead of looking them up in the codex.
        /// </summary>
        const byte RegolithId = 255;
        const byte BasaltId = 254;
        const int FrameCount = 21;
        /// <summary>
        /// Timer ticks before entries appear: ticks 1 to 5 each add a dot to the heading, and tick
        /// 6 sets the completed text and adds the first entry. Scan also uses this value as the
        /// per-column entry count past which the percentage is pulled in.
        /// </summary>
        const int HeadingTime = 6;

        /// <summary>
        /// Results sorted by descending block count with NONE removed; Scan reveals them in this
        /// order.
        /// </summary>
        List<ScanData> scans;
        readonly Timer _timer;
        /// <summary>
        /// Counts timer ticks in Scan.
        /// </summary>
        int _size;
        /// <summary>
        /// Denominator for every percentage: it starts as the box volume, loses empty voxels in
        /// ToDisplay, and loses each deselected entry's blocks in OnSelect.
        /// </summary>
        int BlockCount;
        bool _displayComplete;
        AnimationBackground _background;
        Texture2D _selection;

        readonly Vector2 _heading;

        /// <summary>
        /// Regrouped voxel id mapped to the number of scanned voxels with that id.
        /// </summary>
        readonly Dictionary<byte, int> _scanResults = new Dictionary<byte, int>(50);

        readonly List<Texture2D> _frames = new List<Texture2D>();
        readonly StringBuilder _scanning = new StringBuilder("ANALYZING", 18);
        readonly MenuList _leftMenu, _rightMenu;
        /// <summary>
        /// Column that has focus; after the constructor's Swap it is always one of the two lists.
        /// </summary>
        MenuList _menuList;
        /// <summary>
        /// Per-column entry counts filled in ToDisplay; Scan uses them to narrow crowded columns.
        /// </summary>
        int _spaceElementCount;
        int _metalElementCount;
        /// <summary>
        /// Set once the background animation finishes; until then the timer and menus are not
        /// updated.
        /// </summary>
        bool _completed;

        // Common trace elements
        readonly VoxelType[] CommonVoxelTypes = new VoxelType[]
                             {
                                 VoxelType.Aluminium,
                                 VoxelType.Cadmium,      
                                 VoxelType.Gold,
                                 VoxelType.Lithium,
                                 VoxelType.Platinum,
                                 VoxelType.Silver,
                                 VoxelType.Titanium,
                                 VoxelType.Tungsten,
                             };

        /// <summary>
        /// Display names of CommonVoxelTypes. Entries are matched by text, so Regolith and Basalt
        /// always land in the left column.
        /// </summary>
        readonly List<string> _commonElements = new List<string>(20);

        public ScanScreen(GameWorld world, Vector3i worldPosition, int depth)
            : base("GROUND CONTENT")
        {
            _timer = new Timer { Delay = 500, OnTime = Scan };
            _leftMenu = new MenuList(this, 6)
                            {
                                Bounds = new Rectangle(401, 325, 242, 150),
                                SelectionScroll = true
                            };
            _rightMenu = new MenuList(this, 6)
                            {
                                Bounds = new Rectangle(657, 325, 242, 150),
                                SelectionScroll = true
                            };
            // The scan itself runs synchronously here; only the reveal is animated.
            DoScan(world, worldPosition, depth);

            _heading = new Vector2(535, 265);
            // _menuList starts null, so this first Swap gives the left column focus.
            Swap();

            foreach (var type in CommonVoxelTypes)
            {
                _commonElements.Add(VET_TerrainSystem._voxelCodex.DisplayName[(byte)type]);
            }

            // Input stays off until Scan has revealed every entry.
            IgnoreInput = true;
        }

        protected override BaseBackground GetBackground()
        {
            // The animation is built from a copy of _frames, so the frames must already be loaded
            // when this runs.
            _background = new AnimationBackground(_frames.ToArray(), 1000) { ShowTitle = false };
            return _background;
        }

        void Swap()
        {
            _menuList = _menuList == _leftMenu ? _rightMenu : _leftMenu;
        }

        protected override bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            disabled = false;

            var scanEntry = _menuList.SelectedEntry() as GroundScanEntry;
            if (scanEntry == null) return false;
            // Deselecting removes the entry's blocks from the total, so the other percentages
            // scale up. For example, removing 300 of 600 blocks doubles every remaining
            // percentage.
            if (scanEntry.Disabled)
            {
                BlockCount += scanEntry.Data.Blocks;
                scanEntry.Disabled = false;
            }
            else
            {
                BlockCount -= scanEntry.Data.Blocks;
                scanEntry.Disabled = true;
            }
            // Every entry in both columns, including disabled ones, is recomputed against the new
            // total.
            UpdateEntreies();
            return true;
        }

        private void UpdateEntreies()
        {
            foreach (var current in _leftMenu.MenuEntries.OfType<GroundScanEntry>())
            {
                current.Blocks = BlockCount;
                current.UpdateData();
            }
            foreach (var current in _rightMenu.MenuEntries.OfType<GroundScanEntry>())
            {
                current.Blocks = BlockCount;
                current.UpdateData();
            }
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");

            _selection = Content.Load<Texture2D>(@"MenuTextures\GroundScanner\selection");

            for (int i = 0; i < FrameCount; i++)
            {
                _frames.Add(Content.Load<Texture2D>(String.Format(@"MenuTextures\GroundScanner\Metal_Detector.{0}", i)));
            }

            base.LoadContent();
        }

        void DoScan(GameWorld gameWorld, Vector3i worldPosition, int depth)
        {
            var size = 0;
            var height = 0;

            // Depth sets the footprint and height: 2 gives 12×12×15, 3 gives 15×15×20 (4,500
            // blocks), and any other value gives 10×10×10.
            switch (depth)
            {
                default:
                    var s = 10;
                    height = 10;
                    size = s;
                    break;
                case 2:
                    size = 12;
                    height = 15;
                    break;
                case 3:
                    size = 15;
                    height = 20;
                    break;
            }

            // Total of blocks to be scanned
            BlockCount = (size * size) * height;

            // This centres the footprint on X and Z. For size 15, x is 7, so columns span offsets
            // −7 to +7.
            var x = size / 2;
            worldPosition.X -= x;
            worldPosition.Z -= x;

            for (int i = 0; i < size; ++i)
            {
                for (int j = 0; j < size; ++j)
                {
                    for (int k = 0; k < height; ++k)
                    {
                        // k steps downward, so the box reaches height−1 voxels below the start
                        // position.
                        var val = gameWorld.world.VoxelAt(worldPosition + new Vector3i(i, -k, j));
                        // Regrouping happens before counting, so dirt, grass, sand and stone share
                        // one Regolith count.
                        CheckBasic(ref val);
                        CheckBasalt(ref val);
                        // store the result
                        if (!_scanResults.ContainsKey(val))
                        {
                            _scanResults[val] = 0;
                        }
                        _scanResults[val]++;
                    }
                }
            }

            scans = ToDisplay();
        }

        void CheckBasic(ref byte value)
        {
            var type = (VoxelType)value;
            if (type == VoxelType.Dirt || type == VoxelType.Grass || type == VoxelType.Sand || type == VoxelType.Stone)
            {
                value = RegolithId;
            }
        }

        void CheckBasalt(ref byte value)
        {
            var type = (VoxelType)value;
            if (type == VoxelType.Magma || type == VoxelType.MagmaPocket)
            {
                value = BasaltId;
            }
        }

        List<ScanData> ToDisplay()
        {
            var dataList = new List<ScanData>(_scanResults.Count);
            foreach (var key in _scanResults.Keys)
            {
                var item = new ScanData { Text = GetName(key), Blocks = _scanResults[key] };
                // NONE voxels are dropped from the list and from the total, so percentages are of
                // filled voxels only. For example, 1,000 scanned with 400 NONE leaves 600, and a
                // 150-block entry then shows 25%.
                if (item.Text.Equals("NONE", StringComparison.CurrentCultureIgnoreCase))
                {
                    BlockCount -= item.Blocks;
                }
                else
                {
                    dataList.Add(item);
                }
            }
            var scans = new List<ScanData>(_scanResults.Count);
            scans.AddRange(dataList.OrderByDescending(rec => rec.Blocks));

            foreach (var scanItem in scans)
            {
                if (!IsCommon(scanItem.Text))
                {
                    _spaceElementCount++;
                }
                else
                {
                    _metalElementCount++;
                }
            }

            return scans;
        }

        bool IsCommon(string value)
        {
            // Exact match against display names, not voxel ids.
            return _commonElements.Contains(value);
        }

        string GetName(byte data)
        {
            if (data == RegolithId)
            {
                return "Regolith";
            }

            if (data == BasaltId)
            {
                return "Basalt";
            }

            return VET_TerrainSystem._voxelCodex.DisplayName[data];
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Until the background reports complete, only the animation advances; afterwards the
            // timer drives Scan.
            if (!_completed)
            {
                _background.Update(gameTime);
                _completed = _background.IsComplete;
            }
            else
            {
                _timer.Update(gameTime);
                _leftMenu.Update(gameTime);
                _rightMenu.Update(gameTime);
            }
        }

        void Scan()
        {
            // _size counts ticks 1, 2, 3… Ticks 1 to 5 only add a dot to the heading.
            if (++_size < HeadingTime)
            {
                _scanning.Append(".");
                return;
            }

            if (_size == HeadingTime)
            {
                _scanning.Set("ANALYSIS COMPLETE");
                _timer.Delay = 200;
            }

            // Tick n adds scans[n−6], so the last entry appears at tick count+5.
            if (_size - HeadingTime < scans.Count)
            {
                var scanData = scans[_size - HeadingTime];
                var isCommon = IsCommon(scanData.Text);
                var menu = isCommon ? _rightMenu : _leftMenu;
                var width = isCommon ? _rightMenu.Bounds.Width : _leftMenu.Bounds.Width;
                var entryCount = isCommon ? _metalElementCount : _spaceElementCount;

                // A column holding six or more entries in total has its percentage column moved 25
                // in from the right.
                if (entryCount + 1 > HeadingTime)
                    width -= 25;

                menu.Add(new GroundScanEntry(Font, scanData, BlockCount, width));
                menu.MoveDown();
            }

            // With 3 entries, revealed at ticks 6 to 8, this fires at tick 10, enabling input and
            // stopping the timer.
            if (_size - 7 == scans.Count && !_displayComplete)
            {
                IgnoreInput = false;
                _timer.Stop();
                _displayComplete = true;
            }
        }

        protected override void DrawMenu(GameTime gameTime)
        {
            // Nothing is drawn over the animation until it finishes.
            if (!_background.IsComplete) return;
            SpriteBatch.DrawShadowString(Font, _scanning, _heading, Scale, Color.White, TransitionAlpha);
            _leftMenu.Draw(gameTime);
            _rightMenu.Draw(gameTime);

            // The focus highlight appears only once input is enabled and is drawn slightly wider
            // than the column.
            if (IgnoreInput) return;

            var boundingBox = _menuList.Bounds;
            boundingBox.Inflate(5, 0);
            SpriteBatch.Draw(_selection, boundingBox, LookAndFeel.Highlight * TransitionAlpha);
        }

        protected override bool MoveRight()
        {
            // With only two columns, both left and right simply toggle focus.
            Swap();
            return true;
        }

        protected override bool MoveLeft()
        {
            Swap();
            return true;
        }

        protected override bool MoveDown()
        {
            return _menuList.MoveDown();
        }

        protected override bool MoveUp()
        {
            return _menuList.MoveUp();
        }
    }

    public struct ScanData
    {
        string _name;
        int _blocks;
        public string Text { get { return _name; } set { _name = value; } }
        public int Blocks { get { return _blocks; } set { _blocks = value; } }
    }

    /// <summary>
    /// Menu row showing a result's name and its share of the current total, right-aligned at
    /// lineWidth.
    /// </summary>
    public class GroundScanEntry : Text
    {
        const string Line = "--";
        string _scanResults; readonly float lineWidth; Vector2 _lineOffset;
        public ScanData Data { get; private set; }

        public int Blocks { get; set; }
        public bool Disabled { get; set; }

        public GroundScanEntry(SpriteFont font, ScanData data, int blocks, float width)
            : base(font, data.Text)
        {
            this.Data = data;
            this.lineWidth = width;
            Blocks = blocks;
            UpdateData();
        }

        public void UpdateData()
        {
            // Truncated percentage: 4 of 600 blocks gives 0.66, shown as TRACE; 150 of 600 gives
            // 25%.
            var per = (int)((Data.Blocks / (double)Blocks) * 100);
            this._scanResults = per == 0 ? "TRACE" : String.Format("{0}%", per);
            if (Disabled)
                _scanResults = Line;
            var v = Font.MeasureString(_scanResults);
            // The offset makes the value's text end at lineWidth from the row's start.
            _lineOffset = new Vector2(lineWidth - v.X, 0);
        }

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            var spriteBatch = screen.SpriteBatch;
            spriteBatch.DrawShadowString(Font, Text, Position, TextColor, screen.TransitionAlpha);
            spriteBatch.DrawShadowString(Font, _scanResults, Position + _lineOffset, TextColor, screen.TransitionAlpha);
        }
    }

}
