// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.AvatarDescription, which MonoGame lacks: a gamer's Xbox LIVE avatar. Without Xbox LIVE no gamer has one, so the description got is never valid.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        AvatarDescription()
        {
        }

        /// <summary>
        /// False: this describes no avatar.
        /// </summary>
        public bool IsValid
        {
            get { return false; }
        }

        /// <summary>
        /// Completes at once.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new AvatarDescription(), callback, state);
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return (AvatarDescription)((CompletedAsyncResult)result).Result;
        }
    }
}
