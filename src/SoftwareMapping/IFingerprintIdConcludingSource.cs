/*
 * Supplies a Fingerprint result through a single GetResult call.
 */
using FingerprintModels;
namespace SoftwareMapping
{
    internal interface IFingerprintIdConcludingSource
    {
        Fingerprint GetResult();
    }
}
