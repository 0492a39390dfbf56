/*
 * Queues particle-effect requests as fixed-size structs in numbered buffers. RegisterPSTaskList
 * grows the static ps_TaskList_ForThread array by one list of 1000 slots and returns the new
 * list's index as a handle. Each Construct_ helper fills one ParticleSystemTask with a PSTask
 * value and the fields that effect uses, and Insert appends it to the list at the given handle.
 * MergeAndFlush drains one list's pending tasks into another and resets the source. A handle must
 * be registered before any task is inserted with it, and tasks beyond a list's capacity are
 * dropped without error.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using Prilerel;
using Prilerel.Primitive;
using Prilerel.ParticleSystems;

namespace Prilerel.ParticleSystems
{
  /// <summary>
  /// A bounded append-only buffer. Position is both the number of pending tasks and the next free
  /// slot, and it stays between 0 and Size.
  /// </summary>
  public class ParticleSystemTaskList
  {
    /// <summary>
    /// The constructor replaces the default 1000 with its argument and sizes Tasks to match, so
    /// bounds checks against Size agree with the array length.
    /// </summary>
    public int Size = 1000;

    public ParticleSystemTask[] Tasks;
    public int Position;

    /// <summary>
    /// Registry indexed by the handle that RegisterPSTaskList returns; it is null until the first
    /// registration.
    /// </summary>
    public static ParticleSystemTaskList[] ps_TaskList_ForThread = null;

    public ParticleSystemTaskList( int size )
    {
      Size = size;
      Tasks = new ParticleSystemTask[ size ];
    }

    /// <summary>
    /// Copies as many of inp's pending tasks as fit. For example, with Size 1000, Position 990 and
    /// inp.Position 25, tocopy is 10. The other 15 are discarded, because inp.Position is reset to
    /// 0 whatever was copied.
    /// </summary>
    public void MergeAndFlush( ParticleSystemTaskList inp )
    {
      int tocopy = Math.Min( Size - Position, inp.Position );

      Array.Copy( inp.Tasks, 0, Tasks, Position, tocopy );
      Position += tocopy;
      inp.Position = 0;
    }

    /// <summary>
    /// The struct is passed by reference, but the array slot receives a copy, so later changes to
    /// pt do not alter the queued task. When the list is full, the task is ignored.
    /// </summary>
    public void InsertTask( ref ParticleSystemTask pt )
    {
      if ( Position < Size )
      {
        Tasks[ Position ] = pt;
        Position++;
      }
    }

    /// <summary>
    /// Replaces the array with a copy one element longer rather than resizing it in place, so the
    /// new handle equals the old length. The first call creates a one-element array and returns 0,
    /// the second returns 1, and so on. Existing lists keep their indices, so earlier handles stay
    /// valid.
    /// </summary>
    public static int RegisterPSTaskList()
    {
      int handle = 0;

      if ( ps_TaskList_ForThread != null )
      {
        ParticleSystemTaskList[] newArr = new ParticleSystemTaskList[ ps_TaskList_ForThread.Length + 1 ];
        Array.Copy( ps_TaskList_ForThread, newArr, ps_TaskList_ForThread.Length );
        handle = ps_TaskList_ForThread.Length;
        ( newArr[ handle ] ) = new ParticleSystemTaskList( 1000 );
        ps_TaskList_ForThread = newArr;
      }
      else
      {
        ps_TaskList_ForThread = new ParticleSystemTaskList[ 1 ];
        ps_TaskList_ForThread[ 0 ] = new ParticleSystemTaskList( 1000 );
      }

      return handle;
    }
  }


  /// <summary>
  /// Carries every effect's parameters in one struct. Each PSTask uses only some of the fields, and
  /// the rest stay at their defaults: zero vectors, 0, and an all-zero Color.
  /// </summary>
  public struct ParticleSystemTask
  {
    public PSTask Type;
    public int Count;
    /// <summary>
    /// A general float slot: depending on the task type, the helpers store a size, a lifetime or a
    /// time step here.
    /// </summary>
    public float DT;

    public Vector3 EmitPosition;
    /// <summary>
    /// Depending on the type, this holds a target point, an acceleration, a velocity, a previous
    /// position or a normal.
    /// </summary>
    public Vector3 TargetPosition;
    /// <summary>
    /// Holds a surface normal or a velocity, depending on the task type.
    /// </summary>
    public Vector3 AuxVector;
    public Color StartColor;
    public Color EndColor;

    /// <summary>
    /// Numbering starts at 0 and runs in declaration order, as the trailing comments show.
    /// Inserting a member in the middle shifts the value of every member after it.
    /// </summary>
    public enum PSTask
    {
      MuzzleFlash = 0, // 00 
      MuzzlePuff, // 01 
      HitPuff, // 02 
      HitFlash, // 03 
      ConeTail, // 04 
      CoronaTail, // 05 
      SmokeTail, // 06 
      SparkTail, // 07 
      FlameTail, // 08 
      ExplosionCore, // 09 
      ExplosionFlames, // 10 
      ExplosionSmokeDense, // 11 
      ExplosionSmokeMedium, // 12 
      ExplosionSmokeAccent, // 13 
      EmitMine_Tip, // 14 
      EmitBeamContactPoint, // 15 
      ArcingBolt, // 16 
      EmitMineBurst, // 17 
      ShootingStar, // 18 
      PistolBolt, // 19 
      BoltHit, // 20 
      RifleBolt, // 21 
      MachineGunBolt, // 22 
      RocketBolt, // 23 
      RocketTale, // 24 
      BulletHit, // 25
    }

    /// <summary>
    /// Looks up the list registered under psHandle and appends a copy of this task. An unregistered
    /// handle throws, either because the array is still null or because the index is out of range.
    /// </summary>
    public void Insert( int psHandle )
    {
      ParticleSystemTaskList.ps_TaskList_ForThread[ psHandle ].InsertTask( ref this );
    }

    #region Quick task construction methods
    /// <summary>
    /// Each helper builds a zeroed task, sets only the fields its effect uses and queues it on
    /// psHandle. Here the flash size travels in DT.
    /// </summary>
    public static void Construct_MuzzleFlash( Vector3 position, Color flashColor, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.MuzzleFlash;
      work.EmitPosition = position;
      work.StartColor = flashColor;
      work.DT = size;
      work.Insert( psHandle );
    }

    public static void Construct_MuzzlePuff( Vector3 position, Vector3 pointing, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.MuzzlePuff;
      work.EmitPosition = position;
      work.TargetPosition = pointing;
      work.DT = size;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Hit puffs put the surface normal in AuxVector, the size in DT and the particle count in
    /// Count.
    /// </summary>
    public static void Construct_HitPuff( Vector3 hit, Vector3 normal, Color color, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.HitPuff;
      work.EmitPosition = hit;
      work.AuxVector = normal;
      work.DT = size;
      work.StartColor = color;
      work.Count = count;
      work.Insert( psHandle );
    }

    public static void Construct_HitFlash( Vector3 hit, Color color, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.HitFlash;
      work.EmitPosition = hit;
      work.DT = size;
      work.StartColor = color;
      work.Insert( psHandle );
    }

    /// <summary>
    /// The cone, corona and spark tail helpers put velocity in AuxVector and acceleration in
    /// TargetPosition. The bolt helpers instead put velocity in TargetPosition.
    /// </summary>
    public static void Construct_ConeTale( Vector3 currentPosition, Vector3 velocity, Vector3 acceleration, Color color, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.ConeTail;
      work.EmitPosition = currentPosition;
      work.AuxVector = velocity;
      work.TargetPosition = acceleration;
      work.StartColor = color;
      work.DT = size;
      work.Insert( psHandle );
    }

    public static void Construct_CoronaTale( Vector3 currentPosition, Vector3 velocity, Vector3 acceleration, Color color, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.CoronaTail;
      work.EmitPosition = currentPosition;
      work.AuxVector = velocity;
      work.TargetPosition = acceleration;
      work.StartColor = color;
      work.DT = size;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Stores velocity in AuxVector but sets no acceleration, so TargetPosition stays zero.
    /// </summary>
    public static void Construct_SmokeTail( Vector3 currentPosition, Vector3 velocity, Color color, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.SmokeTail;
      work.EmitPosition = currentPosition;
      work.AuxVector = velocity;
      work.StartColor = color;
      work.DT = size;
      work.Count = count;
      work.Insert( psHandle );
    }

    public static void Construct_SparkTail( Vector3 currentPosition, Vector3 velocity, Vector3 acceleration, Color color, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.SparkTail;
      work.EmitPosition = currentPosition;
      work.AuxVector = velocity;
      work.TargetPosition = acceleration;
      work.StartColor = color;
      work.DT = size;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Sets no vector besides EmitPosition; the size goes in DT and the count in Count.
    /// </summary>
    public static void Construct_FlameTail( Vector3 currentPosition, Color color, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.FlameTail;
      work.EmitPosition = currentPosition;
      work.StartColor = color;
      work.DT = size;
      work.Count = count;
      work.Insert( psHandle );
    }

    /// <summary>
    /// The explosion core and flame helpers carry a start and end color pair, while the three smoke
    /// variants set only StartColor.
    /// </summary>
    public static void Construct_ExplosionCore( Vector3 position, Color startColor, Color endColor, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.ExplosionCore;
      work.Count = count;
      work.EmitPosition = position;
      work.StartColor = startColor;
      work.EndColor = endColor;
      work.DT = size;
      work.Insert( psHandle );
    }

    public static void Construct_ExplosionFlames( Vector3 position, Color startColor, Color endColor, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.ExplosionFlames;
      work.Count = count;
      work.EmitPosition = position;
      work.StartColor = startColor;
      work.EndColor = endColor;
      work.DT = size;
      work.Insert( psHandle );
    }

    public static void Construct_ExplosionSmokeDense( Vector3 position, Color startColor, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.ExplosionSmokeDense;
      work.Count = count;
      work.EmitPosition = position;
      work.StartColor = startColor;
      work.DT = size;
      work.Insert( psHandle );
    }

    public static void Construct_ExplosionSmokeMedium( Vector3 position, Color startColor, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.ExplosionSmokeMedium;
      work.Count = count;
      work.EmitPosition = position;
      work.StartColor = startColor;
      work.DT = size;
      work.Insert( psHandle );
    }

    public static void Construct_ExplosionSmokeAccent( Vector3 position, Color startColor, float size, int count, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.ExplosionSmokeAccent;
      work.Count = count;
      work.EmitPosition = position;
      work.StartColor = startColor;
      work.DT = size;
      work.Insert( psHandle );
    }

    /// <summary>
    /// The plasma color goes in StartColor and the core color in EndColor.
    /// </summary>
    public static void Construct_EmitMine_Tip( Vector3 tipPosition, Color plasmaColor, Color coreColor, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.EmitMine_Tip;
      work.EmitPosition = tipPosition;
      work.StartColor = plasmaColor;
      work.EndColor = coreColor;
      work.DT = size;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Unlike the other helpers, this takes count as its first argument. It never sets DT, so DT
    /// stays 0.
    /// </summary>
    public static void Construct_EmitBeamContactPoint( int count, Vector3 emitPoint, Vector3 emitNormal, Color startColor, Color endColor, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.EmitBeamContactPoint;
      work.Count = count;
      work.AuxVector = emitNormal;
      work.EmitPosition = emitPoint;
      work.StartColor = startColor;
      work.EndColor = endColor;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Only the two positions are set; the colors, DT and Count keep their defaults.
    /// </summary>
    public static void Construct_ShootingStar( Vector3 origin, Vector3 target, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.ShootingStar;
      work.EmitPosition = origin;
      work.TargetPosition = target;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Sets only the position and StartColor; DT and Count stay 0.
    /// </summary>
    public static void Construct_EmitMineBurst( Vector3 burstPosition, Color startColor, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.EmitMineBurst;
      work.EmitPosition = burstPosition;
      work.StartColor = startColor;
      work.Insert( psHandle );
    }

    /// <summary>
    /// The pistol, rifle, machine-gun and rocket bolt helpers all store velocity in TargetPosition
    /// and lifetime in DT. They differ only in the PSTask value they set.
    /// </summary>
    public static void Construct_PistolBolt( Vector3 start, Vector3 vel, Color color, float life, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.PistolBolt;
      work.EmitPosition = start;
      work.TargetPosition = vel;
      work.StartColor = color;
      work.DT = life;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Only the position and color are set, so DT stays 0.
    /// </summary>
    public static void Construct_BoltHit( Vector3 start, Color color, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.BoltHit;
      work.EmitPosition = start;
      work.StartColor = color;
      work.Insert( psHandle );
    }

    public static void Construct_RifleBolt( Vector3 start, Vector3 vel, Color color, float life, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.RifleBolt;
      work.EmitPosition = start;
      work.TargetPosition = vel;
      work.StartColor = color;
      work.DT = life;
      work.Insert( psHandle );
    }

    public static void Construct_MachineGunBolt( Vector3 start, Vector3 vel, Color color, float life, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.MachineGunBolt;
      work.EmitPosition = start;
      work.TargetPosition = vel;
      work.StartColor = color;
      work.DT = life;
      work.Insert( psHandle );
    }

    public static void Construct_RocketBolt( Vector3 start, Vector3 vel, Color color, float life, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.RocketBolt;
      work.EmitPosition = start;
      work.TargetPosition = vel;
      work.StartColor = color;
      work.DT = life;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Stores the previous position in TargetPosition and the time step in DT.
    /// </summary>
    public static void Construct_RocketTale( Vector3 currentPosition, Vector3 lastPosition, float dt, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.RocketTale;
      work.EmitPosition = currentPosition;
      work.TargetPosition = lastPosition;
      work.DT = dt;
      work.Insert( psHandle );
    }

    /// <summary>
    /// Queues PSTask.BulletHit. The surface normal goes in TargetPosition here, whereas HitPuff
    /// carries its normal in AuxVector.
    /// </summary>
    public static void Construct_EmitBulletHit( Vector3 position, Vector3 normal, Color flashColor, float size, int psHandle )
    {
      ParticleSystemTask work = new ParticleSystemTask();
      work.Type = PSTask.BulletHit;
      work.EmitPosition = position;
      work.TargetPosition = normal;
      work.StartColor = flashColor;
      work.DT = size;
      work.Insert( psHandle );
    }
    #endregion
  }
}
