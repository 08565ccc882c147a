/*
 * Immutable description of a failed download. It holds a category code, a numeric code from the
 * underlying download API, and a message that is not localized. Updater uses 0 as the API code
 * when the failure is a hash mismatch rather than an API error.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public sealed class DownloadError
    {
        public DownloadError(DownloadErrorCodes downloadErrorCode, int apiErrorCode, string nonLocalizedErrorMessage)
        {
            DownloadErrorCode = downloadErrorCode;
            ApiErrorCode = apiErrorCode;
            NonLocalizedErrorMessage = nonLocalizedErrorMessage;
        }

        public DownloadErrorCodes DownloadErrorCode { get; }

        public int ApiErrorCode { get; }

        public string NonLocalizedErrorMessage { get; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // Both codes print in hexadecimal through IntToHexString. For example, 255 prints as
            // 0xFF, and a negative value such as -1 prints as 0xFFFFFFFF because int formatting
            // with "X" shows the two's-complement bits.
            return $"Download Error Info:\n" +
                $"  Download Error Code: {DownloadErrorCode} - {IntToHexString((int)DownloadErrorCode)}\n" +
                $"  Api Error Code: {IntToHexString(ApiErrorCode)}\n" +
                $"  Non-localized Error Message: {NonLocalizedErrorMessage}\n";
        }

        [ExcludeFromCodeCoverage]
        private string IntToHexString(int value)
        {
            return "0x" + value.ToString("X");
        }
    }
}
