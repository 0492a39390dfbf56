/*
 * Sets up the voxel terrain system and decides which biome each chunk belongs to. The static
 * LoadContent loads the voxel codex and texture sheet, then sets the shared _TerrainVersion;
 * InitializeSystem reads that value to construct and initialize a terrain system, so LoadContent
 * must run first. The biome system's Initialize builds seeded ore and rock maps, sets the biome
 * logger and creates two generators. It then picks a crater spawn point and a bot pilon site, and
 * VLockGenerated stamps the matching structures into chunks later. SelectBiome turns cell noise
 * into a biome id cached in the logger, and GetBiomeWeight uses it to blend terrain near biome
 * borders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel;
using Prilerel.World;
using Prilerel.TerrainSystem;
using Prilerel.IO;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using AiLab.WorldModel;
using AiLab.Primitive;
using SpaceMiner.XM_TerrainSystem.Biome_01;
using SpaceMiner.GameObjects;

namespace SpaceMiner.XM_TerrainSystem
{
    public class Xenominer_TerrainSystem : VET_TerrainSystem
    {
        public enum TerrainVersion
        {
             CLASSIC
            , BIOME_1
        };
        /// <summary>
        /// Static and shared by all instances. LoadContent and each subclass constructor overwrite
        /// it, and InitializeSystem reads it.
        /// </summary>
        public static TerrainVersion _TerrainVersion;
        private BiomeTypeLogger biomeTypeLogger;


        public BiomeTypeLogger BiomeTypeLog
        {
            get { return biomeTypeLogger; }
            protected set { biomeTypeLogger = value; }
        }
        public virtual void LogClientVoxelChange(Vector3i voxelPosition)
        {
       
        }
        public Xenominer_TerrainSystem()
        {
        }
        public static void LoadContent(Microsoft.Xna.Framework.Game xnaGame, ContentManager content, GraphicsDevice graphics)
        {
            Xenominer_VoxelTypeCodex codex = new Xenominer_VoxelTypeCodex();
            codex.Initialize(content);

            // The texture sheet definition is read from an XML file under the content root; it
            // drives both the face mapper and the voxel effect.
            string pathToTextureIndex = content.RootDirectory + @"\WorldTextures\TS_ColNormSpec_Un_62.xml";
            VETTextureSheetDef textureDef = (VETTextureSheetDef)Serialize.DeserializeXMLFile(pathToTextureIndex, typeof(VETTextureSheetDef));
            BlockFaceMapper faceMapper = BlockFaceMapper.AllocateBlockFaceMapper(textureDef);

            EffectVoxMap.SetVoxEffect(xnaGame, textureDef);
            LoadContent(codex, faceMapper, graphics);
            _TerrainVersion = TerrainVersion.BIOME_1;


        }

        public static Xenominer_TerrainSystem InitializeSystem(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
            Xenominer_TerrainSystem terrain = null;
            // Both version values construct the biome system, whose constructor sets
            // _TerrainVersion to BIOME_1 again.
            switch (_TerrainVersion)
            {
                case TerrainVersion.CLASSIC:
                    terrain = new XenominerBiome_TerrainSystem();
                    break;
                case TerrainVersion.BIOME_1:
                    terrain = new XenominerBiome_TerrainSystem();
                    break;
            }
            terrain.Initialize(worldSeed, biomeTypeLog);
            return terrain;
        }
        public virtual void Initialize(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
          
        }

        /// <summary>
        /// Wraps each raw spawn position as a nest-hunter spawn point before handing the batch to
        /// the life system. Item positions are passed on for light syncing only when there are any.
        /// </summary>
        public override void SyncItems(VLockData vlock, List<Vector3i> mobSpawnPoints, List<Vector3i> itemVects)
        {
            if (mobSpawnPoints.Count != 0)
            {
                List<MobSpawnPoint> mobSpawnPoints2 = new List<MobSpawnPoint>();
                if (mobSpawnPoints.Count != 0)
                {
                    foreach (Vector3i center in mobSpawnPoints)
                    {
                        mobSpawnPoints2.Add(new MobSpawnPointNestHunter(center, false));
                    }
                    LifeManager.LifeSystem.AddMobSpawnPoints(mobSpawnPoints2);
                }
            }
            if (itemVects.Count > 0)
            {
                GameWorld.GAMEWORLD.WorldItems.SyncLights(vlock, itemVects);
            }
        }
    }
    public class XenominerClassic_TerrainSystem : Xenominer_TerrainSystem
    {

        /// <summary>
        /// Constructing this class switches the shared static version to CLASSIC, which affects any
        /// later InitializeSystem call.
        /// </summary>
        public XenominerClassic_TerrainSystem()
        {
            _TerrainVersion = Xenominer_TerrainSystem.TerrainVersion.CLASSIC;
        }
        /// <summary>
        /// Fills both generator slots with rock-lava generators and leaves the biome logger unset.
        /// </summary>
        public override void Initialize(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
            _terrainGeneratorA = new RockLavaTerrainGenerator();
            _terrainGeneratorB = new RockLavaTerrainGenerator();
 
        }
    }
    public class XenominerBiome_TerrainSystem : Xenominer_TerrainSystem
    {
        #region enums
        /// <summary>
        /// The values are the biome ids SelectBiome returns. Count is the modulus used to pick one,
        /// and Magma sits last so lowering that modulus by one drops it.
        /// </summary>
        public enum BiomeType
        {
            BadLands = 0,
            Craters,
            Plateaus,
            SkyIslands,
            Mountains,
            IceSpires,
            Magma,
            Count
        }
        #endregion enums

        #region statics

        public const float BiomeNeutral = 64;
        /// <summary>
        /// Scales chunk coordinates into cell-noise space, so neighbouring chunks sample nearby
        /// noise.
        /// </summary>
        const float BIOME_FREQ = .025f;
        const float ORE_FREQ = .025f;
        #endregion statics

        #region fields
        protected int _worldSeed;
        #endregion fields
        #region properties
        public OreMap OreDistributionMap { get; private set; }
        public RockMap RockDistributionMap { get; private set; }
        #endregion properties
        #region structures
        /// <summary>
        /// Structures queued during Initialize and stamped into chunks as those chunks are
        /// generated.
        /// </summary>
        protected List<XenoStructure> _worldStructs = new List<XenoStructure>();
        #endregion structures

        #region methods
        public XenominerBiome_TerrainSystem() : base()
        {
            _TerrainVersion = Xenominer_TerrainSystem.TerrainVersion.BIOME_1;
        }

        /// <summary>
        /// When no logger is passed in, a fresh one is created and synced with the classic change
        /// log before being stored.
        /// </summary>
        protected void SetBiomeTypeLogger(BiomeTypeLogger biomeTypeLog)
        {
            if (biomeTypeLog == null)
            {
                biomeTypeLog = new BiomeTypeLogger();
                biomeTypeLog.SyncWithClassicChangeLog(this);
            }

            this.BiomeTypeLog = biomeTypeLog;
        }

        public override void Initialize(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
            this._worldSeed = (int)worldSeed;
            this.OreDistributionMap = new OreMap();
            this.OreDistributionMap.Init(_worldSeed);

            this.RockDistributionMap = new RockMap();
            this.RockDistributionMap.Init(_worldSeed);

            // The logger must be set before SelectSpawnPoint and SelectBotPilon run, because
            // SelectBiome reads and writes it.
            SetBiomeTypeLogger(biomeTypeLog);

            this._terrainGeneratorA = new BiomeTerrainGenerator(this);
            this._terrainGeneratorB = new BiomeTerrainGenerator(this);


            // Worlds whose log holds classic entries keep the fixed spawn at the centre of chunk
            // GlobalHelpers.Spawn (chunk * 16 + 8); other worlds search for a crater spawn. In
            // both cases Y is forced to 120.
            if (this.BiomeTypeLog.ContainsClassic)
            {
                GlobalHelpers.SpawnPoint = new Vector3i(GlobalHelpers.Spawn * 16 + 8, GlobalHelpers.SpawnHeight, GlobalHelpers.Spawn * 16 + 8);
                GlobalHelpers.SpawnPoint.Y = 120;
            }
            else
            {
                GlobalHelpers.SpawnPoint = SelectSpawnPoint(BiomeType.Craters);
                GlobalHelpers.SpawnPoint.Y = 120;
                GlobalHelpers.BotPilonPosition = SelectBotPilon(GlobalHelpers.SpawnPoint);

                // The crash site and pilon are only queued here; VLockGenerated builds them once a
                // generated chunk contains their location.
                CrashSite crashSite = new CrashSite(GlobalHelpers.SpawnPoint);
                XenoBotPilon botPilon = new XenoBotPilon(GlobalHelpers.BotPilonPosition);
                _worldStructs.Add(crashSite);
                _worldStructs.Add(botPilon);
            }

            // A loaded player keeps their saved position; a new player is placed at the global
            // spawn point.
            if (Player.PlayerOne.IsLoaded)
            {
                Player.PlayerOne.PlayerController.SetPositionOnInit(((WorldAvatar)Player.PlayerOne).Position);
            }
            else
            {
                Player.PlayerOne.PlayerController.SetPositionOnInit(GlobalHelpers.GetSpawnPoint());
            }
        }

        /// <summary>
        /// Called per generated chunk; each queued structure builds itself only when its location
        /// test passes for that chunk.
        /// </summary>
        public override void VLockGenerated(VLockData vlock)
        {
            foreach (XenoStructure structure in _worldStructs)
            {
                if (structure.TestLocationInVlock(vlock))
                {
                    structure.BuildStructure(vlock, this);
                }
            }
        }

        /// <summary>
        /// Samples cell noise at the chunk coordinates and truncates each noise value times 100 to
        /// an integer; chunks whose values truncate to the same pair share one cached id. On a miss
        /// the id is ((z % 100) * 100 + x % 100) modulo the biome count. For example, x = 123 and z
        /// = 45 give 4523, which is 1 (Craters) with Magma enabled (mod 7) or 5 (IceSpires) without
        /// it (mod 6). The new id is stored, so later calls return it even if the Magma setting
        /// changes.
        /// </summary>
        public int SelectBiome(int vlckX, int vlckZ)
        {
            Vector2 biomeID = Vector2.Zero;
            CellNoise.CellNoise2DFuncSelectBiome(vlckX * BIOME_FREQ, vlckZ * BIOME_FREQ
                , this._worldSeed, ref biomeID);

            //Cast the float values to Int [note: *100 = retain 2 float values]
            int x = (int)(biomeID.X * 100);
            int z = (int)(biomeID.Y * 100);

            short returnedID = -1;
            bool keyExists = BiomeTypeLog.ReturnExistingID(x, z, out returnedID);

            if (keyExists)
                return returnedID;


            //Force Magma to be outside of the List of available BiomeTypes
            int numBiomWithoutMagma = (int)BiomeType.Count;
            if (!GlobalHelpers.IsMagmaEnabled)
                numBiomWithoutMagma--;

            //Generate the Biome, and add to HashMap
            short ID = (short)(((z % 100) * 100 + (x % 100)) % numBiomWithoutMagma);
            BiomeTypeLog.SetID(x, z, ID);


            return ID;
        }

        /// <summary>
        /// Returns the same truncated noise pair that SelectBiome uses as its cache key, in X and
        /// Z, without looking up or assigning a biome.
        /// </summary>
        public Vector3i GetBiomeID(int vlckX, int vlckZ)
        {
            Vector2 biomeID = Vector2.Zero;
            CellNoise.CellNoise2DFuncSelectBiome(vlckX * BIOME_FREQ, vlckZ * BIOME_FREQ
                , this._worldSeed, ref biomeID);
            return new Vector3i() { X = (int)(biomeID.X * 100), Z = (int)(biomeID.Y * 100), Y = 0 };
        }

        /// <summary>
        /// Blend radius in chunks; weights reach zero at a squared distance of BLEND_RAD² = 16.
        /// </summary>
        static int BLEND_RAD = 4;
        
        /// <summary>
        /// Computes a blend weight for each corner of chunk (x, z): ul is (x,z), ur is (x+1,z), ll
        /// is (x,z+1) and lr is (x+1,z+1). It scans a 10×10 window from -4 to +5 chunks and
        /// records, for each corner, the smallest squared distance to a chunk of a different biome.
        /// blendID ends as the minimum of its incoming value and every sampled biome id, so the
        /// caller's starting value caps it.
        /// </summary>
        public void GetBiomeWeight(int x, int z, int biomeTypes, 
            ref float ul, ref float ur, ref float ll, ref float lr, ref int blendID)
        {
            int biome = SelectBiome(x, z);
            int biomeR = SelectBiome(x + 1, z);
            int biomeD = SelectBiome(x, z + 1);
            int biomeRD = SelectBiome(x + 1, z + 1);

            int distBiome = 100000;
            int distBiomeR = 100000;
            int distBiomeD = 100000;
            int distBiomeRD = 100000;

            int dist;
            for (int bz = -BLEND_RAD; bz <= BLEND_RAD + 1; bz++)
            {
                for (int bx = -BLEND_RAD; bx <= BLEND_RAD + 1; bx++)
                {
                    int b = SelectBiome(x + bx, z + bz);
                    blendID = Math.Min(b, blendID);

                    if (b != biome)
                    {
                        dist = bz * bz + bx * bx;
                        if (dist < distBiome)
                            distBiome = dist;
                    }
                    if (b != biomeR)
                    {
                        dist = bz * bz + (bx - 1) * (bx - 1);
                        if (dist < distBiomeR)
                            distBiomeR = dist;
                    }
                    if (b != biomeD)
                    {
                        dist = (bz - 1) * (bz - 1) + bx * bx;
                        if (dist < distBiomeD)
                            distBiomeD = dist;
                    }
                    if (b != biomeRD)
                    {
                        dist = (bz - 1) * (bz - 1) + (bx - 1) * (bx - 1);
                        if (dist < distBiomeRD)
                            distBiomeRD = dist;
                    }
                }
            }

            // The weight is 1 within squared distance 2 of another biome, falls linearly to 0 at
            // 16, and stays 0 beyond; e.g. a squared distance of 9 gives 1 - 7/14 = 0.5. All four
            // weights being zero means no foreign biome lies within squared distance 16 of any
            // corner.
            ul = 0;
            if (distBiome < BLEND_RAD * BLEND_RAD)
            {
                if (distBiome <= 2)
                    ul = 1;
                else
                    ul = 1 - (distBiome - 2) / (float)(BLEND_RAD * BLEND_RAD - 2);
            }

            ur = 0;
            if (distBiomeR < BLEND_RAD * BLEND_RAD)
            {
                if (distBiomeR <= 2)
                    ur = 1;
                else
                    ur = 1 - (distBiomeR - 2) / (float)(BLEND_RAD * BLEND_RAD - 2);
            }

            ll = 0;
            if (distBiomeD < BLEND_RAD * BLEND_RAD)
            {
                if (distBiomeD <= 2)
                    ll = 1;
                else
                    ll = 1 - (distBiomeD - 2) / (float)(BLEND_RAD * BLEND_RAD - 2);
            }

            lr = 0;
            if (distBiomeRD < BLEND_RAD * BLEND_RAD)
            {
                if (distBiomeRD <= 2)
                    lr = 1;
                else
                    lr = 1 - (distBiomeRD - 2) / (float)(BLEND_RAD * BLEND_RAD - 2);
            }
        }

        /// <summary>
        /// Scans chunk coordinates from 4000 for a Craters chunk whose blend weights are all zero.
        /// It then searches ±20 chunks around that chunk for one that is also interior Craters and
        /// whose crater noise at its block centre is at most 0.2. It returns that block centre
        /// (chunk * 16 + 8) with Y 0, or (0, 0, 0) if nothing qualifies.
        /// </summary>
        protected Vector3i SelectSpawnPoint(BiomeType biomeType)
        {
            Vector3i spawnPoint = new Vector3i(0, 0, 0);
            float ul = 0, ur = 0, ll = 0, lr = 0;
            int blendID = 0;
            for (int x = 4000; x < 5000; x += 10)
            {
                for (int z = 4000; z < 5000; z += 10)
                {
                    int centralBiome = SelectBiome(x, z);
                    blendID = 0;
                    GetBiomeWeight(x, z, (int)BiomeType.Count, ref ul, ref ur, ref ll, ref lr, ref blendID);
                    if (ul + ur + ll + lr != 0) continue;

                    if (centralBiome == (int)BiomeType.Craters)
                    {
                        for (int bx = -20; bx <= 20; bx++)
                        {
                            for (int bz = -20; bz <= 20; bz++)
                            {
                                int biome = SelectBiome(x + bx, z + bz);
                                if (biome != (int)BiomeType.Craters)
                                    continue;

                                GetBiomeWeight(x + bx, z + bz, (int)BiomeType.Count, ref ul, ref ur, ref ll, ref lr, ref blendID);
                                if (ul + ur + ll + lr != 0) continue;

                                float craterValue = CellNoise.CellNoise2DFuncCraterFast2(((x + bx) * 16 + 8) * .004f, ((z + bz) * 16 + 8) * .004f, 123);
                                if (craterValue > 0.2f) continue;

                                spawnPoint = new Vector3i((x + bx) * 16 + 8, 0, (z + bz) * 16 + 8);
                                return spawnPoint;
                            }
                        }
                    }

                    // Each inner pass that does not return moves both x and z a further 20 on top
                    // of the loop steps, and the change to x carries over into the rest of the
                    // inner loop.
                    x += 20;
                    z += 20;
                }
            }
            return spawnPoint;
        }

        /// <summary>
        /// Picks a bot pilon site near the spawn, starting from a default offset of 3 chunks plus 8
        /// blocks (+56 on X and Z) at Y 40. Among interior Craters chunks within ±20 chunks whose
        /// crater noise is at most 0.2, it takes the one nearest the spawn that is more than 96
        /// blocks away (squared distance above 9216).
        /// </summary>
        protected Vector3i SelectBotPilon(Vector3i spawnPoint)
        {
            int spawnX = spawnPoint.X / 16;
            int spawnZ = spawnPoint.Z / 16;

            //Make the Default..  East-Plus-3
            Vector3i spawnTmp = spawnPoint;
            spawnTmp.X += (16 * 3) + 8;
            spawnTmp.Z += (16 * 3) + 8;
            spawnTmp.Y = 40;

            float ul, ur, ll, lr;
            int blendID;

            //Search for closest Biosphere
            ul = ur = ll = lr = 0;
            int checkBiome;
            double maxDist = double.MaxValue;
            for (int x = -20; x <= 20; x++)
                for (int z = -20; z <= 20; z++)
                {
                    checkBiome = SelectBiome(spawnX + x, spawnZ + z);
                    if (checkBiome != (int)BiomeType.Craters) continue;
                    blendID = 0;
                    this.GetBiomeWeight(spawnX + x, spawnZ + z, (int)BiomeType.Count, ref ul, ref ur, ref ll, ref lr, ref blendID);
                    if (ul + ur + ll + lr != 0) continue;
                    float cellNoiseValue = CellNoise.CellNoise2DFuncCraterFast2
                        ((spawnX + x) * 16 * .004f, ((spawnZ + z) * 16 + 8) * .004f, 123);

                    if (cellNoiseValue > 0.2f) continue;

                    // Y is copied from the spawn, so the squared distance measures horizontal
                    // separation only.
                    Vector3i spawnLoc = new Vector3i((spawnX + x) * 16 + 8, spawnPoint.Y, (spawnZ + z) * 16 + 8);
                    double dist = Vector3i.DistanceSquared(spawnLoc, spawnPoint);
                    if (dist < maxDist && dist > 96 * 96)
                    {
                        maxDist = dist;
                        spawnTmp = spawnLoc;
                    }
                }


            //Adjust the cellNoise for Above/Below Ground
            float cellValue = CellNoise.CellNoise2DFuncCraterFast2(spawnTmp.X * .004f, spawnTmp.Z * .004f, 123);
            // The final height depends on crater noise at the chosen site: 40 at or below 0.5,
            // otherwise 80.
            if (cellValue <= 0.5f)
            {
                spawnTmp.Y = 40;
            }
            else
            {
                spawnTmp.Y = 80;
            }

            return spawnTmp;
        }

        

        #endregion methods
        /// <summary>
        /// Shifting by 4 converts voxel coordinates to chunk coordinates (16 voxels per chunk,
        /// rounding down for negatives). The biome result is discarded, but SelectBiome records the
        /// chunk's biome in the log if it is not there yet.
        /// </summary>
        public override void LogClientVoxelChange(Vector3i voxelPosition)
        {
            int xChunk = voxelPosition.X >> 4;
            int zChunk = voxelPosition.Z >> 4;

            int biome = this.SelectBiome(xChunk, zChunk);
        }
    }
}
