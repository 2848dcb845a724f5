// Stand-in for the SMS sender outside this module (the send-code service and its SMS gateway):
// POST /api/sms/verification-code?phone=... makes a new random numeric code, writes it into the
// distributed cache under Mobile_Verification_Code_{phone} in the caller's tenant, where the
// sign-ups read it (it replaces the code before), and sends the text to the host's log, which
// stands in for the phone.
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Volo.Abp.Caching;

namespace Sms
{
    /// <summary>Sends a sign-up verification code by SMS (to the host's log).</summary>
    [Route("api/sms")]
    public class VerificationCodeController(IDistributedCache<string> cache, ILogger<VerificationCodeController> logger) : ControllerBase
    {
        [HttpPost("verification-code")]
        public async Task<IActionResult> SendAsync([FromQuery] string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                throw new ArgumentException("The phone number is required.", nameof(phone));
            phone = phone.Trim();
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            await cache.SetAsync($"Mobile_Verification_Code_{phone}", code).ConfigureAwait(false);
            logger.LogInformation("SMS to {Phone}: your verification code is {Code}", phone, code);
            return NoContent();
        }
    }
}
