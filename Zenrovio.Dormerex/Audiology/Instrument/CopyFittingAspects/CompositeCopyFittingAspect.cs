/*
 * Bundles several copy-fitting aspects into one: snapshot and restore are passed to each component
 * in the order given, and their excluded parameters are merged without repeats.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects
{
    using System.Collections.Generic;
    using System.Linq;
    using Zenrovio.Dormerex.Engineering.Firmware;

    public class CompositeCopyFittingAspect : CopyFittingMementoAspect
    {
        List<CopyFittingMementoAspect> components = new List<CopyFittingMementoAspect>();
        
        public CompositeCopyFittingAspect( params CopyFittingMementoAspect[] components )
        {
            // The params array is copied into a new list; called with no arguments the composite
            // does nothing and excludes nothing.
            this.components = new List<CopyFittingMementoAspect>(components);
        }

        public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument )
        {
            foreach ( CopyFittingMementoAspect aspect in this.components )
            {
                aspect.TakePreCopySnapshot( sourceInstrument );
            }
        }

        public override void RestoreSnapshotData()
        {
            foreach ( CopyFittingMementoAspect aspect in this.components )
            {
                aspect.RestoreSnapshotData();
            }
        }

        public override List<ParamIdentifier> GetExcludedParameters()
        {
            var list = new List<ParamIdentifier>();
            foreach (var aspect in components)
            {
                list.AddRange(aspect.GetExcludedParameters());
            }

            // Distinct drops a parameter reported by more than one component, keeping first-seen
            // order.
            return list.Distinct().ToList();
        }
    }
}
