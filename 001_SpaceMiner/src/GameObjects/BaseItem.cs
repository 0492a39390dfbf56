/*
 * Defines the shared behaviour of game items, which can sit in a player's inventory or lie dropped
 * in the world. While dropped, Update moves the item with damping, gravity and ground checks, and
 * Draw renders it as a scaled crate. The float fPosition is the real position, and Update and
 * UnPack copy it into the integer Position after each change. The item state goes out and comes
 * back in two ways: as XML attributes (Serialize/Deserialize) and as a compact binary record
 * (Pack/UnPack). Join, Combine, Split and Remove keep stack counts within MaxAmount.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using System.Xml.Linq;
using Prilerel;
using Prilerel.Audio;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
  public abstract class BaseItem : INetworkObject
  {
    public const string XmlClassName = "ClassName";
    private const string XmlName = "Name";
    private const string XmlDamage = "Damage";
    private const string XmlHotbar = "HBItem";
    private const string XmlCount = "Amount";
    private const string XmlRotation = "Rotation";
    private const string XmlDropPosition = "DropPosition";
    private const string XmlGenItemCount = "GenAmount";
    /// <summary>
    /// Upper bound for Amount on stackable items; MaxAmount is 1 for anything with CanStack false.
    /// </summary>
    public const int MaxStackSize = 100;


    #region Private Variables
    private VoxelType m_VoxelType;
    private int m_NetworkId = 0;
    private short m_ItemId;

    private string m_Name;
    private bool m_Hotbar;
    private bool m_Dropable = true;
    private Vector3i m_Position;
    private DateTime m_Expiration;

    private Vector3 m_fPosition;
    private Vector3 m_Velocity;
    private float m_Rotation;
    private Player m_Owner;

    private bool m_HasModelIcon = false;
    private float damage = 0;
    private bool m_CanStack = false;
    private int m_Amount = 1;
    #endregion

    #region INetworkObject
    public int NetworkId
    {
      get { return m_NetworkId; }
      set { m_NetworkId = value; }
    }
    #endregion

    #region Properties
    public short ItemId
    {
      get { return m_ItemId; }
      set { m_ItemId = value; }
    }

    public string Name
    {
      get { return m_Name; }
      set { m_Name = value; }
    }

    public virtual String DrawName
    {
      get { return Name; }
    }

    public bool HotbarItem
    {
      get { return m_Hotbar; }
      protected set { m_Hotbar = value; }
    }

    public bool Droppable
    {
      get { return m_Dropable; }
      protected set { m_Dropable = value; }
    }

    public Vector3i Position
    {
      get { return m_Position; }
      set { m_Position = value; }
    }

    public Vector3 Location
    {
      get { return Position.asVector3(); }
    }

    public DateTime Expiration
    {
      get { return m_Expiration; }
      set { m_Expiration = value; }
    }

    /// <summary>
    /// Default lifetime of 1440 minutes; subclasses may override it.
    /// </summary>
    public virtual Int32 ExpirationMinutes
    {
      get { return (24 * 60); }    // 1 day
    }

    public Vector3 fPosition
    {
      get { return m_fPosition; }
      set { m_fPosition = value; }
    }

    public Vector3 Velocity
    {
      get { return m_Velocity; }
      set { m_Velocity = value; }
    }

    public float Rotation
    {
      get { return m_Rotation; }
      set { m_Rotation = value; }
    }

    public Player Owner
    {
      get { return m_Owner; }
      protected set { m_Owner = value; }
    }

    public bool HasModelIcon
    {
      get { return m_HasModelIcon; }
      protected set { m_HasModelIcon = value; }
    }

    /// <summary>
    /// Returns -1 unless a subclass overrides it.
    /// </summary>
    public virtual float NormalizedAmount
    {
      get { return -1; }
    }
    #endregion


    #region GameWorld Properties

    protected GameWorld GameWorld
    {
      get { return GameWorld.GAMEWORLD; }
    }

    #endregion


    #region Public Functions
    public virtual void SetOwner(Player player)
    {
      Owner = player;
    }

    /// <summary>
    /// Called after the item has been added to the game.
    /// </summary>
    public virtual void Initialize()
    {
    }

    /// <summary>
    /// Skips all physics when there is no world or the item sits in an error voxel. If the point
    /// 0.15 below the item is not walkable, the item is resting on something, so it stops, and the
    /// sound plays only on the frame it comes to rest. Otherwise gravity acts on the damped
    /// velocity. A step that would end inside a voxel is dropped, and a small upward velocity lets
    /// later frames climb back out.
    /// </summary>
    public void Update(GameTime time)
    {
      if(this.GameWorld == null) { return; }
      //Physics
      if(GameWorld.IsErrorVoxel(fPosition)) { return; }

      Vector3 velocity = Velocity * 0.99f;
      if(!GameWorld.IsWalkable(fPosition + (Vector3.Down * 0.15f)))
      {
        if(Velocity != Vector3.Zero)
          AudioManager.PlayCue(SoundType.HandgunLoad);
        Velocity = Vector3.Zero;
      }
      else
      {
        bool slowDown = false;
        Velocity = GravityUtility.ApplyGravity(new Vector3d(fPosition), velocity, Vector3.Down * 0.5f, (float)time.ElapsedGameTime.TotalSeconds, out slowDown);
        Vector3 newLocation = fPosition + Velocity * (float)time.ElapsedGameTime.TotalSeconds;
        if(!GameWorld.IsWalkable(newLocation))    //if we're in a voxel keep trying to revover
          Velocity = Vector3.Up * 0.01f;
        else
          fPosition = newLocation;
      }
      // Keeps the integer voxel position in step with the float position after every frame that
      // gets this far.
      Position = new Vector3i(fPosition);

      // Spins the item at 5 radians per second only while it is moving.
      if(Velocity != Vector3.Zero)
        Rotation += 5 * (float)time.ElapsedGameTime.TotalSeconds;
    }

    public void Draw(Matrix mView, Matrix mProjection, Vector3 cameraPosition, GameTime gameTime, float brightness)
    {
      var model = Prilerel.Primitive.BaseModel.GetModel("CRATE");
      // Translates by fPosition minus cameraPosition, so the model is placed relative to the
      // camera rather than in absolute world space.
      Matrix m = Matrix.CreateScale(0.2f * model.ScaleNorm) * Matrix.CreateRotationY(Rotation) * Matrix.CreateTranslation(fPosition-cameraPosition);
      Vector3 temp = Vector3.Transform(new Vector3(0, 0.1f, 0), Player.PlayerOne.PlayerController.Camera.cameraRotation);
       Vector3 light = Vector3.Normalize(Player.PlayerOne.PlayerController.Camera.LookVector + Player.PlayerOne.PlayerController.PersonalDown * 0.2f);
      Vector4 lightColor;
      float spotLevel;
      lightColor = Player.PlayerOne.GetLightColor(out spotLevel);
      
      model.Render(mView, mProjection, m,
        SpaceMiner.GameWorld.GAMEWORLD.LightDir, GameWorld.DayLightLevel(),
        1,
        gameTime, 
        light, 
        temp, lightColor, 
        spotLevel, 
        1,       //Hightlight 
        false, 
        brightness, 
        GameWorld.LightLevel(Position.asVector3()));
    }

    public float Damage
    {
      get { return damage; }
      private set { damage = value; }
    }

    public void Repair()
    {
      Damage = 0;
      if(Owner != null)
        Owner.UpdateRadResistance();
    }

    /// <summary>
    /// Adds to the existing damage instead of replacing it, then clamps the total to 0..100; for
    /// example, 90 followed by 20 gives 100, and a negative amount lowers the damage but never
    /// below 0.
    /// </summary>
    public virtual void SetDamage(float amount)
    {
      Damage += amount;
      Damage = MathHelper.Clamp(Damage, 0, 100);
    }

    /// <summary>
    /// Use the Item
    /// </summary>
    /// <param name="player">the player procesing the item</param>
    /// <param name="gameTime">The time of the game state</param>
    /// <param name="deltaTime">Time since last call</param>
    /// <param name="isPrimary">Is this the primary action</param>
    /// <param name="pressState">pressed == KeyDown JustPressed= Clock for repeat support</param>
    /// <returns>true if item is used or false if no use or no action bar icon</returns>
    public virtual bool Activate(Player player, GameTime gameTime, float deltaTime, bool isPrimary, PressState pressState, out bool remove)
    {
      // Base behaviour gives only a click sound, never asks for removal and reports the item as
      // unused.
      AudioManager.PlaySound(SoundType.Click1);
      remove = false;
      return false;
    }

    /// <summary>
    /// Called when the player picks this up.
    /// </summary>
    /// <param name="player"></param>
    public virtual void Pickup(Player player)
    {

    }

    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// Initialize runs on the fresh clone before ItemId is copied over from this item.
    /// </summary>
    public BaseItem CloneItem()
    {
      var item = Clone();
      item.Initialize();
      item.ItemId = ItemId;
      return item;
    }

    protected abstract BaseItem Clone();
    #endregion


    #region Serialization

    protected string ClassName
    {
      get { return this.GetType().Name; }
    }

    public BaseItem()
    {
      Droppable = true;
      CanStack = false;
      Amount = 1;
    }

    public XElement Serialize()
    {
      return Serialize("Item");
    }

    /// <summary>
    /// Writes an attribute only when it differs from the default Deserialize uses: the hotbar flag
    /// only when false (read default true), Amount only above 1 (read default 1), and NetworkId
    /// only when positive. DropPosition is written only when the element is named "DropItem".
    /// </summary>
    public virtual XElement Serialize(string elementName)
    {
      XElement element = new XElement(elementName
        , new XAttribute(XmlClassName, ClassName)
        , new XAttribute(XmlName, Name)
        , new XAttribute(XmlDamage, Damage)
        , new XAttribute(XmlRotation, Rotation));
      if(elementName == "DropItem")
        element.Add(new XAttribute(XmlDropPosition, fPosition.Serialize()));
      if(!HotbarItem)
        element.Add(new XAttribute(XmlHotbar, HotbarItem));
      if(Amount > 1)
        element.Add(new XAttribute(XmlCount, Amount));
      if(NetworkId > 0)
        element.Add(new XAttribute("NetworkId", NetworkId));
      return element;
    }

    public virtual void Deserialize(XElement element)
    {
      Name = XmlUtils.GetAttribute(element, XmlName, "Undefined");
      Damage = XmlUtils.GetFloatAttribute(element, XmlDamage, 0);
      HotbarItem = XmlUtils.GetBoolAttribute(element, XmlHotbar, true);
      Amount = XmlUtils.GetIntAttribute(element, XmlCount, 1); 
      Rotation = XmlUtils.GetFloatAttribute(element, XmlRotation, 0);
      string posAttr = XmlUtils.GetAttribute(element, XmlDropPosition);
      if(!string.IsNullOrEmpty(posAttr))
        fPosition = Parse((XmlUtils.GetAttribute(element, XmlDropPosition)));
      // A positive GenAmount attribute overrides whatever Amount was read above.
      int count = XmlUtils.GetIntAttribute(element, XmlGenItemCount, 0);
      if(count > 0)
        Amount = count;

      NetworkId = XmlUtils.GetIntAttribute(element, "NetworkId", 0);
    }

    /// <summary>
    /// Expects three '|'-separated floats, as in "1|2|3" giving (1,2,3). Any other count of parts,
    /// or empty text, gives the zero vector, and a part that fails to parse leaves that axis at 0.
    /// </summary>
    protected static Vector3 Parse(string text)
    {
      Vector3 tempPos = new Vector3();
      if(string.IsNullOrEmpty(text))
        return tempPos;
      string[] values = text.Split('|');
      if(values.Length == 3)
      {
        Single.TryParse(values[0], out tempPos.X);
        Single.TryParse(values[1], out tempPos.Y);
        Single.TryParse(values[2], out tempPos.Z);
      }
      return tempPos;
    }
    #endregion


    #region Generic Methods
    protected string GetDamage()
    {
      string value;
      // Maps the 0..100 damage onto six bands; for example, 45 falls below 80 and reads "Major".
      if(Damage < 1)
        value = "None";
      else if(Damage < 20)
        value = "Mild";
      else if(Damage < 40)
        value = "Moderate";
      else if(Damage < 80)
        value = "Major";
      else if(Damage < 95)
        value = "Critical";
      else
        value = "Useless";
      return string.Format("Damage: {0}", value);
    }

    public virtual string GetInformation(bool withName)
    {
      return withName ? string.Format("Item: {0}\n", Name) : string.Empty;
    }

    protected void ShowTutorial(TutorialTypes tutorialType)
    {
      if(this.GameWorld != null)
        GameWorld.ShowTutorial(tutorialType);
    }
    #endregion


    #region Network
    /// <summary>
    /// Field order here must match UnPack. UnPack starts reading at NetworkId, so the ItemId
    /// written first must be consumed before UnPack is called. Damage is scaled from 0..100 onto a
    /// byte: 50 becomes Math.Round(127.5) = 128, which UnPack turns back into about 50.2.
    /// </summary>
    public virtual void Pack(DynamicCustomBinaryBuffer buffer)
    {
        
      buffer.Write(ItemId);
      buffer.Write(NetworkId);
      buffer.Write(fPosition);
      // The cast keeps only the low byte, so Amount round-trips intact only from 0 to 255.
      buffer.Write((Byte)Amount);
      buffer.Write((byte)Math.Round(Damage * 255 / 100));
      buffer.Write(Rotation);
    }

    public virtual void UnPack(DynamicCustomBinaryBuffer buffer)
    {
      NetworkId = buffer.ReadInt32();
      fPosition = buffer.ReadVector3();
      Position = new Vector3i(fPosition);
      Amount = buffer.ReadByte();
      // Restores damage on the 0 to 100 scale that SetDamage uses.
      Damage = buffer.ReadByte() * 100 / 255f;
      Rotation = buffer.ReadFloat();
    }
    #endregion


    #region Inventory
    /// <summary>
    /// Controls whether Join merges anything, whether Remove takes any amount, and whether
    /// MaxAmount is 100 or 1.
    /// </summary>
    public bool CanStack
    {
      get { return m_CanStack; }
      protected set { m_CanStack = value; }
    }
    public int Amount
    {
      get { return m_Amount; }
      set { m_Amount = value; }
    }
    public int MaxAmount
    {
      get { return CanStack ? MaxStackSize : 1; }
    }
    public virtual VoxelType VoxType
    {
      get { return m_VoxelType; }
      set { m_VoxelType = value; }
    }

    /// <summary>
    /// Merges only when this stack can stack, is below the maximum, and both stacks share the same
    /// Name. It moves everything across, then hands back any overflow; for example, 70 joined with
    /// 50 gives this stack 100 and leaves 20 in joinStack. The returned object is always joinStack
    /// itself, holding whatever did not fit.
    /// </summary>
    public BaseItem Join(BaseItem joinStack)
    {
      if(CanStack && Amount < MaxStackSize
          && joinStack.IsStackable() && Name == joinStack.Name)
      {
        Amount += joinStack.Amount;
        joinStack.Amount = 0;
        if(Amount > MaxStackSize)
        {
          joinStack.Amount = Amount - MaxStackSize;
          Amount = MaxStackSize;
        }
      }
      return joinStack;
    }

    public bool Combine(BaseItem combine)
    {
      // True only when the whole other stack was absorbed; a null argument or a rejected join,
      // which leaves the other stack's count unchanged, gives false.
      return combine != null && Join(combine).Amount == 0;
    }

    /// <summary>
    /// Produces clones of at most MaxAmount each; for example, a stackable Amount of 250 gives 100,
    /// 100 and 50, and a non-stackable Amount of 3 gives three items of 1. The do-while always
    /// yields at least one clone, even when Amount is 0.
    /// </summary>
    public System.Collections.Generic.IEnumerable<BaseItem> Split()
    {
      var list = new System.Collections.Generic.List<BaseItem>();
      int count = Amount;
      do
      {
        var item = CloneItem();
        item.Amount = Math.Min(count, MaxAmount);
        count -= MaxAmount;
        list.Add(item);
      }
      while(count > 0);
      return list;
    }

    /// <summary>
    /// Returns the part of the request that this stack could not cover; for example, taking 50 from
    /// 30 empties the stack and returns 20. Non-stackable items are left untouched, and the full
    /// amount comes back.
    /// </summary>
    public int Remove(int amount)
    {
      if(CanStack)
      {
        if(amount > Amount)
        {
          amount -= Amount;
          Amount = 0;
        }
        else
        {
          Amount -= amount;
          amount = 0;
        }
      }
      return amount;
    }
    #endregion

  }
}
