/*
 * Builds an aspect from two parents' gender traits, passing both unchanged to the Aspect base
 * constructor.
 */
using Prilerel.GameObjects.Organics.Attributes.Traits;

namespace Prilerel.GameObjects.Organics.Attributes.Aspects {
	public class GenderAspect : Aspect {

		public GenderAspect(GenderTrait parentA
			, GenderTrait parentB) : base(parentA, parentB) { 
		}
			
	}
}
