using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.RenderProcessors;
using SpaceMiner;
using SpaceMiner.GameObjects;

namespace AiLab.WorldModel
{
    /// <summary>
    /// The item grid of the world: it also draws the items it holds, in the world and on the
    /// minimap.
    /// </summary>
    public class WorldItemGrid : ItemGrid
    {
        /// <summary>
        /// Items farther than 128 cells from the player are not drawn.
        /// </summary>
        private const float DrawDistanceSq = 16384.0f;

        /// <summary>
        /// The minimap spans 224 cells at zoom 1; items within 1.2 times its half-width are drawn.
        /// </summary>
        private const float MiniMapRange = 134.4f;

        private static readonly GameTime _miniMapTime = new GameTime();

        /// <summary>
        /// Draws every item near the player that the frustum does not cull, relative to the
        /// player's position.
        /// </summary>
        public void DrawWorldItems(GameTime gameTime, Player player, float brightness, Frustrum drawFrustrum)
        {
            Camera camera = player.PlayerController.Camera;
            Vector3 playerPosition = player.Position;

            foreach (Dictionary<ushort, BaseItem> items in _itemGrid.Values)
            {
                foreach (BaseItem item in items.Values)
                {
                    Vector3 itemPos = item.Position.asVector3();
                    if (Vector3.DistanceSquared(itemPos, playerPosition) < DrawDistanceSq && drawFrustrum.CullTest(itemPos - playerPosition, 1.0f) != Frustrum.CullResult.OUTSIDE)
                    {
                        VoxelTypeItem voxelItem = item as VoxelTypeItem;
                        if (voxelItem != null)
                            voxelItem.Render(camera, gameTime, brightness);
                        else
                            item.Draw(camera.viewMatrix, camera.projectionMatrix, camera.position, gameTime, brightness);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the items under the top-down minimap camera, as far out as the map reaches at
        /// this zoom.
        /// </summary>
        public void MiniMapRender(Camera orthoCamera, float zoomScale)
        {
            float rangeSq = MiniMapRange * zoomScale;
            rangeSq *= rangeSq;

            foreach (Dictionary<ushort, BaseItem> items in _itemGrid.Values)
            {
                foreach (BaseItem item in items.Values)
                {
                    Vector3 itemPos = item.Position.asVector3();
                    float dx = itemPos.X - orthoCamera.position.X;
                    float dz = itemPos.Z - orthoCamera.position.Z;
                    if (dx * dx + dz * dz > rangeSq)
                        continue;

                    VoxelTypeItem voxelItem = item as VoxelTypeItem;
                    if (voxelItem != null)
                        voxelItem.Render(orthoCamera, _miniMapTime, 1f);
                    else
                        item.Draw(orthoCamera.viewMatrix, orthoCamera.projectionMatrix, orthoCamera.position, _miniMapTime, 1f);
                }
            }
        }
    }
}
