using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ModelPipeline
{
    /// <summary>
    /// Reads a .skel file: "mesh FILE.obj", "bone NAME PARENT|- X Y Z" (translation from the
    /// parent), "skin BONE" (the bone every vertex follows) and "clip NAME SECONDS". The clip has a
    /// key at its start and end for every bone, both holding the bone's bind transform.
    /// </summary>
    [ContentImporter(".skel", DisplayName = "Placeholder Skinned Importer", DefaultProcessor = "PlaceholderSkinnedProcessor")]
    public class PlaceholderSkinnedImporter : ContentImporter<NodeContent>
    {
        public override NodeContent Import(string filename, ContentImporterContext context)
        {
            string name = Path.GetFileNameWithoutExtension(filename);
            var root = new NodeContent { Name = name + "_root", Identity = new ContentIdentity(filename) };
            var bones = new Dictionary<string, BoneContent>();
            string meshFile = null, skin = null;
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0 || f[0].StartsWith("#"))
                    continue;
                switch (f[0])
                {
                    case "mesh": meshFile = Path.Combine(Path.GetDirectoryName(filename), f[1]); break;
                    case "skin": skin = f[1]; break;
                    case "bone":
                        var bone = new BoneContent { Name = f[1], Transform = Matrix.CreateTranslation(F(f[3]), F(f[4]), F(f[5])) };
                        (f[2] == "-" ? root : bones[f[2]]).Children.Add(bone);
                        bones.Add(bone.Name, bone);
                        break;
                    case "clip":
                        var clip = new AnimationContent { Name = f[1], Duration = TimeSpan.FromSeconds(F(f[2])) };
                        foreach (BoneContent b in bones.Values)
                        {
                            var channel = new AnimationChannel();
                            channel.Add(new AnimationKeyframe(TimeSpan.Zero, b.Transform));
                            channel.Add(new AnimationKeyframe(clip.Duration, b.Transform));
                            clip.Channels.Add(b.Name, channel);
                        }
                        // Animations belong to the skeleton's root bone.
                        MeshHelper.FindSkeleton(root).Animations.Add(clip.Name, clip);
                        break;
                }
            }
            root.Children.Add(PlaceholderObjImporter.ReadMesh(meshFile, name, skin));
            return root;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
