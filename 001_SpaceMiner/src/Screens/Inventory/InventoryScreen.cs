/*
 * Runs a popup inventory screen in which the player moves items between the backpack, hotbar,
 * avatar, gear slots and external storage panels, using a controller or the mouse. LoadContent
 * places every panel relative to the centred background, adds each one to _inventory and chooses
 * the panel that starts with the cursor. Drawing, mouse hit-testing and directional navigation all
 * walk that list in order. Moving an item takes two steps: the first Select picks it up and
 * remembers its source panel, and the second puts it back, swaps it, merges stacks or sends it to
 * external storage. Dropped items are collected while the screen is open and passed to the player
 * on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.InventoryDisplay;
using SpaceMiner.Screens.Inventory;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens.Inventory
{
	/// <summary>
	/// ExternalStorage is given this screen as its Handler, and UpdateBackpack is implemented under
	/// the IExtStorageHandler region.
	/// </summary>
	public class InventoryScreen : MenuScreen, IExtStorageHandler
	{
		SpriteFont smallFont = GameFonts.SmallFont;
		SpriteFont normalFont = GameFonts.SmallFont;
		Texture2D _backgroundTexture = StaticResources.InventoryBackground;
		Rectangle _titleSafeArea;
		Texture2D _footer;
		Rectangle _backgroundRect;
		HotbarStorage _externalBag;
		ExternalStorage _externalStorage;
		StorageSlots _storageSlots;
		readonly List<IInventory> _inventory = new List<IInventory>();
		private InventoryBlock _playerBackpack;
		private InventoryItems _inventoryItems;
		Vector2 _footerPos;
		Vector2 _footerSize;
		Texture2D _leftButton;
		Texture2D _rightButton;
		Texture2D _yButton;
		Texture2D _xButton;
		Vector2 _buttonPos;
		Vector2 _buttonYPos;
		Vector2 _buttonNPos;
		Vector2 _buttonXPos;

		/// <summary>
		/// Layout in reference coordinates, relative to the background's top-left corner;
		/// LoadContent offsets each one once by the background position plus (40, 45). The storage
		/// slot width works out to (88*2+2)*1 = 178.
		/// </summary>
		Rectangle _playerRect = new Rectangle(235, 100, 488, 126);
		Rectangle _hotbarRect = new Rectangle(235, 510, 488, 40);
		Rectangle _avatarRect = new Rectangle(760, 100, 90, 450);
		Rectangle _storageSlotsRect = new Rectangle(20, 100, (int)((88 * 2 + 2) * 1), 280);
		Rectangle _selectedInventoryRect = new Rectangle(50, 424, 113+6, 126);
		Rectangle _externalBagRect = new Rectangle(235, 265, 488, 216);
		Rectangle _desciptionRect = new Rectangle(235, 32, 488, 20);
		/// <summary>
		/// At most one animator per InventoryBlock, created on the first HandleStorage call for
		/// that block; Update advances only the animators that are currently animating.
		/// </summary>
		readonly List<InventoryAnimator> _inventoryAnimators = new List<InventoryAnimator>();
		/// <summary>
		/// Items removed with the drop input are held here and are only handed to the player in
		/// ExitScreen.
		/// </summary>
		readonly List<BaseItem> _droppedItems = new List<BaseItem>();

		private readonly InformationScreen _informationScreen = new InformationScreen();

		/// <summary>
		/// Panel under the mouse pointer; it gets an extra highlight pass in DrawScreen, and the
		/// bumper buttons scroll it.
		/// </summary>
		private IInventory _mouseOverInventory;
		/// <summary>
		/// Panel that has the cursor now, while _sourceInventory is the panel the held item
		/// (_selectedItem) was picked up from; both are non-null only mid-move.
		/// </summary>
		private IInventory _selectedInventory;
		private IInventory _sourceInventory;
		private BaseItem _selectedItem;
		/// <summary>
		/// Item whose name is drawn at _infoPos: the held item if there is one, otherwise the
		/// scanned item; recomputed by UpdateInfo.
		/// </summary>
		private BaseItem _sourceItem;
		private readonly Player _player;
		private Vector2 _infoPos;
		private CameraOrthoGraphic _cameraOrthoGraphic = new CameraOrthoGraphic();
		private Containment _selectedContainment;
		/// <summary>
		/// Offset of the grab point inside the clicked slot, captured on click; DrawScreen adds the
		/// pointer position to it so the held item follows the mouse.
		/// </summary>
		private Rectangle _mouseItemRect;

		public InventoryScreen(Player player)
		{
			_player = player;
			// A popup that fades in over half a second and closes instantly.
			IsPopup = true;
			TransitionOnTime = TimeSpan.FromSeconds(0.5f);
			TransitionOffTime = TimeSpan.Zero;
			AudioManager.StopSound(SoundType.EngineNoise);
		}

		public override void LoadContent()
		{
			_titleSafeArea = Viewport.TitleSafeArea;

			_footer = Content.Load<Texture2D>("ButtonTextures/ltrt-centriforge");

			// Holds a position, not a size: the horizontal centre and 91% of the height, e.g.
			// (640, 655.2) on a 1280x720 viewport.
			_footerSize = new Vector2(Viewport.Width / 2f, Viewport.Height * .91f);
			// Half the footer texture's size, i.e. its centre point.
			_footerPos = new Vector2(_footer.Width / 2f, _footer.Height / 2f);

			_leftButton = Content.Load<Texture2D>(@"ButtonTextures\a-select");
			_rightButton = Content.Load<Texture2D>(@"ButtonTextures\b-exit");
			_xButton = Content.Load<Texture2D>(@"ButtonTextures\x-drop");
			_yButton = Content.Load<Texture2D>(@"ButtonTextures\y-info");

			// The A and B prompts sit to the left of the footer and the X and Y prompts to its
			// right, each separated by 36 pixels; x starts far enough left to fit both left
			// buttons plus two gaps.
			float x = _footerSize.X - _footer.Width / 2f - _leftButton.Width - _rightButton.Width - 72f;
			_buttonPos = new Vector2(x, _footerSize.Y - _leftButton.Height / 2f);

			x += _leftButton.Width + 36f;
			_buttonYPos = new Vector2(x, _footerSize.Y - _rightButton.Height / 2f);

			x = _footerSize.X + _footer.Width / 2f + 36f;
			_buttonNPos = new Vector2(x, _footerSize.Y - _xButton.Height / 2f);

			x += _xButton.Width + 36f;
			_buttonXPos = new Vector2(x, _footerSize.Y - _yButton.Height / 2f);

			// Centres the background in a 1280x720 reference frame, e.g. a 1200x640 texture lands
			// at (40, 40), so the panel offset point becomes (80, 85).
			_backgroundRect = new Rectangle((1280 - _backgroundTexture.Width) / 2, (720 - _backgroundTexture.Height) / 2, _backgroundTexture.Width, _backgroundTexture.Height);
			Point newPoint = new Point(_backgroundRect.X + 40, _backgroundRect.Y + 45);
			_playerRect.Offset(newPoint);
			_hotbarRect.Offset(newPoint);
			_avatarRect.Offset(newPoint);
			_storageSlotsRect.Offset(newPoint);
			_selectedInventoryRect.Offset(newPoint);
			_externalBagRect.Offset(newPoint);
			_desciptionRect.Offset(newPoint);

			// One item renderer is shared by every panel and disposed in UnloadContent.
			_inventoryItems = new InventoryItems(XenoMinerFonts.SmallDigitalFont);
			Backpack backpack = _player.PersonalStore;
			// Title is "/" followed by the backpack name; UpdateBackpack rebuilds it the same way.
			_playerBackpack = new InventoryBlock(_player, backpack, _inventoryItems) { Title = string.Format("/{0}", backpack.Name) };
			_playerBackpack.Initialize(_playerRect);
			_inventory.Add(_playerBackpack);
			_externalBag = new HotbarStorage(_player, _inventoryItems) { Title = "/Hotbar" };
			_externalBag.Initialize(_hotbarRect);
			_inventory.Add(_externalBag);

			// The order of Add calls sets the draw order, with later panels drawn over earlier
			// ones, and the order in which mouse hit-testing and GetClosest visit the panels.
			Avatar avatar = new Avatar(_player, _inventoryItems, this);
			avatar.LoadContent(Content);
			avatar.Initialize(_storageSlotsRect);
			_inventory.Add(avatar);

			_storageSlots = new StorageSlots(_player, _inventoryItems);
			_storageSlots.LoadContent(Content);
			InitializeStorageSlots(_storageSlots);
			_inventory.Add(_storageSlots);

			//Determine external bag class
			_externalStorage = new ExternalStorage(_player.GetExternalStorage(true), _inventoryItems) {Handler = this};
			_externalStorage.Initialize(_avatarRect);
			_externalStorage.SelectedContainment = SelectedContainment;

			// Setup returns one block per external container; they get a dark background and are
			// listed before the ExternalStorage panel itself.
			IEnumerable<InventoryBlock> extInventorys = _externalStorage.Setup(_externalBagRect);
			foreach (InventoryBlock externalStorageInventory in extInventorys)
			{
				externalStorageInventory.SetBackground(StaticResources.ItemDarkBackground, StaticResources.ItemSelect);
				_inventory.Add(externalStorageInventory);
			}

			_inventory.Add(_externalStorage);
			_externalStorage.OpenFirst();

			// The cursor starts in the opened external block when a containment is selected,
			// otherwise in the backpack. If a containment exists but no block is open, no panel is
			// selected, and the first Move falls back to the backpack.
			if (_externalStorage.SelectedContainment != null)
			{
				InventoryBlock extInventory = _externalStorage.OpenInventory;
				if (extInventory != null)
				{
					extInventory.Reset();
					_selectedInventory = extInventory;
				}
			}
			else
			{
				_playerBackpack.Reset();
				_selectedInventory = _playerBackpack;
			}

			_informationScreen.Visible = false;
			_informationScreen.Position = new Vector2(419, 167);
			_informationScreen.LoadContent(Content);

			_infoPos = new Vector2(523, 114);
			UpdateInfo();

			CloseButton closeButton = new CloseButton(this) { Position = new Vector2(1013, 97) * GameScreen.Scale };
		}

		/// <summary>
		/// Initializes the slots in _selectedInventoryRect and then bottom-aligns them in it: with
		/// a height of 60, Y becomes the rect's bottom minus 60. UpdateBackpack calls this again
		/// after new gear slots are set.
		/// </summary>
		private void InitializeStorageSlots(StorageSlots storageSlots)
		{
			storageSlots.Initialize(_selectedInventoryRect);

			Rectangle rectangle = storageSlots.Bounds;
			rectangle.Y = _selectedInventoryRect.Bottom - rectangle.Height;
			storageSlots.Bounds = rectangle;
		}

		public override void UnloadContent()
		{
			if(_inventoryItems != null)
				_inventoryItems.Dispose();

			base.UnloadContent();
		}

		/// <summary>
		/// When there is no game world the whole update is skipped, including base.Update.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			GameWorld world = GameWorld.GAMEWORLD;
			if (world == null)
				return;

			world.tutorials.Update(gameTime);
			world.tutorials.ShowTutorial(TutorialTypes.Inventory, ControllingPlayer);

			IEnumerable<InventoryAnimator> animating = from i in _inventoryAnimators where i.IsAnimating() select i;
			foreach (InventoryAnimator inventoryAnimator in animating)
				inventoryAnimator.Update(gameTime);
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// Layers, bottom to top: background, item name, every panel's contents, every panel's
		/// selection, the mouse-over highlight, the item held on the pointer, then the information
		/// view.
		/// </summary>
		protected override void DrawScreen(GameTime gameTime)
		{
			var fadeColor = Color.White * TransitionAlpha;

			SpriteBatch.Draw(_backgroundTexture, _backgroundRect, Scale, fadeColor);

			if (_sourceItem != null)
				SpriteBatch.DrawString(normalFont, _sourceItem.Name, _infoPos, Scale, fadeColor);

			foreach (IInventory iInventory in _inventory)
			{
				if (iInventory.Visible)
					iInventory.Draw(SpriteBatch, smallFont, TransitionAlpha, gameTime);
			}

			// A separate second pass ensures that no panel's contents cover another panel's
			// selection highlight.
			foreach (IInventory iInventory in _inventory)
			{
				if (iInventory.Visible)
					iInventory.DrawSelected(SpriteBatch, smallFont, TransitionAlpha, gameTime);
			}

			if (_mouseOverInventory != null)
				_mouseOverInventory.DrawSelected(SpriteBatch, TransitionAlpha);

			if (!IgnoreMouse && _selectedItem != null)
			{
				var mouseRect = _mouseItemRect;
				// The pointer is in screen pixels, so it is divided by Scale to reach reference
				// coordinates before the grab offset is added.
				mouseRect.X += (int)(MousePos.X / Scale);
				mouseRect.Y += (int)(MousePos.Y / Scale);
				SpriteBatch.Draw(StaticResources.ItemLightBackground, mouseRect, Scale, fadeColor);
				SpriteBatch.Draw(StaticResources.ItemScan, mouseRect, Scale, Color.Red * TransitionAlpha);
				_inventoryItems.Draw(SpriteBatch, _selectedItem, mouseRect, TransitionAlpha, true, 500f, gameTime);
			}

			if (_informationScreen.Visible)
				_informationScreen.Draw(SpriteBatch, gameTime);
		}

		/// <summary>
		/// Mouse input is handled first and, if it is consumed, nothing else runs. Cancel steps
		/// down through three actions: release the held item, close the information view, then
		/// leave the screen.
		/// </summary>
		public override void HandleInput(GameTime gameTime, InputState input)
		{
			if (input == null)
				return;

			// Look up inputs
			PlayerIndex controller;

			GameWorld world = GameWorld.GAMEWORLD;
			if (world == null)
				return;

			if (HandleMouse(gameTime, input))
				return;

			// The user can cancel a held item, close the information view or leave the screen.
			if (input.IsMenuCancel(ControllingPlayer, out controller))
			{
				if (Deselect())
					return;

				if (_informationScreen.Visible)
				{
					_informationScreen.Visible = false;
					return;
				}

				Close();
			}
			else
			{
				// While the information view is open, every input except cancel is ignored.
				if (_informationScreen.Visible)
					return;

				if (input.NextMenu(ControllingPlayer) || input.PreviousMenu(ControllingPlayer))
				{
					// The bumpers scroll the panel under the mouse if it can scroll (next is Up);
					// otherwise they switch to the crafting screen with no transitions.
					if (_mouseOverInventory != null && _mouseOverInventory.CanScroll)
					{
						_mouseOverInventory.Scroll(input.NextMenu(ControllingPlayer)? Direction.Up : Direction.Down);
					}
					else
					{
						AudioManager.PlaySound(SoundType.SelectMiner); //ScreenSound
						TransitionOffTime = TimeSpan.Zero;
						CraftingScreen screen = new CraftingScreen(Player.PlayerOne, 0, true)  { TransitionOnTime = TimeSpan.Zero };
						AddScreen(screen, true);
					}
				}
				else if (input.IsMenuRightHeld(ControllingPlayer))
					Move(Direction.Right);
				else if (input.IsMenuLeftHeld(ControllingPlayer))
					Move(Direction.Left);
				else if (input.IsMenuDownHeld(ControllingPlayer))
					Move(Direction.Down);
				else if (input.IsMenuUpHeld(ControllingPlayer))
					Move(Direction.Up);
				else
				{
					if (_selectedInventory != null)
					{
						if (input.IsScrollUp(ControllingPlayer))
							Scroll(Direction.Up);
						else if (input.IsScrollDown(ControllingPlayer))
							Scroll(Direction.Down);
						else if (input.IsMenuSelect(ControllingPlayer, out controller))
							Select();
						else if (input.IsMenuEdit(ControllingPlayer, out controller))
						{
							// The information view shows the held item, or if nothing is held, the
							// item under the cursor.
							BaseItem item = _selectedItem ?? _selectedInventory.CurrentScan;
							if (item != null)
							{
								_informationScreen.Item = item;
								_informationScreen.Visible = true;
							}
						}
						else if(input.IsDrop(ControllingPlayer.Value))
						{
							// With an item held, drop only cancels the hold; otherwise the slot's
							// item is removed and queued, and a null result plays the reject
							// sound.
							if (_selectedItem != null)
							{
								Deselect();
								return;
							}
							BaseItem itemToDrop = _selectedInventory.Remove();
							AddToDrop(itemToDrop);
						}
					}
				}
			}
		}

		#region MouseHandling

		/// <summary>
		/// Clears the selection and then hit-tests each visible, scannable AbstractInventory,
		/// converting the point to panel-local coordinates. Panels the pointer is not over get
		/// ScanIndex -1 to clear their cursor. When a slot is hit the input is consumed on a move
		/// or click, and a click also performs Select; otherwise the base menu handles it.
		/// </summary>
		protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
		{
			Vector2 mousePos = MousePos / Scale;
			Point mousePoint = new Point((int) mousePos.X, (int) mousePos.Y);

			_selectedInventory = null;
			_mouseOverInventory = null;

			bool select = false;
			foreach (var iInventory in _inventory)
			{
				AbstractInventory inventory = iInventory as AbstractInventory;
				if (inventory == null)
					continue;

				if (iInventory.Visible && iInventory.CanScanTo)
				{
					Rectangle inventoryBounds = iInventory.Bounds;
					if (inventoryBounds.Contains(mousePoint))
					{
						_mouseOverInventory = iInventory;

                        mousePoint.X -= inventoryBounds.X;
                        mousePoint.Y -= inventoryBounds.Y;
						select = inventory.Select(mousePoint);
						if (select)
						{
							if (_selectedInventory != inventory)
							{
								_selectedInventory = inventory;
								// Entering a new panel refreshes its cursor, including the item
								// held on the pointer.
								inventory.ResetMouse(_selectedItem);
							}

							if (clicked)
								_mouseItemRect = inventory.GetOffset(mousePoint);
						}
						continue;
					}
				}
				inventory.ScanIndex = -1;
			}
			
			UpdateInfo();

			if (select)
			{
				if (clicked)
					Select();

				return MouseMoved || clicked;
			}

			_selectedInventory = null;

			return base.HandleMouseMenu(gameTime, clicked);
		}

		#endregion

		/// <summary>
		/// A null item, meaning nothing was removed, plays the reject sound instead of queueing.
		/// </summary>
		private void AddToDrop(BaseItem itemToDrop)
		{
			if (itemToDrop == null)
			{
				PlayRejectSound();
				return;
			}
			_droppedItems.Add(itemToDrop);
		}

		/// <summary>
		/// Returns false when no item is held, which lets the cancel input go on to close the
		/// information view or the screen.
		/// </summary>
		private bool Deselect()
		{
			if (_sourceInventory != null)
			{
				_sourceInventory.ResetSelection(null);
				if (_selectedInventory != null)
					_selectedInventory.ResetSelection(null);
                _sourceInventory = null;
				_selectedItem = null;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Any directional input switches to controller mode. Inside a panel, Move shifts the
		/// cursor; at its edge the nearest panel in that direction is searched for repeatedly until
		/// one accepts entry through Reset with the entry bounds, the held item and the direction.
		/// GetClosest moves selectedBounds on each pass.
		/// </summary>
		private void Move(Direction direction)
		{
			IgnoreMouse = true;
			if (_selectedInventory == null)
			{
				_selectedInventory = _playerBackpack;
				_playerBackpack.ScanIndex = 0;
			}
			else
			{
				Rectangle selectedBounds;
				// If can't move in that direction
				if (!_selectedInventory.Move(direction, out selectedBounds))
				{
					IInventory lastSelected;
					do
						lastSelected = GetClosest(ref selectedBounds, direction);
					while (!lastSelected.Reset(selectedBounds, _selectedItem, direction));
					_selectedInventory = lastSelected;
				}
			}
			AudioManager.PlaySound(SoundType.MenuScroll);
			UpdateInfo();
		}

		private void UpdateInfo()
		{
			_sourceItem = _selectedItem;
			if (_sourceItem == null)
				_sourceItem = _selectedInventory != null ? _selectedInventory.CurrentScan : null;
		}

		/// <summary>
		/// Finds the visible, scannable panel with the smallest gap in the given direction from the
		/// centre of selectedBounds. If none is found, selectedBounds jumps to the far edge of the
		/// background and the search repeats. Moving Up from the top panel sets Y to the
		/// background's bottom, so the lowest panel is chosen, which wraps the cursor around. The
		/// bounds are then snapped to the chosen panel's entry edge.
		/// </summary>
		private IInventory GetClosest(ref Rectangle selectedBounds, Direction direction)
		{
			float dist = float.MaxValue;
			IInventory inventory = null;

            while (inventory == null)
            {
                Vector2 pos = new Vector2(selectedBounds.X + selectedBounds.Width / 2, selectedBounds.Y + selectedBounds.Height / 2);
                foreach (IInventory i in _inventory.Where(i => i.Visible && i.CanScanTo))
                {
                    float c = GetScanDistance(i, pos, direction);
                    if (c >= dist)
                        continue;

                    dist = c;
                    inventory = i;
                }
                if (inventory == null)
                    MovePosition(_backgroundRect, ref selectedBounds, direction);
            }

            MovePosition(inventory.Bounds, ref selectedBounds, direction);

            return inventory;
		}

		/// <summary>
		/// Inflate(0, 40) extends a panel 40 pixels above and below. A panel counts only if it lies
		/// entirely in the given direction and overlaps the source on the other axis; otherwise
		/// MaxValue excludes it. Moving Down from y=200 to a panel at Y=300 gives 260-200 = 60.
		/// </summary>
		private float GetScanDistance(IInventory inventory, Vector2 sourcePos, Direction direction)
		{
			Rectangle bounds = inventory.Bounds;
			bounds.Inflate(0, 40);
			float dist = float.MaxValue;
			switch (direction)
			{
				case Direction.Up:
					if (sourcePos.Y > bounds.Bottom && sourcePos.X >= bounds.X && sourcePos.X <= bounds.Right)
						dist = sourcePos.Y - bounds.Bottom;
					break;
				case Direction.Down:
					if (sourcePos.Y < bounds.Y && sourcePos.X >= bounds.X && sourcePos.X <= bounds.Right)
						dist = bounds.Y - sourcePos.Y;
					break;
				case Direction.Left:
					if (sourcePos.X > bounds.Right && sourcePos.Y >= bounds.Y && sourcePos.Y <= bounds.Bottom)
						dist = sourcePos.X - bounds.Right;
					break;
				case Direction.Right:
					if (sourcePos.X < bounds.X && sourcePos.Y >= bounds.Y && sourcePos.Y <= bounds.Bottom)
						dist = bounds.X - sourcePos.X;
					break;
			}
			return dist;
		}

		/// <summary>
		/// Changes only the leading coordinate, keeping size and the other axis: Up puts Y on the
		/// target's bottom, Left puts X on its right edge.
		/// </summary>
		private void MovePosition(Rectangle inventoryBounds, ref Rectangle selectedRect, Direction direction)
		{
			switch (direction)
			{
				case Direction.Up:
					selectedRect.Y = inventoryBounds.Bottom;
					break;
				case Direction.Down:
					selectedRect.Y = inventoryBounds.Y;
					break;
				case Direction.Left:
					selectedRect.X = inventoryBounds.Right;

					break;
				case Direction.Right:
					selectedRect.X = inventoryBounds.X;
					break;
			}
		}

		private void Scroll(Direction direction)
		{
			_selectedInventory.Scroll(direction);
			UpdateInfo();
		}

		/// <summary>
		/// Three cases. Selecting the source panel again puts the item back if the panel accepts
		/// it. With nothing held, the selected item is picked up and its panel recorded. Otherwise
		/// external storage takes the item, or the target's item is taken and the two are
		/// exchanged, but only if each side accepts the other's item; if not, the hold is kept and
		/// the reject sound plays.
		/// </summary>
		private void Select()
		{
			IInventory selectedInventory = _selectedInventory;
			if (selectedInventory == _sourceInventory)
			{
				if (selectedInventory.CanSelect() && selectedInventory.CanAdd(_selectedItem))
				{
					selectedInventory.Select();
					_sourceInventory = null;
					_selectedItem = null;
				}
				else
					PlayRejectSound();

				return;
			}
			if (_sourceInventory == null)
			{
                if ((_selectedItem = selectedInventory.Select()) != null)
                    _sourceInventory = selectedInventory;
				return;
			}
			if (TrySendTo(selectedInventory))
				return;
			BaseItem selectedItem = selectedInventory.Select();
			if (_sourceInventory.CanAdd(selectedItem) && selectedInventory.CanAdd(_selectedItem))
			{
				// The avatar gets a plain exchange; a Backpack coming out of it also resets the
				// source's selection.
				if (selectedInventory is Avatar)
				{
					selectedInventory.Add(_selectedItem);
					_sourceInventory.Add(selectedItem);
					if(selectedItem is Backpack)
						_sourceInventory.ResetSelection(null);
				}
				else
				{
					// A joined result with Amount 0 is treated as leaving nothing to return to the
					// source panel.
					BaseItem results = StackHelper.HandleJoin(_selectedItem, selectedItem);
					if (results != null && results.Amount == 0)
						selectedItem = null;
					_sourceInventory.Add(selectedItem);
					selectedInventory.Add(_selectedItem);
				}

				_selectedInventory.ResetSelection(null);
                _sourceInventory = null;
				_selectedItem = null;
			}
			else
			{
				selectedInventory.ResetSelection(_selectedItem);
				PlayRejectSound();
			}
		}

		/// <summary>
		/// Returns true for any ExternalStorage target, even when Execute fails, so Select never
		/// goes on to the exchange logic for it.
		/// </summary>
		private bool TrySendTo(IInventory selectedInventory)
		{
			ExternalStorage extStorage = selectedInventory as ExternalStorage;
			if (extStorage == null)
				return false;

			if (extStorage.Execute(_sourceInventory, _selectedItem))
				Deselect();
			else
				PlayRejectSound();

			return true;
		}


		#region InventoryHandler

		/// <summary>
		/// The first request for a block plays a click and creates its animator, using
		/// _externalBagRect and 750; later requests call Animate(expand) on that animator.
		/// </summary>
		public void HandleStorage(InventoryBlock inventory, bool expand)
		{
			InventoryAnimator sourceAnimator = _inventoryAnimators.FirstOrDefault(i => i.Inventory == inventory);
			if (sourceAnimator != null)
				sourceAnimator.Animate(expand);
			else
			{
				AudioManager.PlaySound(SoundType.ButtonClick);
				_inventoryAnimators.Add(new InventoryAnimator(inventory, _externalBagRect, 750));
			}
		}

		public static void PlayRejectSound()
		{
			AudioManager.PlaySound(SoundType.ButtonReject);
		}

		#endregion

		#region Implementation of IExtStorageHandler

		/// <summary>
		/// Rebinds the backpack panel and the gear slots to the new backpack, bottom-aligns the
		/// slots again, and resets the cursor if it was in the backpack.
		/// </summary>
		public void UpdateBackpack(Backpack backpack)
		{
			_playerBackpack.SetStorage(backpack);
			_playerBackpack.Title = string.Format("/{0}", backpack.Name);

			_storageSlots.SetStorage(backpack.GearSlots);
			InitializeStorageSlots(_storageSlots);
			if (_selectedInventory == _playerBackpack)
				_playerBackpack.Reset();
		}

		#endregion

		public Containment SelectedContainment
		{
			get { return _selectedContainment; }
			set { _selectedContainment = value; }
		}

		/// <summary>
		/// Pending drops are handed to the player and the list cleared before the base exit runs,
		/// so a second exit cannot drop the same items twice.
		/// </summary>
		public override void ExitScreen()
		{
			_player.Drop(_droppedItems);
			_droppedItems.Clear();
			base.ExitScreen();
		}

        private void Close()
        {
            ExitScreen();
        }
	}
}
