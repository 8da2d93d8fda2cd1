using FingerprintModels;
namespace Gl7hv3pVgYYu2enTblI
{
    internal interface IFingerprintIdConcludingSource
    {
        Fingerprint GetResult();
    }
}
