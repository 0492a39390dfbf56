using System;
using Microsoft.Xna.Framework;
using Prilerel.Helpers;
using Xunit;

namespace SpaceMiner.Tests
{
    public class DirectionCodeDecoderTests
    {
        [Fact]
        public void EachCodeGivesItsFaceVectorAndTheVectorGivesTheCodeBack()
        {
            foreach (DirectionCode code in Enum.GetValues(typeof(DirectionCode)))
            {
                Vector3 face = DirectionCodeDecoder.Direction_Vector3[(byte)code];
                Assert.Equal(1f, face.Length());
                Assert.Equal(code, DirectionCodeDecoder.GetDirForVector3(face));
                Assert.Equal(face, DirectionCodeDecoder.getVector3iForCode(code).asVector3());
            }
            Assert.Equal(Vector3.Down, DirectionCodeDecoder.Direction_Vector3[(byte)DirectionCode.DOWN]);
        }

        [Fact]
        public void VectorBetweenFacesGivesTheFaceItLeansToMost()
        {
            Assert.Equal(DirectionCode.DOWN, DirectionCodeDecoder.GetDirForVector3(new Vector3(0.2f, -0.9f, 0f)));
            Assert.Equal(DirectionCode.LEFT, DirectionCodeDecoder.GetDirForVector3(new Vector3(-0.7f, 0.6f, 0.1f)));
        }
    }
}
