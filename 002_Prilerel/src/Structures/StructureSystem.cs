/*
 * Keeps a table of structures keyed by packed voxel lock keys and updates it as terrain changes.
 * InitializeSystem fills the table from the locations the change log reports for the IsStructure
 * attribute. ProcessChange then adds a structure for each change to a structure type, and destroys
 * and removes the entry when its voxel becomes air. Update advances every structure and recounts
 * the viable ones per type into _validStructs, so GatherValidStructuresCount(type) reflects the
 * last Update. The radius queries instead scan the whole table on each call.
 */
using System.Collections.Generic;

using Prilerel.Primitive;
using Prilerel.TerrainSystem;

using ZalbeTo;
using Microsoft.Xna.Framework;

namespace Prilerel.Structures
{
  public class StructureSystem
  {
    /// <summary>
    /// Count of viable structures per type, keyed by the VoxelType byte; it is cleared and rebuilt
    /// on every Update.
    /// </summary>
    protected Dictionary<byte, int> _validStructs    = new Dictionary<byte, int>();
    /// <summary>
    /// A second structure stored under an existing key replaces the first.
    /// </summary>
    public Dictionary<long, Structure> _structureTable = new Dictionary<long, Structure>();

    public StructureSystem()
    {

    }

    public virtual void InitializeSystem()
    {
      ConstructInitialStructures();
    }

    protected virtual void ConstructInitialStructures()
    {
      Dictionary<long, int> locationsList = new Dictionary<long, int>();
      VLockChangeLog.ScanAndAppendLocationsForAttribute( locationsList, VoxelTypeCodex.VoxelAttributeType.IsStructure );

      foreach ( long location in locationsList.Keys )
      {
        Vector3i unpakey = VoxelLock.UnpackLockKey( location );
        // The stored int is narrowed to a byte before the cast to VoxelType.
        byte newType = (byte)locationsList[ location ];
        Structure newStruct = AllocateStructureFromChangeLog( (VoxelType)newType, unpakey );
        _structureTable[ location ] = newStruct;
      }
    }

    /// <summary>
    /// Overridable method to allow for the deferred construction of several structures in a single pass.
    /// </summary>
    protected virtual Structure AllocateStructureFromChangeLog( VoxelType type, Vector3i position )
    {
      return AllocateStructure( type, position );
    }

    public virtual void Update( float dt )
    {
      _validStructs.Clear();

      foreach ( Structure str in _structureTable.Values )
      {
        str.Update( dt );
        if ( str.IsViable )
        {
          int cnt = 0;
          // TryGetValue leaves cnt at 0 for a type not yet seen, so the first viable structure of
          // that type stores 1.
          _validStructs.TryGetValue( (byte)str.DefinitionPieceType, out cnt );
          _validStructs[ (byte)str.DefinitionPieceType ] = ++cnt;
        }
      }
    }

    /// <summary>
    /// Overridable method. This is what allows for the construction of custom structures
    /// </summary>
    protected virtual Structure AllocateStructure( VoxelType type, Vector3i position )
    {
      // Condenser and Vent get their own subclasses, and every other type gets a plain Structure.
      switch ( type )
      {
        case VoxelType.Condenser:
          return new CondenserStructure( type, position );
        case VoxelType.Vent:
          return new VentStructure( type, position );
        default:
          return new Structure( type, position );
      }
    }

    public void ProcessChange( ChangeQueueEntry change )
    {
      long key = VoxelLock.GetLockKey( change.position );
      
      // Scan for new structures
      if ( VET_TerrainSystem._voxelCodex.IsStructure[ change.type ] )
      {        
        Structure str = AllocateStructure( (VoxelType)change.type, change.position );
        // Stored under str.LocationHash, while removal and lookup use VoxelLock.GetLockKey. The
        // two must produce the same key, or the structure cannot be found or removed later.
        _structureTable[ str.LocationHash ] = str;
      }
      else
      // Scan for structures removed
      if ( change.type == (byte)VoxelType.V_Air )
      {
        Structure str = null;

        if ( _structureTable.TryGetValue( key, out str ) )
        {
          str.Destroy_IMP();
          _structureTable.Remove( key );
        }
      }
    }

    public Structure FindStructure( Vector3i position )
    {
      long key = VoxelLock.GetLockKey( position );
      Structure str = null;
      if ( _structureTable.TryGetValue( key, out str ) )
      {
        return str;
      }
      return null;
    }

    public Structure FindStructure( long key )
    {
      Structure str = null;
      if ( _structureTable.TryGetValue( key, out str ) )
      {
        return str;
      }
      return null;
    }

    public int GatherValidStructuresCount( VoxelType structType )
    {
      int count = 0;
      _validStructs.TryGetValue( (byte)structType, out count );
      return count;
    }

    public int GatherValidStructuresCount( VoxelType structType, int radius, Vector3i pos )
    {
      int count = 0;

      foreach ( Structure str in _structureTable.Values )
      {
        // The distance test uses a strict less-than against radius * radius, so radius 0 matches
        // nothing.
        if ( str.DefinitionPieceType == structType && str.IsViable && Vector3i.DistanceSquared( pos, str.DefinitionPiecePos ) < radius * radius )
        {
          count++;
        }
      }

      return count;
    }

    /// <summary>
    /// Clears and refills the caller's list, then returns that same instance, so one list can be
    /// reused across calls.
    /// </summary>
    public List<Vector3i> GatherValidStructureLocations( VoxelType structType, int radius, Vector3i pos, List<Vector3i> returnLocations )
    {
      returnLocations.Clear();

      foreach ( Structure str in _structureTable.Values )
      {
        if ( str.DefinitionPieceType == structType && str.IsViable && Vector3i.DistanceSquared( pos, str.DefinitionPiecePos ) < radius * radius )
        {
          returnLocations.Add( str.DefinitionPiecePos );
        }
      }

      return returnLocations;
    }

    /// <summary>
    /// Returns Vector3i.Zero() when nothing qualifies. Because the comparison is strict, a tie
    /// keeps the earlier candidate. returnLocations is left holding every candidate that was
    /// considered.
    /// </summary>
    public Vector3i FindClosestStructureOfType( VoxelType structType, int radius, Vector3i pos, List<Vector3i> returnLocations )
    {
      returnLocations = GatherValidStructureLocations( structType, radius, pos, returnLocations );

      double nlDist = double.MaxValue;
      Vector3i nLoc = Vector3i.Zero();

      for ( int i = 0; i < returnLocations.Count; i++ )
      {
        double distance = returnLocations[ i ].Distance( pos );

        if ( nlDist > distance )
        {
          nlDist = distance;
          nLoc = returnLocations[ i ];
        }
      }

      return nLoc;
    }

  }
}
