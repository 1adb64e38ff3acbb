/*
 * Nine exit states for an optimization run. With no explicit values they number from 0 in
 * declaration order, so Normal is 3.
 */
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using Microsoft.SPOT.IO;
using Gadgeteer;
using Gadgeteer.Modules.GHIElectronics;

namespace TrackOptimizer.Analysis
{
    public enum BobyqaExitStatus
    {
        TooFewVariables,
        VariableBoundsArrayTooShort,
        InvalidBoundsSpecification,
        Normal,
        InvalidInterpolationConditionNumber,
        BoundsRangeTooSmall,
        DenominatorCancellation,
        TrustRegionStepReductionFailure,
        MaximumIterationsReached,
    }
}
