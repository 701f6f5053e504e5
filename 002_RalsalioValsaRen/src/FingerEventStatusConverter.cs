/*
 * Copies finger event statuses between the Maci enum and the acquisition enum of the same name,
 * member by member in both directions. In this file the unqualified FingerEventStatus is the Maci
 * type, which is why the acquisition type is always written in full. Each method matches twelve
 * named members and sends anything else, Undefined included, to the other side's Undefined, so
 * neither direction throws. Converter exposes Convert as ToRalsalioAcquisitionFingerEventStatus
 * and ReverseConvert as ToMaciFingerEventStatus.
 */
using System;
using Ralsalio.ValsaRen.Maci;

namespace Ralsalio.ValsaRen
{
    internal class FingerEventStatusConverter : IConverter<FingerEventStatus, Ralsalio.RalsalioAcquisition.FingerEventStatus>
    {

        /// <summary>
        /// Matching is by case label, not by numeric value, so the two enums may number their
        /// members differently without changing the result.
        /// </summary>
        public Ralsalio.RalsalioAcquisition.FingerEventStatus Convert(FingerEventStatus from)
        {
            switch (from)
            {
                case FingerEventStatus.Error: return Ralsalio.RalsalioAcquisition.FingerEventStatus.Error;
                case FingerEventStatus.Ok: return Ralsalio.RalsalioAcquisition.FingerEventStatus.Ok;
                case FingerEventStatus.Abort: return Ralsalio.RalsalioAcquisition.FingerEventStatus.Abort;
                case FingerEventStatus.Timeout: return Ralsalio.RalsalioAcquisition.FingerEventStatus.Timeout;
                case FingerEventStatus.FetchImageFailed: return Ralsalio.RalsalioAcquisition.FingerEventStatus.FetchImageFailed;
                case FingerEventStatus.ImageQualityConcern: return Ralsalio.RalsalioAcquisition.FingerEventStatus.ImageQualityConcern;
                case FingerEventStatus.ImageAvailable: return Ralsalio.RalsalioAcquisition.FingerEventStatus.ImageAvailable;
                case FingerEventStatus.Removed: return Ralsalio.RalsalioAcquisition.FingerEventStatus.Removed;
                case FingerEventStatus.Placed: return Ralsalio.RalsalioAcquisition.FingerEventStatus.Placed;
                case FingerEventStatus.LatentPlaceAccepted: return Ralsalio.RalsalioAcquisition.FingerEventStatus.LatentPlaceAccepted;
                case FingerEventStatus.LatentPlaceRejected: return Ralsalio.RalsalioAcquisition.FingerEventStatus.LatentPlaceRejected;
                case FingerEventStatus.LatentLiftingAccepted: return Ralsalio.RalsalioAcquisition.FingerEventStatus.LatentLiftingAccepted;

                // A member added to the Maci enum without a case here arrives on the acquisition
                // side as Undefined instead of raising an error.
                default:
                    return Ralsalio.RalsalioAcquisition.FingerEventStatus.Undefined;
            }
        }

        /// <summary>
        /// Mirrors Convert case for case. For the twelve named members ReverseConvert(Convert(x))
        /// returns x, and for any other x it returns Undefined.
        /// </summary>
        public FingerEventStatus ReverseConvert(Ralsalio.RalsalioAcquisition.FingerEventStatus to)
        {
            switch (to)
            {
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.Error: return FingerEventStatus.Error;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.Ok: return FingerEventStatus.Ok;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.Abort: return FingerEventStatus.Abort;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.Timeout: return FingerEventStatus.Timeout;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.FetchImageFailed: return FingerEventStatus.FetchImageFailed;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.ImageQualityConcern: return FingerEventStatus.ImageQualityConcern;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.ImageAvailable: return FingerEventStatus.ImageAvailable;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.Removed: return FingerEventStatus.Removed;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.Placed: return FingerEventStatus.Placed;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.LatentPlaceAccepted: return FingerEventStatus.LatentPlaceAccepted;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.LatentPlaceRejected: return FingerEventStatus.LatentPlaceRejected;
                case Ralsalio.RalsalioAcquisition.FingerEventStatus.LatentLiftingAccepted: return FingerEventStatus.LatentLiftingAccepted;

                // Keep this list in step with Convert, because a case missing from only one side
                // breaks the round trip for that member.
                default:
                    return FingerEventStatus.Undefined;
            }
        }
    }
}
