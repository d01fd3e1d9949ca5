/*
 * Gates a wrapped aspect on a condition that is evaluated once, at snapshot time, against the
 * source instrument; restore and exclusions then follow that stored result.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects
{
    using System;
    using System.Collections.Generic;
    using Zenrovio.Dormerex.Engineering.Firmware;

    public class ConditionalCopyFittingAspect : CopyFittingMementoAspect
    {
        CopyFittingMementoAspect wrapped;
        /// <summary>
        /// Null until the first snapshot, which lets restore detect that no snapshot has been
        /// taken.
        /// </summary>
        bool? conditionMet;

        Func<IAudiologyInstrument, bool> condition = 
                (IAudiologyInstrument i) =>{ return true; };

        internal ConditionalCopyFittingAspect( Func<IAudiologyInstrument, bool> conditionForSourceInstrument, CopyFittingMementoAspect aspect )
        {
            this.condition = conditionForSourceInstrument;
            this.wrapped = aspect;
        }

        internal ConditionalCopyFittingAspect( Func<bool> condition, CopyFittingMementoAspect aspect)
        {
            // The parameterless condition ignores the instrument and is still called only at
            // snapshot time, not here.
            this.condition =
                (IAudiologyInstrument i) => { return condition(); };
            this.wrapped = aspect;
        }

        public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument )
        {
            // Stored so a later restore or exclusion query uses the same decision even if the
            // condition would now give a different answer.
            conditionMet = condition( sourceInstrument );
            if ( conditionMet.Value )
            {
                wrapped.TakePreCopySnapshot( sourceInstrument );
            }
        }

        public override void RestoreSnapshotData()
        {
            if ( !conditionMet.HasValue )
            {
                throw new InvalidOperationException( RestoreMustHappenAfterSnapshotMessage );
            }

            if ( conditionMet.Value )
            {
                wrapped.RestoreSnapshotData();
            }
        }

        public override List<ParamIdentifier> GetExcludedParameters()
        {
            // Before any snapshot the flag is null and reading Value throws
            // InvalidOperationException.
            if ( conditionMet.Value )
            {
                return wrapped.GetExcludedParameters();
            }
            return new List<ParamIdentifier>();
        }
    }
}
