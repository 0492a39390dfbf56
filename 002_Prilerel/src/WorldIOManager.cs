/*
 * Converts saved terrain vlocks on a background thread. Each queued filename gives the vlock's
 * coordinates, the stored voxels are loaded, and the same vlock is regenerated by the supplied
 * TerrainGenerator. Each differing voxel, and each model or Omega voxel, is then recorded through
 * VLockChangeLog. StartConversion sets up the queue and worker, ConversionPercent can be polled
 * meanwhile, and FinalizeConvert joins the worker, saves the change log and deletes the files that
 * loaded. Loads and saves run as StorageContainerIO.UseStorageContainer callbacks and share
 * ioBuffer. They handle a version 1 layout of raw voxels, lights and items, and a run-length
 * layout for versions 2 and 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.RenderProcessors;
using ZalbeTo;

namespace Prilerel
{
    public class WorldIOManager
    {
        /// <summary>
        /// Saves use this version, because the constructor is the only place Version is set.
        /// </summary>
        public const int CurrentFileVersion = 3;
        /// <summary>
        /// Written into the upper 16 bits of every header; loaders read only the lower 16 bits,
        /// which hold the version.
        /// </summary>
        private const int VLOC_LIGHT = 0x7BCD;
        public int Version { get; private set; }
        public string GameDir { get; private set; }

        /// <summary>
        /// Pending filenames, consumed from the front by the worker. The list also serves as the
        /// lock guarding loadedVlocks and completedConversions.
        /// </summary>
        private List<string>                           conversionVlocks;
        /// <summary>
        /// Full paths of files that loaded, which FinalizeConvert deletes.
        /// </summary>
        private List<string>                           loadedVlocks;
        private int                                    totalConversions;
        private int                                    completedConversions;
        /// <summary>
        /// Both arrays hold one entry each; the worker indexes terrainGenerator by the id it
        /// derives from its start argument.
        /// </summary>
        private Thread[]                               processingThread;
        private Prilerel.TerrainSystem.TerrainGenerator[]              terrainGenerator;
        /// <summary>
        /// Created by StartConversion with a 64 KB backing array and cleared before each load or
        /// save; every load and save goes through this one buffer.
        /// </summary>
        private DynamicCustomBinaryBuffer              ioBuffer;
        /// <summary>
        /// Item positions found by the most recent OnFileLoad, cleared at the start of each parse.
        /// </summary>
        private List<Vector3>                          items = new List<Vector3>();

        public WorldIOManager( string gameDir )
        {
            Version = CurrentFileVersion;
            GameDir = gameDir;
        }

        /// <summary>
        /// The caller's list is used directly as the work queue and is emptied by the worker.
        /// </summary>
        public void StartConversion( List<string> convertVlocks, Prilerel.TerrainSystem.TerrainGenerator classicTerrain )
        {
            conversionVlocks       = convertVlocks;
            loadedVlocks           = new List<string>();
            totalConversions = convertVlocks.Count;


            ioBuffer = new DynamicCustomBinaryBuffer( new byte[65536] );

            // The worker subtracts 3 from this argument, so 3 selects index 0 of terrainGenerator.
            int num = 3;

            terrainGenerator      = new Prilerel.TerrainSystem.TerrainGenerator[ 1 ];
            terrainGenerator[ 0 ] = classicTerrain;

            processingThread      = new Thread[ 1 ];
            // A single worker is started; ProcessLocks still takes the lock around every shared
            // update.
            processingThread[ 0 ] = new Thread( ProcessLocks );
            processingThread[ 0 ].Start( num );
        }

        /// <summary>
        /// Loops until the queue is empty. Each pass dequeues one filename under the lock and
        /// records its full path up front; the path is removed again if the load fails.
        /// </summary>
        private void ProcessLocks( object isPriorityThread )
        {
            // Example: a start argument of 3 gives tID 0.
            int tID = (int)isPriorityThread - 3;
            while( true )
            {
                string filename = string.Empty;

                lock( conversionVlocks )
                {
                    if( conversionVlocks.Count != 0 )
                    {
                        filename = conversionVlocks[ 0 ];
                        loadedVlocks.Add( $@"{GameDir}\{filename}" );
                        conversionVlocks.RemoveAt( 0 );
                    }
                }

                // An empty queue leaves filename empty, which ends the thread.
                if( string.IsNullOrEmpty( filename ) )
                    break;

                string path = filename.Substring( filename.LastIndexOf( '\\' ) + 1 );
                // Filenames take the form X-Z without GameDir, because LoadVlockAction rebuilds
                // the full path. Example: 3-7 gives vlockX 3 and vlockZ 7.
                string[] filenameSegments = filename.Split( '-' );
                int vlockX = Convert.ToInt32( filenameSegments[ 0 ] );
                int vlockZ = Convert.ToInt32( filenameSegments[ 1 ] );


                VLockData converted_vlockData = new VLockData();
                converted_vlockData.VLockX = vlockX;
                converted_vlockData.VLockZ = vlockZ;
                // A vlock spans 16 voxels in X and Z, so shifting by 4 gives its world origin;
                // vlockX 3 starts at world X 48.
                converted_vlockData.Position.X = vlockX << 4;
                converted_vlockData.Position.Z = vlockZ << 4;

                // If a load fails the file is counted but kept on disk, and the thread moves on.
                if( LoadVlock( converted_vlockData ) == true )
                {
                    // A second VLockData at the same coordinates receives freshly generated
                    // terrain to compare against the loaded one.
                    VLockData re_vlockData = new VLockData();
                    re_vlockData.VLockX = vlockX;
                    re_vlockData.VLockZ = vlockZ;
                    re_vlockData.Position.X = vlockX << 4;
                    re_vlockData.Position.Z = vlockZ << 4;
                    terrainGenerator[ tID ].Generate( re_vlockData, null );

                    // Voxels are indexed with 256 per height layer and 16 per Z row. Example: i
                    // 4660 (0x1234) in vlock 3,7 gives y 18, z 3 + 112 = 115 and x 4 + 48 = 52.
                    for( int i = 0; i < converted_vlockData.VoxelData.Length; i++ )
                    {
                        // Where the voxels differ, the value loaded from disk is the one logged.
                        if( re_vlockData.VoxelData[ i ] != converted_vlockData.VoxelData[ i ] )
                        {
                            int y = i >> 8;
                            int z = ((i & 0xFF) >> 4) + (vlockZ << 4);
                            int x = (i & 0x0F) + (vlockX << 4);

                            VLockChangeLog.LogChange( x, y, z, converted_vlockData.VoxelData[ i ] );
                        }
                        else if( VET_TerrainSystem._voxelCodex.IsModel[ re_vlockData.VoxelData[ i ] ] || re_vlockData.VoxelData[ i ] == (ushort)ClassicVoxelTypes.Omega )
                        {
                            // Unchanged voxels are still logged when they are models or Omega,
                            // using the regenerated value.
                            int y = i >> 8;
                            int z = ((i & 0xFF) >> 4) + (vlockZ << 4);
                            int x = (i & 0x0F) + (vlockX << 4);

                            VLockChangeLog.LogChange( x, y, z, re_vlockData.VoxelData[ i ] );
                        }
                    }

                    // Counted under the queue lock so increments from the worker and
                    // ConversionPercent's reader do not interleave mid-update.
                    lock( conversionVlocks )
                        completedConversions++;
                }
                else
                {
                    lock( conversionVlocks )
                    {
                        // Removing the path recorded at dequeue time keeps FinalizeConvert from
                        // deleting this file.
                        loadedVlocks.Remove( $@"{GameDir}\{filename}" );
                        completedConversions++;
                    }
                }
            }
        }

        /// <summary>
        /// A fraction from 0 to 1, where Math.Max prevents a division by zero for an empty queue.
        /// Example: 5 of 20 done gives 0.25.
        /// </summary>
        public float ConversionPercent()
        {
            return (float)completedConversions / Math.Max( 1, (float)totalConversions );
        }

        /// <summary>
        /// Join blocks until the worker has drained the queue. The change log is saved and the
        /// files deleted only after that.
        /// </summary>
        public void FinalizeConvert()
        {
            ioBuffer        = null;
            processingThread[ 0 ].Join();

            processingThread = null;

            terrainGenerator = null;

            VLockChangeLog.Save();

            // Only paths whose loads succeeded remain in the list; the boolean result is not
            // checked here.
            DeleteFiles( loadedVlocks );
            loadedVlocks = null;
        }

        private bool DeleteFiles( List<string> files )
        {
            return StorageContainerIO.UseStorageContainer( new StorageContainerCallBack( DeleteFilesAction ), files );
        }

        /// <summary>
        /// Stops at the first file that fails to delete and returns false, leaving the later files
        /// in place. Files deleted before the failure are already removed from SCIO.Filenames.
        /// </summary>
        private bool DeleteFilesAction( StorageContainerIO SCIO, object Tag )
        {
            List<string> filenames = (List<string>)Tag;

            foreach( var file in filenames )
            {
                try
                {
                    SCIO.SC.DeleteFile( file );
                    SCIO.Filenames.Remove( file );
                }
                catch( Exception ex )
                {
                    Logger.Log( ex );
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns what UseStorageContainer reports for the callback; true means the file existed
        /// and its header and size checks passed.
        /// </summary>
        public bool LoadVlock( VLockData vd )
        {
            return StorageContainerIO.UseStorageContainer( new StorageContainerCallBack( LoadVlockAction ), vd );
        }

        private bool LoadVlockAction( StorageContainerIO SCIO, object Tag )
        {
            VLockData vd = (VLockData)Tag;
            FileStream fileStream = null;
            try
            {
                string filename = GetFilename( vd.VLockX, vd.VLockZ );

                // A missing file returns false without reading, and the converter counts that as a
                // failed load.
                if( SCIO.CheckFileExists( filename ) == true )
                {
                    fileStream = (FileStream)SCIO.SC.OpenFile( filename, FileMode.Open );

                    // Clearing the shared buffer makes the header land at position 0.
                    ioBuffer.Clear();

                    // Read 4 byte head and get version
                    ioBuffer.ReadFromStream( fileStream, sizeof( int ) );
                    ioBuffer.Position = 0;

                    bool inverBinary = false;

                    // Only the low 16 bits are inspected, so the upper half of the header is never
                    // checked.
                    int header       = ioBuffer.ReadInt32( inverBinary );
                    int version      = header & 0x0000FFFF;

                    // Version 1 headers hold three more ints: voxel byte count, light count and
                    // item byte count. Position 4 skips the header int already parsed.
                    if( version == 1 )
                    {
                        ioBuffer.ReadFromStream( fileStream, sizeof( int ) * 3 );
                        ioBuffer.Position = sizeof( int );

                        int voxelDataSize = ioBuffer.ReadInt32( inverBinary );

                        // the number of lights stored, each 7 bytes
                        int numberOfLights = ioBuffer.ReadInt32( inverBinary );

                        // Load number of items
                        int numberOfItems = ioBuffer.ReadInt32( inverBinary );

                        // Counts are bounded by the voxel array before any payload is read, so a
                        // corrupt header throws and ends in the catch below. Example: 32768 voxel
                        // bytes, 2 lights of 7 bytes and 24 item bytes request 32806 more bytes.
                        if( voxelDataSize < 0 || voxelDataSize > vd.VoxelData.Length ||
                            numberOfLights < 0 || numberOfLights > vd.VoxelData.Length ||
                            numberOfItems < 0 || (long)numberOfItems > (long)vd.VoxelData.Length * 12 )
                            throw new InvalidDataException( "Invalid vlock header." );

                        // Read the rest
                        ioBuffer.ReadFromStream( fileStream, voxelDataSize + numberOfLights * 7 + numberOfItems );
                    }
                    else if( version == 2 || version == 3 )
                    {
                        // Versions 2 and 3 hold one int giving the size of the run-length block
                        // that follows.
                        ioBuffer.ReadFromStream( fileStream, 4 );
                        ioBuffer.Position = 4;

                        int blockByteCount = ioBuffer.ReadInt32();

                        // A column of 128 heights has at most 128 two-byte runs, so twice the
                        // voxel count bounds any valid block.
                        if( blockByteCount < 0 || (long)blockByteCount > (long)vd.VoxelData.Length * 2 )
                            throw new InvalidDataException( "Invalid vlock block size." );

                        ioBuffer.ReadFromStream( fileStream, blockByteCount );
                    }

                    // Rewinding lets OnFileLoad parse from the header again. Any other version
                    // reads nothing further, OnFileLoad's switch skips it, and the load still
                    // returns true.
                    ioBuffer.Position = 0;

                    // Read in all the data                              
                    OnFileLoad( vd, ref ioBuffer, inverBinary );

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch( Exception )
            {
            }
            finally
            {
                if( fileStream != null )
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            // Reached after the empty catch swallows an exception, such as the
            // InvalidDataException checks; finally has already closed the stream.
            return false;
        }

        /// <summary>
        /// Writes in the instance's Version, which is CurrentFileVersion.
        /// </summary>
        public bool SaveVlock( VLockData vd )
        {
            return StorageContainerIO.UseStorageContainer( new StorageContainerCallBack( SaveVlockAction ), vd );
        }

        private bool SaveVlockAction( StorageContainerIO SCIO, object Tag )
        {
            VLockData vd = (VLockData)Tag;
            FileStream fileStream = null;
            try
            {
                string filename = GetFilename( vd.VLockX, vd.VLockZ );
                string directory = Path.GetDirectoryName( filename );
                // Creates the vlock's directory when it is missing and registers it with SCIO so
                // later DirectoryExists checks see it.
                if( !SCIO.DirectoryExists( directory ) )
                {
                    SCIO.SC.CreateDirectory( directory );
                    SCIO.AddDirectory( directory );
                }

                fileStream = (FileStream)SCIO.SC.CreateFile( filename );
                SCIO.AddFile( filename );

                ioBuffer.Clear();

                // The whole vlock is serialised into the buffer first and then written to the
                // stream in one call.
                SaveData( vd, Version, ref ioBuffer );

                ioBuffer.WriteToStream( fileStream, 0 );

                return true;
            }
            catch( Exception ex )
            {
                Logger.Log( ex );
            }
            finally
            {
                // Flush runs before Close even when writing threw, so buffered bytes still reach
                // the file.
                if( fileStream != null )
                {
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Versions other than 1, 2 and 3 write nothing, so the created file stays empty.
        /// </summary>
        private void SaveData( VLockData vlockData, int version, ref DynamicCustomBinaryBuffer buffer )
        {
            switch( version )
            {
                case 1:
                    int voxelDataSize     = vlockData.VoxelData.Length;

                    int numberOfLights    = vlockData.GetLightCount();

                    // Header: VLOC_LIGHT in the upper 16 bits and the version in the lower 16.
                    buffer.Write( (VLOC_LIGHT << 16) + version );

                    buffer.Write( voxelDataSize );
                    buffer.Write( numberOfLights );

                    // Force items to 0
                    buffer.Write( 0 );

                    buffer.Write( vlockData.VoxelData );

                    // Each light is its VoxelIndex followed by three colour components, which
                    // OnFileLoad reads back as a uint and three bytes.
                    if( numberOfLights != 0 )
                    {
                        foreach( var sublist in vlockData.LightSources )
                        {
                            foreach( var voxLight in sublist )
                            {
                                VoxLight vl = voxLight;
                                buffer.Write( vl.VoxelIndex );
                                buffer.Write( vl.Color.X );
                                buffer.Write( vl.Color.Y );
                                buffer.Write( vl.Color.Z );
                            }
                        }
                    }
                    break;

                // Compression V2, 3
                case 2: 
                case 3:
                    // Remembers where the block starts so the byte count can be patched in after
                    // compression.
                    int blockPosition = buffer.Position;

                    buffer.Write( (VLOC_LIGHT << 16) + version );
                    // Placeholder for the compressed byte count, overwritten once the runs are
                    // written.
                    buffer.Write( 0 );

                    // Runs are built per column: each of the 256 x,z columns is walked from height
                    // 0 to 127 via index x + z * 16 + y * 256.
                    for( int z = 0; z < 16; z++ )
                    {
                        for( int x = 0; x < 16; x++ )
                        {
                            byte numberOf = 0;
                            byte cache    = 1;
                            byte _current = vlockData.VoxelData[ x + z * 16 + 0 ];

                            // Equal neighbours extend the run, and a change writes the finished
                            // run as count then type. Example: 60 voxels of type 5 followed by 68
                            // of type 0 produce 60, 5, 68, 0.
                            for( numberOf = 1; numberOf < 128; numberOf++ )
                            {
                                var current_element = vlockData.VoxelData[ x + z * 16 + numberOf * 256 ];

                                if( current_element == _current )
                                {
                                    cache++;
                                    continue;
                                }
                                else
                                {
                                    buffer.Write( cache );
                                    buffer.Write( _current );
                                    _current = current_element;
                                    cache    = 1;
                                    continue;
                                }
                            }

                            // The final run of each column is flushed after the loop, so every
                            // column's counts add up to exactly 128.
                            buffer.Write( cache );
                            buffer.Write( _current );
                        }
                    }

                    // Counts only the bytes after the two header ints. Example: a block starting
                    // at 0 and a buffer ending at 2056 give 2048.
                    int finalComp = buffer.Position - (blockPosition + 8);

                    int curPos    = buffer.Position;
                    // Jumps back to the placeholder, writes the count, then returns to the end so
                    // later writes append.
                    buffer.Position = blockPosition + 4;
                    buffer.Write( finalComp );
                    buffer.Position = curPos;
                    break;
            }
        }

        /// <summary>
        /// Parses the buffered file from position 0, fills vlockData in place and replaces the
        /// items list with what this file contains.
        /// </summary>
        private void OnFileLoad( VLockData vlockData, ref DynamicCustomBinaryBuffer buffer, bool inverBinary )
        {
            int head    = buffer.ReadInt32( inverBinary );
            int version = head & 0x0000FFFF;

            switch( version )
            {
                case 1:
                    // ===========VOXEL==========

                    // Read voxel data size
                    int voxelDataSize = buffer.ReadInt32( inverBinary );

                    // Read number of lights
                    int numberOfLights = buffer.ReadInt32( inverBinary );

                    // Read number of items
                    int numberOfItems = buffer.ReadInt32( inverBinary );

                    // OnFileLoad reads the counts from the buffer on its own, so it applies the
                    // same bounds again.
                    if( voxelDataSize < 0 || voxelDataSize > vlockData.VoxelData.Length ||
                        numberOfLights < 0 || numberOfLights > vlockData.VoxelData.Length ||
                        numberOfItems < 0 || (long)numberOfItems > (long)vlockData.VoxelData.Length * 12 )
                        throw new InvalidDataException( "Invalid vlock header." );

                    // Read voxel data
                    buffer.ReadBytes( vlockData.VoxelData,
                        voxelDataSize );

                    // Translates the loaded old voxel types to voxelcodex-type voxels.
                    for( int i = 0; i < voxelDataSize; ++i )
                    {
                        vlockData.VoxelData[ i ] = (byte)VoxelTypeRemap.gs_remap[ vlockData.VoxelData[i] ];
                    }



                    // ===========LIGHT==========
                    if( numberOfLights != 0 )
                    {
                        // Lights are read in file order, and the count itself serves as the loop
                        // counter.
                        for( ; numberOfLights != 0; numberOfLights-- )
                        {
                            VoxLight voxLightData = new VoxLight();

                            voxLightData.VoxelIndex = buffer.ReadUInt32( inverBinary );

                            voxLightData.Color.X = buffer.ReadByte();
                            voxLightData.Color.Y = buffer.ReadByte();
                            voxLightData.Color.Z = buffer.ReadByte();

                            voxLightData.VoxType = vlockData.GetVoxel_Forced( voxLightData.Position.X, voxLightData.Position.Y, voxLightData.Position.Z );

                            vlockData.SetLightSource_PreWorldCoord( voxLightData );
                        }

                    }

                    // ==========ITEMS=========
                    items.Clear();
                    if( numberOfItems != 0 )
                    {
                        // numberOfItems is a byte count, so the index steps 12 bytes per Vector3.
                        // Example: 36 bytes give 3 items, at offsets 0, 12 and 24.
                        for( int i = 0; i < numberOfItems; i += 12 )
                        {

                            items.Add( XnaExtensions.FromBytes( buffer ) );
                        }
                    }
                    break;

                case 2:
                case 3:
                    // Read to move past the size field; the parse stops on column height rather
                    // than on this count.
                    int blockByteCount = buffer.ReadInt32();

                    items.Clear();

                    for( int z = 0; z < 16; z++ )
                        for( int x = 0; x < 16; x++ )
                        {
                            byte y = 0;

                            // Each run is a count byte followed by a type byte, filling the column
                            // from height 0 upward.
                            while( y < 128 )
                            {
                                var cycle    = buffer.ReadByte();
                                var vt       = buffer.ReadByte();
                                var vtCache  = vt;

                                // A zero count or a run past height 128 throws, which
                                // LoadVlockAction catches before returning false. Example: y 120
                                // with a count of 10 would end at 130 and is rejected.
                                if( cycle == 0 || y + cycle > 128 )
                                    throw new InvalidDataException( "Invalid vlock run length." );

                                for( int i = 0; i < cycle; i++, vtCache = vt )
                                {
                                    vlockData.VoxelData[ x + z * 16 + ( i + y ) * 256 ] = vtCache;
                                }

                                // Check if placing light into light source manager, or trying to spawn items etc
                                var lightInfo = VertexLightProcessor._isLight[vt];
                                var isModel   = VET_TerrainSystem._voxelCodex.IsModel[vt];
                                var isOmega   = vt == (ushort)ClassicVoxelTypes.Omega;

                                // Light-emitting types that are not models add one light source
                                // per voxel of the run, coloured from
                                // VertexLightProcessor._lightColors, at positions local to the
                                // vlock.
                                if( lightInfo == true && isModel == false )
                                {
                                    VoxLight voxLightData = new VoxLight();
                                    Vector3b lightColor   = new Vector3b( VertexLightProcessor._lightColors[vt] );

                                    for( int i = 0; i < cycle; i++)
                                    {
                                        voxLightData.Position.X = x;
                                        voxLightData.Position.Y = y + i;
                                        voxLightData.Position.Z = z;

                                        voxLightData.Color.X    = lightColor.X;
                                        voxLightData.Color.Y    = lightColor.Y;
                                        voxLightData.Color.Z    = lightColor.Z;

                                        voxLightData.VoxType    = vt;

                                        vlockData.SetLightSource_PreWorldCoord( voxLightData ); 
                                    }
                                }

                                // Models and Omega voxels are recorded in world space by
                                // offsetting x and z by the vlock's Position.
                                if( isModel == true || isOmega == true )
                                {
                                    for( int i = 0; i < cycle; i++ )
                                    {
                                        Vector3 vWorldSpace = new Vector3( vlockData.Position.X + x, y + i, vlockData.Position.Z + z );

                                        items.Add( vWorldSpace );
                                    }
                                }

                                // Advancing by the run length moves to the start of the next run
                                // in the same column.
                                y += cycle;
                            }
                        }
                    break;

            }
        }

        /// <summary>
        /// Files sit directly under GameDir and are named X-Z, matching what ProcessLocks parses.
        /// Example: 3 and 7 give GameDir\3-7.
        /// </summary>
        private string GetFilename( int x, int y )
        {
            return string.Format( @"{0}\{1}-{2}", GameDir, x, y );
        }
    }
}
