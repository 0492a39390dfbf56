/*
 * An inventory column that lists containers rather than items. Each Containment takes one row, and
 * Setup builds a hidden InventoryBlock for each container's contents, which is shown through
 * Handler when its row is selected. _openIndex holds the open container's row, or -1 when none is
 * open. Adding, removing and scanning items directly on this block do nothing, while Execute moves
 * the selected item into the scanned container. Initialize must run before Setup, because Setup
 * positions each sub-block from Boxes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Networking.GameState;
using SpaceMiner.Screens.Hud;
using System.Linq;
using SpaceMiner.InventoryDisplay;

namespace SpaceMiner.Screens.Inventory
{
	public class ExternalStorage : InventoryBlock
	{
		private readonly List<InventoryBlock> storageBlockList = new List<InventoryBlock>();
		private IExtStorageHandler _handler;
		private Containment _selectedContainment;
		/// <summary>
		/// -1 means that no container is open.
		/// </summary>
		private int _openIndex = -1;
		private Rectangle _expandBounds;
		public IExtStorageHandler Handler
		{
			get { return _handler; }
			set { _handler = value; }
		}

		public Containment SelectedContainment
		{
			get { return _selectedContainment; }
			set { _selectedContainment = value; }
		}
		/// <summary>
		/// Storage is sized to the container count. CanScanTo is false when there are no
		/// containers.
		/// </summary>
		public ExternalStorage(IList<Containment> storage, InventoryItems inventoryItems)
			: base(null, new Storage("External Storage", storage.Count), inventoryItems)
		{
			foreach (Containment containment in storage)
				Storage.Add(containment);
			CanScanTo = Storage.Size > 0;
		}

		/// <summary>
		/// Sub-blocks start hidden, sized to expandBounds and placed over their row box. Box
		/// positions wrap at Rows, so with 9 rows the tenth container reuses the first box. If the
		/// selected container is not found, the first row is marked open.
		/// </summary>
		public IEnumerable<InventoryBlock> Setup(Rectangle expandBounds)
		{
			_expandBounds = expandBounds;
			int boxIndex = 0;
			for (int i = 0; i < Storage.Size; ++i)
			{
				Containment containment = Storage.ItemAt(i) as Containment;
				if (containment != null)
				{
					if (containment == _selectedContainment)
						_openIndex = i;

					InventoryBlock invBlock = new InventoryBlock(null, containment.Container, Items) { Title = "/" + containment.Name, Visible = false, CanScanTo = false };
					//Initialize with the same bounds as display object
					invBlock.Initialize(_expandBounds);
					//Move to position of the container
					Rectangle box = Boxes[boxIndex++];
					box.Offset(Bounds.Location);
					invBlock.Bounds = box;

					storageBlockList.Add(invBlock);

					//Check if we need to loop back down.
					if (boxIndex == Rows)
						boxIndex = 0;
				}
			}
			if (Storage.Size > 0 && _openIndex == -1)
				_openIndex = 0;
			return storageBlockList;
		}
		/// <summary>
		/// Lays out at most 9 single-column rows, centered horizontally. With a height of 500, 3
		/// items and a CellHeight of 100, padding is (500-300)/4=50 and boxes sit at y 50, 200 and
		/// 350. When scrolling, 20 pixels at the top are reserved for the title and padding is
		/// divided by rows-1.
		/// </summary>
		public override void Initialize(Rectangle bounds)
		{
			Bounds = bounds;
			int rows = Math.Min(ItemCount, 9);
			Initialize(rows, 1);

			int rowx = (bounds.Width - CellWidth) / 2;
			bool scroll = ItemCount > rows;
			int height = Bounds.Height;
			if (scroll)
				height -= 20;
			int paddingY = (height - rows * CellHeight) / (scroll ? rows - 1 : rows + 1);
			int posx = rowx;
			int posy = paddingY;
			if (scroll)
				posy += 20;
			for (int i = 0; i < rows; i++)
			{
				Boxes[i] = new Rectangle(posx, posy, CellWidth, CellHeight);
				posy += CellHeight + paddingY;
			}
			SetScroll();
		}
		protected override Vector2 GetScale()
		{
			return Vector2.One;
		}
		public override void Draw(SpriteBatch spriteBatch, SpriteFont font, float transitionAlpha, GameTime gameTime)
		{
			base.Draw(spriteBatch, font, transitionAlpha, gameTime);

			if (_openIndex != -1)
			{
				// Converts the open row to a visible row. The highlight is drawn only when that
				// row is on screen and is not the scanned row.
				int index = _openIndex - ScrollOffset;
				if (index >= 0 && index < Rows)
				{
					if (ScanIndex != index)
					{
						Rectangle box = Boxes[index];
						box.Offset(Bounds.Location);
						spriteBatch.Draw(ItemSelect, box, GlobalHelpers.HudBlueColor * transitionAlpha);
					}

				}
			}
			if (CanScroll)
			{
				//Draw title above inventory box
				string title = ScrollTitle;
				Vector2 strVec = font.MeasureString(title);
				float titleX = Bounds.X + (Bounds.Width - strVec.X) / 2;
				spriteBatch.DrawString(font, title, new Vector2(titleX, Bounds.Y), Color.White * transitionAlpha);
			}
		}

		/// <summary>
		/// Opens the scanned container. It returns null, so nothing is picked up from this block.
		/// </summary>
		public override BaseItem Select()
		{
			//Select if we haven't already!
			if (SelectedItem == null)
				SelectStorageBox();
			return null;
		}

		public override bool CanAdd(BaseItem item)
		{
			return false;
		}

		public override void Add(BaseItem item)
		{
		}

		private Containment ScanStorage
		{
			get { return Storage.ItemAt(ScrollOffset + ScanIndex) as Containment; }
		}

		/// <summary>
		/// With no selection, this opens the scanned container. If block is that container's own
		/// sub-block, the selection is dropped. Otherwise SelectedItem moves into the scanned
		/// container when block.CanAdd(null) allows it. Returns false only when the move is refused
		/// or fails.
		/// </summary>
		public bool Execute(IInventory block, BaseItem selection)
		{
			bool result = true;
			if (selection == null)
				SelectStorageBox();
			else if (storageBlockList[ScrollOffset + ScanIndex] == block)
				SelectedItem = null;
			else
			{
				Containment containment = ScanStorage;
				if (block.CanAdd(null) && containment != null)
				{
					// result takes containment.Add's outcome. block.Add(null) and the clearing of
					// the selection happen only on success.
					if (result = containment.Add(SelectedItem))
					{
						block.Add(null);
						SelectedItem = null;
					}
				}
				else
					result = false;
			}
			return result;
		}
		private void SelectStorageBox()
		{
			int index = ScrollOffset + ScanIndex;
			// Closes a different open container before opening the scanned one.
			if (_openIndex != -1 && _openIndex != index)
				CloseStorageBox();
			_openIndex = index;
			OpenStorageBox(_openIndex, true);
		}
		/// <summary>
		/// Passing false notifies Handler without changing Visible.
		/// </summary>
		private void OpenStorageBox(int openIndex, bool show)
		{
			if (Handler == null)
				return;
			InventoryBlock block = storageBlockList[openIndex];
			if (show)
				block.Visible = true;
			block.CanScanTo = false;
			Handler.HandleStorage(block, show);
		}
		private void CloseStorageBox()
		{
			if (_openIndex == -1)
				return;
			OpenStorageBox(_openIndex, false);
			_openIndex = -1;
		}
		/// <summary>
		/// Sets ScanIndex to _openIndex so that SelectStorageBox opens that row, then sets
		/// ScanIndex to -1 to leave no row scanned.
		/// </summary>
		public void OpenFirst()
		{
			if (!storageBlockList.Any())
				return;
			ScanIndex = _openIndex;
			SelectStorageBox();
			ScanIndex = -1;
			for (int remaining = _openIndex; remaining >= Rows; remaining -= ScrollOffset)
				Scroll(Direction.Down);
		}

		public override BaseItem CurrentScan
		{
			get { return null; }
		}

		public override BaseItem Remove()
		{
			return null;
		}

		public InventoryBlock OpenInventory
		{
			// Returns null when no container is open.
			get { return _openIndex == -1 ? null : storageBlockList[_openIndex]; }
		}
	}
}
