/*
 * Saves and restores a player's camera angles, position and logged statistics as XML, through
 * overrides of BaseIO. The constructor takes a snapshot of a live player into three public
 * serializable fields and picks the file name from the network gamer tag. Deserialize(object)
 * copies loaded fields back, and Initialize then pushes them into the player's controller, camera
 * and logger. AddExternalSerialization adds a "Data" element that the player fills itself.
 * Deserialize(XElement) hands an element back to the player and then calls Remap with any stored
 * assembly version. An instance from the parameterless constructor has no player, so only the
 * field copy in Deserialize(object) works on it.
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using Prilerel;
using Prilerel.Network;
using Prilerel.Network.IO;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.Statistics;
using Prilerel.IO;



namespace SpaceMiner.IO
{
    /// <summary>
    /// Only the public Camera, Position and Attributes fields reach XmlSerializer; the private
    /// player reference is never written.
    /// </summary>
    [XmlRoot]
    public class PlayerIO : BaseIO
    {
        [XmlElement]
        public SerializerCamera Camera;

        [XmlElement]
        public Position Position;

        [XmlElement]
        public PlayerAttribs Attributes;
        
        private readonly Player player;

        /// <summary>
        /// Stays "Player" unless the constructor finds a network gamer tag for a client.
        /// </summary>
        private string fileName = "Player";


        /// <summary>
        /// Needed by XmlSerializer; leaves player, Camera, Position and Attributes null.
        /// </summary>
        public PlayerIO()
        { }

        /// <summary>
        /// With no gamer the file name is looked up through HostIO from the player's UniqueId.
        /// </summary>
        public PlayerIO(Player player)
            : this(player, null)
        { }

        public PlayerIO(Player player, PrilerelNetworkGamer gamer)
        {
            // A null player returns early, leaving every field null and the file name "Player".
            if (player == null)
            {
                return;
            }

            Camera = new SerializerCamera(player.PlayerController.Camera);
            // The Position constructor snaps each axis to a block centre, so a player at X = 3.7
            // is saved at 3.5.
            Position = new Position(player.PlayerController.Position);
            Attributes = new PlayerAttribs(player.Logger);

            this.player = player;

            // Without a gamer, a network game with a nonzero UniqueId uses the host's tag lookup.
            // With a gamer, only a non-host gamer's own tag replaces "Player", so the host keeps
            // the default name.
            if (gamer == null)
            {
                if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && player.UniqueId != 0)
                {
                    fileName = HostIO.GetGamerTag(player.UniqueId);
                }
            }
            else
            {
                if (gamer.IsHost == false)
                {
                    fileName = gamer.Gamertag;
                }
            }
        }

        /// <summary>
        /// Returns the file name, which equals a gamer tag only in the network cases chosen by the
        /// constructor and is "Player" otherwise.
        /// </summary>
        public string GetNetworkGamerTag()
        {
            return fileName;
        }

        /// <summary>
        /// Needs a player from the constructor and loaded Camera, Position and Attributes, or it
        /// throws on null. The four block-type arrays are assigned by reference, so the logger and
        /// Attributes share the same arrays after this call.
        /// </summary>
        public override void Initialize()
        {
            player.PlayerController.SetPositionOnInit(Position.GetVector3());
            player.PlayerController.Camera.UpDownRotation = Camera.UpDownRotation;
            player.PlayerController.Camera.RightLeftRotation = Camera.RightLeftRotation;
            
            player.Logger.BlockTypesAdded = Attributes.BlockTypesAdded;
            player.Logger.BlockTypesBotAdded = Attributes.BlockTypesBotAdded;
            player.Logger.BlockTypesBotRemoved = Attributes.BlockTypesBotRemoved;
            player.Logger.BlockTypesRemoved = Attributes.BlockTypesRemoved;
            player.Logger.FurthestDistanceTravelled = Attributes.FurthestDistanceTravelled;
            player.Logger.HealthLost = Attributes.HealthLost;
            player.Logger.MetersWalked = Attributes.MetersWalked;
            player.Logger.OxygenUsed = Attributes.OxygenUsed;
            player.Logger.RadsReceived = Attributes.RadsReceived;
            player.Logger.TimesJumped = Attributes.TimesJumped;
            player.Logger.TotalBlocksAdded = Attributes.TotalBlocksAdded;
            player.Logger.TotalBlocksBotAdded = Attributes.TotalBlocksBotAdded;
            player.Logger.TotalBlocksBotRemoved = Attributes.TotalBlocksBotRemoved;
            player.Logger.TotalBlocksRemoved = Attributes.TotalBlocksRemoved;
            player.Logger.TotalBotsAdded = Attributes.TotalBotsAdded;
            player.Logger.TotalDeaths = Attributes.TotalDeaths;
            player.Logger.TotalTime = Attributes.TotalTime;
            player.Logger.TimeSpentOnCeiling = Attributes.TimeSpentOnCeiling;
            player.Logger.TimeSpentOnWall = Attributes.TimeSpentOnWall;
        }

        protected override string Filename
        {
            get { return fileName; }
        }

        /// <summary>
        /// Names the element that AddExternalSerialization creates for the player's own data.
        /// </summary>
        protected override string XmlItems
        {
            get { return "Data"; }
        }

        protected override bool AdditionalSave
        {
            get { return true; }
        }

        protected override void AddExternalSerialization(XElement root)
        {
            // The element joins the root before the player writes into it, so the player's data
            // lands under root/Data.
            XElement elem = new XElement(XmlItems);
            root.Add(elem);

            player.Serialize(elem);
        }

        /// <summary>
        /// Input that is not a PlayerIO makes the cast yield null and leaves the current fields
        /// unchanged.
        /// </summary>
        protected override void Deserialize(object deserialized)
        {
            PlayerIO input = deserialized as PlayerIO;

            if (input != null)
            {
                Camera = input.Camera;
                Position = input.Position;
                Attributes = input.Attributes;
            }
        }

        protected override void Deserialize(XElement element)
        {
            #region Player Deserialization

            // The player reads its own data first, so Remap below works on the freshly loaded
            // state.
            player.Deserialize(element);

            #endregion

            // Stays null when there is no "Player" child or it lacks an AssemblyVersion attribute,
            // and Remap then receives null.
            string version = null;
            var playerElement = element.Element("Player");
            if (playerElement != null)
            {
                XmlUtils.GetIntAttribute(playerElement, "Version", 0);
                version = XmlUtils.GetAttribute(playerElement, "AssemblyVersion", (string) null);
            }
            
            player.Remap(version);
        }
    }



    /// <summary>
    /// Plain copy of the camera's two rotation angles, written as XML attributes.
    /// </summary>
    public class SerializerCamera
    {
        [XmlAttribute]
        public float UpDownRotation;

        [XmlAttribute]
        public float RightLeftRotation;

        public SerializerCamera()
        {
            UpDownRotation = RightLeftRotation = 0;
        }

        public SerializerCamera(Camera camera)
        {
            UpDownRotation = camera.UpDownRotation;
            RightLeftRotation = camera.RightLeftRotation;
        }
    }

    /// <summary>
    /// XML form of a 3D point; GetVector3 turns it back into a Vector3.
    /// </summary>
    public class Position
    {
        [XmlAttribute]
        public float X;

        [XmlAttribute]
        public float Y;

        [XmlAttribute]
        public float Z;

        public Position()
        {
            X = Y = Z = 0.0f;
        }

        /// <summary>
        /// Each axis is cut toward zero and then moved to the block centre: 3.7 becomes 3.5 and
        /// -2.3 becomes -1.5, because (int)-2.3 is -2.
        /// </summary>
        public Position(Vector3 position)
        {      
            this.X = (int)(position.X) + 0.5f;
            this.Y = (int)(position.Y) + 0.5f;
            this.Z = (int)(position.Z) + 0.5f;
        }

        /// <summary>
        /// When round is true this matches the one-argument constructor; otherwise the exact
        /// coordinates are kept.
        /// </summary>
        public Position(Vector3 position, bool round)
        {
            if (round)
            {
                X = (int)(position.X) + 0.5f;
                Y = (int)(position.Y) + 0.5f;
                Z = (int)(position.Z) + 0.5f;
            }
            else
            {
                X = position.X;
                Y = position.Y;
                Z = position.Z;
            }
        }

        public Vector3 GetVector3()
        {
            return new Vector3(X, Y, Z);
        }
    }

    /// <summary>
    /// Serializable copy of the PlayerLogger counters; the four block-type arrays default to 256
    /// zeroed entries.
    /// </summary>
    public class PlayerAttribs
    {
        [XmlElement]
        public float MetersWalked;

        [XmlElement]
        public int TimesJumped;

        [XmlElement]
        public float FurthestDistanceTravelled;

        [XmlElement]
        public int TotalDeaths;

        [XmlElement]
        public float HealthLost;

        [XmlElement]
        public float OxygenUsed;

        [XmlElement]
        public float RadsReceived;

        [XmlElement]
        public int TotalBlocksRemoved;

        [XmlElement]
        public int TotalBlocksAdded;

        [XmlElement]
        public int TotalBlocksBotRemoved;

        [XmlElement]
        public int TotalBlocksBotAdded;

        [XmlElement]
        public int TotalBotsAdded;

        [XmlElement]
        public double TotalTime;

        [XmlElement]
        public double TimeSpentOnCeiling;

        [XmlElement]
        public double TimeSpentOnWall;

        [XmlElement]
        public int[] BlockTypesRemoved = new int[256];

        [XmlElement]
        public int[] BlockTypesAdded = new int[256];

        [XmlElement]
        public int[] BlockTypesBotRemoved = new int[256];

        [XmlElement]
        public int[] BlockTypesBotAdded = new int[256];

        public PlayerAttribs()
        { }

        /// <summary>
        /// Scalar counters are copied by value, but the arrays are the logger's own instances, so
        /// later logger changes show up here before saving.
        /// </summary>
        public PlayerAttribs(PlayerLogger pLogger)
        {
            MetersWalked = pLogger.MetersWalked;
            TimesJumped = pLogger.TimesJumped;
            FurthestDistanceTravelled = pLogger.FurthestDistanceTravelled;
            TotalDeaths = pLogger.TotalDeaths;
            HealthLost = pLogger.HealthLost;
            OxygenUsed = pLogger.OxygenUsed;
            RadsReceived = pLogger.RadsReceived;

            BlockTypesRemoved = pLogger.BlockTypesRemoved; ;
            BlockTypesAdded = pLogger.BlockTypesAdded;
            TotalBlocksRemoved = pLogger.TotalBlocksRemoved;
            TotalBlocksAdded = pLogger.TotalBlocksAdded;

            BlockTypesBotRemoved = pLogger.BlockTypesBotRemoved;
            BlockTypesBotAdded = pLogger.BlockTypesBotAdded;
            TotalBlocksBotRemoved = pLogger.TotalBlocksBotRemoved;
            TotalBlocksBotAdded = pLogger.TotalBlocksBotAdded;
            TotalBotsAdded = pLogger.TotalBotsAdded;

            TotalTime = pLogger.TotalTime;
            TimeSpentOnCeiling = pLogger.TimeSpentOnCeiling;
            TimeSpentOnWall = pLogger.TimeSpentOnWall;
        }
    }
}
