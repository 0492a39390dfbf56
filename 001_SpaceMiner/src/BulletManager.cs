/*
 * Pools bullet objects in three static lists and moves each one through them: fired, then pending,
 * then active, then free, then reused. FireBullet takes a bullet from the free list, or allocates
 * one, and queues it as pending. Update moves pending bullets into the active list, steps every
 * active bullet by the frame's seconds and returns expired ones to the free list. It then calls
 * ProcessIntersections, which tests each bullet's last movement segment against nearby entities
 * and applies damage on a hit. The pending and free lists are guarded by Monitor locks. The active
 * list is read and written with no lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Bullets;
using Prilerel;

internal class BulletManager
{
	/// <summary>
	/// Bullets that are stepped, rendered and hit-tested; only Update, ProcessIntersections and
	/// Render touch this list.
	/// </summary>
	private static List<Bullet> activeBullets = new List<Bullet>();

	/// <summary>
	/// Filled by FireBullet under its own lock and drained at the start of Update, so a newly fired
	/// bullet first moves on the next Update.
	/// </summary>
	private static List<Bullet> pendingBullets = new List<Bullet>();

	/// <summary>
	/// Expired bullets kept for reuse; GetBullet takes from the front and Update appends at the
	/// back.
	/// </summary>
	private static List<Bullet> freeBullets = new List<Bullet>();

	/// <summary>
	/// Scratch buffer of entities near any live bullet, grown on demand and cleared after each pass
	/// so it keeps no entity references between frames.
	/// </summary>
	private static AiLab.EntityObjects.EntityBase[] candidateEntities = new AiLab.EntityObjects.EntityBase[100];

	/// <summary>
	/// Takes the first pooled bullet under the free-list lock; only when the pool is empty does it
	/// allocate, and that allocation happens after the lock is released.
	/// </summary>
	private static Bullet GetBullet()
	{
		Bullet bullet = null;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(freeBullets, ref lockTaken);
			if (freeBullets.Count > 0)
			{
				bullet = freeBullets[0];
				freeBullets.RemoveAt(0);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(freeBullets);
			}
		}
		if (bullet == null)
		{
			bullet = new Bullet();
		}
		return bullet;
	}

	/// <summary>
	/// Each listed type gets its own Init call, always with 1 as the third argument; Pick_0 ignores
	/// option1 and option2, and an unlisted type is queued without initialisation.
	/// </summary>
	public static void FireBullet(Bullet.BulletType bulletType, Vector3 position, Vector3 direction, bool option1, bool option2)
	{
		Bullet bullet = GetBullet();
		bool lockTaken;
		switch (bulletType)
		{
		case Bullet.BulletType.PistolBullet:
			bullet.Init_PistolBullet(position, direction, 1, option1, option2);
			break;
		case Bullet.BulletType.RifleBullet:
			bullet.Init_RifleBullet(position, direction, 1, option1, option2);
			break;
		case Bullet.BulletType.MachineGunBullet:
			bullet.Init_MachineGunBullet(position, direction, 1, option1, option2);
			break;
		case Bullet.BulletType.RocketBullet:
			bullet.Init_RocketBullet(position, direction, 1, option1, option2);
			break;
		case Bullet.BulletType.Pick_0:
			bullet.Init_PickBullet(position, direction, 1);
			break;
		}
		lockTaken = false;
		try
		{
			Monitor.Enter(pendingBullets, ref lockTaken);
			pendingBullets.Add(bullet);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(pendingBullets);
			}
		}
	}

	public static void Update(GameTime gameTime, List<AiLab.EntityObjects.EntityBase> entities, Vector3 origin)
	{
		float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
		// Unlocked count check skips taking the lock on frames with nothing fired; the copy itself
		// runs under the lock.
		if (pendingBullets.Count != 0)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(pendingBullets, ref lockTaken);
				for (int i = 0; i < pendingBullets.Count; i++)
				{
					activeBullets.Add(pendingBullets[i]);
				}
				pendingBullets.Clear();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(pendingBullets);
				}
			}
		}
		// With zero elapsed time, as when paused, bullets neither move nor expire, but
		// intersection testing below still runs.
		if (elapsed > 0f)
		{
			for (int j = 0; j < activeBullets.Count; j++)
			{
				activeBullets[j].Update(elapsed);
				if (activeBullets[j].CurrentLifeTime <= 0f)
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(freeBullets, ref lockTaken);
						freeBullets.Add(activeBullets[j]);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(freeBullets);
						}
					}
					// After RemoveAt the next bullet slides into slot j, so j-- makes the loop
					// test it; removing at j=2 of 5 bullets means the former index 3 is checked
					// next.
					activeBullets.RemoveAt(j);
					j--;
				}
			}
		}
		ProcessIntersections(entities, origin);
	}

	protected static void ProcessIntersections(List<AiLab.EntityObjects.EntityBase> entities, Vector3 origin)
	{
		if (activeBullets.Count == 0)
		{
			return;
		}
		Vector3 boundsMin = Vector3.Zero;
		Vector3 boundsMax = Vector3.Zero;
		bool anyActive = false;
		foreach (Bullet bullet in activeBullets)
		{
			if (bullet.processIntersections)
			{
				if (!anyActive)
				{
					// The first testable bullet seeds both corners, so the box does not wrongly
					// include Vector3.Zero.
					boundsMin = (boundsMax = bullet.CurrentPosition);
					anyActive = true;
				}
				boundsMin = Vector3.Min(bullet.LastPosition, Vector3.Min(boundsMin, bullet.CurrentPosition));
				boundsMax = Vector3.Max(bullet.LastPosition, Vector3.Max(boundsMax, bullet.CurrentPosition));
			}
		}
		// Pads the box by 2 units on each side; segments spanning X 10..12 and Z 10..15 give X
		// 8..14 and Z 8..17. Y is later ignored.
		boundsMin -= Vector3.One * 2f;
		boundsMax += Vector3.One * 2f;
		if (!anyActive)
		{
			return;
		}
		int candidateCount = 0;
		foreach (AiLab.EntityObjects.EntityBase entity in entities)
		{
			// Candidates must lie strictly inside the box on X and Z and have no worldAvatar.
			if (entity.Position.X > boundsMin.X && entity.Position.X < boundsMax.X && entity.Position.Z > boundsMin.Z && entity.Position.Z < boundsMax.Z && entity.worldAvatar == null)
			{
				// The array is doubled in size when it is full.
				if (candidateCount == candidateEntities.Length)
				{
					Array.Resize(ref candidateEntities, candidateEntities.Length * 2);
				}
				candidateEntities[candidateCount] = entity;
				candidateCount++;
			}
		}
		if (candidateCount == 0)
		{
			return;
		}
		Ray ray = default(Ray);
		Vector3 hitPoint = Vector3.Zero;
		Vector3 hitNormal = Vector3.Zero;
		foreach (Bullet bullet in activeBullets)
		{
			if (!bullet.processIntersections)
			{
				continue;
			}
			// The ray is built relative to origin; Intersect also receives origin and the segment
			// length, and the returned hitPoint is shifted back by origin when the hit is emitted.
			ray.Position = bullet.LastPosition - origin;
			Vector3 direction = bullet.CurrentPosition - bullet.LastPosition;
			float distance = direction.Length();
			// The segment length is kept in distance before normalising, so hits are limited to
			// the ground covered this frame.
			direction /= distance;
			ray.Direction = direction;
			bool hit = false;
			// The first candidate that reports a hit wins; candidates are in entity-list order,
			// not sorted by distance.
			for (int k = 0; k < candidateCount; k++)
			{
				AiLab.EntityObjects.EntityBase entity = candidateEntities[k];
				if (entity.Intersect(ray, origin, distance, ref hitPoint, ref hitNormal))
				{
					// Damage is always credited to PlayerOne's id.
					AiLab.WorldModel.LifeManager.LifeSystem.DamageEntity(entity._entityID, bullet.DType, bullet.DamageAmount, Player.PlayerOne.UniqueId);
					if (Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
					{
						Prilerel.Network.NetworkMessage networkMessage = SpaceMiner.Networking.NetMessages.Message_FireHit_Mob.PackMessage(Player.PlayerOne.UniqueId, entity._entityID, bullet.Type, 2);
						networkMessage.Gamer_From = Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.ThisGamer;
						networkMessage.Broadcast = true;
						Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.SendMessageR(networkMessage);
					}
					hit = true;
					break;
				}
			}
			if (hit)
			{
				// Turns off intersection testing for this bullet in later frames, so one bullet
				// damages at most one entity.
				bullet.processIntersections = false;
				bullet.HitVoxel = false;
				bullet.EmitBulletHit(hitPoint + origin, hitNormal);
			}
		}
		// Clears only the slots filled this pass.
		Array.Clear(candidateEntities, 0, candidateCount);
	}

	/// <summary>
	/// Pending bullets are not drawn until Update has moved them into the active list.
	/// </summary>
	public static void Render(Camera camera)
	{
		for (int i = 0; i < activeBullets.Count; i++)
		{
			activeBullets[i].Render(camera);
		}
	}

	/// <summary>
	/// Replaces the lists instead of clearing them, so pooled bullets are dropped along with active
	/// and pending ones.
	/// </summary>
	public static void Reset()
	{
		activeBullets = new List<Bullet>();
		pendingBullets = new List<Bullet>();
		freeBullets = new List<Bullet>();
	}
}
