using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ModelPipeline
{
    /// <summary>
    /// Reads the placeholder .obj files (v, vt, vn and triangular f lines; one mesh) into a node
    /// holding one mesh with one grey material. mgcb's own .obj/.fbx importer needs a native
    /// library this machine's C library is too old for, so the placeholders come in through this.
    /// </summary>
    [ContentImporter(".obj", DisplayName = "Placeholder OBJ Importer", DefaultProcessor = "ModelProcessor")]
    public class PlaceholderObjImporter : ContentImporter<NodeContent>
    {
        public override NodeContent Import(string filename, ContentImporterContext context)
        {
            string name = Path.GetFileNameWithoutExtension(filename);
            var root = new NodeContent { Name = name + "_root", Identity = new ContentIdentity(filename) };
            root.Children.Add(ReadMesh(filename, name, null));
            return root;
        }

        /// <summary>
        /// Reads the .obj into a mesh; with a skin bone name, every vertex is weighted wholly to it.
        /// </summary>
        public static MeshContent ReadMesh(string filename, string name, string skinBone)
        {
            var positions = new List<Vector3>();
            var uvs = new List<Vector2>();
            var normals = new List<Vector3>();
            var corners = new List<int[]>();
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] f = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0)
                    continue;
                switch (f[0])
                {
                    case "v": positions.Add(new Vector3(F(f[1]), F(f[2]), F(f[3]))); break;
                    case "vt": uvs.Add(new Vector2(F(f[1]), F(f[2]))); break;
                    case "vn": normals.Add(new Vector3(F(f[1]), F(f[2]), F(f[3]))); break;
                    case "f":
                        for (int i = 1; i <= 3; i++)
                            corners.Add(System.Array.ConvertAll(f[i].Split('/'), s => int.Parse(s) - 1));
                        break;
                }
            }

            MeshBuilder builder = MeshBuilder.StartMesh(name);
            // .obj faces wind counter-clockwise; XNA's front faces are clockwise.
            builder.SwapWindingOrder = true;
            foreach (Vector3 p in positions)
                builder.CreatePosition(p);
            int uvChannel = builder.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));
            int normalChannel = builder.CreateVertexChannel<Vector3>(VertexChannelNames.Normal(0));
            int weightChannel = skinBone == null ? -1 : builder.CreateVertexChannel<BoneWeightCollection>(VertexChannelNames.Weights(0));
            builder.SetMaterial(new BasicMaterialContent { Name = "Placeholder", DiffuseColor = new Vector3(0.8f) });
            foreach (int[] c in corners)
            {
                builder.SetVertexChannelData(uvChannel, uvs[c[1]]);
                builder.SetVertexChannelData(normalChannel, normals[c[2]]);
                if (weightChannel >= 0)
                    builder.SetVertexChannelData(weightChannel, new BoneWeightCollection { new BoneWeight(skinBone, 1f) });
                builder.AddTriangleVertex(c[0]);
            }
            return builder.FinishMesh();
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
