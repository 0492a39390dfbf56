/*
 * A sniper rifle weapon. Primary blasts go to the base weapon's Blast, while secondary blasts
 * toggle a scope screen with camera zoom, tracked in sniperScreen. EmitBlast raycasts from the
 * local camera for a voxel within rifle range, fires a rifle bullet and, in network games,
 * broadcasts the shot. Net_Fire replays a remote shot from the sender's position and look vector.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Helpers;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.Screens;

namespace SpaceMiner.GameObjects.Items
{
public class Rifle : Weapon
{
	/// <summary>
	/// Non-null only while the scope is open; it serves as the toggle state for secondary blasts.
	/// </summary>
	private GameScreen sniperScreen;

	public Rifle(string name, float power)
		: base(name, power)
	{
	}

	public Rifle()
	{
	}

	protected override void Blast(bool primary, bool activated, float dt)
	{
		if (primary)
		{
			base.Blast(primary, activated, dt);
		}
		else if (sniperScreen == null)
		{
			// The first secondary blast opens the scope and zooms the camera by 6, and the next
			// one closes it.
			sniperScreen = new SniperScreen();
			SpaceMiner.GameWorld.AddScreen(sniperScreen);
			Owner.ZoomCamera(6);
		}
		else
		{
			CloseScope();
		}
	}

	private void CloseScope()
	{
		// The null check lets Switch call this even when the scope was never opened.
		if (sniperScreen != null)
		{
			sniperScreen.ExitScreen();
			sniperScreen = null;
			Owner.ResetZoom();
		}
	}

	protected override BaseItem Clone()
	{
		return new Rifle(Name, Power);
	}

	public override void Initialize()
	{
		base.Initialize();
		Vector3 defaultRotation = DefaultRotation;
		defaultRotation.Z = defaultRotation.X;
		SetModel(BaseModel.GetModel("WEAPON_SNIPER_RIFLE"), new Vector3(1.6f, 1.6f, 1.6f), new Vector3(0.3f, -0.5f, -0.65f), new Vector3(-0.006013168f, 0.1111485f, -0.635465f), defaultRotation);
	}

	public override void Switch(bool select)
	{
		base.Switch(select);
		CloseScope();
	}

	protected override void SetSounds()
	{
		PrimarySound = SoundType.Rifle_Fire;
		PrimaryNoSound = SoundType.Rifle_Deactivate;
		SecondarySound = SoundType.Rifle_Fire;
		SecondaryNoSound = SoundType.Rifle_Secondary_Deactivate;
	}

	public override void EmitBlast(bool primary, bool activated, float dt)
	{
		if (activated)
		{
			// Net_Fire reads the same entry, so local and remote shots share one range.
			float range = Bullet.BulletRange[2];
			Vector3 position;
			Vector3i? voxel;
			RayTarget.FindVoxelTarget(out voxel, out position, Owner.PlayerController.Camera.position, Owner.PlayerController.Camera.LookVector, range);
			CurrentTargetVoxel = voxel;
			// With no voxel hit, the target becomes the point a full range along the camera's look
			// vector.
			if (!voxel.HasValue)
			{
				Prilerel.Camera camera = Owner.PlayerController.Camera;
				position = camera.LookVector * range + camera.position;
			}
			// Only the local shooter passes true for procIntersects; replayed shots pass false.
			FireBullet(ToolTip, position, CurrentTargetVoxel.HasValue, true);
			if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
			{
				// Only the shooter id, bullet type and look vector are sent, so receivers
				// recompute the target.
				NetworkMessage networkMessage = Message_FireOnce.PackMessage(Player.PlayerOne.UniqueId, Bullet.BulletType.RifleBullet, Player.PlayerOne.Camera.LookVector);
				networkMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
				networkMessage.Broadcast = true;
				PrilerelNetworkHandler.NetworkHandler.SendMessageIO(networkMessage);
			}
		}
	}

	public override void Net_Fire(Player player, Vector3 lookVector, float dt)
	{
		Vector3 toolTip = Vector3.Zero;
		float range = Bullet.BulletRange[2];
		toolTip = Net_GetToolTip(player);
		Vector3 position;
		Vector3i? voxel;
		// The ray starts at the remote controller's position, not a camera, and the returned
		// position is used whether or not a voxel was hit.
		RayTarget.FindVoxelTarget(out voxel, out position, player.PlayerController.Position, lookVector, range);
		FireBullet(toolTip, position, voxel.HasValue, false);
	}

	protected void FireBullet(Vector3 toolTip, Vector3 targetPoint, bool hitVoxel, bool procIntersects)
	{
		global::BulletManager.FireBullet(Bullet.BulletType.RifleBullet, toolTip, targetPoint, hitVoxel, procIntersects);
	}
}
}
