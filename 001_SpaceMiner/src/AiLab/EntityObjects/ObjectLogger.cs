using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;

namespace AiLab.EntityObjects
{
    /// <summary>
    /// Logs creatures as they come into and leave the game's list, with their distance from the
    /// camera, and can draw their bounding boxes (ShowBounds, off in play).
    /// </summary>
    public static class ObjectLogger
    {
        public static bool ShowBounds;

        private static readonly Dictionary<int, EntityBase> _logged = new Dictionary<int, EntityBase>();
        private static readonly List<int> _left = new List<int>();
        private static readonly List<BoundingBox> _boxes = new List<BoundingBox>();
        private static readonly VertexPositionColor[] _lines = new VertexPositionColor[24];
        private static BasicEffect _effect;

        /// <summary>
        /// The twelve edges of a box, as pairs of BoundingBox.GetCorners indices.
        /// </summary>
        private static readonly int[] _edges = { 0, 1, 1, 2, 2, 3, 3, 0, 4, 5, 5, 6, 6, 7, 7, 4, 0, 4, 1, 5, 2, 6, 3, 7 };

        public static void Update(GameTime gameTime, List<EntityBase> entities, Vector3 cameraPosition)
        {
            _boxes.Clear();
            for (int i = 0; i < entities.Count; i++)
            {
                EntityBase entity = entities[i];
                if (!_logged.ContainsKey(entity._entityID))
                {
                    _logged[entity._entityID] = entity;
                    Trace.WriteLine(string.Format("[{0}] entity {1} (kind {2}) appears {3:0.0} from the camera",
                        gameTime.TotalGameTime, entity._entityID, entity._entityType, Vector3.Distance(entity.Position, cameraPosition)));
                }
                _boxes.Add(entity.Bounds());
            }

            _left.Clear();
            foreach (KeyValuePair<int, EntityBase> logged in _logged)
            {
                if (!entities.Contains(logged.Value))
                    _left.Add(logged.Key);
            }
            for (int i = 0; i < _left.Count; i++)
            {
                EntityBase entity = _logged[_left[i]];
                _logged.Remove(_left[i]);
                Trace.WriteLine(string.Format("[{0}] entity {1} (kind {2}) leaves {3:0.0} from the camera",
                    gameTime.TotalGameTime, entity._entityID, entity._entityType, Vector3.Distance(entity.Position, cameraPosition)));
            }
        }

        /// <summary>
        /// Boxes are drawn relative to the camera position, as the world is.
        /// </summary>
        public static void Draw(Camera camera)
        {
            if (!ShowBounds || _boxes.Count == 0)
                return;

            if (_effect == null)
            {
                _effect = new BasicEffect(GlobalHelpers.graphicsDevice);
                _effect.VertexColorEnabled = true;
            }
            _effect.World = Matrix.CreateTranslation(-camera.position);
            _effect.View = camera.viewMatrix;
            _effect.Projection = camera.projectionMatrix;
            _effect.CurrentTechnique.Passes[0].Apply();

            for (int i = 0; i < _boxes.Count; i++)
            {
                Vector3[] corners = _boxes[i].GetCorners();
                for (int e = 0; e < _edges.Length; e++)
                    _lines[e] = new VertexPositionColor(corners[_edges[e]], Color.Red);
                GlobalHelpers.graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, _lines, 0, 12);
            }
        }

        public static void DeInit()
        {
            _logged.Clear();
            _boxes.Clear();
            if (_effect != null)
            {
                _effect.Dispose();
                _effect = null;
            }
        }
    }
}
