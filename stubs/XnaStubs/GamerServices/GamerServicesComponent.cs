// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent, which MonoGame lacks: the component that runs Xbox LIVE services for a game; here there are none to run.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
