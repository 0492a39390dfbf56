using Prilerel.GameObjects.Organics.Attributes.Traits;
using Prilerel;
namespace Prilerel.GameObjects.Organics.Attributes.Aspects
{
    /// <summary>
    /// One inherited characteristic, held as two genotype traits whose more dominant one is
    /// expressed.
    /// </summary>
    public class Aspect
    {
        #region Properties

        /// <summary>
        /// Recomputed on every read, so equal-dominance traits can give a different result each
        /// time.
        /// </summary>
        public Trait PhenoType
        {
            get
            {
                return DeterminePhenoType();
            }
            protected set
            {
            }
        }

        #endregion Properties

        #region Fields

        protected Trait[] GenoTypes = new Trait[2];

        #endregion Fields

        #region Constructors

        public Aspect( Aspect parentA, Aspect parentB )
        {
            // Each parent passes one of its two traits at random.
            int genoIndexA = GlobalHelpers.GlobalRandom.Next( 2 );
            int genoIndexB = GlobalHelpers.GlobalRandom.Next( 2 );
            CombineAspect( parentA.GenoTypes[ genoIndexA ], parentB.GenoTypes[ genoIndexB ] );
        }

        public Aspect( Trait traitA, Trait traitB )
        {
            CombineAspect( traitA, traitB );
        }

        #endregion Constructors

        /// <summary>
        /// Make geno
        /// </summary>
        /// <param name="traitA"></param>
        /// <param name="traitB"></param>
        protected void CombineAspect( Trait traitA, Trait traitB )
        {
            GenoTypes[ 0 ] = traitA;
            GenoTypes[ 1 ] = traitB;
        }

        /// <summary>
        /// With two genotypes in hand, we now need to look at them in order and see which reign supreme.
        /// The dominance value ranges from 0 to 100.  The higher the value, the higher the
        /// dominance.  As a result, the lower valued dominance will become recessive, and we'll
        /// thus end up with the dominant phenoType incorporated.
        /// </summary>
        /// <returns>The phenoType, or the resulting trait with the
        /// entity's genotypes considered.</returns>
        protected Trait DeterminePhenoType()
        {
            Trait trait1 = GenoTypes[ 0 ];
            Trait trait2 = GenoTypes[ 1 ];

            if( trait1.Dominance == trait2.Dominance )
            {
                if( GlobalHelpers.GlobalRandom.Next( 2 ) == 1 )
                    return trait2;
                else
                    return trait1;
            }
            else if( trait1.Dominance < trait2.Dominance )
            {
                return trait2;
            }
            else
            {
                return trait1;
            }
        }
    }
}
